/*
 * Picks a random loading-screen picture for a loading ID and times how long it has been shown.
 * SetLoadingTexture chooses a picture name from LoadingAttributeData, avoiding the one shown last
 * when the group has more than one. GetNewLoadingTexture restarts the countdown and loads that
 * picture, and IsDelayEnough turns true when the countdown ends. State is static except the timer,
 * random source and timeout flag, which sit on a lazily created single instance.
 */
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

public class LoadingManager
{
    /// <summary>
    /// The loading ID used when SetLoadingTexture is called with 0.
    /// </summary>
    public const uint DOWNLOADING = 40000001;

    private static string _currentPicName;

    private static string _lastPicName = string.Empty;

    private static uint _loadingID;

    /// <summary>
    /// -1 marks the delay as not yet read from parameter data.
    /// </summary>
    private static float _defaultDelayTime = -1;

    private bool _isTimeOut;

    private Dictionary<string, Texture> _loadingPicList = new Dictionary<string, Texture>();

    private System.Random _random = new System.Random();

    /// <summary>
    /// Building the timer reads LoadingPicDelayTime, so the parameter lookup happens when the
    /// instance is first created.
    /// </summary>
    private Timer _loadingTimer = new Timer(Timer.TimerType.Reciprocal, LoadingPicDelayTime, OnTimeOut, new object[0]);

    private static LoadingManager _instance;

    public LoadingManager()
    {
        if(_instance != null)
        {
            // Instance assigns _instance only after this constructor returns. The first creation
            // therefore passes, and any later direct creation throws.
            throw new System.Exception("LoadingManager is singleton. Do not create it directly.");
        }
    }

    public static uint LoadingID
    {
        get
        {
            return _loadingID;
        }
    }

    private static LoadingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LoadingManager();
            }

            return _instance;
        }
    }

    public static bool IsDelayEnough
    {
        get
        {
            return Instance._isTimeOut;
        }
    }

    public static float LoadingPicDelayTime
    {
        get
        {
            if (_defaultDelayTime == -1)
            {
                ParameterAttributeData data;
                if(ParameterAttributeData.TryGetParameterAttribute(26, out data))
                {
                    _defaultDelayTime = data.Parameter1;
                }
                else
                {
                    CommonLogger.Error("[LoadingManager.LoadingPicDelayTime] can't find ParameterAttributeData : 26");
                    // This fallback delay is used when the parameter row is missing. It is cached
                    // like a real value, so the error is logged once.
                    _defaultDelayTime = 5f;
                }
            }

            return _defaultDelayTime;
        }
    }

    public static Texture GetLastLoadingTexture()
    {
        // Returns null until GetNewLoadingTexture has recorded a shown picture.
        if (!string.IsNullOrEmpty(_lastPicName))
        {
            return ResourceManager.GetAsset("Prefabs/UI/" + ConfigManager.LocalizeVersion + "/Loading/" + _currentPicName, typeof(Texture)) as Texture;
        }

        return null;
    }

    public static Texture GetNewLoadingTexture()
    {
        Instance._isTimeOut = false;
        Instance._loadingTimer.ResetTimer(Timer.TimerType.Reciprocal, LoadingPicDelayTime, OnTimeOut, new object[0]);

        if (!string.IsNullOrEmpty(_currentPicName))
        {
            // The chosen name equals the one just shown, so another is picked from the same group.
            // Since _lastPicName still holds that name, a group of two or more yields a different
            // one.
            if (_lastPicName == _currentPicName)
            {
                Instance.RandomFromCurrentGroup();
            }

            _lastPicName = _currentPicName;
            return ResourceManager.GetAsset("Prefabs/UI/" + ConfigManager.LocalizeVersion + "/Loading/" + _currentPicName, typeof(Texture)) as Texture;
        }
        else
        {
            // With no picture chosen there is nothing to wait for, so the delay counts as met at
            // once and the timer is stopped.
            OnTimeOut(null);
            Instance._loadingTimer.StopTimer();
            return null;
        }
    }

    public static void SetLoadingTexture(uint loadingID = 0)
    {
        if (loadingID == 0)
        {
            loadingID = DOWNLOADING;
        }
        _loadingID = loadingID;
        List<string> nameList = LoadingAttributeData.GetPicNameList(loadingID);

        // A null list leaves the previous picture and IsInit unchanged.
        if (nameList != null)
        {
            int index = Instance._random.Next(0, nameList.Count);

            // Re-rolls until the pick differs from the last shown name. With names A and B and
            // last A, only B is accepted. A one-name group accepts the repeat.
            while (_lastPicName == nameList[index] && nameList.Count > 1)
            {
                index = Instance._random.Next(0, nameList.Count);
            }

            _currentPicName = nameList[index];
            IsInit = true;
        }
    }

    public static bool IsInit { get; private set; }

    private void RandomFromCurrentGroup()
    {
        SetLoadingTexture(_loadingID);
    }

    private static void OnTimeOut(object[] objs)
    {
        Instance._isTimeOut = true;
    }
}
