namespace Zenlebex.Framework
{
    using UnityEngine;

    public class LoadingPlayer : MonoBehaviour
    {
        private global::UIManager nguiroot;

        private void LateUpdate()
        {
            // Runs while the scene controller is Loading, and the null check on nguiroot
            // stops the loading panel being created again every frame.
            if ((SceneManager.State == SceneControllerState.Loading) && (this.nguiroot == null))
            {
                // Creating the UI layer pool only when absent avoids adding a duplicate key.
                if (!PathologicalGames.PoolManager.Pools.ContainsKey(PoolType.LAYER_UI.ToString()))
                {
                    PathologicalGames.PoolManager.Pools.Create(PoolType.LAYER_UI.ToString(), false);
                }
                this.nguiroot = global::UIManager.Instance;
                this.nguiroot.transform.localPosition = new Vector3(0f, 0f, 0f);
                this.nguiroot.CreatePanel(global::UIManager.UIPanelType.UIPanel_Loading);
            }
        }

        private void Update()
        {
        }
    }
}
