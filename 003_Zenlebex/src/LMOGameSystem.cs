/*
 * Game-specific startup layer over GameSystem. It registers scene controllers and service
 * components, and in Awake sets up time, login settings and a server version check. On start it
 * sets up events, the update hook and a camera with an empty culling mask. Each frame it keeps the
 * screen awake and ticks TimeService and UpdateManager. It also runs coroutine delegates, preloads
 * bundles and maps PartyTrackType values to the strings DealPartytrack uses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.ProtocolContract;
using Zenlebex.Sqs.Protocol;
using Zenlebex.Sqs.Common.Class;

public class LMOGameSystem : GameSystem
{
    public delegate IEnumerator CoroutineMethod();
    /// <summary>
    /// Values count up from 1; _GetTypeString turns most of them into that number as text.
    /// </summary>
    public enum PartyTrackType
    {
        PTT_AccountID = 1,// 用户ID
        PTT_GamePoint,// 游戏币
        PTT_MallPoint,// 钻石
        PTT_FriendPoint,// 好友点数
        PTT_EnergyPoint,// 体力值
        PTT_Item_21000010,// 物品
        PTT_Item_21000015,// 物品
        PTT_Item_21000005,// 物品
        PTT_Item_21000000,// 物品
        PTT_Item_20001000,// 物品
        PTT_TeamMember,// 队伍成员数量
        PTT_OwnCharAmount,// 拥有的角色总数量
        PTT_OwnFriendAmount,// 拥有的好友数量
        PTT_PVE_STAGE,// PVE关卡
        PTT_TutorialFlag,// 教學标识
        PTT_WorldBoss,// 世界魔王挑战
        PTT_EndlessPlayTime,// 无尽模式耗时
        PTT_DummyA,
        PTT_PVP_Info
    }
    /// <summary>
    /// Read in RegisterServices, so it must be set before that runs to add the DebugLog component.
    /// </summary>
    public bool DebugLog = false;

    public FPSDisplay FPSDisplay;

    public UpdateVersion UpdateVersion;

    public Partytrack PartyTrack;

    /// <summary>
    /// Starts the coroutine by method name with the delegate as its single argument, so Unity's
    /// StopCoroutine("RunCoroutine") can stop it.
    /// </summary>
    public void StartCoroutineDelegate(CoroutineMethod coroutineMethod)
    {
        StartCoroutine("RunCoroutine", coroutineMethod);
    }

    /// <summary>
    /// Registers this game's controllers before the base registrations.
    /// </summary>
    protected override void RegisterSceneControllers()
    {
        SceneManager.RegisterSceneController<LoginScene_Controller>();
        SceneManager.RegisterSceneController<LobbyScene_Controller>();
        SceneManager.RegisterSceneController<GameScene_Controller>();
        SceneManager.RegisterSceneController<PVPGameScene_Controller>();
        SceneManager.RegisterSceneController<Standalone_Controller>();
        SceneManager.RegisterSceneController<ChallengeScene_Controller>();
        SceneManager.RegisterSceneController<WorldBossScene_Controller>();
        base.RegisterSceneControllers();
    }

    /// <summary>
    /// Base services are registered first, then the Unity logger is installed. FPS display and IP
    /// settings are added only in debug builds.
    /// </summary>
    protected override void RegisterServices()
    {
        base.RegisterServices();

        CommonLogger.SetLogger(new UnityLogger());

        if (IsDebug)
        {
            FPSDisplay = gameObject.AddComponent<FPSDisplay>();
            gameObject.AddComponent<IPSetting>();
        }

        if (DebugLog)
        {
            gameObject.AddComponent<DebugLog>();
        }

        gameObject.AddComponent<EasyWWW>();
        gameObject.AddComponent<NFCManager>();
        gameObject.AddComponent<FBManager>();
    }

    protected override void CustomInitOnStart()
    {
        Singleton<EasyWWW>.Instance.SetDefaultIP(ConfigManager.WebIPAddress);

        // Hooking EventSystem.Update to UpdateManager makes events tick from this component's
        // Update.
        EventSystem.Init(new ClientFileLoader(), "TextAssets/Events/Events", new ClientEventSystemUtility());
        UpdateManager.Instance.Init();
        UpdateManager.Instance.OnUpdateEvent += EventSystem.Update;

        // Culling mask 0 renders no layers; depth -3 puts this camera before any camera with a
        // higher depth.
        Camera camera = gameObject.AddComponent<Camera>();
        camera.cullingMask = 0;
        camera.farClipPlane = 1f;
        camera.backgroundColor = new UnityEngine.Color(0, 0, 0);
        camera.depth = -3f;
    }

    /// <summary>
    /// The version-check handler is attached before CheckVersion is called so the reply has a
    /// listener.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        gameObject.AddComponent<Server>();

        gameObject.AddComponent<VersionManager>();

        TimeService.Init(new ClientTimeService());

        Server.LoginAddress = ConfigManager.IPAddress;
        Server.LoginServerName = ConfigManager.ServerName;
        Server.LoginPeer.AddLoginFailedListen(GameNetwork.OnLoginFailed);

        // 通用版本的ui
        CreatUpdateVersionUI();

        // 加入检测版本的回调
        Server.LoginPeer.OnReceiveCheckVersion += VersionManager.OnReceiveCheckVersion;

        // 连接服务器进行版本检测
        Singleton<Server>.Instance.CheckVersion(ConfigManager.BundleVersion);
    }

    protected override void Update()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        TimeService.Update();
        UpdateManager.Instance.Update();
    }
        
    /// <summary>
    /// Hands back the delegate's enumerator so Unity runs it as this coroutine.
    /// </summary>
    IEnumerator RunCoroutine(CoroutineMethod coroutineMethod)
    {
        return coroutineMethod();
    }

    /// <summary>
    /// Loads the bundles one after another, each finishing before the next; the attribute bundle
    /// name carries the LocalizeVersion suffix.
    /// </summary>
    protected override IEnumerator CustomBundleCheck()
    {
        string[] prebundles = { "Audio", "Attribute" + ConfigManager.LocalizeVersion };

        foreach (var bundle in prebundles)
        {
            yield return Singleton<ResourceManager>.Instance.StartCoroutine(ResourceManager.LoadAllAssetsInBundle(bundle, ResourceStoreType.Persistent));
        }
    }

    /// <summary>
    /// UpdateVersion stays unset when VersionManager returns no object.
    /// </summary>
    private void CreatUpdateVersionUI()
    {
        GameObject versionObj = VersionManager.CreatUpdateVersionUI();
        if(versionObj != null)
        {
            UpdateVersion = versionObj.GetComponent<UpdateVersion>();
        }
    }

    // GameSystem中处理
    public static void DealPartytrack(PartyTrackType eType, string sData)
    {
        // The payload is built as the local player's AccountID, a space, then sData.
        string szTypeString = _GetTypeString(eType);
        if(szTypeString.Length <= 0)
        {
            return;
        }
        string sendStr = GameNetwork.LocalPlayer.AccountID.ToString() + " " + sData;
    }

    /// <summary>
    /// Returns the enum's integer as text, so PTT_FriendPoint gives "4"; only PTT_GamePoint is
    /// replaced, with "GamePoint".
    /// </summary>
    static private string _GetTypeString(PartyTrackType eType)
    {
        string szType = String.Empty;
        szType = ((int)eType).ToString();
        switch (eType)
        {
            case PartyTrackType.PTT_AccountID:
                break;
            case PartyTrackType.PTT_GamePoint:
                szType = "GamePoint";
                break;
            case PartyTrackType.PTT_MallPoint:
                break;
            case PartyTrackType.PTT_FriendPoint:
                break;
            case PartyTrackType.PTT_EnergyPoint:
                break;
            case PartyTrackType.PTT_Item_21000010:
                break;
            case PartyTrackType.PTT_Item_21000015:
                break;
            case PartyTrackType.PTT_Item_21000005:
                break;
            case PartyTrackType.PTT_Item_21000000:
                break;
            case PartyTrackType.PTT_Item_20001000:
                break;
            case PartyTrackType.PTT_TeamMember:
                break;
            case PartyTrackType.PTT_OwnCharAmount:
                break;
            case PartyTrackType.PTT_OwnFriendAmount:
                break;
            case PartyTrackType.PTT_PVE_STAGE:
                break;
            case PartyTrackType.PTT_TutorialFlag:// 教學标识
                break;
            case PartyTrackType.PTT_WorldBoss:// 世界魔王
                break;
            case PartyTrackType.PTT_EndlessPlayTime:// 无尽模式耗时
                break;
            case PartyTrackType.PTT_PVP_Info:
                break;
            default:
                break;
        }
        return szType;
    }
}
