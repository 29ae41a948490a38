/*
 * Brings the client from disconnected to ready for lobby play in stages. It connects to the login
 * server for a session, connects to the game server that reply names and authorises the session
 * there, then waits up to five seconds for the lobby agent. Callers queue ready/unready callback
 * pairs through GetReady or Login; a new attempt starts only when none is running, and its outcome
 * answers the whole queue. Update retries failures while a retry budget remains, after which
 * callers are told and a confirm box may offer a retry. A rejected session or a server shutdown
 * stops network pumping and quits the app once confirmed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Zenlebex.Sqs.Protocol;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.Logging;
using System.Text.RegularExpressions;

public class Server : Zenlebex.Framework.Singleton<Server>
{
    #region Constants
    /// <summary>
    /// Shown when session authorisation answers -2.
    /// </summary>
    private const string ERR_ACCOUNT_LOGIN_OTHER = "Your Account is logined on other device.";
    private const string ERR_SERVER_SHUTDOWN = "Server shutdown.";
    #endregion

    #region Inner Struct
    /// <summary>
    /// One caller's pair of outcome callbacks, held in _cbQueue until the current attempt ends.
    /// </summary>
    public struct CallBack
    {
        internal Action onReadyCallback;
        internal Action<UnreadyReason> onUnreadyCallback;
    }
    #endregion

    #region Inner enum
    /// <summary>
    /// Advanced by ChangeStatus in connection order. AgentReady falls back to NotReady when the
    /// game peer disconnects.
    /// </summary>
    public enum Status
    {
        NotReady,
        ConnectingToLoginServer,
        RequestingSession,
        ConnectingToGameServer,
        AuthorizingSession,
        WaitingForAgent,
        AgentReady,
    }
    public enum UnreadyReason
    {
        ConnectToLoginFail,
        LoginFail,
        LoginFailReturnCode,
        ConnectToGameFail,
        AuthSessionFail,
        WaitingLobbyAgent,
        LobbyAgentNotFound,
        ServerShutdown
    }
    #endregion

    #region Properties
    public static LoginPeer LoginPeer { get; private set; }
    public static GamePeer GamePeer { get; private set; }
    public static LobbyView LobbyView { get; private set; }
    public static Status CurrentStatus { get; private set; }

    /// <summary>
    /// Login credentials and the login-server target used by ConnLoginServer. Nothing here checks
    /// them, so they must be set before GetReady or Login.
    /// </summary>
    public static string Account { get; set; }
    public static AccountType AccountType { get; set; }
    public static string Password { get; set; }
    public static string NickName { get; set; }
    public static string LoginAddress { get; set; }
    public static string LoginServerName { get; set; }
    /// <summary>
    /// Starts with a no-op handler, so ChangeStatus can invoke it even with no subscribers.
    /// </summary>
    public static event Action<Status> OnStatusChanged = (a) => { };

    // Game session data
    private static Guid _session = Guid.Empty;
    /// <summary>
    /// Session, expiry, game address and server name come from a successful login reply. They let
    /// _GetReady reconnect straight to the game server while the session is unexpired.
    /// </summary>
    public static Guid Session { get { return _session; } set { _session = value; } }

    private static DateTime _expiredTime = DateTime.MinValue;
    public static DateTime SessionExpiredTime { get { return _expiredTime; } set{ _expiredTime = value;} }

    private static string _gameServerName = null;
    public static string GameServerName { get { return _gameServerName; } set { _gameServerName = value; } }

    private static string _gameAddress = null;
    public static string GameAddress { get { return _gameAddress; } set { _gameAddress = value; } }

    public static LobbyAgent Agent { get { return LobbyView.Agent; } }

    /// <summary>
    /// Deadline for the lobby agent wait. DateTime.MinValue means no wait is running, and _GetReady
    /// uses this to choose between WaitingLobbyAgent and LobbyAgentNotFound.
    /// </summary>
    private DateTime _waitForLobbyAgentTimeout = DateTime.MinValue;
    #endregion

    public event Action<UpdateVersion.MsgType> ShowConnectResultHandler = (a) => {};
    public event Action<UpdateVersion.UpdateState> SetConnectStateHandler = (a) => {};


    /// <summary>
    /// Callers waiting for the running attempt. The queue is drained on success and cleared on
    /// fatal failures.
    /// </summary>
    private Queue<CallBack> _cbQueue;
    /// <summary>
    /// Action offered on the connection-error box: _ReTryConnect after GetReady, null after Login.
    /// </summary>
    private Action _retryCallback;
    /// <summary>
    /// Automatic retries left; Update spends one per retry.
    /// </summary>
    private int _curReTryTimes;
    /// <summary>
    /// Set by OnUnreadyCallback so the retry starts from Update on a later frame instead of inside
    /// the failure callback.
    /// </summary>
    private bool _beConnectFailed;
    /// <summary>
    /// Once set, Update stops pumping the peers and the view for the rest of the run.
    /// </summary>
    private bool _stopServer;

    private const int MaxQueueSize = 255;
    private const int MaxReTryTimes = 7; // 連線錯誤的最大重試次數

    /// <summary>
    /// Splits "ip:port" at the first colon.
    /// </summary>
    static char[] DEL = new char[] {':'};
    /// <summary>
    /// Digits only, so a port with a sign or spaces, which Int32.TryParse would accept, is
    /// rejected.
    /// </summary>
    static Regex _numericReg = new Regex(@"^[0-9]+$",RegexOptions.ExplicitCapture);

    public void Awake()
    {
        Debug.Log("[Server.Awake]");
        _stopServer = false;

        // Registers the custom serialisable types with Photon before any peer is created.
        CustomSerializeUtil.Instance.RegisterSerializeDataClient( ExitGames.Client.Photon.PhotonPeer.RegisterType );
        
        LoginPeer = new LoginPeer();
        GamePeer = new GamePeer();
        LobbyView = new LobbyView();

        // A shutdown notice from the game server, or a login reply with the Shutdown code, ends in
        // the same quit dialog as a rejected session.
        GamePeer.OnServerShutdownListen += (success, reason) => {OnAuthSessionFailed(ERR_SERVER_SHUTDOWN);}; 
        
        LoginPeer.AddLoginFailedListen((reason) => {
            CurrentStatus = Status.NotReady;
            if ( reason == LoginResponseContract.ResponseCode.Shutdown )
                OnAuthSessionFailed(ERR_SERVER_SHUTDOWN); 
        });
        CurrentStatus = Status.NotReady;
        LobbyView.AttachPeer(GamePeer);

        _cbQueue = new Queue<Server.CallBack>();
        Session = Guid.Empty;
        SessionExpiredTime = DateTime.MinValue;
		// Empty strings fail IsValidAddress, so the first attempt after Awake goes through the
		// login server.
		GameAddress = string.Empty;
        GameServerName = string.Empty;
    }

    public void Start()
    {
        Debug.Log("[Server.Start]");
    }

    public void ClearSessionData()
    {
        GameAddress = null;
        GameServerName = null;
        Session = Guid.Empty;
        SessionExpiredTime = DateTime.MinValue;
    }

    public bool IsConnected()
    {
        // A connected game peer is not enough; the lobby agent must also exist.
        return GamePeer.IsConnected && LobbyView.Agent != null;
    }

    public void ClearConnectQuene()
    {
        _cbQueue.Clear();
    }

    public void ClearReTryTimes()
    {
        _curReTryTimes = 0;
    }

    /// <summary>
    /// Retry Connect
    /// </summary>
    /// <param name="onReadyCallback"></param>
    /// <param name="onUnreadyCallback"></param>
    public void GetReady(Action onReadyCallback, Action<UnreadyReason> onUnreadyCallback)
    {
        _retryCallback = new Action(_ReTryConnect);
        // Up to 256 callers can be queued, since the check still allows a pair when Count equals
        // 255. Past that, the pair is dropped and never called.
        if (_cbQueue.Count <= MaxQueueSize)
        {
            CallBack addCallBack;
            addCallBack.onReadyCallback = onReadyCallback;
            addCallBack.onUnreadyCallback = onUnreadyCallback;

            _cbQueue.Enqueue(addCallBack);
        }

        // Any other status means an attempt is in flight, and the new pair just waits in the queue
        // for its result.
        if (CurrentStatus == Status.AgentReady || CurrentStatus == Status.NotReady)
        {
            _beConnectFailed = false;
            // With 7 retries, up to eight attempts run before callers are told. Each failure with
            // budget left sets _beConnectFailed, then Update lowers 7 to 6 and retries. Only a
            // failure with the budget at 0 reaches the callers.
            _curReTryTimes = MaxReTryTimes;
            _GetReady();
        }
    }

    /// <summary>
    /// Separate from the session flow. It only connects the login peer and sends the client
    /// version, reporting connect or send failures through ShowConnectResultHandler.
    /// </summary>
    public void CheckVersion(string clientVersion) {
        if (LoginPeer != null) {
            SetConnectStateHandler(UpdateVersion.UpdateState.FirstConnecting);
            LoginPeer.TryConnect(LoginAddress, LoginServerName, (bool succeed) =>
            {
                if (succeed)
                {
                    LoginPeer.SendCheckVersionRequest(clientVersion, (bool result) => {
                        if (result) {
                            Debug.Log("Send Check Version Request Success!");
                        }
                        else {
                            Debug.Log("Send Check Version Request Fail!");
                            ShowConnectResultHandler(UpdateVersion.MsgType.RequestUpdateVersionFail);
                        }
                    });
                }
                else
                {
                    Debug.Log("Connect Server Fail!");
                    ShowConnectResultHandler(UpdateVersion.MsgType.ConnectServerFail);
                }
            });
        }
    }
    public void Login(Action onReadyCallback, Action<UnreadyReason> onUnreadyCallback) 
    {
        // A login gets no automatic retries and no retry button, so its first failure goes
        // straight to the callers.
        _retryCallback = null;
        if (_cbQueue.Count <= MaxQueueSize)
        {
            CallBack addCallBack;
            addCallBack.onReadyCallback = onReadyCallback;
            addCallBack.onUnreadyCallback = onUnreadyCallback;

            _cbQueue.Enqueue(addCallBack);
        }

        if (CurrentStatus == Status.AgentReady || CurrentStatus == Status.NotReady)
        {
            _beConnectFailed = false;
            _curReTryTimes = 0;
            _GetReady();
        }
    }
    private void OnReadyCallback()
    {
        // Dequeues before each call, so the queue is empty once every waiting caller has been
        // told.
        while (_cbQueue.Count > 0)
        {
            CallBack temp = _cbQueue.Dequeue();
            temp.onReadyCallback();
        }
    }

    private void OnAuthSessionFailed(string message)
    {
        // Stops Update from pumping the peers, so no retry or further traffic follows.
        _stopServer = true; 
        
        GameNetwork.DeInit ();
		ConfirmWindowsHandle.ChangeLayer ( ConfirmWindowsHandle.Layer.NGUI4 );
        UIUtil.ShowConfirmBox(message,
            () =>
            {
                // Confirming the box quits the application; nothing leads back into the connection
                // flow.
                Application.Quit();
            });
    }

    private void OnUnreadyCallback(UnreadyReason reason)
    {
        // A rejected session or a shutdown skips retries and drops every queued caller without
        // calling them.
        if (reason == UnreadyReason.AuthSessionFail)
        {
            _cbQueue.Clear();
            OnAuthSessionFailed(ERR_ACCOUNT_LOGIN_OTHER);
            return;
        }
        else if (reason == UnreadyReason.ServerShutdown)
        {
            _cbQueue.Clear();
            OnAuthSessionFailed(ERR_SERVER_SHUTDOWN);
            return;
        }

        // While retries remain, the failure is only flagged. Update starts the next attempt, and
        // queued callers keep waiting.
        if (_curReTryTimes > 0)
        {
            _beConnectFailed = true;
            return;
        }
        else
        {
            // The callers are told from a copy, so one that asks again from its callback is queued
            // safely. Only a retry from the confirm box answers the queued callers again; without a
            // retry action (a login) nothing is left queued.
            IEnumerator<CallBack> it = ((IEnumerable<CallBack>)_cbQueue.ToArray()).GetEnumerator();
            if (_retryCallback == null)
                _cbQueue.Clear();
            while (it.MoveNext())
            {
                it.Current.onUnreadyCallback(reason);
            }
            CurrentStatus = Status.NotReady;
            // A login rejected with a return code gets no connection-error box and leaves nothing
            // queued. The callers have already been told the reason.
            if (reason == UnreadyReason.LoginFailReturnCode)
            {
                _cbQueue.Clear();
                return;
            }

            string alertMsg = string.Empty;

            // Looks up the connection error text first as a system message, then as a server
            // error. If neither exists, no box is shown and nothing offers a retry.
            if (!SystemErrorMessage.TryGetSystemMessage(SystemError.CONNECT_ERROR, out alertMsg))
                if (!SystemErrorMessage.TryGetServerErrorMsg(SystemError.CONNECT_ERROR, out alertMsg))
                    return;

            ConfirmWindowsHandle.ChangeLayer (ConfirmWindowsHandle.Layer.NGUI4);
            // After Login, _retryCallback is null and the queue was emptied above. After GetReady,
            // the button runs _ReTryConnect with a fresh budget of seven.
            UIUtil.ShowConfirmBox(alertMsg, _retryCallback);
        }
    }

    private void _ReTryConnect()
    {
        // Restores the full budget, so each confirm-box retry allows another eight attempts.
        _beConnectFailed = false;
        _curReTryTimes = MaxReTryTimes;
        _GetReady();
    }

    private void _GetReady()
    {
        // Every attempt reports through these two handlers, which pass the outcome to the queue or
        // to the retry logic.
        Action onReadyCallback = new Action(OnReadyCallback);
        Action<UnreadyReason> onUnreadyCallback = new Action<UnreadyReason>(OnUnreadyCallback);

        if (GamePeer.IsConnected)
        {
            // When already connected, a missing agent is reported as WaitingLobbyAgent while a
            // wait deadline is set, and otherwise as LobbyAgentNotFound. A present agent answers
            // the queue as ready.
            if (LobbyView.Agent == null)
            {
                if (onUnreadyCallback != null){
                    onUnreadyCallback(_waitForLobbyAgentTimeout != DateTime.MinValue ? UnreadyReason.WaitingLobbyAgent : UnreadyReason.LobbyAgentNotFound);
                }
            }
            else if (onReadyCallback != null)
            {
                onReadyCallback();
            }
        }
        else
        {
            if (IsValidAddress(GameAddress))
            {
                // A cached session is reused only with a valid address and an expiry later than
                // now; otherwise a fresh login is requested.
                if (SessionExpiredTime != DateTime.MinValue && SessionExpiredTime > DateTime.Now)
                {
                    ConnectAndAuthSession(onReadyCallback,
                        (UnreadyReason reason) =>
                        {
                            // A rejected session keeps the cached data. Any other failure clears
                            // it, so the next attempt logs in again instead of reusing the
                            // session.
                            if (reason == UnreadyReason.AuthSessionFail)
                            {
                                if (onUnreadyCallback != null)
                                {
                                    onUnreadyCallback(reason);
                                }
                            }
                            else
                            {
                                ClearSessionData();
                                onUnreadyCallback(reason);
                            }

                        });

                    return;
                }
            }

            // Reached when there is no usable cached session, including after it expires.
            ConnLoginServer(onReadyCallback, onUnreadyCallback);
        }
    }

    private void ConnLoginServer(Action onReadyCallback, Action<UnreadyReason> onUnreadyCallback)
    {
        ChangeStatus(Status.ConnectingToLoginServer);
        LoginPeer.TryConnect(LoginAddress, LoginServerName, (bool succeed) =>
        {
            if (succeed)
            {
                ChangeStatus(Status.RequestingSession);
                CommonLogger.Debug(string.Format("LoginPeer.SendLoginRequest Account={0}", Account));
                LoginPeer.SendLoginRequest(Account, AccountType, Password, NickName,
                    (int loginSucceed, string address, string serverName, Guid session, DateTime expiredTime) =>
                    {
                        // The login connection is closed as soon as the reply arrives, whatever
                        // its result.
                        LoginPeer.Disconnect();     //  It's time to disconnect

                        if (loginSucceed == 1)
                        {
                            GameAddress = address;
                            GameServerName = serverName;
                            Session = session;
                            SessionExpiredTime = expiredTime;
                            // Hands the new session to the game peer before connecting to the
                            // address from the reply.
                            Server.GamePeer.SetSessionID(Session);
                            CommonLogger.Debug("[Server.GetReady] GameAddress=" + GameAddress);
                            ConnectAndAuthSession(onReadyCallback, onUnreadyCallback);
                        }
                        else
                        {
                            ChangeStatus(Status.NotReady);
                            ClearSessionData();
                            if (onUnreadyCallback != null)
                            {
                                // -2 maps to LoginFailReturnCode, which OnUnreadyCallback reports
                                // without a connection-error box; any other failure code is
                                // LoginFail.
                                onUnreadyCallback(loginSucceed == -2 ? UnreadyReason.LoginFailReturnCode : UnreadyReason.LoginFail);
                            }
                        }
                    });
            }
            else
            {
                // Without a ready callback, the failure only changes the status and the cached
                // session is kept.
                if (onReadyCallback != null)
                {
                    ChangeStatus(Status.NotReady);
                    ClearSessionData();
                    if (onUnreadyCallback != null)
                    {
                        onUnreadyCallback(UnreadyReason.ConnectToLoginFail);
                    }
                }
                else
                {
                    ChangeStatus(Status.NotReady);
                }
            }
        });
    }

    private bool IsValidAddress(string GameAddress)
    {
        if (GameAddress == null) {
            return false;
        }
        
        string[] ss = GameAddress.Split(Server.DEL, 2);
        // A split limited to two parts never returns more than two, so this check fails only when
        // there is no colon.
        if (ss == null || ss.Length != 2) {
            return false;
        } 
        
        IPAddress ip;
        if (!IPAddress.TryParse(ss[0], out ip)) {
            return false;
        }
        
        if (!_numericReg.IsMatch(ss[1])) {
            return false;
        }
        
        int port;
        // Int32.TryParse also rejects digit strings too long for an int.
        if (! Int32.TryParse(ss[1], out port) 
            || port < 0 
            || port > 65535) {
            return false;
        }

        return true;
    }
    
    private void ConnectAndAuthSession(Action onReadyCallback, Action<UnreadyReason> onUnreadyCallback)
	{
		ChangeStatus (Status.ConnectingToGameServer);
        GamePeer.TryConnect(GameAddress, GameServerName, (bool succeed) =>
        {
            if (succeed)
            {
                ChangeStatus (Status.AuthorizingSession);
                GamePeer.SendAuthSessionRequest(Account, Session,
                    (bool authSessionSucceed, int reason) =>
                    {
                        if (authSessionSucceed)
                        {
                            // The agent may arrive after authorisation. This sets a five-second
                            // budget, which WaitForLobbyAgent checks.
                            _waitForLobbyAgentTimeout = DateTime.Now + TimeSpan.FromSeconds(5);
                            StartCoroutine(WaitForLobbyAgent(onReadyCallback, onUnreadyCallback));
                        }
                        else
                        {
                            GamePeer.Disconnect();
                            ChangeStatus(Status.NotReady);
                            if (onUnreadyCallback != null)
                            {
                                ClearSessionData();
								// -2 is a rejected session and -3 a server shutdown. Any other
								// code is reported as ConnectToLoginFail and so goes through the
								// normal retry path.
								if ( reason == -2 )
                                    onUnreadyCallback(UnreadyReason.AuthSessionFail);
								else if ( reason == -3 )
                                    onUnreadyCallback(UnreadyReason.ServerShutdown);
								else
									onUnreadyCallback(UnreadyReason.ConnectToLoginFail);

                            }
                        }
                    });
            }
            else if (onReadyCallback != null)
            {
                ChangeStatus(Status.NotReady);
                ClearSessionData();
                if (onUnreadyCallback != null)
                {
                    onUnreadyCallback(UnreadyReason.ConnectToGameFail);
                }
            }
        });
    }

    private IEnumerator WaitForLobbyAgent(Action onReadyCallback, Action<UnreadyReason> onUnreadyCallback)
    {
        ChangeStatus(Status.WaitingForAgent);
        // Checks once per frame until the agent appears or the deadline passes.
        while (LobbyView.Agent == null && _waitForLobbyAgentTimeout > DateTime.Now)
        {
            yield return null;
        }
        // Clearing the deadline marks the wait as over for _GetReady.
        _waitForLobbyAgentTimeout = DateTime.MinValue;

        if (LobbyView.Agent == null)
        {
            if (GamePeer.IsConnected)
            {
                GamePeer.Disconnect();
            }
            ChangeStatus(Status.NotReady);
            ClearSessionData();
            if (onUnreadyCallback != null)
            {
                onUnreadyCallback(UnreadyReason.LobbyAgentNotFound);
            }
        }
        else
        {
            ChangeStatus(Status.AgentReady);
            // From here on, a game peer disconnect drops the status back to NotReady, so the next
            // GetReady or Login starts a new attempt.
            SetNotReadyOnGamePeerDisconnected();
            if (onReadyCallback != null)
            {
                onReadyCallback();
            }
        }
    }

    private void SetNotReadyOnGamePeerDisconnected()
    {
        Action handler = null;
        // handler is declared first so the lambda can unsubscribe itself; it runs on the first
        // disconnect only.
        GamePeer.OnDisconnectEvent += handler = () =>
        {
            GamePeer.OnDisconnectEvent -= handler;
            ChangeStatus(Status.NotReady);
        };
    }

    private void ChangeStatus(Status status)
    {
        CurrentStatus = status;
        // Listeners see the status after it has been stored.
        OnStatusChanged.Invoke(status);
    }

    #region Frame Process
    public void Update()
    {
        if (_stopServer==true)
        {
            return;
        }

        // The peers and the view are advanced once per frame from here, before any retry is
        // started.
        LoginPeer.Update();
        GamePeer.Update();
        LobbyView.Update();

        if (_beConnectFailed == true)
        {
            // At most one retry per frame, each costing one from the budget.
            if (_curReTryTimes > 0)
            {
                _beConnectFailed = false;
                _curReTryTimes--;
                _GetReady();
            }
        }
    }
    #endregion

    public void OnApplicationQuit() {
        CommonLogger.Debug("[Server.OnApplicationQuit]");
        // A GameStartTime of 0 means play-time tracking has not started, so nothing is logged.
        if (GameStartTime != 0f) {
            // Adds the time since the last start or resume: started at 100 s and quitting at 160 s
            // adds 60.
            float d = Time.realtimeSinceStartup - GameStartTime;
            TotalPlayTime += d;
            LobbyView.Agent.ReqLog("Quit " + TotalPlayTime);
            // Pumped once right after the log request, before the disconnects below.
            GamePeer.Update();
            LobbyView.Update();
        }
        if(LoginPeer.IsConnected) {
            LoginPeer.Disconnect();
        }
        if (GamePeer.IsConnected) {
            GamePeer.Disconnect();
        }
        TalkingDataGA.OnEnd();
    }



    public static float GameStartTime { get; set; }
    public static float TotalPlayTime { get; set; }


    public void OnApplicationPause(bool pause)
    {
        CommonLogger.Debug("[Server.OnApplicationPause]" + pause);
        if (GameStartTime != 0f) {
            if (pause) {
                // Same accounting as on quit. The resume branch restarts the clock so paused time
                // is not counted: paused at 160 s and resumed at 500 s, counting starts again from
                // 500.
                float d = Time.realtimeSinceStartup - GameStartTime;
                TotalPlayTime += d;
                LobbyView.Agent.ReqLog("Pause " + TotalPlayTime);
                GamePeer.Update();
                LobbyView.Update();
                TalkingDataGA.OnEnd();
            }
            else {
                GameStartTime = Time.realtimeSinceStartup;
                // Reopens the TalkingData session that was ended on pause.
                TalkingDataGA.OnStart(Zenlebex.Framework.ConfigManager.TalkingData_AppID, Zenlebex.Framework.ConfigManager.TalkingData_ChannelID);
            }
        }
    }
}
