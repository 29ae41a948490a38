/*
 * Drives the top bar of a PvP fight: both nicknames, the two member panels, and the battle
 * countdown. Start builds the countdown Timer with the configured length and StageManager's
 * timeout callback, and shows the full length. OpenPVPBattleTopUI shows the panel and opens both
 * member panels; StartFight enables the AI, starts the timer and turns on the per-frame clock. The
 * result panel later reads Timer.CurrentTime to work out elapsed time.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;

public class PVPBattleTopInfoHandle : MonoBehaviour
{

    //User card
    public UISprite SelfPhotoSprite;
    public UILabel SelfNameLabel;
    public PVPBattleSelfMemberInfoHandle SelfMemberInfoHandle;


    //Opponent user card
    public UISprite OpponentPhotoSprite;
    public UILabel OpponentNameLabel;
    public PVPBattleOpponentMemberInfoHandle OpponentMemberInfoHandle;
    
    //Battle Time Info
    public UILabel BattleTimeLabel;
    /// <summary>
    /// Reused buffer of fixed width five; digits live at indexes 0, 1, 3 and 4, and the colon at 2
    /// is not rewritten.
    /// </summary>
    private System.Text.StringBuilder _timerStr = new System.Text.StringBuilder("00:00");

    //Private 
    private PvPInfoData _localPlayerInfo;
    private PvPInfoData _OpponentPlayerInfo;

    private bool _isDisplayTime = false;
    /// <summary>
    /// Last whole-second value drawn; TimeFormat skips the digit writes while it is unchanged.
    /// </summary>
    private int _lastTime = 0;

    /// <summary>
    /// Created in Start, so StartFight and the result panel rely on Start having run.
    /// </summary>
    public Timer Timer;

    #region Sigleton
    private static PVPBattleTopInfoHandle _instance;
    public static PVPBattleTopInfoHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PVPBattleTopInfoHandle)) as PVPBattleTopInfoHandle;
            }

            return _instance;
        }
    }
    #endregion

    #region Function
    public void OpenPVPBattleTopUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleTopInfo, true);
        SetBatttleInfo();
    }
    
    public void HidePVPBattleUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleTopInfo, false);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleSelfMemberInfo, false);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleOpponentMemberInfo, false);
    }
    
    public void StartFight()
    {
        StageManager.Instance.EnablePVPPlayerAI();
        Timer.StartTimer();
        // Resetting to 0 forces the next nonzero reading to rewrite the digits.
        _lastTime = 0;
        _isDisplayTime = true;
    }
    
    void Start()
    {
        // global:: picks the Timer type rather than this field of the same name.
        Timer = new Timer(global::Timer.TimerType.Reciprocal, UICommon.Instance.PVPBattleDefaultTimeInSeconds, StageManager.Instance.OnPVPTimeOut);
        BattleTimeLabel.text = TimeFormat((int)UICommon.Instance.PVPBattleDefaultTimeInSeconds);
    }

    void Update()
    {
        if (_isDisplayTime)
        {
            // The cast truncates, so 59.9 seconds left is drawn as 00:59.
            BattleTimeLabel.text = TimeFormat((int)Timer.CurrentTime);
        }
    }

    /// <summary>
    /// Splits whole seconds into minutes and seconds, wrapping minutes at 60; 75 sets the digits to
    /// 0, 1, 1 and 5 for 01:15.
    /// </summary>
    private string TimeFormat(int t)
    {
        if (t != _lastTime)
        {
            _lastTime = t;
            int sec = t % 60;
            int min = (t / 60) % 60;
            // Adding a value from 0 to 9 to '0' gives that digit's character.
            SetDigit(0, (char)((min / 10) + '0'));
            SetDigit(1, (char)((min % 10) + '0'));
            SetDigit(3, (char)((sec / 10) + '0'));
            SetDigit(4, (char)((sec % 10) + '0'));
        }
        return _timerStr.ToString();
    }

    private void SetDigit(int index, char digit)
    {
        if (_timerStr[index] != digit)
        {
            _timerStr[index] = digit;
        }
    }
    #endregion

    #region Private Function
    private void SetBatttleInfo()
    {
        SetSelfInfo();
        SetOpponentInfo();
    }

    private void SetSelfInfo()
    {
        SelfNameLabel.text = UICommon.Instance.LocalPlayerPVPInfoData.Nickname;
        // Goes through each member handle's static Instance, not through the SelfMemberInfoHandle
        // and OpponentMemberInfoHandle fields.
        PVPBattleSelfMemberInfoHandle.Instance.OpenPVPBattleMemberUI(PVPBattleSelfMemberInfoHandle.MemberInfoMode.LocalPlayerMember); 
    }
    
    private void SetOpponentInfo()
    {
        OpponentNameLabel.text = UICommon.Instance.OpponentPlayerInfoData.Nickname;
        PVPBattleOpponentMemberInfoHandle.Instance.OpenPVPBattleMemberUI(PVPBattleOpponentMemberInfoHandle.MemberInfoMode.EnemyPlayerMember);
    }
    #endregion
}
