/*
 * Builds the in-game UI when the battle scene wakes. It creates the HUD panels, adds the panels
 * each connection mode needs (hidden until their handlers show them), then adds guide panels, the
 * shared confirm window and a debug panel. PVE gets bottom-left buttons, as does challenge when
 * the VIP allows infinite auto. Challenge also gets preview, reward and result panels, and world
 * boss gets tips plus the shared result panel. It ends by setting Time.timeScale to 1.
 */
using UnityEngine;

public class InGameUIManager : MonoBehaviour
{
    private static InGameUIManager _instance;

    /// <summary>
    /// Returns the instance set in Awake, or searches the scene for one if none is set yet.
    /// </summary>
    public static InGameUIManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (InGameUIManager)FindObjectOfType(typeof(InGameUIManager));
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_TopLeft);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_TopCenter);
        // The bottom-left panel is created always in PVE, and in challenge mode only when
        // VIP.CanInfinityAuto is true.
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.PVE)
        {
            UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_ButtonLeft);
        }
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.Challenge)
        {
            UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_ICPreview);
            // Created and hidden at once; InfiniteChallengePreviewHandle and
            // InfiniteChallengeResultHandle make their panels visible when needed.
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICPreview, false);
            UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_ICReward);
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICReward, false);
            UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_ICResult);
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICResult, false);
            if (GameNetwork.LocalPlayer.VIP.CanInfinityAuto)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_ButtonLeft);
            }
        }
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss)
        {
            UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_WBTips);
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_WBTips, false);
            // World boss reuses the InGame_ICResult panel; InfiniteChallengeResultHandle switches
            // its labels for this mode.
            UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_ICResult);
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICResult, false);
        }
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_TopRight);

        // Guide panels are created only when the first flag returned for event ID 902 is false; of
        // these, only the focus hint starts visible.
        var eventIds = new int[] {902};
        var eventFlags = GameNetwork.LocalPlayer.GetEventFlags(eventIds);
        if (eventFlags[0] == false)
        {
            UIManager.Instance.CreatePanel(UIManager.UIPanelType.Guild_Mask);
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Guild_Mask, false);
            UIManager.Instance.CreatePanel(UIManager.UIPanelType.Guild_FocusHint);
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Guild_FocusHint, true);
            UIManager.Instance.CreatePanel(UIManager.UIPanelType.Guild_Conversation);
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Guild_Conversation, false);
        }
        // The pause button in InGameTopRightHandle opens this confirm window through
        // ConfirmWindowsHandle.Instance.
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.Common_ConfirmWindows);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_ConfirmWindows, false);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.DebugUI);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.DebugUI, false);
        // Needs a GameObject named GameSystem with an LMOGameSystem component in the scene.
        if (GameObject.Find("GameSystem").GetComponent<LMOGameSystem>().IsDebug)
        {
            DebugMenuHandle.Open();
        }
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.PVE)
        {
            InGameNFCGuardianHandle.Create();
        }

        // Resets time to normal speed; the pause button elsewhere sets it to 0.
        Time.timeScale = 1;
    }
}
