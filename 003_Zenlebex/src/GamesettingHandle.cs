/*
 * Settings panel. Three tabs switch between widget groups, toggles mirror the values held by
 * GameSettingManager and write each change back, and tip methods show localized help above the
 * control that asked for it. Awake, then OnEnable, then Start run in that order, so the first
 * OnEnable sets the toggles before Start attaches their change handlers.
 */
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

public class GamesettingHandle : MonoBehaviour
{
    public GameObject CloseButton;
    public UIButtonHandle[] Tabs = new UIButtonHandle[3];
    public UIWidget[] Groups = new UIWidget[3];
    //Game quality
    public UIToggle LowQualityToggle;
    public UIToggle MediumQualityToggle;
    public UIToggle HighQualityToggle;
    //Game setting
    public UIToggle BGMToggle;
    public UIToggle SFXToggle;
    public UIToggle LockSleepToggle;
    public UIToggle VibrateToggle;
    public UIToggle CounterattackToggle;
    //Info
    public UILabel VersionLabel;

    public GameObject GameQuality;
    public GameObject Screen;
    public GameObject Photo;
    public GameObject FB;
    public GameObject AutoFight;
    public GameObject Shake;
    public GameObject BGMusic;
    public GameObject Sound;

    /// <summary>
    /// Each tip method passes a pair of consecutive localized message IDs: the first is the title
    /// and the second the body.
    /// </summary>
    public void GameQualityTip()
    {
        SetTip(GameQuality, 2005, 2006);
    }

    public void ScreenTip()
    {
        SetTip(Screen, 2007, 2008);
    }

    public void PhotoTip()
    {
        SetTip(Photo, 2009, 2010);
    }

    public void FBTip()
    {
        SetTip(FB, 2011, 2012);
    }

    public void AutoFightTip()
    {
        SetTip(AutoFight, 2013, 2014);
    }

    public void ShakeTip()
    {
        SetTip(Shake, 2015, 2016);
    }

    public void BGMusicTip()
    {
        SetTip(BGMusic, 2017, 2018);
    }

    public void SoundTip()
    {
        SetTip(Sound, 2019, 2020);
    }

    /// <summary>
    /// Moves the shared tips panel to the control's world position, then raises it by half of the
    /// tip sprite's height in local units. Example: a sprite height of 80 moves it up 40.
    /// </summary>
    private void SetTip(GameObject obj, uint titleUID, uint infoUID)
    {
        CommonTipsHandle.Instance.InitTip(UIUtil.GetUILocalizeMsg(titleUID), UIUtil.GetUILocalizeMsg(infoUID));

        GameObject tip = UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_Tips);
        tip.transform.position = obj.transform.position;
        tip.transform.localPosition += new Vector3(0, CommonTipsHandle.Instance.TipSprite.height) * 0.5f;
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // Makes the third tab active whatever its state in the scene.
        Tabs[2].gameObject.SetActive(true);
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>

    void Start()
    {
        VersionLabel.text = ConfigManager.BundleVersion;  //update game version
        UIEventListener.Get(CloseButton).onClick += OnCloseButtonClick;

        // Only marks the first tab as pressed. Which group is visible stays as set in the scene
        // until a tab is clicked.
        Tabs[0].SetPress();
        for (int i = 0; i < Tabs.Length; i++)
        {
            UIEventListener.Get(Tabs[i].gameObject).onClick += OnTabClick;
        }

        // Turns on only the toggle that matches the saved quality. Any other value leaves all
        // three toggles off.
        switch (GameSettingManager.Instance.QualitySetting)
        {
            case QualityType.Low:
                LowQualityToggle.value = true;
                break;
            case QualityType.Medium:
                MediumQualityToggle.value = true;
                break;
            case QualityType.High:
                HighQualityToggle.value = true;
                break;
        }

        EventDelegate.Add(BGMToggle.onChange, OnBGMToggle);
        EventDelegate.Add(SFXToggle.onChange, OnSFXToggle);
        EventDelegate.Add(LockSleepToggle.onChange, OnLockSleepToggle);
        EventDelegate.Add(VibrateToggle.onChange, OnVibrateToggle);
        EventDelegate.Add(CounterattackToggle.onChange, OnCounterattackToggle);
    }

    /// <summary>
    /// This function is called when the MonoBehaviour will be destroyed.
    /// </summary>
    void OnDestroy()
    {
        UIEventListener.Get(CloseButton).onClick -= OnCloseButtonClick;

        for (int i = 0; i < Tabs.Length; i++)
        {
            UIEventListener.Get(Tabs[i].gameObject).onClick -= OnTabClick;
        }
    }

    void OnEnable()
    {
        // Runs on every enable, so the toggles reflect changes made elsewhere while the panel was
        // hidden.
        BGMToggle.value = GameSettingManager.Instance.IsPlayBGM;
        SFXToggle.value = GameSettingManager.Instance.IsPlaySFX;
        LockSleepToggle.value = GameSettingManager.Instance.CanScreenSleep;
        VibrateToggle.value = GameSettingManager.Instance.IsVibrate;
        CounterattackToggle.value = GameSettingManager.Instance.IsCounterattack;
    }

    private void OnCloseButtonClick(GameObject button)
    {
        UIManager.Instance.CloseCurrentUI();
    }

    public void OnLowQualityToggleChange()
    {
        // Acts only when this toggle turns on and the quality differs. Switching a toggle off, or
        // picking the current quality again, does nothing.
        if (LowQualityToggle.value && GameSettingManager.Instance.QualitySetting != QualityType.Low)
        {
            GameSettingManager.Instance.SetQuality(QualityType.Low);
        }
    }

    public void OnMediumQualityToggleChange()
    {
        if (MediumQualityToggle.value && GameSettingManager.Instance.QualitySetting != QualityType.Medium)
        {
            GameSettingManager.Instance.SetQuality(QualityType.Medium);
        }
    }

    public void OnHighQualityToggleChange()
    {
        if (HighQualityToggle.value && GameSettingManager.Instance.QualitySetting != QualityType.High)
        {
            GameSettingManager.Instance.SetQuality(QualityType.High);
        }
    }

    private void OnTabClick(GameObject go)
    {
        // Tabs and Groups share indices. Only the clicked tab's group stays active, and an object
        // that is not a tab hides every group.
        for (int i = 0; i < Tabs.Length; i++)
        {
            if (go == Tabs[i].gameObject)
            {
                Tabs[i].SetPress();
                Groups[i].gameObject.SetActive(true);
            }
            else
            {
                Tabs[i].SetNormal();
                Groups[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnBGMToggle()
    {
        GameSettingManager.Instance.SetBGMStatus(BGMToggle.value);
    }

    private void OnCounterattackToggle()
    {
        GameSettingManager.Instance.SetCounterattack(CounterattackToggle.value);
    }

    private void OnSFXToggle()
    {
        GameSettingManager.Instance.SetSFXStatus(SFXToggle.value);
    }

    private void OnLockSleepToggle()
    {
        GameSettingManager.Instance.SetScreenCanSleep(LockSleepToggle.value);
    }

    private void OnVibrateToggle()
    {
        GameSettingManager.Instance.SetVibrate(VibrateToggle.value);
    }
}
