/*
 * Fills and shows the end-of-run result panel for infinite challenge and world boss. Start
 * localizes the fixed labels and places the two value labels for the current mode. The challenge
 * overload shows time and reached wave at once. The world boss overload records the current
 * rating, requests the player info for the current round, and shows the panel only in the
 * callback, where it also resets the world boss timers. The confirm button restores time and
 * returns to the lobby with the matching lobby panel queued.
 */
using System;
using UnityEngine;
using Zenlebex.Sqs.Common;

public class InfiniteChallengeResultHandle : MonoBehaviour
{
    /// <summary>
    /// Enabled each time the panel is shown.
    /// </summary>
    public TweenScale BackgroundScale;
    public UILabel PanelTitle;
    public UILabel InfoTitle;

    public UILabel BattleTimeTitle;
    public UILabel BattleTimeValueLabel;

    public UILabel ThisResultTitle;
    public UILabel ThisResultValueTitle1;
    public UILabel ThisResultValueTitle2;
    public UILabel ThisChallengeRoundValueLabel;

    public UILabel LastResultTitle;
    public UILabel LastResultValueTitle1;
    public UILabel LastResultValueTitle2;
    public UILabel LastChallengeRoundValueLabel;

    public GameObject ConfirmButtonGameObject;
    public UILabel ConfirmButtonTitle;

    /// <summary>
    /// Position and size of the two value labels, one set for challenge and one for world boss,
    /// chosen in Start; the Vector2 sizes are cast to int.
    /// </summary>
    public Vector3 ICThisRoundValueLabelPosition;
    public Vector3 ICLastRoundValueLabelPosition;
    public Vector2 ICRoundValueDimensions;
    public Vector3 WBThisRoundValueLabelPosition;
    public Vector3 WBLastRoundValueLabelPosition;
    public Vector2 WBRoundValueDimensions;

    /// <summary>
    /// Rating before the world boss request; the callback subtracts it to show the gain.
    /// </summary>
    private int _lastRating = 0;

    private static InfiniteChallengeResultHandle _instance;

