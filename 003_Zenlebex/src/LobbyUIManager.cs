/*
 * Drives the lobby screen: on creation it builds the lobby panels and reads tuning parameters,
 * then on start it syncs energy and the CM cooldown with the server and reopens whichever
 * sub-screen the lobby was asked to return to. Energy and CM countdowns live in two static timers,
 * and the text properties EnergyCDTime and CMCDTime read them. Timer expiry and app focus or pause
 * changes send fresh server requests; timer callbacks act only while the static awakeStatus flag,
 * set in Start and cleared in OnDestroy, is true. Other parts place character info panels over
 * lobby models, handle NFC tag reads, chain max-level confirm boxes, and retry stage selection
 * through a static state value polled in Update.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using System.Collections.Generic;

public class LobbyUIManager : MonoBehaviour
{
#region Attribute

    public enum LobbyBackgroundType
    {
        /// <summary>
        ///   No Background to the Home Page </summary>
        None,
        /// <summary>
        ///   Put the game partner who was at home</summary>
        GameScene,
        /// <summary>
        ///   Wood as the background the home page</summary>
        Wood
    }
	
    /// <summary>
    /// These values are stored as ints in StageRequestState: SendRequest starts a wait,
    /// AfterCallWait marks a wait in progress, and NoFeedBack means the wait ended with the state
    /// unchanged.
    /// </summary>
    public enum StageLevelRequest
	{
		Nothing = 0,
	    SendRequest,
		AfterCallWait,
		NoFeedBack
	}
	
    /// <summary>
    /// Chosen by ReqEnergyRecoverValue when no energy countdown runs, and turned into text by
    /// EnergyCDTime.
    /// </summary>
    public enum EnergyNowStatus
	{
        Normal = 0,
        Max,
        TimeDiffNegative,
        TimeDiffOver
    };
	
	/// <summary>
	/// 否指标System Window 02的控制项是实例化状态
	/// </summary>
	private const float WAIT_STAGE_TIME = 4f;
    private SystemWindow02Handle _systemWindow02Handle;
	
	/// <summary>
	/// 否指标System Window 03的控制项是实例化状态
	/// </summary>	
	private SystemWindow02Handle _systemWindow03Handle;
	
	//全局变量
	private int _reactionCount = 0;

    /// <summary>
    /// Static so other code can read it; defaults to 20 and is replaced in Awake when parameter 3
    /// is found.
    /// </summary>
    public static int EnergyRecoverMaxValue = 20;
    /// <summary>
	/// 否指标NFC Listening已经开始
	/// </summary>	
	private bool _isNFCListeningStarted = false;	
	/// <summary>
	/// 否指标NFC Listening已经开始
	/// </summary>	
	public bool IsNFCListeningStarted
	{
		get { return _isNFCListeningStarted; }
	}

	/// <summary>
	/// Static, so it can outlive any one instance; ReqEnergyRecoverValue creates it on first need
	/// and only resets it afterwards.
	/// </summary>
	public static Timer RecoverCDTimer = null;
	//进入倒数
	private bool _isReciprocalCD = false;
	public  bool IsReciprocalCD
	{
		get {return _isReciprocalCD;}
		set {_isReciprocalCD =value;}
	}

    private uint _currentEnergy;
    private EnergyNowStatus _enStatus = EnergyNowStatus.Normal;
    /// <summary>
    /// EnergyRecoverValue 回复到CD时间
    /// </summary>
    private int _energyRecoverCD = 900; //default
    public int EnergyRecoverCDTimeInSeconds
    {
		get {return _energyRecoverCD;}
    }
	
	/// <summary>
	/// Defaults to 10800 seconds and is replaced from parameter 34 in Awake; only
	/// MaxRecoverCDTimeInSeconds reads it here.
	/// </summary>
	private int _CMRecoverMaxCD = 10800;
	public int MaxRecoverCDTimeInSeconds
    {
		get {return _CMRecoverMaxCD;}
    }
    /// <summary>
	/// 获得当前体力
	/// </summary>
	public uint CurrentEnergy
	{
		get {return _currentEnergy;}
		set {_currentEnergy = value;}
	}

	public string EnergyCDTime
	{
		get 
		{ 
			// ReqEnergyRecoverValue creates the timer before it sets this flag. Negative
			// remainders clamp to zero, so a timer at -3 s shows "00:00".
			if (IsReciprocalCD == true)
			{
				int nCDTime = (int) RecoverCDTimer.CurrentTime;
                if (nCDTime < 0)
                {
                    nCDTime = 0;
                }
				return TimeFormat (nCDTime);
			}
			else
			{
                // With no countdown the text comes from the last chosen status; Normal falls
                // through to "N/A".
                switch (_enStatus)
                {
                    case EnergyNowStatus.Max:
                        return "MAX";
                    case EnergyNowStatus.TimeDiffOver:
                        return "over";
                    case EnergyNowStatus.TimeDiffNegative:
                        return "Nega";
                    default:
                        return "N/A";
                }
			}
		}
	}
	
	public static Timer RecoverCMCDTimer = null;
	//进入倒数
	private bool _isReciprocalCMCD = false;
	public  bool IsReciprocalCMCD
	{
		get {return _isReciprocalCMCD;}
		set {_isReciprocalCMCD =value;}
	}
	
	public string CMCDTime
	{
		get 
		{ 
			// A single space stands in for the time while the CM countdown is off.
			if (IsReciprocalCMCD == true)
			{
				int nCDTime = (int) RecoverCMCDTimer.CurrentTime;
                if (nCDTime < 0)
                {
                    nCDTime = 0;
                }
				return CMTimeFormat (nCDTime);
			}
			else
			{
				return " ";
			}
		}
	}
    /// <summary>
	/// 静态大厅类元件
	/// </summary>
	private static LobbyUIManager _instance;
	
	/// <summary>
	/// 获得静态大厅类元件
	/// </summary>
	public static LobbyUIManager Instance
	{
		get
		{
			// Lookup order is the cached instance, then any LobbyUIManager in the scene, then a
			// new one added to UIManager's object, whose Awake then creates the lobby panels.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(LobbyUIManager)) as LobbyUIManager;
			}

			if (_instance == null)
			{
				_instance = UIManager.Instance.gameObject.AddComponent<LobbyUIManager>();
			}
		    
		    return _instance;
		}
	}

    /// <summary>
	/// 大厅角色信息
	/// </summary>
    private LobbyCharacterInfoHandle[] _characterInfos = new LobbyCharacterInfoHandle[3];

    /// <summary>
	/// 开启NFC功能的角色列表
	/// </summary>
	private uint[] _unlockedCharacterAttributeID = new uint[]{ 50001012, 51001012, 51401012, 50001013, 51001013,
															  55101022, 55201012, 55001022, 51402022, 51402013 };
	
	#endregion
	
	#region Public Function
	
	public void ReqEnergyRecoverValue()
	{
		_currentEnergy = Server.Agent.Energy;

		// Time elapsed since the server's EnergyRecoveryTime, measured against server time.
		System.TimeSpan diffTimeSpan = ClientTimeService.CurrentServerTime - Server.Agent.EnergyRecoveryTime;

		// A countdown runs only when energy is below the max and the elapsed time lies strictly
		// between 0 and the cycle length. Example: cycle 900 s, elapsed 300 s, energy 5 of 20
		// gives a 600 s countdown.
		if((_currentEnergy < EnergyRecoverMaxValue) && (EnergyRecoverCDTimeInSeconds - diffTimeSpan.TotalSeconds) > 0 && diffTimeSpan.TotalSeconds > 0) 
		{
			// The timer is reset rather than replaced, so one timer and one OnCDTimeOut callback
			// stay in use.
			if(RecoverCDTimer == null)
			{
				RecoverCDTimer = new Timer(Timer.TimerType.Reciprocal, (float)(EnergyRecoverCDTimeInSeconds - diffTimeSpan.TotalSeconds), OnCDTimeOut);
				RecoverCDTimer.StartTimer();
			}
			else
			{
				RecoverCDTimer.ResetTimer(Timer.TimerType.Reciprocal, (float)(EnergyRecoverCDTimeInSeconds - diffTimeSpan.TotalSeconds), OnCDTimeOut);
			}
			IsReciprocalCD = true;
            _enStatus = EnergyNowStatus.Normal;
		}
		else
		{
			IsReciprocalCD = false;

            // Max is tested first, so full energy shows "MAX" even when the elapsed time is
            // negative; otherwise a non-positive elapsed time gives TimeDiffNegative, and an
            // elapsed time at or past the cycle gives TimeDiffOver.
            if (_currentEnergy >= EnergyRecoverMaxValue)
            {
                _enStatus = EnergyNowStatus.Max;
            }
            else if (diffTimeSpan.TotalSeconds <= 0)
            {
                _enStatus = EnergyNowStatus.TimeDiffNegative;
            }
            else if ((EnergyRecoverCDTimeInSeconds - diffTimeSpan.TotalSeconds) <= 0)
            {
                _enStatus = EnergyNowStatus.TimeDiffOver;
            }
		}

        // Raised on both branches so listeners redraw after every recompute.
        if (RefreshEnergyDelegate != null)
        {
            RefreshEnergyDelegate();
        }
	}
	
	public void ReqCMRecoverValue(TimeSpan rTime, DateTime LastTime)
	{
		TimeSpan checkValue = rTime;
		float nValue = (float)checkValue.TotalSeconds;
				
		// A zero or negative remaining time turns the countdown display off; the timer object
		// itself is left as it is.
		if(nValue > 0)
		{	
			if(RecoverCMCDTimer == null)
			{
				RecoverCMCDTimer = new Timer(Timer.TimerType.Reciprocal, nValue, OnCDTimeOut2);
				RecoverCMCDTimer.StartTimer();
			}
			else
			{
				RecoverCMCDTimer.ResetTimer(Timer.TimerType.Reciprocal, nValue, OnCDTimeOut2);
			}

			IsReciprocalCMCD = true;
		}
		else
		{
			IsReciprocalCMCD = false;
		}

		//if force for reset need active delegate
		if (RefreshCMDelegate!=null)
		{
			RefreshCMDelegate();
		}
	}
	
	public void AfterGetCMWatchingFeedback(bool bSuccess)
	{
		_sendRequestCMCooldDown();
	}

    /// <summary>
    /// Refreshes the energy on CD timeout.
    /// </summary>
    /// <param name='objs'>
    /// Objects.
    /// </param>
    private void OnCDTimeOut(object[] objs)
    {
		// The static timer can fire after OnDestroy has cleared awakeStatus; then nothing is sent.
		// Otherwise the sync response reaches OnReceiveSyncProperty, which starts the next
		// countdown.
		if (awakeStatus == true)
		{
		    // CD時間到後面向Server Sync Property
            Server.Agent.ReqSyncProperty();
		}
    }
	
	public static bool awakeStatus = false;
	private void OnCDTimeOut2(object[] objs)
	{
		// Same guard as OnCDTimeOut; on expiry the CM cooldown is requested from the server again.
		if (awakeStatus == true)
		{
			//message vs cooldown exchange
			_sendRequestCMCooldDown();
		}
	}
	
	private void _sendRequestCMCooldDown()
	{
		Server.Agent.ReqGetWatchCMCooldown();
	}
	
	/// <summary>
	/// SQS體力相關訊息的Callback
	/// </summary>
	private void OnReceiveSyncProperty(bool isSuccess)
	{
		// Recomputes the countdown from the freshly synced Server.Agent values after
		// GameNetwork.DeInit; RefreshEnergyDelegate fires once inside ReqEnergyRecoverValue and
		// once more here.
		GameNetwork.DeInit();

		ReqEnergyRecoverValue();
		//update delegate
		if (RefreshEnergyDelegate!=null)
		{
			RefreshEnergyDelegate();
		}
	}

    string TimeFormat(int t)
    {
        int s, m;
        int timeTemp;

        // Minutes wrap at 60, so 125 gives "02:05" and 3725 also gives "02:05".
        timeTemp = t % 60;

        s = (int)timeTemp;
        m = (int)(t / 60) % 60;

        return string.Format("{0:00}:{1:00}", m, s);
    }
	
	string CMTimeFormat(int t)
    {
        int s, m, h;
		int timeTemp;
		
        // Hours are not wrapped: 3725 gives "01:02:05", and 360000 gives "100:00:00".
        timeTemp = t % 60;
        s = (int)timeTemp;
		
        m = (int)(t / 60) % 60;
		h = (int)(t / 60) / 60;

        return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
    }

#endregion

#region Private Function
	
	/// <summary>
	/// 设置系统窗口02的内文	
	/// </summary>
	/// <param name="content">
	/// A <see cref="System.String"/>
	/// </param>
	public void SetSystemWindow02Content(string content)
	{
		// Does nothing while the window handle is null.
		if (_systemWindow02Handle != null)
		{
			_systemWindow02Handle.SetContent(content);				
		}
	}
	
	/// <summary>s
	/// 注册系统窗口02 Button被点击时的CallBack
	/// </summary>
	/// <param name="buttonOnClickDelegate">
	/// A <see cref="SystemWindow02Handle._buttonOnClickDelegate"/>
	/// </param>
	public void RegisterSystemWindow02CallBack(SystemWindow02Handle._buttonOnClickDelegate buttonOnClickDelegate)
	{
		if (_systemWindow02Handle != null)
		{
			_systemWindow02Handle.SetConfirmCallBack(buttonOnClickDelegate);				
		}
	}
		
	/// <summary>
	/// 设置系统窗口03的内文	
	/// </summary>
	/// <param name="content">
	/// A <see cref="System.String"/>
	/// </param>	
	public void SetSystemWindow03Content(string content)
	{
		if (_systemWindow03Handle!=null)
		{
			_systemWindow03Handle.SetContent(content);				
		}	
	}
	
	/// <summary>
	/// 注册系统窗口03 Button被点击时的CallBack
	/// </summary>
	/// <param name="buttonOnClickDelegate">
	/// A <see cref="SystemWindow02Handle._buttonOnClickDelegate"/>
	/// </param>	
	public void RegisterSystemWindow03CallBack(SystemWindow02Handle._buttonOnClickDelegate buttonOnClickDelegate)
	{
		if (_systemWindow03Handle!=null)
		{
			_systemWindow03Handle.SetConfirmCallBack(buttonOnClickDelegate);				
		}
	}
					
		
	/// <summary>
	/// 大厅ＵＩ初始化显示，应该是程式刚开始或者从登录页面跳转回来所要显示的初始化
	/// </summary>
	public void LobbyUIInit()
	{
		//右方Item属性调整
		LobbyStageFunctionListHandle.Instance.OpenPanel();		
		
		//VIP按钮
		LobbyUpperFunctionListHandle.Instance.ShowVIPButton();
	
	    //NFC按钮
        LobbyUpperFunctionListHandle.Instance.HideNFCButton();
		
		//CMsdk Button
		if (ConfigManager.chooseSecond == true)
		{	
			LobbyUpperFunctionListHandle.Instance.HideCMsdkBtn();				
		}
		else
		{
			LobbyUpperFunctionListHandle.Instance.ShowCMsdkBtn();	
		}

		LobbyUpperFunctionListHandle.Instance.ShowCalendarBtn();
		
		LobbyUpperFunctionListHandle.Instance.PlayGobackLobbyTween();
			//open user tag and show always
		LobbyUpperFunctionListHandle.Instance.PlayerInformationGroupGameObject.SetActive(true);
		
		//右方的3DModel的Ral Time跟着打开
		LobbyCenterDragAreaHandle.Instance.SetLobby3DModelVisible(true);
		
        //PvE portion buff init
        PvEManager.InitPveBuffStatus();
	}

    /// <summary>
    /// Enables the character info UI.
    /// </summary>
    public void EnableCharacterInfoUI()
    {
        PlayerCharacter character;
        // Number of characters in the current troop; each index also selects a slot in
        // _characterInfos.
        int characterCount = GameNetwork.LocalPlayerComponent.Player.TroopInfos[GameNetwork.LocalPlayerComponent.Player.CurrentTroopIndex].CharList.Length;

        for (int i = 0; i < characterCount; i++)
        {
            GameObject characterObj;
            
            // Characters without a spawned lobby object are skipped, and their slot is left as it
            // is.
            if (GameNetwork.LocalPlayerComponent.PlayerCharacterObjects.TryGetValue(GameNetwork.LocalPlayerComponent.Player.TroopInfos[GameNetwork.LocalPlayerComponent.Player.CurrentTroopIndex].CharList[i], out characterObj))
            {
                // A panel is spawned once per slot, parented to the center UI root on the NGUI1
                // layer; localScale is reset because assigning a parent keeps the world scale.
                if (_characterInfos[i] == null)
                {
                    GameObject characterInfoRootObject = UIManager.Instance.Camera1ProgrammerUIRootCenter;
                    GameObject instance = UIManager.SpawnUI("Lobby/LobbyCharacterInfo_Panel");
                    instance.transform.parent = characterInfoRootObject.transform;
                    instance.layer = LayerMask.NameToLayer("NGUI1");
                    instance.transform.localScale = Vector3.one;
                    _characterInfos[i] = instance.GetComponent<LobbyCharacterInfoHandle>();
                }

                character = GameNetwork.LocalPlayer.PlayerCharacters[GameNetwork.LocalPlayer.TroopInfos[GameNetwork.LocalPlayer.CurrentTroopIndex].CharList[i]];
                // The anchor uses the model's x and z with height IconHeight times Scale,
                // projected by the main camera; the NGUI camera maps that screen point back to
                // world space, so the panel sits over the model on screen.
                Vector2 screenPosition = Camera.main.WorldToScreenPoint( new Vector3(characterObj.transform.position.x, character.CharactersAttribute.IconHeight * character.CharactersAttribute.Scale, characterObj.transform.position.z));
                _characterInfos[i].transform.position = UIManager.Instance.NGUICamera1.ScreenToWorldPoint(screenPosition);
	            _characterInfos[i].Init( character.Stars, "LV " + character.LV, character.Name);
            }
        }
    }

    /// <summary>
    /// Disables the character info UI.
    /// </summary>
    public void DisableCharacterInfoUI()
    {
        // Each spawned panel is deinitialised but kept in its slot for reuse by the next
        // EnableCharacterInfoUI.
        for (int i = 0; i < _characterInfos.Length; ++i)
        {
            if (_characterInfos[i] != null)
            {
                _characterInfos[i].DeInit();
            }
        }
    }

    /// <summary>
	/// 开始粗所Listening
	/// </summary>
	public void StartNFCListening()
	{		
		// Each call adds NFCCallBack once more, so calls need pairing with StopNFCListening or a
		// tag is handled more than once.
		NFCManager.Instance.EnableNFC = true;
		NFCManager.Instance.OnNewIntentHandle += NFCCallBack;
		_isNFCListeningStarted = true;
	}
	/// <summary>
	/// 取消NFC Listening
	/// </summary>
	public void StopNFCListening()
	{
		NFCManager.Instance.OnNewIntentHandle -= NFCCallBack;
		NFCManager.Instance.EnableNFC = false;
		_isNFCListeningStarted = false;
	}

    /// <summary>
    /// Pending max-level messages, drained one per confirm box by ShowMaxLvHint.
    /// </summary>
    Queue<string> _maxLvMsg = new Queue<string>();
    private void CheckNewCharGetMaxLv(ConfirmMsgData[] data)
    {
        for (int i = 0; i < data.Length; ++i )
        {
            // Only CharMarkMaxLevel entries count; ParamInt0 is taken as a character attribute ID,
            // and IDs with no attribute data are skipped silently.
            if(data[i].Type == ConfirmMessageEnum.CharMarkMaxLevel)
            {
                CharactersAttributeData att;
                if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue((uint)data[i].ParamInt0, out att))
                {
                    _maxLvMsg.Enqueue(string.Format(UIUtil.GetUILocalizeMsg(2801),
                                                    att.Stars,
                                                    att.Name,
                                                    "\n"));
                }
            }
        }

        if (_maxLvMsg.Count != 0)
        {
            ShowMaxLvHint();
        }
    }

    private void ShowMaxLvHint()
    {
        // It passes itself as the confirm callback while messages remain, so boxes chain: with
        // three queued, closing the first and second opens the next, and the third gets null.
        UIUtil.ShowConfirmBox(_maxLvMsg.Dequeue(), _maxLvMsg.Count == 0 ? null : ShowMaxLvHint);
    }

	/// <summary>
	/// 收到R/W Tag返回的UID后，会自动调用该函数
	/// </summary>
	/// <param name='tagUID'>
	/// Tag UID.
	/// </param>
	private void NFCCallBack(byte[] tagUID)
	{
		// The UID bytes become a hex string without dashes, so bytes 04 A1 give "04A1".
		string Result = BitConverter.ToString(tagUID).Replace("-", string.Empty);
		CommonLogger.Warn("Get UID:" + Result);
		
		// The key joins account ID and tag UID, so on this device a tag unlocks once per account.
		string nfcIdentityKey = GameNetwork.LocalPlayer.AccountID + Result;
		
		if(PlayerPrefs.HasKey(nfcIdentityKey) == false)
		{
			uint attrID = NFCTagMap.Instance.GetAttrID(NFCTagMap.TagType.UID, tagUID);
			
			// An attribute ID of 0 means the tag has no mapping; the flag is stored only after a
			// successful unlock.
			if(attrID != 0)
			{
				NFCGetNewCardHandle.Instance.UnlockedCharacter(attrID);
				PlayerPrefs.SetInt(nfcIdentityKey, 1);
			}
			else
			{
				UIManager.Instance.ShowInformation(UIUtil.GetUILocalizeMsg(302), 3);
			}
		}
		else
		{
			UIManager.Instance.ShowInformation(UIUtil.GetUILocalizeMsg(301), 5);
		}
	}
	
	#endregion
	
	private void OnApplicationFocus(bool focusStatus)
    {
        // Runs on both focus gain and loss; the callback passed to InitRetry re-requests the
        // property sync and the CM cooldown.
        GameNetwork.InitRetry(() =>
        {
            Server.Agent.ReqSyncProperty();
            _sendRequestCMCooldDown();
        });
	}

    private void OnApplicationPause(bool pauseStatus)
    {   
        GameNetwork.InitRetry(() =>
        {
            Server.Agent.ReqSyncProperty();
            _sendRequestCMCooldDown();
        });
	}

    private void Awake()
    {
        // Lobby panels are created here, before Start, so LobbyStageFunctionListHandle and the
        // other handles used in Start and LobbyUIInit are expected to exist by then.
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_UpperFunctionList);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_CenterDragArea);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_ButtonLeftFunctionList);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_StageFunctionList);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.Common_Marquee);
        UIManager.Instance.CreatePanel(UIManager.UIPanelType.DebugUI);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.DebugUI, false);

        // The debug menu opens only when the GameSystem object's LMOGameSystem reports IsDebug.
        if (GameObject.Find("GameSystem").GetComponent<LMOGameSystem>().IsDebug)
        {
            DebugMenuHandle.Open();
        }

        ParameterAttributeData param;
        // Each parameter is optional; when a lookup fails the field keeps its default.
        if (ParameterAttributeData.TryGetParameterAttribute(3, out param))
        {
			EnergyRecoverMaxValue = param.Parameter1;
        }

        if (ParameterAttributeData.TryGetParameterAttribute(31, out param))
        {
            _energyRecoverCD = param.Parameter1;
        }
		if (ParameterAttributeData.TryGetParameterAttribute(34, out param))
        {
            _CMRecoverMaxCD = param.Parameter1;
        }
    }
    
	/// <summary>
	/// The empty delegates let the refresh calls run with no subscribers.
	/// </summary>
	public static Action RefreshEnergyDelegate = delegate{ };
    public static Action RefreshCMDelegate = delegate{	};

    private void Start()
    {
        // Set before the first requests, so timer callbacks act from now on.
        awakeStatus = true;
        // 監聽SQS SyncProperty事件 (體力相關)
		Server.Agent.OnResSyncProperty += OnReceiveSyncProperty;

        Server.Agent.ReqSyncProperty();
		
		_sendRequestCMCooldDown();
		//GO by will open initial
		LobbyStageFunctionListHandle.Instance.OpenPanel();
		//global way(too many will cause error)
		switch (UICommon.Instance.ReturnLobbyWillOpenUI)
        {
            case UIManager.UIPanelType.Lobby_StagePrepare:
                {
                    UIManager.Instance.SystemUIList.Add(UIManager.SystemUIType.StageSelect);
                    UIManager.Instance.OpenUI(UIManager.SystemUIType.StagePrepare);
                    PvePrepareController.OpenPvePrepareUI();
                    break;
                }
            case UIManager.UIPanelType.Lobby_StageSelect:
                {
                    // The value 1 equals SendRequest, so the next Update begins the wait and retry
                    // cycle.
                    StageRequestState = 1;
                    UIManager.Instance.OpenUI(UIManager.SystemUIType.StageSelect);
                    PveStageController.OpenPveStageUI();
                    break;
                }
            case UIManager.UIPanelType.Lobby_PVPMainFunction:
                {
                    LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.PVPMainFunction);
                    PVPMainFunctionHandle.Instance.OpenPVPMainFunctionUI();
                    UIManager.Instance.OpenUI(UIManager.SystemUIType.PVPMainFunction);
                    break;
                }
            case UIManager.UIPanelType.Lobby_ICStageSelect:
                {
                    UIManager.Instance.SystemUIList.Add(UIManager.SystemUIType.ChallengeStage);
                    LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.ICStageSelect);
                    UIManager.Instance.OpenUI(UIManager.SystemUIType.ICStageSelect);                    
                    break;
                }
			case UIManager.UIPanelType.Lobby_WorldBoss:
                {
                    UIManager.Instance.SystemUIList.Add(UIManager.SystemUIType.ChallengeStage);					
                    UIManager.Instance.OpenUI(UIManager.SystemUIType.WorldBoss);
                    WorldBossMainFunctionHandle.Instance.OpenWorldBossMainFunctionUI();
                    break;
                }
            default:
                {
                    if (GameNetwork.LocalPlayerComponent != null)
                    {
                        EnableCharacterInfoUI();
                    }
                    break;
                }
        }
		
		// Cleared so the requested screen opens only once per return to the lobby.
		UICommon.Instance.ReturnLobbyWillOpenUI = UIManager.UIPanelType.None;

        // Assignment replaces any earlier handler instead of adding one.
        Server.Agent.OnResConfirmMsg = CheckNewCharGetMaxLv;
        Server.Agent.ReqConfirmMsg();
	}

    /// <summary>
	///    Raises the destroy event.
	///    whenever game new or where awake error
	/// </summary>
	private void OnDestroy()
	{
        // Clearing the flag stops the static timers from sending requests; unsubscribing keeps
        // sync responses away from the destroyed object.
        awakeStatus = false;
        Server.Agent.OnResSyncProperty -= OnReceiveSyncProperty;
	}

    /// <summary>
	/// the total status
	/// </summary>
	public static int StageRequestState = 0;
	/// <summary>
	///  Update is called once per frame
	/// </summary>
	protected void Update()
	{
		// StartCoroutine runs WaitStage up to its first yield at once, which sets AfterCallWait,
		// so only one coroutine starts per request.
		if (StageRequestState == (int)StageLevelRequest.SendRequest)
		{
			//waits for 4 s no feedback will reset
			StartCoroutine(WaitStage(WAIT_STAGE_TIME));
		}
		
		//true exit
		if (StageRequestState == (int)StageLevelRequest.NoFeedBack)
		{
			// Setting SendRequest again makes the next frame start another 4 s wait; the loop
			// repeats until other code changes the state.
			StageRequestState = (int)StageLevelRequest.SendRequest; //restart 
			PveStageController.OpenPveStageUI();
		}
	}

    private IEnumerator<WaitForSeconds> WaitStage(float fTime)
	{
		StageRequestState = (int)StageLevelRequest.AfterCallWait;
		yield return new WaitForSeconds(fTime);
		//no response
		if (StageRequestState == (int)StageLevelRequest.AfterCallWait)
		{
			StageRequestState = (int)StageLevelRequest.NoFeedBack;
		}
	}
}
