/*
 * Runs the battle HUD's top-right corner: the level title, the stage-point counter, a pause button
 * and a chat button. Start fills the title according to connection mode. The counter stays in step
 * through the local player's OnStagePointChanged event. Pausing stops Time.timeScale and asks for
 * confirmation; the answer either ends the session for the current mode or resumes time. The
 * instance that last ran Awake is exposed through Instance.
 */
using UnityEngine;
using Zenlebex.Framework.ProtocolContract;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;

public class InGameTopRightHandle : MonoBehaviour
{
    public GameObject PauseButtonGameObject;
    public GameObject MessageButtonGameObject;
    public UILabel LevelTitleLabel;
    public UILabel ObtainGoldLabel;

    private static InGameTopRightHandle _instance;
    public static InGameTopRightHandle Instance { get { return _instance; } }

    /// <summary>
    /// Localized message 3303 is the format string and levelName its argument; Start passes the
    /// current wave number in challenge mode.
    /// </summary>
    public void SetICLevelTitle(string levelName)
    {
        LevelTitleLabel.text = string.Format(UIUtil.GetUILocalizeMsg(3303), levelName);
    }

    private void Awake()
    {
        _instance = this;
        // The pause button is shown in every mode.
        PauseButtonGameObject.gameObject.SetActive(true);
    }

    private void Start()
    {
        GameNetwork.LocalPlayer.OnStagePointChanged += OnObtainGoldChanged;
        ObtainGoldLabel.text = GameNetwork.LocalPlayer.StagePoint.ToString();

        UIEventListener.Get(PauseButtonGameObject).onClick += PauseButtonOnClick;
        UIEventListener.Get(MessageButtonGameObject).onClick += MessageButtonOnClick;

        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.Challenge)
		{
            SetICLevelTitle(StageManager.Instance.CurrentWave.ToString());
        }
        else
        {
            // Outside challenge mode, the title shows level name and progress, right-aligned, when
            // level data exists and the mode is not world boss. Otherwise it shows a localized
            // label followed by StageManager's TotalAtkBossHPOfGame, left-aligned.
            LevelModeAttributeData data = BaseData<int, LevelModeAttributeData>.Data[StageManager.Instance.LevelID];
            if (data != null && GameNetwork.ConnectionStatus != GameNetwork.ConnectStatus.WordBoss)
            {
                SetLevelTitle(data.LevelName + " " + data.LevelProgress);
                LevelTitleLabel.alignment = NGUIText.Alignment.Right;
            }
            else
            {
                SetLevelTitle(UIUtil.GetUILocalizeMsg(1659) + ": " + StageManager.Instance.TotalAtkBossHPOfGame);
                LevelTitleLabel.alignment = NGUIText.Alignment.Left;
            }
        }
    }

    private void OnDestroy()
    {
        GameNetwork.LocalPlayer.OnStagePointChanged -= OnObtainGoldChanged;

        UIEventListener.Get(PauseButtonGameObject).onClick -= PauseButtonOnClick;
        UIEventListener.Get(MessageButtonGameObject).onClick -= MessageButtonOnClick;
    }

    /// <summary>
    /// Time stays at 0 until the confirm window answers; OnPauseWindowButtonClick receives the
    /// choice.
    /// </summary>
    private void PauseButtonOnClick(GameObject go)
    {
        //打开确认界面
        Time.timeScale = 0;

        ConfirmWindowsHandle.ContentFormat content = new ConfirmWindowsHandle.ContentFormat(
            UIUtil.GetUILocalizeMsg(1653), UIUtil.GetUILocalizeMsg(1654));
        ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.NoTipsType, content, OnPauseWindowButtonClick);
    }

    /// <summary>
    /// Confirm ends the session by mode; in challenge mode it passes CurrentWave - 1, e.g. 4 when
    /// wave 5 is in progress. Only cancel sets timeScale back to 1. In a mode not listed, confirm
    /// just closes the window.
    /// </summary>
    private void OnPauseWindowButtonClick(bool isConfirm)
    {
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
        if (isConfirm)
        {
            if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.PVE)
            {
                GameNetwork.EndGame();
            }
            else if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss)
            {
                GameNetwork.EndWorldBoss();
            }
            else if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.Challenge)
            {
                GameNetwork.EndChallenge(StageManager.Instance.CurrentWave - 1);
            }
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    //打开聊天
    private void MessageButtonOnClick(GameObject go)
    {
        ChatHandle.Instance.OpenChatUI();
    }

    /// <summary>
    /// Receives the new stage point count as a ulong and shows it as plain digits.
    /// </summary>
    private void OnObtainGoldChanged(ulong money)
    {
        ObtainGoldLabel.text = money.ToString();
    }

    public void SetLevelTitle(string levelName)
    {
        LevelTitleLabel.text = levelName;
    }

    private void SetObtainGold(int number)
    {
        ObtainGoldLabel.text = number.ToString();
    }
}
