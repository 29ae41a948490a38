using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// Stage select: one tab per stage chapter and the list of its levels. A level is entered through
/// the prepare screen, or swept at once with a pass ticket.
/// </summary>
public class PveStageHandle : MonoBehaviour
{
    public delegate void TabOnClickDelegate(int tabIndex);

    public List<UIButtonHandle> Tabs = new List<UIButtonHandle>();
    public UILoopScrollView LoopSV;

    /// <summary>
    /// Set by PveStageController; gets the zero-based tab index.
    /// </summary>
    public TabOnClickDelegate TabOnClick;

    private BasePveStage _passTicketStage;

    private static PveStageHandle _instance;
    public static PveStageHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_StageSelect).GetComponent<PveStageHandle>();
            }
            return _instance;
        }
    }

    public void OpenStageListUI(int tabIndex)
    {
        SelectTab(tabIndex);
    }

    public void SetScrollViewData(ArrayList stageList)
    {
        LoopSV.SetDatas(stageList);
    }

    public void JumpToSpecifyIndex(int index)
    {
        LoopSV.JumpToTarget(index);
    }

    /// <summary>
    /// Called by a level entry: opens the prepare screen of that level.
    /// </summary>
    public void EnterStage(BasePveStage stage)
    {
        PvEManager.CurrentChallengeStage = stage.LevelIndex;
        UIManager.Instance.OpenUI(UIManager.SystemUIType.StagePrepare, true);
        PvePrepareController.OpenPvePrepareUI();
    }

    /// <summary>
    /// Called by a level entry: asks to spend one pass ticket on that level.
    /// </summary>
    public void UsePassTicket(BasePveStage stage)
    {
        _passTicketStage = stage;
        ItemAttributeData ticketData = ItemAttributeData.GetItemAttribute(ItemAttributeData.PassLevelTicketID);
        ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974), stage.LevelProgress, null,
            ticketData.Name, null, ItemManager.CheckItemCount(ItemAttributeData.PassLevelTicketID).ToString(), null);
        ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType, content, PassTicketConfirmCallBack);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        for (int i = 0; i < Tabs.Count; i++)
        {
            UIEventListener.Get(Tabs[i].gameObject).onClick += TabButtonOnClick;
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < Tabs.Count; i++)
        {
            UIEventListener.Get(Tabs[i].gameObject).onClick -= TabButtonOnClick;
        }
    }

    private void TabButtonOnClick(GameObject go)
    {
        for (int i = 0; i < Tabs.Count; i++)
        {
            if (Tabs[i].gameObject == go)
            {
                SelectTab(i);
            }
        }
    }

    private void SelectTab(int tabIndex)
    {
        for (int i = 0; i < Tabs.Count; i++)
        {
            if (i == tabIndex)
            {
                Tabs[i].SetPress();
            }
            else
            {
                Tabs[i].SetNormal();
            }
        }
        if (TabOnClick != null)
        {
            TabOnClick(tabIndex);
        }
    }

    private void PassTicketConfirmCallBack(bool isUse)
    {
        if (isUse)
        {
            PvEManager.CurrentChallengeStage = _passTicketStage.LevelIndex;
            PvEManager.UsePassTicket(1, OnPassTicketUsed);
        }
    }

    /// <summary>
    /// The sweep's loot is shown on the pass-ticket result over the stage select.
    /// </summary>
    private void OnPassTicketUsed()
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.PassTicketResult, false);
        PVEResultHandle.Instance.SetPassTicketResultData(PvEManager.PassTickectReward);
    }
}