    public static InfiniteChallengeResultHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (InfiniteChallengeResultHandle)FindObjectOfType(typeof(InfiniteChallengeResultHandle));
            }
            return _instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(ConfirmButtonGameObject).onClick += ConfirmButtonOnClick;

        // World boss mode clears the value subtitles and uses the WB layout. Every other mode uses
        // the challenge layout, and PVP gets its own panel title.
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss)
        {
            PanelTitle.text = UIUtil.GetUILocalizeMsg(3203);
            
            InfoTitle.text = UIUtil.GetUILocalizeMsg(3214);

            BattleTimeTitle.text = UIUtil.GetUILocalizeMsg(3215);

            ThisResultTitle.text = UIUtil.GetUILocalizeMsg(3216);
            ThisResultValueTitle1.text = string.Empty;
            ThisResultValueTitle2.text = string.Empty;

            LastResultTitle.text = UIUtil.GetUILocalizeMsg(3217);
            LastResultValueTitle1.text = string.Empty;
            LastResultValueTitle2.text = string.Empty;

            ThisChallengeRoundValueLabel.transform.localPosition = WBThisRoundValueLabelPosition;
            ThisChallengeRoundValueLabel.SetDimensions((int)WBRoundValueDimensions.x, (int)WBRoundValueDimensions.y);
            LastChallengeRoundValueLabel.transform.localPosition = WBLastRoundValueLabelPosition;
            LastChallengeRoundValueLabel.SetDimensions((int)WBRoundValueDimensions.x, (int)WBRoundValueDimensions.y);
        }
        else
        {
            if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.PVP)
            {
                PanelTitle.text = UIUtil.GetUILocalizeMsg(3310);
            }
            else
            {
                PanelTitle.text = UIUtil.GetUILocalizeMsg(3317);
            }
            InfoTitle.text = UIUtil.GetUILocalizeMsg(3311);

            BattleTimeTitle.text = UIUtil.GetUILocalizeMsg(3312);

            ThisResultTitle.text = UIUtil.GetUILocalizeMsg(3313);
            ThisResultValueTitle1.text = UIUtil.GetUILocalizeMsg(3315);
            ThisResultValueTitle2.text = UIUtil.GetUILocalizeMsg(3316);

            LastResultTitle.text = UIUtil.GetUILocalizeMsg(3314);
            LastResultValueTitle1.text = UIUtil.GetUILocalizeMsg(3315);
            LastResultValueTitle2.text = UIUtil.GetUILocalizeMsg(3316);

            ThisChallengeRoundValueLabel.transform.localPosition = ICThisRoundValueLabelPosition;
            ThisChallengeRoundValueLabel.SetDimensions((int)ICRoundValueDimensions.x, (int)ICRoundValueDimensions.y);
            LastChallengeRoundValueLabel.transform.localPosition = ICLastRoundValueLabelPosition;
            LastChallengeRoundValueLabel.SetDimensions((int)ICRoundValueDimensions.x, (int)ICRoundValueDimensions.y);
        }
    }

    void OnDestroy()
    {
        UIEventListener.Get(ConfirmButtonGameObject).onClick -= ConfirmButtonOnClick;
    }

    private void ConfirmButtonOnClick(GameObject gameObject)
    {
        // Restores normal time speed before returning to the lobby.
        Time.timeScale = 1f;

        if (GameNetwork.ConnectionStatus != GameNetwork.ConnectStatus.WordBoss)
        {
            // Tells the lobby which panel to open on return: challenge stage select in every mode
            // except world boss.
            UICommon.Instance.ReturnLobbyWillOpenUI = UIManager.UIPanelType.Lobby_ICStageSelect;
        }
        else
        {
            UICommon.Instance.ReturnLobbyWillOpenUI = UIManager.UIPanelType.Lobby_WorldBoss;
        }

        GameNetwork.BackToLobby();
    }

    /// <summary>
    /// Each timer is reset only if it exists.
    /// </summary>
    private void CleanUpTimer()
    {
        if (StageManager.Instance.WorldBossTimer != null)
        {
            StageManager.Instance.WorldBossTimer.ResetTimer();
        }
        if (StageManager.Instance.WorldBossFightingTimer != null)
        {
            StageManager.Instance.WorldBossFightingTimer.ResetTimer();
        }
    }

    /// <summary>
    /// Formats seconds as mm:ss and drops whole hours: 3725 gives 5 seconds and 62 % 60 = 2
    /// minutes, so "02:05".
    /// </summary>
    private string TimeFormat(int t)
    {
        int secondTemp = t % 60;
        int minuteTemp = (t / 60) % 60;
        string timeText = minuteTemp.ToString("00") + ":" + secondTemp.ToString("00");
        return timeText;
    }

    /// <summary>
    /// Callback of the world boss info request. The last-result label shows the new total rating
    /// and the this-result label shows the gain, e.g. 1200 before and 1350 now shows 1350 and 150.
    /// </summary>
    private void OnReceiveWBPlayerInfo()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICResult, true);
        LastChallengeRoundValueLabel.text = WorldBossManager.CurrentWBPlayerInfoData.Rating.ToString();
        ThisChallengeRoundValueLabel.text = (WorldBossManager.CurrentWBPlayerInfoData.Rating - _lastRating).ToString();
        BackgroundScale.enabled = true;

        CleanUpTimer();
    }

    /// <summary>
    /// Challenge result: time is shown as hh:mm:ss from the TimeSpan parts, e.g. 1 h 2 min 5 s
    /// gives "01:02:05", and Hours leaves out whole days. The last-result value comes from
    /// UICommon's NowChallengeLevelLastWave.
    /// </summary>
    public void OpenInfiniteChallengeResultUI(TimeSpan passTime, int endWave)
    {
        BattleTimeValueLabel.text = passTime.Hours.ToString("D2") + ":" + passTime.Minutes.ToString("D2") + ":" + passTime.Seconds.ToString("D2");

        ThisChallengeRoundValueLabel.text = endWave.ToString();
        LastChallengeRoundValueLabel.text = UICommon.Instance.NowChallengeLevelLastWave.ToString();
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICResult, true);
        BackgroundScale.enabled = true;
    }

    /// <summary>
    /// World boss result: _lastRating is stored before the request so the callback can compute the
    /// gain. The panel stays hidden until the callback runs.
    /// </summary>
    public void OpenInfiniteChallengeResultUI()
    {
        _lastRating = WorldBossManager.CurrentWBPlayerInfoData.Rating;
        WorldBossManager.GetSpecifyWaveWBPlayerInfo(WorldBossManager.CurrentWBInfoData.RoundID, OnReceiveWBPlayerInfo);
        
        // Fighting time is truncated to whole seconds and shown as mm:ss.
        BattleTimeValueLabel.text = TimeFormat((int)StageManager.Instance.WorldBossFightingTimer.CurrentTime);
    }
}
