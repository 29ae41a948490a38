/*
 * Marks the end point of a PVE stage. While spawned it keeps an effect attached, and when any
 * CharacterComponent enters its trigger it stops the local player and every team member, hides
 * itself and moves on to the next scene.
 */
using Zenlebex.Sqs.Common;
using UnityEngine;

/// <summary>
/// PVE地圖中的終點設施。
/// </summary>
public class GoalPoint : MonoBehaviour
{
    EffectController _effectController;
    public string Effect = "1025_idle";

    #region monobehavior
    /// <summary>
    /// The returned controller is kept so the same effect can be stopped on despawn or destroy.
    /// </summary>
    void OnSpawned()
    {
        // 製造特效。
        // 啟動附屬的特效
        _effectController = EffectManager.Instance.StartEffect(this.gameObject, Effect);
    }
    
    void OnDespawned()
    {
        // 回收特效。
        EffectManager.Instance.StopEffect(_effectController);
        _effectController = null;
    }

    void OnDestroy()
    {
        // Stops an effect that was still held when the object was destroyed, but only while the
        // effect manager still exists.
        if (_effectController != null && EffectManager.Instance != null)
        {
            EffectManager.Instance.StopEffect(_effectController);
        }
    }

    // 玩家碰到過關點
    void OnTriggerEnter(Collider other)
    {
        // Any collider carrying a CharacterComponent counts, not only the local player's.
        var pc = other.gameObject.GetComponent<CharacterComponent>();

        if (pc != null)
        {
            GameNetwork.LocalPlayer.StopMotion();

            for (int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; i++)
            {
                if (GameNetwork.PVETeam.ClientPlayers[i] != null)
                {
                    GameNetwork.PVETeam.ClientPlayers[i].StopMotion();
                }
            }

            // Deactivating the object before NextScene keeps the trigger from firing a second
            // time.
            this.gameObject.SetActive(false);

            StageManager.NextScene();
        }
    }

    void OnTriggerStay(Collider other)
    { 
    }

    void OnTriggerExit(Collider other)
    {
    }
    #endregion
}
