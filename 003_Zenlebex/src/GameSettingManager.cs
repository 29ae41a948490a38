/*
 * Keeps the player's options as public flags, reads them from PlayerPrefs at start-up and writes
 * each change straight back, so the flags and the stored keys stay in step. InitGameSetting loads
 * the saved values. SetManager must be given a ScenePropertiesManager before SetQuality is called,
 * because SetQuality forwards the level to it. Each setter applies its option to Unity or an audio
 * group, stores 1 or 0 (or the enum value) under its key, and then updates the flag.
 */
using Zenlebex.Framework;
using UnityEngine;

public class GameSettingManager : Singleton<GameSettingManager>
{
    /// <summary>
    /// This default is used when no value has been saved. Its integer value doubles as the Unity
    /// quality level index.
    /// </summary>
    public QualityType QualitySetting = QualityType.Medium;

    public bool IsPlayBGM = true;
    public bool IsPlaySFX = true;
    public bool IsOpenedPostUI;
    public bool IsVibrate;
    public bool CanScreenSleep;
    public bool IsCounterattack = true;
    
    private ScenePropertiesManager _onUseingManager;

    public GameSettingManager()
    {
    }

    /// <summary>
    /// A key that was never saved leaves the field initializer default in place, and a stored value
    /// other than 1 reads as false. Quality is only loaded here, because SetQuality needs the scene
    /// manager that SetManager supplies.
    /// </summary>
    public void InitGameSetting()
    {
        if (PlayerPrefs.HasKey("OnVibrate"))
        {
            if (PlayerPrefs.GetInt("OnVibrate") == 1)
            {
                IsVibrate = true;
            }
            else
            {
                IsVibrate = false;
            }
        }

        if (PlayerPrefs.HasKey("QulitySetting"))
        {
            // The stored int is cast straight back to QualityType.
            QualitySetting = (QualityType)PlayerPrefs.GetInt("QulitySetting");
        }

        if (PlayerPrefs.HasKey("IsPlayBGM"))
        {
            if (PlayerPrefs.GetInt("IsPlayBGM") == 1)
            {
                IsPlayBGM = true;
            }
            else
            {
                IsPlayBGM = false;
            }
        }

        if (PlayerPrefs.HasKey("IsPlaySFX"))
        {
            if (PlayerPrefs.GetInt("IsPlaySFX") == 1)
            {
                IsPlaySFX = true;
            }
            else
            {
                IsPlaySFX = false;
            }
        }

        if (PlayerPrefs.HasKey("CanScreenSleep"))
        {
            if (PlayerPrefs.GetInt("CanScreenSleep") == 1)
            {
                CanScreenSleep = true;
            }
            else
            {
                CanScreenSleep = false;
            }
        }

        if (PlayerPrefs.HasKey("IsCounterattack"))
        {
            if (PlayerPrefs.GetInt("IsCounterattack") == 1)
            {
                IsCounterattack = true;
            }
            else
            {
                IsCounterattack = false;
            }
        }

        // Running the loaded values through the setters applies them to the audio group and the
        // screen, and rewrites the same keys.
        SetBGMStatus(IsPlayBGM);
        SetScreenCanSleep(CanScreenSleep);
        SetVibrate(IsVibrate);
    }

    public void SetManager(ScenePropertiesManager manager)
    {
        _onUseingManager = manager;
        // Applies the saved quality now that a scene manager exists to receive it.
        SetQuality(QualitySetting);
    }

    public void SetQuality(QualityType type)
    {
        QualitySetting = type;
        // The enum's integer is used as the index into the project's quality levels. Passing true
        // also applies costly changes, such as anti-aliasing, at once.
        QualitySettings.SetQualityLevel((int)type, true);
        _onUseingManager.SwitchQuality(QualitySetting);
        PlayerPrefs.SetInt("QulitySetting", (int)type);
    }

    public void SetBGMVolume(float Volume)
    {
        AudioManager.SetBGMVolume(Volume);
    }
    
    public void SetBGMStatus(bool isPlay)
    {
        if (isPlay)
        {
            PlayerPrefs.SetInt("IsPlayBGM", 1);
            AudioManager.BGM_Group.Mute = false;
        }
        else
        {
            PlayerPrefs.SetInt("IsPlayBGM", 0);
            AudioManager.BGM_Group.Mute = true;
        }

        IsPlayBGM = isPlay;
    }

    public void SetSFXStatus(bool isPlay)
    {
        if (isPlay)
        {
            PlayerPrefs.SetInt("IsPlaySFX", 1);
            AudioManager.SFX_Group.Mute = false;
        }
        else
        {
            PlayerPrefs.SetInt("IsPlaySFX", 0);
            AudioManager.SFX_Group.Mute = true;
        }

        IsPlaySFX = isPlay;
    }

    public void SetScreenCanSleep(bool canSleep)
    {
        if (canSleep)
        {
            // SystemSetting lets the device's own timeout dim the screen, while NeverSleep keeps
            // it awake.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            PlayerPrefs.SetInt("CanScreenSleep", 1);
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            PlayerPrefs.SetInt("CanScreenSleep", 0);
        }

        CanScreenSleep = canSleep;
    }

    public void SetVibrate(bool isVibrate)
    {
        if (isVibrate)
        {
            PlayerPrefs.SetInt("OnVibrate", 1);
        }
        else
        {
            PlayerPrefs.SetInt("OnVibrate", 0);
        }

        IsVibrate = isVibrate;
    }

    public void SetCounterattack(bool isCounterattack)
    {
        if (isCounterattack)
        {
            PlayerPrefs.SetInt("IsCounterattack", 1);
        }
        else
        {
            PlayerPrefs.SetInt("IsCounterattack", 0);
        }

        IsCounterattack = isCounterattack;
    }
}
