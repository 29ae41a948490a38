/*
 * Scene controller that adds the "GeneralEffect" group to its preload. When preload finishes it
 * hands control to VersionManager's scene-change handler, and once Init completes it instantiates
 * the LogoPlayer prefab.
 */
namespace Zenlebex.Framework
{
    [System.Runtime.InteropServices.Guid("69235C0B-470F-4695-9E07-8275BAE60F57")]
    public class ExampleScene_Controller : BaseSceneController
    {
        public ExampleScene_Controller()
            : base()
        {
            // Subscribed in the constructor, so both handlers are attached before Preload and Init
            // invoke their callbacks.
            OnFinishPreloadHandle += OnFinishPreload;
            OnFinishInitHandle += StartLogoPlayer;
        }

        /// <summary>
        /// The logo scene's player, which moves on to the login scene.
        /// </summary>
        private void StartLogoPlayer()
        {
            UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/LogoPlayer"));
        }

        private void OnFinishPreload()
        {
            VersionManager.OnChangeScene();
        }

        protected override void InitPreloadGroupList()
        {
            SetPreloadGroupList(new string[] { "GeneralEffect" });

        }
    }
}
