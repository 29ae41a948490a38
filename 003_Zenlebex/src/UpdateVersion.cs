/*
 * Drives the startup screen that checks the client version and reconnects to a login server. Awake
 * hooks server and version events and loads a localized XML table that maps each MsgType to a
 * description and button text. ShowConnectResult opens the window with that text and a matching
 * callback, or closes the screen when the type has no entry. ReceiveCheckVersion branches on the
 * server's answer, and a positive answer switches to a second login address. Update then polls
 * updateFlag and connectFlag every frame; it starts a reconnect and a 10 second Wait coroutine,
 * which reports failure if no reply resets connectFlag first.
 */
using ExitGames.Client.Photon;
using Zenlebex.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class UpdateVersion : MonoBehaviour
{
	[SerializeField]
	private RawImage _maskBackground;
	[SerializeField]
	private GameObject _waitingCircle;
	[SerializeField]
	private UpdateVersionWindow _window;

	private const string _maskBackgroundPath                                   = "Prefabs/UI/{0}/Loading/Loading_Scenes_01";
	private const string _msgPath                                              = "TextAssets/{0}/LoginCheck";

	/// <summary>
	/// Lazy matching makes each bracketed tag a separate match, so "[b]x[/b]" yields two matches.
	/// </summary>
	private const string _pattern                                              = @"\[(.*?)\]";
    private UpdateVersion.MsgType _currentOpenType                             = MsgType.None;

	private Dictionary<MsgType, AttributeData> _attributeDatas                 = new Dictionary<MsgType, AttributeData>();

	private Texture _commonTexture;

	#region 斷線重連流程

	public enum UpdateState
	{
		Peace              =  -2,
		FirstConnecting    =  -1,
		BeginToConnectSecondServer  = 0,
		CallReconnect      =  1,

	}
	private int updateFlag  = (int)UpdateState.Peace;
	private int connectFlag = -1;
	private const float WAIT_CONNECT_TIME = 10;
	public enum ConnectState 
	{
		Rest               = -1,
		ReadyToCallWait    =  0,
		AfterCallWait      =  1,
		NoFeedBack   	   =  2,
	}
	#endregion

	#region ENUM STRUCT
	public struct AttributeData
	{
		public MsgType Type                                                    ;
		public string BtnText                                                  ;
		public string Description                                              ;
	}

	public enum MsgType
	{
		None = 0                                                               ,
		UpdateVersion                                                          ,
		Connecting                                                             ,
		Downloading                                                            ,
		ConnectServerFail                                                      ,
		RequestUpdateVersionFail                                               ,
        ExceptionOnConnect,
}

	#endregion

	#region Event

	/// <summary>
	/// Starts with an empty handler so CloseUI can raise it with no subscribers;
	/// UpdateVersionWindow subscribes to close itself.
	/// </summary>
	public static event Action CloseUIHandle = () =>{};

	public void OpenWindow(string description, string btnText, Action clickBtnCallback = null, Texture maskBackground = null)
	{
		// Without a texture, the mask keeps whatever state it already had.
		if(maskBackground != null)
		{
			_maskBackground.texture = maskBackground;
			_maskBackground.gameObject.SetActive(true);
		}

		_window.OpenWindow(description, btnText, clickBtnCallback);
	}

	#endregion

	#region LifeCycle
	/// <summary>
	/// Awake
	/// </summary>
	protected void Awake()
	{
		Singleton<Server>.Instance.ShowConnectResultHandler += ShowConnectResult;
		Server.LoginPeer.OnReceiveCheckVersion              += ReceiveCheckVersion;
		Server.LoginPeer.OnExceptionOnConnect               += ExceptionOnConnect;
		Singleton<Server>.Instance.SetConnectStateHandler   += SetConnectState;
		VersionManager.ChangeSceneHandler                   += CloseUI;
        Init();
	}
    protected void OnEnable()
	{
		_waitingCircle.SetActive(true);

		// NGUI input stays off while this screen is active; OnDisable turns it back on.
		SetUICameraEventState(false);
	}

	/// <summary>
	/// Start
	/// </summary>
	protected void Start()
	{
		ShowConnectResult(MsgType.Connecting);
	}

    protected void OnDisable()
    {
        _waitingCircle.SetActive(false);

        SetUICameraEventState(true);
    }

    /// <summary>
    /// Removes the handlers registered in Awake from the static events.
    /// </summary>
    protected void OnDestroy()
	{
		Singleton<Server>.Instance.ShowConnectResultHandler -= ShowConnectResult;
		Server.LoginPeer.OnReceiveCheckVersion              -= ReceiveCheckVersion;
		Server.LoginPeer.OnExceptionOnConnect               -= ExceptionOnConnect;
		Singleton<Server>.Instance.SetConnectStateHandler   -= SetConnectState;
		VersionManager.ChangeSceneHandler                   -= CloseUI;
	}
	#endregion

	protected void Update()
    {
        if (updateFlag == (int)UpdateState.Peace)
            return;

        if(updateFlag == (int)UpdateState.FirstConnecting) //Call主Server時
        {
            // Wait sets AfterCallWait before its first yield, so only one countdown starts per
            // ReadyToCallWait.
            if (connectFlag == (int)ConnectState.ReadyToCallWait)
            {
                // 倒數計時 10秒
                StartCoroutine(Wait(WAIT_CONNECT_TIME));
            }
            if (connectFlag == (int)ConnectState.NoFeedBack)
            {
                // Reset to Rest so the failure message is raised once from this state.
                connectFlag = (int)ConnectState.Rest;
                Debug.Log("Connect original Login Server Fail!! Try to re-Connect");

                ShowConnectResult(MsgType.ExceptionOnConnect);
                //Fail
            }
        }
        // _tryTosecondServerProcess only requests the disconnect, so reconnecting waits until the
        // peer reports Disconnected.
        if (updateFlag == (int)UpdateState.BeginToConnectSecondServer
            && Server.LoginPeer.Peer.PeerState == PeerStateValue.Disconnected)
        {
            updateFlag = (int)UpdateState.CallReconnect;
            connectFlag = (int)ConnectState.ReadyToCallWait;
        }

		if(updateFlag == (int)UpdateState.CallReconnect)
		{
            // The callback of _reConnect sets connectFlag to Rest, so a reply within the wait
            // keeps Wait from marking NoFeedBack.
            if (connectFlag == (int)ConnectState.ReadyToCallWait)
            {
                _reConnect();

                // 倒數計時 10秒
                StartCoroutine(Wait(WAIT_CONNECT_TIME));
            }
            if (connectFlag == (int)ConnectState.NoFeedBack)
			{
				Debug.Log("Connect Second Login Server Fail!! Try to re-Connect");

				ShowConnectResult(MsgType.ExceptionOnConnect);
				//Fail
			}
        }
    }

    #region 監聽
    private void OnClickUpdateVersionBtn()
	{
        CloseUI();
		Application.OpenURL(ConfigManager.UpdateVersionURL);
		Application.Quit();
	}

	private void OnClickRetryBtn()
    {
		ShowConnectResult(MsgType.Connecting);
		connectFlag = (int)ConnectState.Rest;

		// With the second server chosen, ReadyToCallWait lets Update run the reconnect again;
		// otherwise the version check is requested anew.
		if (ConfigManager.chooseSecond)
        {
            connectFlag = (int)ConnectState.ReadyToCallWait;
        }
        else
		{
			Singleton<Server>.Instance.CheckVersion(ConfigManager.BundleVersion);
		}
	}
	#endregion

	#region private
	/// <summary>
	/// 初始化讀外部參數及註冊事件
	/// </summary>
	private void Init()
	{
		_commonTexture = Resources.Load(string.Format(_maskBackgroundPath, ConfigManager.LocalizeVersion)) as Texture;

		var langAsset          = Resources.Load(string.Format(_msgPath, ConfigManager.LocalizeVersion)) as TextAsset;

        // Without the asset, the table stays empty and every ShowConnectResult call closes the
        // screen.
        if (langAsset != null)
        {
            var doc            = new XmlDocument(); 
            doc.LoadXml(langAsset.text);
            XmlNode root       = doc.DocumentElement;

            // Each child is one entry whose Type, Parameter1 and Parameter2 children fill Type,
            // Description and BtnText, after the text passes through ParseMsgToBBCode.
            foreach (XmlNode lang in root.ChildNodes)
            {
		       AttributeData data = new AttributeData();
		       foreach (XmlNode subtitle in lang.ChildNodes)
               {
                	string msg  = ParseMsgToBBCode(subtitle.InnerText);
					if (subtitle.Name == "Type")
					{
						data.Type = (MsgType) (int.Parse(msg));
					}
					if (subtitle.Name == "Parameter1")
					{
						data.Description = msg;
					}
					if (subtitle.Name == "Parameter2")
					{
						data.BtnText = msg;
					}
				}
				// An entry without a Type child is stored under MsgType.None, and a repeated Type
				// makes Dictionary.Add throw.
				_attributeDatas.Add(data.Type, data);
            }
        }
 	}

	private void CloseUI()
	{
		_currentOpenType = MsgType.None;
		_maskBackground.gameObject.SetActive(false);
		// Raising CloseUIHandle closes the window; deactivating this object then runs OnDisable,
		// which restores UI input.
		CloseUIHandle();
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// 接收伺服器回覆是否更新
	/// </summary>
	private void ReceiveCheckVersion(int matchState)
    {
		// Rest marks that a reply arrived, so a pending Wait will not report NoFeedBack.
		connectFlag = (int)ConnectState.Rest;
        // A negative answer asks the player to update, zero continues to downloading on the first
        // server, and a positive answer switches to the second login server.
        if (matchState < 0)
		{
			ShowConnectResult(MsgType.UpdateVersion);
		}
		else if (matchState > 0)
		{
            _tryTosecondServerProcess();
		}
		else 
		{
			ConfigManager.chooseSecond = false;
			ShowConnectResult(MsgType.Downloading);
		}
	}

	private void ExceptionOnConnect()
	{
		ShowConnectResult(MsgType.ExceptionOnConnect);
	}

	private void ShowConnectResult(MsgType type)
	{
		AttributeData outData;
		if (_attributeDatas.TryGetValue(type, out outData))
		{
			Action callBack = null; 
			// Only update and failure messages get a button action; Connecting and Downloading
			// open with no callback.
			switch(type)
			{
				case MsgType.UpdateVersion:
					callBack = OnClickUpdateVersionBtn;
					break;
				case MsgType.ConnectServerFail:
				case MsgType.RequestUpdateVersionFail:
				case MsgType.ExceptionOnConnect:                      
					callBack = OnClickRetryBtn;
					break;
			}

			OpenWindow(outData.Description, outData.BtnText, callBack, _commonTexture);
		}
		else
		{
			// A type missing from the table closes the screen instead of showing a message.
			CloseUI();
		}
	}
	

	private void SetUICameraEventState(bool state)
	{
		if(UICamera.eventHandler)
		{
			UICamera.eventHandler.useMouse      = state;
			UICamera.eventHandler.useTouch      = state;
			UICamera.eventHandler.useKeyboard   = state;
			UICamera.eventHandler.useController = state;
		}
	}
    private string ParseMsgToBBCode(string msg)
    {
        // Turns each "[name]" into "<name>" by dropping the first and last characters, so
        // "[b]Warn[/b]" becomes "<b>Warn</b>".
        return Regex.Replace(msg, _pattern, matchedName =>
        {
            return string.Format("<{0}>", matchedName.Value.Substring(1, matchedName.Length - 2));
        });
    }
    private void _tryTosecondServerProcess()
    {
        // Records the second-server choice so OnClickRetryBtn retries the reconnect rather than
        // the version check.
        ConfigManager.chooseSecond = true;
        Server.LoginAddress = ConfigManager.IPAddress;
        if (Server.LoginPeer.IsConnected) Server.LoginPeer.Disconnect();

        if (Server.GamePeer.IsConnected) Server.GamePeer.Disconnect();

        updateFlag = (int)UpdateState.BeginToConnectSecondServer;
    }
    private void _reConnect()
    {
        Server.LoginPeer.TryConnect(Server.LoginAddress, Server.LoginServerName
            , (LoSuccess) =>
            {
                connectFlag = (int)ConnectState.Rest;
                // Success resets the version match state and sets Peace, which stops the Update
                // polling.
                if (LoSuccess)
                {
                    VersionManager.MatchVersionState = 0;
                    updateFlag = (int)UpdateState.Peace;
                }
                else
                {
                    Debug.Log(" Second-Login Server connect Fail!");
                }
            }
        );
    }

    /// <summary>
    /// Lets Server set the state; ReadyToCallWait makes the next Update start the matching
    /// countdown.
    /// </summary>
    private void SetConnectState(UpdateState state)
    {
            updateFlag      = (int)state;
            connectFlag     = (int)ConnectState.ReadyToCallWait;
    }

    IEnumerator Wait(float fTime)
    {
        // Set synchronously when StartCoroutine is called, so Update does not start another wait
        // on the next frame.
        connectFlag = (int)ConnectState.AfterCallWait;
        yield return new WaitForSeconds(fTime);

        // Any handler that set Rest during the wait counts as a reply; only an unchanged flag
        // becomes NoFeedBack.
        if (connectFlag == (int)ConnectState.AfterCallWait)
        {
            connectFlag = (int)ConnectState.NoFeedBack;
        }
    }
    #endregion
}
