/*
 * Drives a ranking board panel that serves both PvP and world-boss rankings with the same list
 * view and buttons. Opening either mode records the previous UI, sets up the sort components and
 * titles, then calls CheckRankButton. CheckRankButton fires the self-rank or top-rank static
 * callback, so outside code can fetch rows and pass them back through SetPVPRankData or
 * SetWorldBossRankData. Sort-type clicks swap which sort component is enabled and go through the
 * same fetch path. Season winner labels are filled from a server reply requested once in Start.
 */
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankBoardHandle : MonoBehaviour
{
    #region Delegate
    public delegate void SelfRankButtonOnClickDelegate();
    public delegate void TopRankButtonOnClickDelegate();
    public delegate void SetRankInfoDelegate(RankInfoObjectHandle infoObject, PvPInfoData infoData);
    public delegate void SetWBRankInfoDelegate(RankInfoObjectHandle infoObject, WBPlayerInfoData infoData);
    #endregion

    #region Const Variable
    public static int UpdateTimeLimitInSeconds = 30;
    #endregion

    #region Static Variable
    /// <summary>
    /// These static callbacks are shared by every board and outlive any instance. Outside code
    /// assigns them; this class only invokes them and does nothing while they are null.
    /// </summary>
    public static SelfRankButtonOnClickDelegate SelfRankButtonOnClickCallBack;
    public static TopRankButtonOnClickDelegate TopRankButtonOnClickCallBack;
    /// <summary>
    /// While this is null, SetPVPRankData drops the incoming PvP rows.
    /// </summary>
    public static SetRankInfoDelegate SetCustomizeData; //給父類啟動賦值用，以此來控制遊戲邏輯
    /// <summary>
    /// While this is null, SetWorldBossRankData drops the incoming rows.
    /// </summary>
    public static SetWBRankInfoDelegate SetWorldBossCustomizeData;
    #endregion

    #region Public Variable
    public TweenScale Background;
    public TweenAlpha MainInfo;
    public UILabel BoardTitle;
    public BoxCollider SortMainButtonCollider;
    public UILabel SortMainButtonTitle;

    public RankScoreSortType PVPScoreTypeButton;
    public RankBattlePointSortType BattlePointTypeButton;
    public RankWinRoundSortType WinRoundTypeButton;
    public RankPlayRoundSortType PlayRoundTypeButton;
    public RankWorldBossSortType WorldBossType;
    public UIPanel RankListScrollView;
    public UILoopScrollView LoopSV;
    public RankInfoObjectHandle BaseRankInfoObjectHandle;
    public GameObject SelfRankButton;
    public GameObject TopRankButton;
    public UILabel LatestTopName;
    public UILabel ConsecutiveTopName;
    public UILabel ConsecutiveTopCountValue;
    public GameObject CloseButton;
    public TweenAlpha SortTypeAlpha;
    public TweenPosition SortTypePosition;

    #endregion

    #region Private Variable
    /// <summary>
    /// Holds the last sort button a click handler accepted, so repeated clicks on the active sort
    /// do nothing. OnDisable clears it, so the first sort click after reopening always goes
    /// through.
    /// </summary>
    private GameObject _sortTypeButtonObejct;
    /// <summary>
    /// Records whether self-rank or top-rank was pressed last, so CheckRankButton can repeat that
    /// choice after a mode or sort change. Null leads to the top-rank path.
    /// </summary>
    private GameObject _rankButtonObject;
    private int _rankNumber = 50;
    #endregion

    #region Property
    private static RankBoardHandle _instance = null;
    /// <summary>
    /// Returns the cached instance, falling back to a scene search before Awake has run. The result
    /// is null when no board is found.
    /// </summary>
    public static RankBoardHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(RankBoardHandle)) as RankBoardHandle;
            }
            return _instance;
        }
    }

    private UIManager.SystemUIType _lastUI;

    public UIManager.SystemUIType LastUI
    {
        get { return _lastUI; }
        private set { _lastUI = value; }
    }

    public bool IsWorldBoss { get; set; }
    #endregion
    #region Public Method
    public void OpenPVPRankBoardUI()
    {
        // Taken at each open; LastUI keeps it until the next open call.
        LastUI = UIManager.Instance.LastUI;
        PVPScoreTypeButton.enabled = true;
        SortMainButtonCollider.enabled = true;
        BoardTitle.text = UIUtil.GetUILocalizeMsg(3401);
        SortMainButtonTitle.text = UIUtil.GetUILocalizeMsg(9901);
        // IsWorldBoss is set only after this call, so a self or top callback fired from inside
        // CheckRankButton still sees the mode of the previous open.
        CheckRankButton();
        IsWorldBoss = false;
    }

    public void OpenWorldBossRankBoardUI()
    {
        LastUI = UIManager.Instance.LastUI;
        WorldBossType.enabled = true;
        // World-boss mode disables the PvP score sort and the main sort button's collider, so the
        // sort menu cannot be opened and only the world-boss sort component is enabled.
        PVPScoreTypeButton.enabled = false;
        SortMainButtonCollider.enabled = false;
        BoardTitle.text = UIUtil.GetUILocalizeMsg(9950);
        SortMainButtonTitle.text = UIUtil.GetUILocalizeMsg(3414);
        CheckRankButton();
        IsWorldBoss = true;
    }

    public void SetPVPRankData(List<PvPInfoData> rankDataList)
    {
        if (SetCustomizeData != null)
        {
            // The list is copied into a non-generic ArrayList for the loop scroll view; a null
            // list throws ArgumentNullException here.
            LoopSV.SetDatas(new ArrayList(rankDataList));
        }
    }

    public void SetWorldBossRankData(List<WBPlayerInfoData> rankDataList)
    {
        if (SetWorldBossCustomizeData != null)
        {
            LoopSV.SetDatas(new ArrayList(rankDataList));
        }
    }

    public void SetView(int selfRankIndex)
    {
        // The index refers to a row in the list most recently passed to SetDatas.
        LoopSV.JumpToTarget(selfRankIndex);
    }
    #endregion
    #region Unity Callback
    void Awake()
    {
        // Once the board has woken, Instance no longer needs the scene search.
        _instance = this;
        LatestTopName.text = string.Empty;
        ConsecutiveTopName.text = string.Empty;
        ConsecutiveTopCountValue.text = string.Empty;
        BaseRankInfoObjectHandle.gameObject.SetActive(false);
    }

    void Start()
    {
        RankListScrollView.depth = 70;

        UIEventListener.Get(PVPScoreTypeButton.gameObject).onClick += ScoreTypeButtonOnClick;
        UIEventListener.Get(BattlePointTypeButton.gameObject).onClick += BattlePointTypeButtonOnClick;
        UIEventListener.Get(WinRoundTypeButton.gameObject).onClick += WinRoundTypeButtonOnClick;
        UIEventListener.Get(PlayRoundTypeButton.gameObject).onClick += PlayRoundTypeButtonOnClick;

        UIEventListener.Get(SelfRankButton).onClick += SelfRankButtonOnClick;
        UIEventListener.Get(TopRankButton).onClick += TopRankButtonOnClick;
        UIEventListener.Get(CloseButton).onClick += CloseButtonOnClick;

        // The handler is attached before the request goes out. Start runs once per object
        // lifetime, so season info is fetched once and not on every open.
        Server.Agent.OnResPvPSeasonInfo += RecieveSeasonInfo;
        Server.Agent.ReqPvPSeasonInfo();
        // On this first call _rankButtonObject is still null, so the top-rank callback fires.
        CheckRankButton();
    }

    void OnEnable()
    {
        // reset the tween callback of the background
        Background.enabled = true;
        Background.PlayForward();
    }

    void Update()
    {
    }

    void OnDisable()
    {
        Background.ResetToBeginning();
        MainInfo.ResetToBeginning();
        // Sort menu tweens are reversed so the menu starts collapsed next time. Every sort
        // component is disabled here, and each Open method re-enables the one it needs.
        SortTypeAlpha.PlayReverse();
        SortTypePosition.PlayReverse();
        BattlePointTypeButton.enabled = false;
        WinRoundTypeButton.enabled = false;
        PlayRoundTypeButton.enabled = false;
        PVPScoreTypeButton.enabled = false;
        WorldBossType.enabled = false;
        _sortTypeButtonObejct = null;
    }

    void OnDestroy()
    {
        // Mirrors the subscriptions made in Start; the server agent event would otherwise keep
        // referencing this destroyed component.
        UIEventListener.Get(PVPScoreTypeButton.gameObject).onClick -= ScoreTypeButtonOnClick;
        UIEventListener.Get(BattlePointTypeButton.gameObject).onClick -= BattlePointTypeButtonOnClick;
        UIEventListener.Get(WinRoundTypeButton.gameObject).onClick -= WinRoundTypeButtonOnClick;
        UIEventListener.Get(PlayRoundTypeButton.gameObject).onClick -= PlayRoundTypeButtonOnClick;

        UIEventListener.Get(SelfRankButton).onClick -= SelfRankButtonOnClick;
        UIEventListener.Get(TopRankButton).onClick -= TopRankButtonOnClick;
        UIEventListener.Get(CloseButton).onClick -= CloseButtonOnClick;
        Server.Agent.OnResPvPSeasonInfo -= RecieveSeasonInfo;
    }
    #endregion

    #region Private Method

    private void ScoreTypeButtonOnClick(GameObject gameObject)
    {
        // A click on the already active sort is ignored. Otherwise exactly one of the four PvP
        // sort components ends up enabled, the title follows it, and CheckRankButton fetches again
        // with the same self or top choice.
        if (gameObject != _sortTypeButtonObejct)
        {
            _sortTypeButtonObejct = gameObject;

            BattlePointTypeButton.enabled = false;
            WinRoundTypeButton.enabled = false;
            PlayRoundTypeButton.enabled = false;
            PVPScoreTypeButton.enabled = true;
            SortMainButtonTitle.text = UIUtil.GetUILocalizeMsg(9901);

            CheckRankButton();
        }
    }

    private void BattlePointTypeButtonOnClick(GameObject gameObject)
    {
        if (gameObject != _sortTypeButtonObejct)
        {
            _sortTypeButtonObejct = gameObject;

            PVPScoreTypeButton.enabled = false;
            WinRoundTypeButton.enabled = false;
            PlayRoundTypeButton.enabled = false;
            BattlePointTypeButton.enabled = true;
            SortMainButtonTitle.text = UIUtil.GetUILocalizeMsg(3415);
            CheckRankButton();
        }
    }

    private void WinRoundTypeButtonOnClick(GameObject gameObject)
    {
        if (gameObject != _sortTypeButtonObejct)
        {
            _sortTypeButtonObejct = gameObject;

            PVPScoreTypeButton.enabled = false;
            BattlePointTypeButton.enabled = false;
            PlayRoundTypeButton.enabled = false;
            WinRoundTypeButton.enabled = true;
            SortMainButtonTitle.text = UIUtil.GetUILocalizeMsg(3416);
            CheckRankButton();
        }
    }

    private void PlayRoundTypeButtonOnClick(GameObject gameObject)
    {
        if (gameObject != _sortTypeButtonObejct)
        {
            _sortTypeButtonObejct = gameObject;

            PVPScoreTypeButton.enabled = false;
            BattlePointTypeButton.enabled = false;
            WinRoundTypeButton.enabled = false;
            PlayRoundTypeButton.enabled = true;
            SortMainButtonTitle.text = UIUtil.GetUILocalizeMsg(3417);
            CheckRankButton();
        }
    }

    private void SelfRankButtonOnClick(GameObject gameObject)
    {
        // Recorded so later mode or sort changes repeat the self-rank view.
        _rankButtonObject = gameObject;
        if (SelfRankButtonOnClickCallBack != null)
        {
            SelfRankButtonOnClickCallBack();
        }
    }

    private void TopRankButtonOnClick(GameObject gameObject)
    {
        _rankButtonObject = gameObject;
        if (TopRankButtonOnClickCallBack != null)
        {
            TopRankButtonOnClickCallBack();
        }
    }

    private void CloseButtonOnClick(GameObject gameObject)
    {
        UIManager.Instance.CloseCurrentUI();
    }

    private void RecieveSeasonInfo(SeasonWinnerData prevSeasonWinner, uint bestStreakWinTimes, string bestStreakWinnerName)
    {
        // The labels stay empty, as Awake left them, until this reply arrives.
        LatestTopName.text = prevSeasonWinner.NickName;
        ConsecutiveTopName.text = bestStreakWinnerName;
        ConsecutiveTopCountValue.text = bestStreakWinTimes.ToString();
    }

    private void CheckRankButton()
    {
        // The field is cleared before the click handler runs, and the handler sets it again. Any
        // value other than SelfRankButton, including null, falls through to the top-rank view.
        // Example: after tapping self-rank and then switching to the battle point sort, this
        // branch fires SelfRankButtonOnClickCallBack again.
        if (_rankButtonObject == SelfRankButton)
        {
            _rankButtonObject = null;
            SelfRankButtonOnClick(SelfRankButton);
        }
        else
        {
            _rankButtonObject = null;
            TopRankButtonOnClick(TopRankButton);
        }
    }

    #endregion
}
