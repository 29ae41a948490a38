/*
 * Drives the infinite-challenge stage list. Each time the object is enabled, it resets the header
 * fade, shows the remaining challenge count, and gives ReqInfChlInfo to GameNetwork.InitRetry. The
 * reply comes in through Server.Agent.OnResInfChlInfo and is stored. RefreshStageDataList then
 * builds or reuses one row per playable stage, fills in names, last records and phase rewards,
 * resizes the drag area, fades the header in and ends the network retry. Row buttons map back to a
 * stage through the StageIndex kept in each row: challenge opens the prepare screen, and reset
 * sends a reset request and then asks for fresh data.
 */
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ICStageSelect : MonoBehaviour
{
    #region Field
    #region Public
    public UIWidget MainInfoWidget;
    public TweenAlpha MainInfoTweenAlpha;
    public UILabel ChallengeCountValueLabel;

    public UIPanel StageListScrollViewPanel;
    public UIWidget StageListDragAreaWidget;
    public Transform StageListDragAreaTransform;
    public UIGrid StageListDragAreaGrid;
    public GameObject StageDataElement;
    public GameObject ResetBtn;
    #endregion

    #region Private
    private static ICStageSelect _instance;

    /// <summary>
    /// Holds one entry per row ever built. Entries are only added or overwritten, never removed, so
    /// rows past the current playable count stay in the list and are hidden.
    /// </summary>
    private List<StageObjectData> _stageObjectDataList = new List<StageObjectData>();
    /// <summary>
    /// Editor height, read in Awake and used as the minimum drag-area height so a short list still
    /// fills the view.
    /// </summary>
    private int _originalStageListDragAreaHeight;

    /// <summary>
    /// Both arrays start null and are filled only by ReceiveInfiniteChallengeLevelData, so
    /// RefreshStageDataList and ChallengeButtonOnClick need a server reply to have arrived first.
    /// </summary>
    private InfChlLevelInfoData[] _icLevelInfoDataArr;
    private int[] _icCanPlayLevelArr;
    /// <summary>
    /// Guards the mall purchase subscription so each enable/disable cycle adds and removes
    /// RefreshCanChallengeCount once.
    /// </summary>
    private bool _isRegisterEvent = false;

    #endregion

    #endregion

    #region Method
    #region Public Gettet

    /// <summary>
    /// Awake assigns the field, so the scene search only runs if this is read before that object
    /// has woken.
    /// </summary>
    public static ICStageSelect Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ICStageSelect)) as ICStageSelect;
            }
            return _instance;
        }
    }
    #endregion

    #region Unity API
    void Awake()
    {
        _instance = this;

        StageListScrollViewPanel.depth = 44;
        _originalStageListDragAreaHeight = StageListDragAreaWidget.height;

        // The template stays hidden until RefreshStageDataList turns it into the first row; later
        // rows are copies of it.
        StageDataElement.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(ResetBtn.gameObject).onClick += ResetBtnOnClick;

        // Both count properties go to AgentPropertyChangeHandler; the level-info reply is the only
        // server path into RefreshStageDataList.
        Server.Agent.AddPropertyChangeHandler((byte)LobbyAgent.Prop.InfChlRemainCount, AgentPropertyChangeHandler);
        Server.Agent.AddPropertyChangeHandler((byte)LobbyAgent.Prop.MaxInfChlPlayCount, AgentPropertyChangeHandler);
        Server.Agent.OnResInfChlInfo += ReceiveInfiniteChallengeLevelData;

        MallManager.GetLimitMallItemFromServer(delegate
        {
            return;
        });
    }

    void OnDestroy()
    {
        // Removes the same handlers Start added, so the agent keeps no delegate to a destroyed
        // object.
        UIEventListener.Get(ResetBtn.gameObject).onClick -= ResetBtnOnClick;

        Server.Agent.RemovePropertyChangeHandler((byte)LobbyAgent.Prop.InfChlRemainCount, AgentPropertyChangeHandler);
        Server.Agent.RemovePropertyChangeHandler((byte)LobbyAgent.Prop.MaxInfChlPlayCount, AgentPropertyChangeHandler);
        Server.Agent.OnResInfChlInfo -= ReceiveInfiniteChallengeLevelData;
    }

    private void OnEnable()
    {
        // Every enable resets the view and re-requests level data, so the list is rebuilt from a
        // fresh reply each time the screen opens.
        this.OpenICStageSelectUI();

        if (!_isRegisterEvent)
        {
            MallManager.OnRecBuyItemCallBack += RefreshCanChallengeCount;

            _isRegisterEvent = true;
        }

    }

    private void OnDisable()
    {
        // Ends the network retry started in OpenICStageSelectUI; RefreshStageDataList also ends it
        // once a reply has been shown.
        GameNetwork.DeInit();

        if (_isRegisterEvent)
        {
            MallManager.OnRecBuyItemCallBack -= RefreshCanChallengeCount;

            _isRegisterEvent = false;
        }
    }

    #endregion

    #region UI Event Callback
    private void ResetBtnOnClick(GameObject go)
    {
        // Below the maximum, a ticket purchase is started, and the mall's OnRecBuyItemCallBack,
        // subscribed in OnEnable, refreshes the count label. At or above the maximum, only a
        // localized message is shown.
        if (Server.Agent.InfChlRemainCount < Server.Agent.MaxInfChlPlayCount)
        {
            // buy IC ticket
            MallManager.BuyVIPItem(ItemMallAttributeData.InfTickMallID, null);
        }
        else
        {
            string tips = UIUtil.GetUILocalizeMsg(1426);
            UIUtil.ShowConfirmBox(tips, null);
        }
    }

    private void ResetRecordButtonOnClick(GameObject gameObject)
    {
        // Each row keeps the ICStageList index it was last filled from in RefreshStageDataList.
        for (int i = 0; i < _stageObjectDataList.Count; i++)
        {
            if (gameObject == _stageObjectDataList[i].ResetRecordGameObject)
            {
                // Sends the reset for the level of the matching row's stage; the loop stops at the
                // first match.
                Server.Agent.ReqResetInfChl(UICommon.Instance.ICStageList[_stageObjectDataList[i].StageIndex].LevelIndex);

                break;
            }
        }

        // Runs even when no row matched: it clears the header and re-requests level data, so the
        // list is redrawn from the next reply.
        this.OpenICStageSelectUI();
    }

    private void ChallengeButtonOnClick(GameObject gameObject)
    {
        // With no challenges left, shows a localized message and opens nothing.
        if (Server.Agent.InfChlRemainCount <= 0)
        {
            string tips = UIUtil.GetUILocalizeMsg(3308);
            UIUtil.ShowConfirmBox(tips, null);

            return;
        }

        for (int i = 0; i < _stageObjectDataList.Count; i++)
        {
            if (gameObject == _stageObjectDataList[i].ChallengeGameObject)
            {
                // Both values start at 0, so a level with no server record starts from the
                // beginning.
                UICommon.Instance.NowChallengeLevelLastWave = 0;
                UICommon.Instance.NowDisplayChallengeLevelLastWave = 0;

                for (int j = 0; j < _icLevelInfoDataArr.Length; j++)
                {
                    if (_icLevelInfoDataArr[j].LevelID == UICommon.Instance.ICStageList[_stageObjectDataList[i].StageIndex].LevelIndex)
                    {
                        UICommon.Instance.NowChallengeLevelLastWave = _icLevelInfoDataArr[j].Wave;
                        // The display wave adds 15 per stage index to the level's own wave. For
                        // example, StageIndex 2 with Wave 7 gives 2 * 15 + 7 = 37. StageIndex
                        // counts every ICStageList entry, playable or not.
                        UICommon.Instance.NowDisplayChallengeLevelLastWave = _stageObjectDataList[i].StageIndex * 15 + _icLevelInfoDataArr[j].Wave;

                        break;
                    }
                }

                // Opens the prepare screen, then hands it the stage's level data from ICStageList.
                UIManager.Instance.OpenUI(UIManager.SystemUIType.StagePrepare, true);
                InfPrepareController.OpenInfPrepareUI(UICommon.Instance.ICStageList[_stageObjectDataList[i].StageIndex]);

                break;
            }
        }
    }

    private void ReceiveInfiniteChallengeLevelData(InfChlLevelInfoData[] levelInfoDataArr, int[] canPlayLevelArr)
    {
        _icLevelInfoDataArr = levelInfoDataArr;
        _icCanPlayLevelArr = canPlayLevelArr;

        // Rebuilds at once; the stored arrays are also read later by challenge clicks.
        this.RefreshStageDataList();
    }

    private void RefreshCanChallengeCount()
    {
        // Shows remaining over maximum, for example 3/5.
        ChallengeCountValueLabel.text = Server.Agent.InfChlRemainCount.ToString() + "/" + Server.Agent.MaxInfChlPlayCount.ToString();
    }
    #endregion

    #region Event Callback

    /// <summary>
    /// Scratch list rebuilt for each row; it holds the rewards of all three phases in phase order.
    /// </summary>
    List<RewardItem> _rewardList = new List<RewardItem>();
    /// <summary>
    /// Walks ICStageList in order and gives each playable stage the next row, so row order follows
    /// ICStageList with non-playable stages left out. Each row's StageIndex stores the ICStageList
    /// index, not the row number.
    /// </summary>
    public void RefreshStageDataList()
    {
        _rewardList.Clear();
        int i;
        int rowCount = 0;
        LevelModeAttributeData levelModeData;
        // Reused across iterations. For a new row every field is assigned below; for an existing
        // row it is replaced by the stored copy.
        StageObjectData stageObjectData = default(StageObjectData);
        InfChlLevelInfoData infChlLevelInfoData = default(InfChlLevelInfoData);

        for (i = 0; i < UICommon.Instance.ICStageList.Count; i++)
        {
            levelModeData = UICommon.Instance.ICStageList[i];

            bool isPlay = false;
            // Linear search of the playable list; a level listed twice still gives one row.
            for (int j = 0; j < _icCanPlayLevelArr.Length; j++)
            {
                if (_icCanPlayLevelArr[j] == levelModeData.LevelIndex)
                {
                    isPlay = true;

                    break;
                }
            }

            // A stage missing from the playable list is skipped and gets no row.
            if (!isPlay)
                continue;

            // Rows are stored in order of playable stages, so a new row is built only when the
            // list has no entry for this row yet.
            if (rowCount >= _stageObjectDataList.Count)
            {
                // create new stage object
                if (rowCount == 0)
                {
                    // The first row takes the hidden template itself instead of a copy.
                    stageObjectData.MainGameObject = StageDataElement;
                }
                else
                {
                    stageObjectData.MainGameObject = UIManager.Instance.DuplicateGameObjectAndInit(StageDataElement);
                }

                // Child paths must match the row prefab's hierarchy; Transform.Find returns null
                // on a mismatch and GetComponent then throws.
                stageObjectData.StageNameValueLabel = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/TitleBG_Sprite/recordArea_DynamicLabel").GetComponent<UILabel>();
                stageObjectData.LastRecordValueLabel = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/LastRecordBG_Sprite/lastRecordValue_DynamicLabel").GetComponent<UILabel>();

                stageObjectData.PhasePassValueLabel = new UILabel[3];
                for (int j = 0; j < stageObjectData.PhasePassValueLabel.Length; j++)
                {
                    stageObjectData.PhasePassValueLabel[j] = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/" + (j + 1).ToString() + "PhasePassContentBG_Sprite/" + (j + 1).ToString() + "phasePass_DynamicLabel").GetComponent<UILabel>();
                }

                // reward item card
                stageObjectData.RewardItemCardHandle = new SimpleIconCardHandle[6];
                stageObjectData.RewardItemCardTips = new string[6];
                stageObjectData.RewardItemCardTipTitle = new string[6];

                // Six cards: one under phase 1, two under phase 2 and three under phase 3.
                stageObjectData.RewardItemCardHandle[0] = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/1PhasePassContentBG_Sprite/11SimpleIconCard_Object").GetComponent<SimpleIconCardHandle>();
                stageObjectData.RewardItemCardHandle[1] = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/2PhasePassContentBG_Sprite/21SimpleIconCard_Object").GetComponent<SimpleIconCardHandle>();
                stageObjectData.RewardItemCardHandle[2] = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/2PhasePassContentBG_Sprite/22SimpleIconCard_Object").GetComponent<SimpleIconCardHandle>();
                stageObjectData.RewardItemCardHandle[3] = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/3PhasePassContentBG_Sprite/31SimpleIconCard_Object").GetComponent<SimpleIconCardHandle>();
                stageObjectData.RewardItemCardHandle[4] = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/3PhasePassContentBG_Sprite/32SimpleIconCard_Object").GetComponent<SimpleIconCardHandle>();
                stageObjectData.RewardItemCardHandle[5] = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/3PhasePassContentBG_Sprite/33SimpleIconCard_Object").GetComponent<SimpleIconCardHandle>();

                // button
                stageObjectData.ResetRecordGameObject = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/ResetRecord_JellyButton").gameObject;
                stageObjectData.ChallengeGameObject = stageObjectData.MainGameObject.transform.Find("StageInfoBG_Sprite/Challenge_JellyButton").gameObject;

                // regist button
                for (int j = 0; j < stageObjectData.RewardItemCardHandle.Length; j++)
                {
                    // Click handlers are added only when a row is built, so a reused row keeps
                    // exactly one subscription per card and button.
                    UIEventListener.Get(stageObjectData.RewardItemCardHandle[j].OnClickCollider).onClick += RewardOnClick;
                }

                // StageObjectData is a struct, so the list holds a copy; the filled row is written
                // back at the end of the loop.
                _stageObjectDataList.Add(stageObjectData);

                UIEventListener.Get(stageObjectData.ResetRecordGameObject).onClick += ResetRecordButtonOnClick;
                UIEventListener.Get(stageObjectData.ChallengeGameObject).onClick += ChallengeButtonOnClick;
            }
            else
            {
                stageObjectData = _stageObjectDataList[rowCount];
            }

            // get latest data
            infChlLevelInfoData.Wave = 0;
            // Wave was reset just above. Other fields may keep an earlier match, but only Wave is
            // read, so an unmatched level shows as having no record.
            for (int j = 0; j < _icLevelInfoDataArr.Length; j++)
            {
                if (_icLevelInfoDataArr[j].LevelID == levelModeData.LevelIndex)
                {
                    infChlLevelInfoData = _icLevelInfoDataArr[j];

                    break;
                }
            }

            stageObjectData.StageNameValueLabel.text = levelModeData.LevelName;
            // Wave 0 shows dashes; otherwise the wave count is shown between two localized
            // fragments.
            if (infChlLevelInfoData.Wave == 0)
            {
                stageObjectData.LastRecordValueLabel.text = "-------------";
            }
            else
            {
                stageObjectData.LastRecordValueLabel.text = UIUtil.GetUILocalizeMsg(9909) + infChlLevelInfoData.Wave.ToString() + UIUtil.GetUILocalizeMsg(9910);
            }

            _rewardList.Clear();
            for (int j = 0; j < stageObjectData.PhasePassValueLabel.Length; j++)
            {
                // Phase j is labeled with wave 5, 10 or 15, and its rewards are looked up under
                // the same wave count, (j + 1) * 5.
                stageObjectData.PhasePassValueLabel[j].text = UIUtil.GetUILocalizeMsg(9909) + (5 + j * 5).ToString() + UIUtil.GetUILocalizeMsg(9910) + UIUtil.GetUILocalizeMsg(3307);
                ICRewardAttributeData icRewardAttributeData = null;
                if (ICRewardAttributeData.TryGetValue(levelModeData.LevelIndex, (j + 1) * 5, out icRewardAttributeData))
                {
                    for (int k = 0; k < icRewardAttributeData.RewardItems.Count; k++)
                    {
                        _rewardList.Add(icRewardAttributeData.RewardItems[k]);
                    }
                }
                else
                {
                    Zenlebex.Framework.Logging.CommonLogger.Debug("[ICStageSelect.RefreshStageDataList] Can't find rewardData " + levelModeData.LevelIndex);
                }
            }

            // Rewards fill cards by position, not by phase. With 1, 2 and 3 rewards per phase they
            // land exactly on cards 0 to 5, but other counts shift them across phases. Rewards
            // past the sixth are not shown, and unused cards are hidden.
            for (int j = 0; j < stageObjectData.RewardItemCardHandle.Length; j++)
            {
                if (j >= _rewardList.Count)
                {
                    stageObjectData.RewardItemCardHandle[j].gameObject.SetActive(false);
                }
                else
                {
                    stageObjectData.RewardItemCardHandle[j].gameObject.SetActive(true);

                    // Category equal to Char uses character data, at or above Item uses item data,
                    // and any other value uses equipment data.
                    if (_rewardList[j].Category == (int)ItemType.Char)
                    {
                        CharactersAttributeData charData;
                        if (CharactersAttributeData.Data.TryGetValue(_rewardList[j].TypeID, out charData))
                        {
                            stageObjectData.RewardItemCardHandle[j].SetCharData(charData);

                            stageObjectData.RewardItemCardTipTitle[j] = charData.Name;
                            stageObjectData.RewardItemCardTips[j] = _rewardList[j].Tip;
                        }
                        else
                        {
                            // On a failed lookup the card stays visible and keeps the icon and tip
                            // text it had before.
                            Zenlebex.Framework.Logging.CommonLogger.Debug("[ICStageSelect.RefreshStageDataList] Can't find data " + _rewardList[j].TypeID);
                        }
                    }
                    else if (_rewardList[j].Category >= (int)ItemType.Item)
                    {
                        ItemAttributeData itemData;
                        if (ItemAttributeData.Data.TryGetValue(_rewardList[j].TypeID, out itemData))
                        {
                            stageObjectData.RewardItemCardHandle[j].SetItemData(itemData);

                            stageObjectData.RewardItemCardTipTitle[j] = itemData.Name;
                            stageObjectData.RewardItemCardTips[j] = _rewardList[j].Tip;
                        }
                        else
                        {
                            Zenlebex.Framework.Logging.CommonLogger.Debug("[ICStageSelect.RefreshStageDataList] Can't find data " + _rewardList[j].TypeID);
                        }
                    }
                    else
                    {
                        EquipAttributeData equipData;
                        if (EquipAttributeData.Data.TryGetValue(_rewardList[j].TypeID, out equipData))
                        {
                            stageObjectData.RewardItemCardHandle[j].SetEquipData(equipData);

                            stageObjectData.RewardItemCardTipTitle[j] = equipData.Name;
                            stageObjectData.RewardItemCardTips[j] = _rewardList[j].Tip;
                        }
                        else
                        {
                            Zenlebex.Framework.Logging.CommonLogger.Debug("[ICStageSelect.RefreshStageDataList] Can't find data " + _rewardList[j].TypeID);
                        }
                    }
                }
            }

            stageObjectData.MainGameObject.SetActive(true);
            stageObjectData.StageIndex = i;
            // Writes the filled copy back, with the ICStageList index that the button handlers
            // use.
            _stageObjectDataList[rowCount] = stageObjectData;
            rowCount++;
        }

        // set the draggable area
        StageListDragAreaWidget.height = (int)Mathf.Ceil(rowCount * StageListDragAreaGrid.cellHeight);
        if (StageListDragAreaWidget.height < _originalStageListDragAreaHeight)
        {
            StageListDragAreaWidget.height = _originalStageListDragAreaHeight;
        }


        // i starts from the row count, so this hides every row past the current playable stages.
        for (i = rowCount; i < _stageObjectDataList.Count; i++)
        {
            _stageObjectDataList[i].MainGameObject.SetActive(false);
        }

        // Asks the grid to lay out the rows again after visibility changed.
        StageListDragAreaGrid.repositionNow = true;

        // Fades in the header that OpenICStageSelectUI set to alpha 0.
        MainInfoTweenAlpha.PlayForward();

        // The data is shown, so the retry started in OpenICStageSelectUI is ended.
        GameNetwork.DeInit();
    }

    /// <summary>
    /// Finds the card whose collider was clicked and opens the shared tip with that card's title
    /// and text. The tip is placed at the card and raised by half the tip sprite height; the search
    /// does not stop at the first match.
    /// </summary>
    private void RewardOnClick(GameObject go)
    {
        for (int i = 0; i < _stageObjectDataList.Count; i++)
        {
            for (int j = 0; j < _stageObjectDataList[i].RewardItemCardHandle.Length; j++)
            {
                if (_stageObjectDataList[i].RewardItemCardHandle[j].OnClickCollider == go)
                {
                    CommonTipsHandle.Instance.InitTip(_stageObjectDataList[i].RewardItemCardTipTitle[j], _stageObjectDataList[i].RewardItemCardTips[j]);
                    GameObject tipObject = UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_Tips);

                    tipObject.transform.position = go.transform.position;
                    tipObject.transform.localPosition += new Vector3(0, (float)CommonTipsHandle.Instance.TipSprite.height) * 0.5f;
                }
            }
        }

    }

    #region Protocol
    /// <summary>
    /// Hides the header until data is shown and passes ReqInfChlInfo to InitRetry as the request to
    /// send; the response comes back through ReceiveInfiniteChallengeLevelData.
    /// </summary>
    public void OpenICStageSelectUI()
    {
        MainInfoTweenAlpha.ResetToBeginning();
        MainInfoWidget.alpha = 0;

        this.RefreshCanChallengeCount();

        GameNetwork.InitRetry(this.ReqInfChlInfo);
    }

    private void ReqInfChlInfo()
    {
        Server.Agent.ReqInfChlInfo();
    }

    #endregion
    #endregion
    #endregion

    /// <summary>
    /// One list row: the row object, its labels, six reward cards with their tip text, its two
    /// buttons, and the ICStageList index it shows. Because it is a struct, a changed copy must be
    /// stored back into _stageObjectDataList.
    /// </summary>
    private struct StageObjectData
    {
        public GameObject MainGameObject;
        public UILabel StageNameValueLabel;
        public UILabel LastRecordValueLabel;
        public UILabel[] PhasePassValueLabel;
        public SimpleIconCardHandle[] RewardItemCardHandle;
        public string[] RewardItemCardTipTitle;
        public string[] RewardItemCardTips;
        public GameObject ResetRecordGameObject;
        public GameObject ChallengeGameObject;
        public int StageIndex;
    }


}
