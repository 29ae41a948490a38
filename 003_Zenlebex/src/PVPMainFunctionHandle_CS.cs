/*
 * Runs the lobby PvP main panel. It shows the local player's rank, rating, battle points, wins,
 * remaining challenge count and defence team cards, and lists three opponents. Button clicks are
 * routed to other panels or to server requests. Data comes in through server callbacks:
 * OpenPVPMainFunctionUI refreshes the bound team index, then ReqSelfInfoData loads the player's
 * own info and may start an opponent search. ReceiveOpponentData and RecieveOpponentCharData then
 * fill UICommon.Instance.OpponentPVPDataArr and the opponent widgets. Player and opponent data
 * live in UICommon.Instance, not in this panel. Start creates both timers and subscribes the
 * listeners that OnDestroy removes, and per-frame checks run through UIManager.UpdateEvent.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using System;
using UnityEngine;

public partial class PVPMainFunctionHandle:MonoBehaviour
{
    #region Fields.

    /// <summary>
    /// Game-time units that must pass after an opponent list arrives before re-searching is allowed
    /// again. With 5, a list received at time 100 unlocks the button on the first update after 105.
    /// </summary>
    private const int _reSearchTimeLimit = 5;

    /// <summary>
    /// One name label per team slot, indexed in step with CharacterCardHandle. SetSelfPVPInfo
    /// writes both with the same index, so this array must be at least as long as the card array.
    /// </summary>
    public UILabel[] CharacterNameValueLabel = new UILabel[3];
    /// <summary>
    /// Horizontal drag delta that must be exceeded in either direction before the team switches.
    /// With 3, a delta.x of 3.5 or -3.5 switches and exactly 3 does not.
    /// </summary>
    public float TouchAreaRange = 3f;
    public bool showUI = false;

    private PvPInfoData _playerInfo;
    private CharInfoData[] _playerChars;
    private PvPInfoData _enemy1;
    private PvPInfoData _enemy2;
    private PvPInfoData _enemy3;
    // 倒數計時中
    private bool _isInChallengeCD;
    /// <summary>
    /// Challenge cool-down countdown. Start seeds it and SetSelfPVPInfo reseeds it from
    /// Server.Agent.PvPCDTime. Updating ends the cool-down once CurrentTime is at or below zero.
    /// </summary>
    private Timer ChallengeCDTimer;
    // 可重搜時間
    private bool _isInReSearchCD;
    /// <summary>
    /// Game time when the last opponent list arrived. ReceiveOpponentData sets it and Updating
    /// compares it against _reSearchTimeLimit.
    /// </summary>
    private float _latestReSearchTime;
    // 判斷是否使用挑戰券
    private bool _isUsePvPIncTimesTick;
    private bool _isUsePvPRestCDTimeTick;
    /// <summary>
    /// Drag lock, so only one team switch starts per cool-down. OnPvpBindPveTroopCDFinished clears
    /// it when _changePvpTeamTimer expires.
    /// </summary>
    private bool _inSettingPvPTroop;
    private float _changePvpTeamCD = 1f;
    private Timer _changePvpTeamTimer;
    /// <summary>
    /// Last whole second written to the countdown label, so TimeFormat rewrites the text only when
    /// the second changes.
    /// </summary>
    private int _cdTime;

    private static PVPMainFunctionHandle _instance;
    #endregion

    #region Property

    /// <summary>
    /// Resolves the panel lazily. It uses the cached reference first, then a scene search. If
    /// neither finds it, it asks UIManager to create the Lobby_PVPMainFunction panel and returns
    /// the result of a second search.
    /// </summary>
    public static PVPMainFunctionHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PVPMainFunctionHandle)) as PVPMainFunctionHandle;
            }

            if (_instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_PVPMainFunction);
                _instance = FindObjectOfType(typeof(PVPMainFunctionHandle)) as PVPMainFunctionHandle;
            }

            return _instance;
        }
    }

    /// <summary>
    /// Set to true by ConsumePVPIncTicket. Nothing in this class sets it back to false.
    /// </summary>
    public bool IsUsePvPIncTimesTick
    {
        get { return this._isUsePvPIncTimesTick; }
        set { this._isUsePvPIncTimesTick = value; }
    }

    /// <summary>
    /// Set to true by ConsumePVPResetCDTicket and likewise never cleared here.
    /// </summary>
    public bool IsUsePvPRestCDTimeTick
    {
        get { return this._isUsePvPRestCDTimeTick; }
        set { this._isUsePvPRestCDTimeTick = value; }
    }

    #endregion

    #region UGUI_Editor

    public UILabel RankValueLabel;
    public UILabel ScoreValueLabel;
    public UILabel BattlaPointValueLabel;
    public UILabel WinRoundValueLabel;
    public UILabel PredayJoinCountValueLabel;
    public GameObject RecoverJoinCountButtonGameObject;

    public GameObject EditTeamButtonGameObject;
    public GameObject TeamTouchArea;
    public SimpleCharacterCardHandle[] CharacterCardHandle = new SimpleCharacterCardHandle[3];

    public SimpleOpponentInfoHandle[] OpponentInfoHandle = new SimpleOpponentInfoHandle[3];
    public GameObject ReSearchButtonGameObject;
    public GameObject GrayPleaseWaitButtonGameObject;

    public GameObject RankBillboardButtonGameObject;
    public GameObject BattleRecordButtonGameObject;
    public GameObject RankRewardButtonGameObject;
    public UILabel ReChallengeCountDownValueLabel;
    public GameObject ResetButtonGameObject;

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Caches this component as the singleton before Start, so Instance finds it without a scene
    /// search while the panel is being created.
    /// </summary>
    private void Awake()
    {
        PVPMainFunctionHandle._instance = this;
    }

    private void Start()
    {
        // Seeds the countdown with the server's remaining cool-down in seconds. _isInChallengeCD
        // stays false until SetSelfPVPInfo, so Updating ignores the timer until then.
        this.ChallengeCDTimer = new Timer(Timer.TimerType.Reciprocal, (float)Server.Agent.PvPCDTime.TotalSeconds);

        // 重新綁隊timer
        this._changePvpTeamTimer = new Timer(Timer.TimerType.Reciprocal, _changePvpTeamCD, this.OnPvpBindPveTroopCDFinished);

        UIEventListener.Get(TeamTouchArea).onDrag += TeamTouchAreaOnDrag;
        UIEventListener.Get(RecoverJoinCountButtonGameObject).onClick += RecoverJoinCountButtonOnClick;

        UIEventListener.Get(EditTeamButtonGameObject).onClick += EditTeamButtonOnClick;

        // All opponent widgets share the same two click handlers, which work out the clicked slot
        // by comparing the sender with each widget's GameObject.
        for (int i = 0; i < OpponentInfoHandle.Length; i++)
        {
            UIEventListener.Get(OpponentInfoHandle[i].PhotoSpriteGameObject).onClick += OpponentPhotoSpriteOnClick;

            UIEventListener.Get(OpponentInfoHandle[i].ChallengeButtonGameObject).onClick += ChallengeButtonOnClick;
        }

        UIEventListener.Get(ReSearchButtonGameObject).onClick += ReSearchButtonOnClick;
        UIEventListener.Get(RankBillboardButtonGameObject).onClick += RankBillboardButtonOnClick;
        UIEventListener.Get(BattleRecordButtonGameObject).onClick += BattleRecordButtonOnClick;
        UIEventListener.Get(RankRewardButtonGameObject).onClick += RankRewardButtonOnClick;
        UIEventListener.Get(ResetButtonGameObject).onClick += ResetButtonOnClick;

        // Changes to the remaining count and to the cool-down both go to
        // AgentPropertyChangeHandler. OnDestroy must remove them with the same delegates.
        Server.Agent.AddPropertyChangeHandler((byte)LobbyAgent.Prop.PvPRemainCount, this.AgentPropertyChangeHandler);
        Server.Agent.AddPropertyChangeHandler((byte)LobbyAgent.Prop.PvPCDTime, this.AgentPropertyChangeHandler);

        // Opponent lists requested by ReqPvPOpponent arrive here. A change to the defence team
        // reloads the whole panel through PVPDefenceTroopInfoChanged.
        Server.Agent.OnResPvPOpponentCallback += ReceiveOpponentData;
        GameNetwork.LocalPlayer.OnPVPDefenceTroopInfoChanged += this.PVPDefenceTroopInfoChanged;

        ReChallengeCountDownValueLabel.text = "0";

        // When UICommon already holds opponents from an earlier visit, their character data is
        // requested again, so the widgets fill without a new search.
        if (UICommon.Instance.OpponentPVPDataArr != null)
        {
            RefreshOpponentPVPInfoData();
        }

        // The grey wait button stays up until Updating sees the re-search cool-down expire.
        GrayPleaseWaitButtonGameObject.SetActive(true);

        // Per-frame work is driven by UIManager.UpdateEvent instead of Update. OnDestroy
        // unsubscribes it so the event stops calling into a destroyed component.
        UIManager.UpdateEvent += this.Updating;
    }

    private void OnEnable()
    {

    }

    private void OnDestroy()
    {
        // Assigns null to the static mall callback outright, dropping whatever is stored there
        // rather than removing one handler.
        MallManager.OnRecBuyItemCallBack = null;
        UIEventListener.Get(TeamTouchArea).onDrag -= TeamTouchAreaOnDrag;
        UIEventListener.Get(RecoverJoinCountButtonGameObject).onClick -= RecoverJoinCountButtonOnClick;

        UIEventListener.Get(EditTeamButtonGameObject).onClick -= EditTeamButtonOnClick;

        for (int i = 0; i < OpponentInfoHandle.Length; i++)
        {
            UIEventListener.Get(OpponentInfoHandle[i].PhotoSpriteGameObject).onClick -= OpponentPhotoSpriteOnClick;

            UIEventListener.Get(OpponentInfoHandle[i].ChallengeButtonGameObject).onClick -= ChallengeButtonOnClick;
        }

        UIEventListener.Get(ReSearchButtonGameObject).onClick -= ReSearchButtonOnClick;
        UIEventListener.Get(RankBillboardButtonGameObject).onClick -= RankBillboardButtonOnClick;
        UIEventListener.Get(BattleRecordButtonGameObject).onClick -= BattleRecordButtonOnClick;
        UIEventListener.Get(RankRewardButtonGameObject).onClick -= RankRewardButtonOnClick;
        UIEventListener.Get(ResetButtonGameObject).onClick -= ResetButtonOnClick;

        Server.Agent.RemovePropertyChangeHandler((byte)LobbyAgent.Prop.PvPRemainCount, this.AgentPropertyChangeHandler);
        Server.Agent.RemovePropertyChangeHandler((byte)LobbyAgent.Prop.PvPCDTime, this.AgentPropertyChangeHandler);

        Server.Agent.OnResPvPOpponentCallback -= ReceiveOpponentData;
        GameNetwork.LocalPlayer.OnPVPDefenceTroopInfoChanged -= this.PVPDefenceTroopInfoChanged;

        UIManager.UpdateEvent -= this.Updating;
    }

    private void Updating(GameObject dispatcher)
    {
        // The update event fires whatever the panel's state, so all work here is skipped while the
        // panel's GameObject is inactive.
        if (gameObject.activeSelf)
        {
            // CD
            if (this._isInChallengeCD)
            {
                // At zero the cool-down flag drops and the challenge buttons reappear. TimeFormat
                // still runs this frame; a floored value such as -1 from -0.2 is ignored by it.
                if (this.ChallengeCDTimer.CurrentTime <= 0)
                {
                    this._isInChallengeCD = false;
                    RefreshChallengeButtonStatus();
                }

                TimeFormat(Mathf.FloorToInt(this.ChallengeCDTimer.CurrentTime));
            }
            // 可重新搜尋CD
            if (this._isInReSearchCD && this._latestReSearchTime + PVPMainFunctionHandle._reSearchTimeLimit < TimeService.CurrentGameTime)
            {
                // Example: with a list received at time 100, 100 + 5 < now holds from just after
                // 105. The active re-search button then replaces the grey one and the cool-down
                // ends.
                ReSearchButtonGameObject.SetActive(true);
                GrayPleaseWaitButtonGameObject.SetActive(false);
                this._isInReSearchCD = false;
            }
        }
    }

    #endregion

    #region Handler

    private void OnClick()
    {
    }
    //重置次數
    void RecoverJoinCountButtonOnClick(GameObject gameObject)
    {
        // Extra attempts are offered only while fewer than 5 remain, and a localized message shows
        // otherwise. With no ticket in stock the VIP mall purchase opens. With a ticket, a consume
        // prompt opens and its answer goes to ConsumePVPIncTicket.
        if (Server.Agent.PvPRemainCount < 5)
        {
            if (ItemManager.CheckItemCount(ItemAttributeData.PvPIncTimesTick) <= 0)
            {
                MallManager.BuyVIPItem(ItemMallAttributeData.PvPIncTimesTickMallID, () => 
                {
                });
            }
            else
            {
                // The prompt combines localized texts with the ticket's display name looked up in
                // the item attribute data.
                ConfirmWindowsHandle.ContentFormat confirmTip = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg((uint)9974),
                    UIUtil.GetUILocalizeMsg((uint)9961),
                    UIUtil.GetUILocalizeMsg((uint)9962),
                    UIUtil.GetUILocalizeMsg((uint)9973),
                    null, Zenlebex.Framework.BaseData<uint, ItemAttributeData>.Data[ItemAttributeData.PvPIncTimesTick].Name, null);

                ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType, confirmTip, this.ConsumePVPIncTicket);
            }
        }
        else
        {
            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(1426), null);
        }
    }

    /// <summary>
    /// Only a yes sets the ticket flag and sends ReqPvPAddPlayTime, but the window is hidden for
    /// either answer.
    /// </summary>
    private void ConsumePVPIncTicket(bool isUse)
    {
        if (isUse)
        {
            _isUsePvPIncTimesTick = true;
            Server.Agent.ReqPvPAddPlayTime(true);
        }

        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
    }

    /// <summary>
    /// On yes, closes the prompt and opens the shopping mall on the extra-attempt ticket. On no, it
    /// only closes the prompt.
    /// </summary>
    private void BuyPvPIncTimesTick(bool isBuy)
    {
        if (isBuy)
        {
            ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();

            UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
            ShoppingMallHandle.Instance.OpenShoppingMallUI(ItemAttributeData.PvPIncTimesTick);
        }
        else
        {
            ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
        }
    }

    /// <summary>
    /// Puts the lobby's upper function list into team-edit state before opening the PvP variant of
    /// the team editor.
    /// </summary>
    void EditTeamButtonOnClick(GameObject gameObject)
    {
        LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.TeamEdit);
        UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit, true);
        TeamEditHandle.Instance.OpenPVPTeamEditUI();
    }

    /// <summary>
    /// Writes the countdown as mm:ss and skips negative values and repeats of the last second. For
    /// example, 125 gives 02:05. 3600 gives 60:00, because minutes are never folded into hours.
    /// </summary>
    private void TimeFormat(int t)
    {
        if (t < 0)
        {
            return;
        }
        if (_cdTime==t)
        {
            return;
        }
        _cdTime = t;
        int remainSecond = 0;
        int remainMinute = 0;
        remainSecond = t % 60;
        remainMinute = t / 60;
        ReChallengeCountDownValueLabel.text = String.Format("{0:00}:{1:00}", remainMinute, remainSecond);
    }

    /// <summary>
    /// Opens the enemy info panel with the stored info and characters of the clicked slot. The
    /// widget index is used directly as the OpponentPVPDataArr index, so widget order must match
    /// the order set in ReceiveOpponentData.
    /// </summary>
    void OpponentPhotoSpriteOnClick(GameObject gameObject)
    {
        for (int i = 0; i < OpponentInfoHandle.Length; i++)
        {
            if (OpponentInfoHandle[i].PhotoSpriteGameObject == gameObject)
            {
                UIManager.Instance.OpenUI(UIManager.SystemUIType.PVPEnemyInfo, false);
                PVPEnemyInfoHandle.Instance.OpenPVPEnemyInfoUI(UICommon.Instance.OpponentPVPDataArr[i].OpponentPVPInfoData, UICommon.Instance.OpponentPVPDataArr[i].OpponentCharInfoDataArr);

                break;
            }
        }
    }

    void ChallengeButtonOnClick(GameObject gameObject)
    {
        // With no challenges left, a warning opens whose button only closes it. Otherwise the
        // clicked slot's MemberID is stored in UICommon and fresh info for that opponent is
        // requested.
        if (Server.Agent.PvPRemainCount <= 0)
        {
            ConfirmWindowsHandle.ContentFormat contentFormat = new ConfirmWindowsHandle.ContentFormat(null, UIUtil.GetUILocalizeMsg(3148), null, null, null, null, null);
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.WarningType, contentFormat, this.ConfirmWindowButtonCallBack);
        }
        else
        {
            for (int i = 0; i < OpponentInfoHandle.Length; i++)
            {
                if (OpponentInfoHandle[i].ChallengeButtonGameObject == gameObject)
                {
                    UICommon.Instance.OpponentMemberID = UICommon.Instance.OpponentPVPDataArr[i].OpponentPVPInfoData.MemberID;
                    // The prepare screen opens only when the reply arrives. Only opponentChar from
                    // the reply is used, and BeRankChallenge is cleared before the prepare UI
                    // opens.
                    Server.Agent.ReqPvPInfo(UICommon.Instance.OpponentPVPDataArr[i].OpponentPVPInfoData.MemberID, (pvpInfoData, opponentChar) =>
                    {
                        LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.PVPBattlePrepare);
                        UICommon.Instance.SetPVPEnemyPlayer(opponentChar);
                        PvPManager.Instance.BeRankChallenge = false;

                        UIManager.Instance.OpenUI(UIManager.SystemUIType.PVPBattlePrepare, true);
                        PVPBattlePrepareHandle.Instance.OpenPVPBattlePrepareUI();
                    });
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Ignored during the re-search cool-down. Otherwise the grey wait button covers the re-search
    /// button until ReceiveOpponentData starts a new cool-down and Updating ends it.
    /// </summary>
    void ReSearchButtonOnClick(GameObject gameObject)
    {
        if (_isInReSearchCD)
        {
            return;
        }
        ReSearchButtonGameObject.SetActive(false);
        GrayPleaseWaitButtonGameObject.SetActive(true);
        Server.Agent.ReqPvPOpponent();
    }

    void RankBillboardButtonOnClick(GameObject gameObject)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.RankBoard, false);
        RankBoardHandle.Instance.OpenPVPRankBoardUI();
    }

    void BattleRecordButtonOnClick(GameObject gameObject)
    {
        LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.PVPBattleRecord);
        UIManager.Instance.OpenUI(UIManager.SystemUIType.PVPBattleRecord, true);
        PVPBattleRecordHandle.Instance.OpenPVPBattleRecordUI(UICommon.Instance.LocalPlayerPVPInfoData, UICommon.Instance.LocalPlayerPVPPlayerCharacterArr);
    }

    void RankRewardButtonOnClick(GameObject gameObject)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.RewardList, false);
        RewardListHandle.Instance.OpenPvPRewardListUI();
    }

    /// <summary>
    /// Reset is offered only while the countdown still has time left. The ticket flow mirrors
    /// RecoverJoinCountButtonOnClick: it buys through the VIP mall when none is owned, or confirms
    /// through ConsumePVPResetCDTicket.
    /// </summary>
    void ResetButtonOnClick(GameObject gameObject)
    {
        if (this.ChallengeCDTimer.CurrentTime > 0)
        {
            if (ItemManager.CheckItemCount(ItemAttributeData.PvPRestCDTimeTick) <= 0)
            {
                MallManager.BuyVIPItem(ItemMallAttributeData.PvPRestCDTimeTickMallID, () =>
                {
                });
            }
            else
            {
                ConfirmWindowsHandle.ContentFormat confirmTip = new ConfirmWindowsHandle.ContentFormat(UIUtil.GetUILocalizeMsg(9974),
                            UIUtil.GetUILocalizeMsg(9963),
                            UIUtil.GetUILocalizeMsg(9964),
                            UIUtil.GetUILocalizeMsg(9973),
                            null, Zenlebex.Framework.BaseData<uint, ItemAttributeData>.Data[ItemAttributeData.PvPRestCDTimeTick].Name, null);

                ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType, confirmTip, this.ConsumePVPResetCDTicket);
            }
        }
        else
        {
            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(3149), null);
        }
    }

    /// <summary>
    /// A yes sends ReqPvPRestCDTime and sets the reset flag. Any answer closes the window.
    /// </summary>
    private void ConsumePVPResetCDTicket(bool isUse)
    {
        if (isUse)
        {
            Server.Agent.ReqPvPRestCDTime(true);
            _isUsePvPRestCDTimeTick = true;
        }

        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
    }

    /// <summary>
    /// Mall shortcut for the cool-down reset ticket, with the same yes/no handling as
    /// BuyPvPIncTimesTick.
    /// </summary>
    private void BuyPvPRestCDTimeTick(bool isBuy)
    {
        if (isBuy)
        {
            ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
            UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
            ShoppingMallHandle.Instance.OpenShoppingMallUI(ItemAttributeData.PvPRestCDTimeTick);
        }
        else
        {
            ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
        }
    }

    private void ConfirmWindowButtonCallBack(bool confirm)
    {
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
    }

    /// <summary>
    /// Last step of the chain started by OpenPVPMainFunctionUI's GameNetwork.InitRetry; it calls
    /// GameNetwork.DeInit. It then stores the data in UICommon, where BattleRecordButtonOnClick
    /// also reads it, and redraws the player's section.
    /// </summary>
    void ReceiveSelfPVPInfoData(PvPInfoData pvpInfoData, PlayerCharacter[] playerChars)
    {
        GameNetwork.DeInit();

        UICommon.Instance.LocalPlayerPVPInfoData = pvpInfoData;
        UICommon.Instance.LocalPlayerPVPPlayerCharacterArr = playerChars;
        SetSelfPVPInfo();
    }

    /// <summary>
    /// Each list starts the re-search cool-down at the current game time and creates the three-slot
    /// array on first use. It overwrites only the info of each slot, then requests character data
    /// for all slots. The previous character arrays stay in place until RecieveOpponentCharData
    /// replaces them.
    /// </summary>
    void ReceiveOpponentData(PvPInfoData enemy1, PvPInfoData enemy2, PvPInfoData enemy3)
    {
        _isInReSearchCD = true;
        _latestReSearchTime = TimeService.CurrentGameTime;

        if (UICommon.Instance.OpponentPVPDataArr == null)
        {
            UICommon.Instance.OpponentPVPDataArr = new UICommon.PVPOpponentInfoData[3];
        }

        UICommon.Instance.OpponentPVPDataArr[0].OpponentPVPInfoData = enemy1;
        UICommon.Instance.OpponentPVPDataArr[1].OpponentPVPInfoData = enemy2;
        UICommon.Instance.OpponentPVPDataArr[2].OpponentPVPInfoData = enemy3;

        RefreshOpponentPVPInfoData();
    }

    /// <summary>
    /// Matches a reply to a slot by MemberID, fills that widget with nickname, ranking and battle
    /// points, and stores the characters. A reply for a member no longer listed matches nothing and
    /// is dropped. With duplicate IDs, only the first slot is updated.
    /// </summary>
    void RecieveOpponentCharData(PvPInfoData pvpInfoData, CharInfoData[] charInfoDataArr)
    {
        if (UICommon.Instance.OpponentPVPDataArr == null)
        {
            return;
        }

        for (int i = 0; i < UICommon.Instance.OpponentPVPDataArr.Length; i++)
        {
            if (pvpInfoData.MemberID == UICommon.Instance.OpponentPVPDataArr[i].OpponentPVPInfoData.MemberID)
            {
                OpponentInfoHandle[i].SetData(UICommon.Instance.OpponentPVPDataArr[i].OpponentPVPInfoData.Nickname,
                    UICommon.Instance.OpponentPVPDataArr[i].OpponentPVPInfoData.Ranking,
                    UICommon.Instance.OpponentPVPDataArr[i].OpponentPVPInfoData.BattlePoint);
                UICommon.Instance.OpponentPVPDataArr[i].OpponentCharInfoDataArr = charInfoDataArr;
                break;
            }
        }
    }

    /// <summary>
    /// Writes the character into the first card slot whose stored character has the same
    /// CharacterID. A character not in LocalPlayerPVPPlayerCharacterArr changes nothing.
    /// </summary>
    private void SetSelfCharacterInfo(PlayerCharacter character)
    {
        for (int i = 0; i < UICommon.Instance.LocalPlayerPVPPlayerCharacterArr.Length; i++)
        {
            if ((UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[i] != null)
                && (character.CharacterID == UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[i].CharacterID))
            {
                CharacterCardHandle[i].SetSimpleCharacterCardData(character.CharactersAttribute);
                CharacterCardHandle[i].SetLevel(character.LV);
                CharacterNameValueLabel[i].text = character.Name;
                break;
            }
        }
    }

    /// <summary>
    /// A rightward drag asks for bound index minus one, and a leftward drag asks for plus one.
    /// _inSettingPvPTroop and the timer started with _changePvpTeamCD block further switches until
    /// OnPvpBindPveTroopCDFinished runs.
    /// </summary>
    private void TeamTouchAreaOnDrag(GameObject go, Vector2 delta)
    {
        if (delta.x > TouchAreaRange)
        {
            if (!_inSettingPvPTroop)
            {
                this._inSettingPvPTroop = true;
                this._changePvpTeamTimer.ResetTimer(Timer.TimerType.Reciprocal, _changePvpTeamCD, this.OnPvpBindPveTroopCDFinished);
                this._changePvpTeamTimer.StartTimer();
                // PvpBindPveIndex is read when the server callback runs, not at drag time, so the
                // step is taken from the refreshed value.
                PvPManager.GetBindPveIndexFromServer(() => PvPManager.SetPvpBindPveIndex(PvPManager.PvpBindPveIndex - 1, this.SetBindPveIndexCallback));
            }
        }
        else if (delta.x < -TouchAreaRange)
        {
            if (!_inSettingPvPTroop)
            {
                this._inSettingPvPTroop = true;
                this._changePvpTeamTimer.ResetTimer(Timer.TimerType.Reciprocal, _changePvpTeamCD, this.OnPvpBindPveTroopCDFinished);
                this._changePvpTeamTimer.StartTimer();
                PvPManager.GetBindPveIndexFromServer(() => PvPManager.SetPvpBindPveIndex(PvPManager.PvpBindPveIndex + 1, this.SetBindPveIndexCallback));
            }
        }
    }

    /// <summary>
    /// When SetPvpBindPveIndex reports back, the whole panel reloads so the cards show the newly
    /// bound team.
    /// </summary>
    private void SetBindPveIndexCallback()
    {
        this.OpenPVPMainFunctionUI();
    }

    /// <summary>
    /// Timer completion callback. The argument array is unused and only the drag lock is released.
    /// </summary>
    private void OnPvpBindPveTroopCDFinished(object[] objArray)
    {
        this._inSettingPvPTroop = false;
    }

    void ReFreshPredayJoinCountLabel()
    {
        PredayJoinCountValueLabel.text = Server.Agent.PvPRemainCount.ToString();
    }

    /// <summary>
    /// Every opponent's challenge button is hidden while the cool-down runs and shown otherwise.
    /// </summary>
    private void RefreshChallengeButtonStatus()
    {
        for (int i = 0; i < OpponentInfoHandle.Length; i++)
        {
            OpponentInfoHandle[i].SetChallengeButtonVisible(!this._isInChallengeCD);
        }
    }

    /// <summary>
    /// Slots with a null character or CharacterID 0 are emptied and the rest go through
    /// SetSelfCharacterInfo. Card slots beyond the character array are emptied too. For example,
    /// two characters with three cards leaves card 2 blank.
    /// </summary>
    private void SetSelfPVPInfo()
    {
        int i = 0;
        for (; i < UICommon.Instance.LocalPlayerPVPPlayerCharacterArr.Length; i++)
        {
            if ((UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[i] == null)
                || (UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[i].CharacterID == 0))
            {
                CharacterCardHandle[i].SetEmpty();
                CharacterNameValueLabel[i].text = string.Empty;
            }
            else
            {
                SetSelfCharacterInfo(UICommon.Instance.LocalPlayerPVPPlayerCharacterArr[i]);
            }
        }
        for (; i < CharacterCardHandle.Length; i++)
        {
            CharacterCardHandle[i].SetEmpty();
            CharacterNameValueLabel[i].text = string.Empty;
        }

        RankValueLabel.text = UICommon.Instance.LocalPlayerPVPInfoData.Ranking.ToString();
        ScoreValueLabel.text = UICommon.Instance.LocalPlayerPVPInfoData.Rating.ToString();
        BattlaPointValueLabel.text = UICommon.Instance.LocalPlayerPVPInfoData.BattlePoint.ToString();
        WinRoundValueLabel.text = UICommon.Instance.LocalPlayerPVPInfoData.CountWins.ToString();

        ReFreshPredayJoinCountLabel();

        // Restarts the countdown from the latest server value. A non-zero PvPCDTime turns the
        // cool-down on. Zero leaves the flag as it was, so a true flag is cleared by Updating once
        // the timer reads zero.
        ChallengeCDTimer.ResetTimer(Timer.TimerType.Reciprocal, (float)Server.Agent.PvPCDTime.TotalSeconds);
        if (Server.Agent.PvPCDTime.Ticks != 0)
        {
            _isInChallengeCD = true;
        }

        // refresh challenge button
        RefreshChallengeButtonStatus();
    }

    /// <summary>
    /// Requests info for every stored opponent, and each reply is handled by
    /// RecieveOpponentCharData. The array must already exist, as Start and ReceiveOpponentData
    /// ensure.
    /// </summary>
    private void RefreshOpponentPVPInfoData()
    {
        CommonLogger.Debug("[RefreshOpponentPVPInfoData]");
        for (int i = 0; i < UICommon.Instance.OpponentPVPDataArr.Length; i++)
        {
            Server.Agent.ReqPvPInfo(UICommon.Instance.OpponentPVPDataArr[i].OpponentPVPInfoData.MemberID, RecieveOpponentCharData);
        }
    }

    private void PVPDefenceTroopInfoChanged()
    {
        this.OpenPVPMainFunctionUI();
    }

    #endregion

    #region Public Method

    /// <summary>
    /// Full reload: refreshes the bound team index first, then retries GameNetwork initialization
    /// before requesting the player's own info.
    /// </summary>
    public void OpenPVPMainFunctionUI()
    {
        // 先綁隊再init
        PvPManager.GetBindPveIndexFromServer(() =>
        {
            GameNetwork.InitRetry(this.ReqSelfInfoData);
        });
    }

    // Req single player info data
    private void ReqSelfInfoData()
    {
        // Turns CharInfoData into PlayerCharacter objects, leaving null where CharID is 0 so
        // SetSelfPVPInfo empties that card. For example, CharIDs {12, 0, 7} give {character, null,
        // character}.
        Server.Agent.ReqPvPInfo(Server.Agent.MemberID, (pvpInfo, charInfos) =>
        {
            PlayerCharacter[] characters = new PlayerCharacter[charInfos.Length];
            for (var i = 0; i < charInfos.Length; ++i)
            {
                if (charInfos[i].CharID != 0)
                {
                    characters[i] = CharacterSystemManager.GetPlayerCharacter(Server.Agent.MemberID, charInfos[i].CharID);
                }
                else
                {
                    characters[i] = null;
                }
            }

            this.ReceiveSelfPVPInfoData(pvpInfo, characters);
        });

        // Runs without waiting for the info reply. A new opponent search starts unless the
        // re-search cool-down is active, so a reload within the limit keeps the current opponents.
        if (_isInReSearchCD)
        {
            return;
        }

        ReSearchButtonOnClick(ReSearchButtonGameObject);
    }

    #endregion
}
