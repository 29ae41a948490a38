/*
 * Sets up the PvP in-game UI when the scene wakes. Each PvP panel, the cutscene, the confirm
 * window and the debug UI is created through UIManager and hidden at once. The debug menu opens
 * when the GameSystem object reports debug mode, and the preview panel is opened last. It also
 * offers a delayed show of the result panel, used by PVPBattleResultHandle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;

public class PVPInGameUIManager : MonoBehaviour
{

    #region Sigleton
    private static PVPInGameUIManager _instance;
    public static PVPInGameUIManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PVPInGameUIManager)) as PVPInGameUIManager;
            }

            return _instance;
        }
    }
    #endregion

    #region Function
    /// <summary>
    /// Starts a coroutine on this component; the panel appears after deleyTime seconds of scaled
    /// time, provided this GameObject stays active.
    /// </summary>
    public void DeleyPVPResultPanelVisible(float deleyTime)
    {
        StartCoroutine(SetPVPResultPanelVisible(deleyTime));
    }
    #endregion

    #region MonoBehavior
    void Awake()
    {
        _instance = this;
        // Each panel is hidden right after creation, so it stays out of view until its own handle
        // shows it.
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_PVPBattlePreview);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattlePreview, false);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_PVPBattleTopInfo);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleTopInfo, false);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_PVPBattleSelfMemberInfo);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleSelfMemberInfo, false);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_PVPBattleOpponentMemberInfo);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleOpponentMemberInfo, false);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_PVPBattleResult);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleResult, false);
        
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.InGame_Cutscene);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_Cutscene, false);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.Common_ConfirmWindows);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_ConfirmWindows, false);
        
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.DebugUI);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.DebugUI, false);
        // Needs a GameObject named GameSystem carrying an LMOGameSystem component; without it this
        // line throws.
        if (GameObject.Find("GameSystem").GetComponent<LMOGameSystem>().IsDebug)
            DebugMenuHandle.Open();

        // Runs after every panel is created, since the preview's later steps open the top info and
        // member panels.
        PVPBattlePreviewHandle.Instance.OpenPVPBattlePreviewUI();
    }

    IEnumerator SetPVPResultPanelVisible(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleResult, true);
    }
    #endregion
}
