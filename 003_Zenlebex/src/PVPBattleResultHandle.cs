/*
 * Builds and shows the end-of-match panel for a PvP battle. OpenPVPBattleResultUI records win or
 * loss, sets the medal sprite and message, the elapsed battle time, the rating before and after,
 * and the winning streak, then asks PVPInGameUIManager to make the panel visible through a
 * zero-second coroutine. Static captions are localized once in Start, which also hooks the confirm
 * button that OnDestroy unhooks. Elapsed time depends on the countdown timer owned by
 * PVPBattleTopInfoHandle, so that timer must exist when the result opens.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;

public class PVPBattleResultHandle : MonoBehaviour
{
    public UILabel PVPTitleLabel;

    public UISprite MedalSrpite;
    public UILabel MedalContentSuccessLabel;
    public UILabel MedalContentFailLabel;

    public UILabel ResultTitleLabel;
    public UILabel PassTimeLabel;
    public UILabel PassTimeValueLabel;
    public UILabel RankPointLabel;
    public UILabel OldRankPointValueLabel;
    public UILabel NewRankPointValueLabel;
    public UILabel WinStackTitleLabel;
    public UILabel WinStackValueLabel;
    public UILabel WinStackSecondTitleLabel;

    public UIButtonHandle ConfirmButttonHandle;
    public UILabel ConfirmButtonLabel;

    public enum PVPResult
    {
        Win,
        Lose,
    }

    /// <summary>
    /// Holds Win, the enum's first member, until OpenPVPBattleResultUI sets it.
    /// </summary>
    private PVPResult _battleResult;
    #region Sigleton
    private static PVPBattleResultHandle _instance;
    public static PVPBattleResultHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PVPBattleResultHandle)) as PVPBattleResultHandle;
            }

            return _instance;
        }
    }
    #endregion

	#region Function
	/// <summary>
	/// data must not be null: it supplies the new rating and the streak, while the old rating comes
	/// from the local player's data held by UICommon.
	/// </summary>
	public void OpenPVPBattleResultUI(bool isWin, PvPInfoData data)
    {
        if (isWin)
            _battleResult = PVPResult.Win;
        else
            _battleResult = PVPResult.Lose;

        MedalDisplay();
        SetPassTime();
        SetRankPoint(UICommon.Instance.LocalPlayerPVPInfoData.Rating, data.Rating);
        SetWinStack(data.CountWinngStreak);

        // Even with zero delay the panel turns visible inside a coroutine after its first yield,
        // so only after this method has returned.
        PVPInGameUIManager.Instance.DeleyPVPResultPanelVisible(0f);
    }

    public void HidePVPBattleResultUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVPBattleResult, false);
    }

    #endregion

	#region MonoBehavior

	void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        PVPTitleLabel.text = UIUtil.GetUILocalizeMsg(3137u);
        MedalContentSuccessLabel.text = UIUtil.GetUILocalizeMsg(3138u);
        MedalContentFailLabel.text = UIUtil.GetUILocalizeMsg(3139u);
        ResultTitleLabel.text = UIUtil.GetUILocalizeMsg(3140u);
        PassTimeLabel.text = UIUtil.GetUILocalizeMsg(3141u);
        RankPointLabel.text = UIUtil.GetUILocalizeMsg(3142u);
        WinStackTitleLabel.text = UIUtil.GetUILocalizeMsg(3143u);
        WinStackSecondTitleLabel.text = UIUtil.GetUILocalizeMsg(3144u);
        ConfirmButtonLabel.text = UIUtil.GetUILocalizeMsg(9965u);
        
        // Added in Start and removed in OnDestroy so the listener lives only as long as this
        // component.
        UIEventListener.Get(ConfirmButttonHandle.gameObject).onClick += ConfirmButttonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(ConfirmButttonHandle.gameObject).onClick -= ConfirmButttonOnClick;
    }

    void Update()
    {
        
    }

    #endregion

    #region Private Function


    /// <summary>
    /// Formats whole seconds as mm:ss, wrapping minutes at 60: 125 gives 02:05, and 3725 also gives
    /// 02:05.
    /// </summary>
    private string TimeFormat(int t)
    {
        int sec = t % 60;
        int min = (t / 60) % 60;
        string time = min.ToString("00") + ":" + sec.ToString("00");
        return time;
    }

    /// <summary>
    /// Both ratings are shown as given; no difference is computed here.
    /// </summary>
    private void SetRankPoint(ulong oldRating, ulong newRating)
    {
        OldRankPointValueLabel.text = oldRating.ToString();
        NewRankPointValueLabel.text = newRating.ToString();        
    }

    private void SetWinStack(uint numOfWinngStack)
    {
        WinStackValueLabel.text = numOfWinngStack.ToString();
    }

    private void SetPassTime()
    {
        // Elapsed time is the configured battle length minus the countdown's current value; with
        // 180 and 45.7 left, 134.3 is truncated to 134 and shown as 02:14.
        float passTime = UICommon.Instance.PVPBattleDefaultTimeInSeconds - PVPBattleTopInfoHandle.Instance.Timer.CurrentTime;
        PassTimeValueLabel.text = TimeFormat((int)passTime);
    }

    private void MedalDisplay()
    {
        // Swaps the medal sprite and which of the two messages is active, so one message shows at
        // a time.
        if (_battleResult == PVPResult.Win)
        {
            MedalSrpite.spriteName = UICommon.Instance.MedalSuccessSprite;
            MedalContentSuccessLabel.gameObject.SetActive(true);
            MedalContentFailLabel.gameObject.SetActive(false);
        }
        else
        {
            MedalSrpite.spriteName = UICommon.Instance.MedalFailSprite;
            MedalContentSuccessLabel.gameObject.SetActive(false);
            MedalContentFailLabel.gameObject.SetActive(true);
        }
    }

    private void ConfirmButttonOnClick(GameObject gameObject)
    {
        // Both outcomes end the PvP session the same way.
        if (_battleResult == PVPResult.Win)
            StageManager.EndPVP();
        else
            StageManager.EndPVP();
    }
    #endregion
}
