/*
 * Client peer for the login server. TryConnect starts a Photon connect, which OnPeerStatusChanged
 * completes after encryption is established. SendCheckVersionRequest and SendLoginRequest then
 * send operations whose answers arrive in OnPeerOperationResponse. A login attempt stores one
 * LoginResponseHandler, and its codes are: Success cast to int with the game server address, app
 * name, session and expiry; -1 on disconnect; -2 on a server refusal; -3 if a login is already
 * pending; and -4 if the request could not be sent. Server refusals also show a confirm box and
 * notify listeners added through AddLoginFailedListen.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.PhotonClientUtility;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Protocol;

public class LoginPeer : SyncPhotonPeerBase<LoginPeer>
{
    /// <summary>
    /// Failure calls pass only the code, so the other parameters keep their defaults: null strings,
    /// an empty Guid and a default DateTime.
    /// </summary>
    public delegate void LoginResponseHandler(
        int responseCode,
        String gameAddress = null,
        String gameAppName = null,
        Guid session = new Guid(),
        DateTime expiredTime = new DateTime());

    private bool _tryingConnect = false;
    private Action<bool> _tryConnectCallback = null;

    private bool _tryingLogin = false;
    private LoginResponseHandler _tryLoginCallback = null;
    /// <summary>
    /// The constructor sets this to a no-op delegate so += can combine listeners onto it. Removing
    /// listeners can still leave it null, hence the check before it is invoked.
    /// </summary>
    private Action<LoginResponseContract.ResponseCode> _loginResponseFaileListen = null;

    /// <summary>
    /// Each event starts with an empty handler so it can be raised without a null check, and
    /// subscribers run after that handler.
    /// </summary>
    public event Action OnDisconnectEvent = () => {};
    public event Action OnExceptionOnConnect = () => {};
    public event Action<StatusCode> OnResiveUndefinePeerStatus = _ => {};
    public event Action<int> OnReceiveCheckVersion = _ => {};

    public LoginPeer()
        : base(ExitGames.Client.Photon.ConnectionProtocol.Tcp, true, 3, true)
    {
        _loginResponseFaileListen = _ => { };
    }

    static LoginPeer()
    {
        SetSendCode(0, 1, 2, 3, 4, 5, 6);
        SetReceiveCode(ReceiveCode.Receive1, ReceiveCode.Receive2, ReceiveCode.Receive3, ReceiveCode.Receive4, ReceiveCode.Receive5, ReceiveCode.Receive6, ReceiveCode.Receive7);
    }

    #region Methods

    /// <summary>
    /// Listeners get the raw server response code, and they are called after the login handler has
    /// already received -2.
    /// </summary>
    public void AddLoginFailedListen(Action<LoginResponseContract.ResponseCode> cb)
    {
        _loginResponseFaileListen += cb;
    }

    public void RemoveLoginFailedListen(Action<LoginResponseContract.ResponseCode> cb)
    {
        _loginResponseFaileListen -= cb;
    }

    #endregion

    #region Event handlers

    protected override void OnPeerStatusChanged(StatusCode statusCode)
    {
        CommonLogger.Debug("[LoginPeer.OnPeerStatusChanged] statusCode=" + statusCode);
        switch (statusCode)
        {
            case StatusCode.Connect:
                if (!this.Peer.EstablishEncryption())
                {
                    CommonLogger.Debug("[LoginPeer.OnPeerStatusChanged] EstablishEncryption fail!");
                    _tryingConnect = false;
                    if (_tryConnectCallback != null)
                    {
                        _tryConnectCallback(false);
                        _tryConnectCallback = null;
                    }
                }
                break;

            case StatusCode.EncryptionEstablished:
                _tryingConnect = false;
                if (_tryConnectCallback != null)
                {
                    _tryConnectCallback(true);
                    _tryConnectCallback = null;
                }
                break;

            case StatusCode.Disconnect:
                _tryingConnect = false;
                _tryingLogin = false;
                if (_tryConnectCallback != null)
                {
                    _tryConnectCallback(false);
                    _tryConnectCallback = null;
                }
                if (_tryLoginCallback != null)
                {
                    _tryLoginCallback(-1);
                    _tryLoginCallback = null;
                }
                OnDisconnectEvent();
                break;

            // Unlike Disconnect, a connect exception drops both pending callbacks without calling
            // them. Callers learn of the failure only through OnExceptionOnConnect.
            case StatusCode.ExceptionOnConnect :
                _tryingConnect = false;
                _tryingLogin = false;
                if( _tryConnectCallback != null )
                {
                    _tryConnectCallback = null;
                }
                if( _tryLoginCallback != null )
                {
                    _tryLoginCallback = null;
                }
                OnExceptionOnConnect();
                break;
            // Any other status code is passed out unchanged, and pending attempts and stored
            // callbacks are left as they are.
            default :
                OnResiveUndefinePeerStatus( statusCode );
                break;
        }
    }

    protected override void OnPeerDebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
        CommonLogger.Debug("[LoginPeer.OnPeerDebugReturn] level=" + level);
        CommonLogger.Debug("[LoginPeer.OnPeerDebugReturn] message=" + message);
    }

    protected override void OnPeerOperationResponse(ExitGames.Client.Photon.OperationResponse operationResponse)
    {
        switch ((OpCode)operationResponse.OperationCode)
        {
            case OpCode.CheckVersion:
                // ReturnCode is forwarded as it is, and OnReceiveCheckVersion subscribers decide
                // what its value means.
                var isMatchVersion = operationResponse.ReturnCode;
                OnReceiveCheckVersion(isMatchVersion);
                CommonLogger.Debug(string.Format("[LoginPeer.OnPeerOperationResponse] isMatchVersion={0}", isMatchVersion ));
                break;
            case OpCode.Login:
                var response = operationResponse.ToContract<LoginResponseContract>();

			    // A failed validation is only logged, and the callbacks below still run on
			    // whatever the contract holds.
			    if (!response.TryValidateParameters())
				    CommonLogger.Debug("[LoginPeer.OnPeerOperationResponse] OpCode=Login ErrorMessage=\n" + response.ErrorMessage);

                // With no stored handler, the response only clears _tryingLogin. No confirm box is
                // shown and failed-login listeners are not called.
                if (_tryLoginCallback != null)
                {
                    if ((LoginResponseContract.ResponseCode)response.ReturnCode == LoginResponseContract.ResponseCode.Success)
                    {
                        _tryLoginCallback((int)LoginResponseContract.ResponseCode.Success, response.GameServerAddress, response.ApplicationName, response.SessionID, response.ExpireTime);
                    }
                    else
                    {
                        // Each refusal moves the confirm window to the NGUI4 layer and shows its
                        // own localized message: 120 for a temporary ban, 121 for a permanent ban
                        // and 2 for anything else. All of them report -2 to the handler.
                        if ((LoginResponseContract.ResponseCode)response.ReturnCode == LoginResponseContract.ResponseCode.BanForTemporarily)
                        {
							ConfirmWindowsHandle.ChangeLayer( ConfirmWindowsHandle.Layer.NGUI4 );
                            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(120),null);
                            _tryLoginCallback(-2);
                        }
                        else if ((LoginResponseContract.ResponseCode)response.ReturnCode == LoginResponseContract.ResponseCode.BanForPermanent)
                        {
							ConfirmWindowsHandle.ChangeLayer( ConfirmWindowsHandle.Layer.NGUI4 );
                            UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(121),null);
                            _tryLoginCallback(-2);
						}
						else
						{
							ConfirmWindowsHandle.ChangeLayer( ConfirmWindowsHandle.Layer.NGUI4 );
							UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(2),null);
							_tryLoginCallback(-2);
						}
                        if(_loginResponseFaileListen != null)
                        {
                            _loginResponseFaileListen((LoginResponseContract.ResponseCode)response.ReturnCode);
                        }
                    }

                    _tryLoginCallback = null;
                }

                _tryingLogin = false;
                break;

            default:
                // Other opcode response
                CommonLogger.Debug("[LoginPeer.OnPeerOperationResponse] OpCode=" + (OpCode)operationResponse.OperationCode);
                break;
        }
    }

    #endregion

    #region Methods

    public void TryConnect(string address, string serverName, Action<bool> tryConnectResult)
    {
        if (_tryingConnect)
        {
            CommonLogger.Debug("[LoginPeer.TryConnect] peer is already connecting!");

            tryConnectResult(false);
            return;
        }

        CommonLogger.Debug("connecting address = " + address + " serverName = " + serverName);

        // If Photon already reports Connected or Connecting, success is reported at once without
        // waiting for encryption. The stored connect callback is cleared and not called.
        if(this.Peer.PeerState == PeerStateValue.Connected || this.Peer.PeerState == PeerStateValue.Connecting)
        {
            _tryConnectCallback = null;
            if (tryConnectResult != null)
                tryConnectResult(true);

            return;
        }

        if (!this.Peer.Connect(address, serverName))
        {
            if (tryConnectResult != null)
                tryConnectResult(false);
            return;
        }

        // A connect attempt is left pending only when Photon accepted Connect, and
        // OnPeerStatusChanged ends it.
        _tryingConnect = true;
        _tryConnectCallback = tryConnectResult;
    }


    public void SendCheckVersionRequest(String clientVersion, Action<bool> callback)
    {
        var opRequest = new ExitGames.Client.Photon.OperationRequest();
        opRequest.OperationCode = (byte)OpCode.CheckVersion;

        var parameters = new Dictionary<Byte, Object>();
        // The dictionary is empty at this point, so the version is stored under parameter key 0.
        parameters.Add((Byte)parameters.Count, clientVersion);
        opRequest.Parameters = parameters;

        // The callback below learns only whether OpCustom accepted the request. The server's
        // answer arrives later through OnReceiveCheckVersion.
        var isSent = this.Peer.OpCustom(opRequest, true, 0, true);

        if (callback != null)
            callback(isSent);
    }

    public void SendLoginRequest(string account, AccountType accountType, string password, string nickName, LoginResponseHandler callback)
    {
        // Only one login can be pending at a time. A second call gets -3 and leaves the first
        // attempt's handler in place.
        if (_tryingLogin)
        {
            // Already trying login!
            CommonLogger.Debug("[LoginPeer.SendLoginRequest] Already trying login!");
            callback(-3);
            return;
        }
        var request = new LoginRequestContract((byte)OpCode.Login);

        request.Account = account;
        request.AccountType = (short)accountType;
        request.Password = password;
        request.NickName = nickName;

        if (!this.Peer.OpCustom(request.ConverToRequest(), true, DefaultChannelID, true))
        {
            CommonLogger.Debug("[LoginPeer.SendLoginRequest] OpCustom failed!");
            if (callback != null)
                callback(-4);
            return;
        }

        // Unlike GamePeer's auth request, the pending state here is set only after the send
        // succeeds, so a refused send (-4) leaves nothing to roll back.
        _tryingLogin = true;
        _tryLoginCallback = callback;
    }
    #endregion
}
