/*
 * Hooks three buttons to handlers that each open one challenge mode. Each handler calls the
 * lobby's upper function list, the mode's own main-function handle and UIManager, in a fixed order
 * that differs by mode.
 */
using UnityEngine;

/// <summary>
/// The challenge menu ("Lobby/ChallengeStage_Panel"): opens the arena, the infinite challenge and
/// the world boss as the lobby's return route opens them.
/// </summary>
public class ChallengeStageHandle : MonoBehaviour
{
    public GameObject PVPButton;
    public GameObject ICButton;
    public GameObject WorldBossButton;

    /// <summary>
    /// Subscribes once per button when the menu starts. The handlers ignore the clicked object.
    /// </summary>
    private void Start()
    {
        UIEventListener.Get(PVPButton).onClick += PVPButtonOnClick;
        UIEventListener.Get(ICButton).onClick += ICButtonOnClick;
        UIEventListener.Get(WorldBossButton).onClick += WorldBossButtonOnClick;
    }

    private void PVPButtonOnClick(GameObject go)
    {
        // The lobby status is switched to the arena, and its main UI is prepared, before UIManager
        // opens the arena's panel.
        LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.PVPMainFunction);
        PVPMainFunctionHandle.Instance.OpenPVPMainFunctionUI();
        UIManager.Instance.OpenUI(UIManager.SystemUIType.PVPMainFunction);
    }

    private void ICButtonOnClick(GameObject go)
    {
        LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.ICStageSelect);
        UIManager.Instance.OpenUI(UIManager.SystemUIType.ICStageSelect);
    }

    private void WorldBossButtonOnClick(GameObject go)
    {
        // Unlike the arena, the world boss panel opens before its handle fills it, and the lobby
        // status is left unchanged.
        UIManager.Instance.OpenUI(UIManager.SystemUIType.WorldBoss);
        WorldBossMainFunctionHandle.Instance.OpenWorldBossMainFunctionUI();
    }
}
