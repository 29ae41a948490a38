/*
 * Client peer for a game server connection. Callers first call TryConnect, which starts the Photon
 * connect and stores a callback. OnPeerStatusChanged then ends that attempt once encryption is
 * established or fails. Once connected, SendAuthSessionRequest sends the account and session and
 * stores its handler, which OnPeerOperationResponse completes with a reason code. A flag guards
 * each kind of attempt, so only one connect and one auth can be pending, and a disconnect fails
 * both pending callbacks.
 */
using System;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.PhotonClientUtility;
using Zenlebex.Sqs.Protocol;

public class GamePeer : SyncPhotonPeerBase<GamePeer>
{
	/// <summary>
	/// reason is 0 for success or a local refusal, -1 for a disconnect, -2 for an unlisted server
	/// code and -3 for a server shutdown.
	/// </summary>
	public delegate void AuthSessionResponseHandler(bool succeed, int reason = 0);
	private bool _tryingConnect = false;
	private Action<bool> _tryConnectCallback = null;

	private bool _tryingAuthSession = false;
	private AuthSessionResponseHandler _tryAuthSessionCallback = null;

	/// <summary>
	/// Called with (false, -3) alongside the pending auth handler when the server answers
	/// AuthSession with ServerShutdown. It is not called when no auth request is pending.
	/// </summary>
	public AuthSessionResponseHandler OnServerShutdownListen = null;

	/// <summary>
	/// Starts with an empty handler so OnPeerStatusChanged can raise it without a null check.
	/// Subscribers added with += run after it.
	/// </summary>
	public event Action OnDisconnectEvent = () => { };

	public GamePeer()
		: base(ExitGames.Client.Photon.ConnectionProtocol.Tcp, true, 1, true)
	{
	}

	/// <summary>
	/// Runs once before GamePeer is first used and registers this peer type's send and receive
	/// codes with the base class.
	/// </summary>
	static GamePeer()
	{
		SetSendCode(0, 1, 2, 3, 4, 5, 6);
		SetReceiveCode(ReceiveCode.Receive1, ReceiveCode.Receive2, ReceiveCode.Receive3, ReceiveCode.Receive4, ReceiveCode.Receive5, ReceiveCode.Receive6, ReceiveCode.Receive7);
	}

	#region Event handlers

	protected override void OnPeerStatusChanged(ExitGames.Client.Photon.StatusCode statusCode)
	{
		CommonLogger.Debug("[GamePeer.OnPeerStatusChanged] statusCode=" + statusCode);
		switch (statusCode)
		{
		case ExitGames.Client.Photon.StatusCode.Connect:
			// A plain connect is not reported to the caller yet; the callback waits for
			// EncryptionEstablished. The attempt ends here with false only if encryption cannot
			// even be started.
			if (!this.Peer.EstablishEncryption())
			{
				CommonLogger.Debug("[GamePeer.OnPeerStatusChanged] EstablishEncryption fail!");
				_tryingConnect = false;
				if (_tryConnectCallback != null)
				{
					_tryConnectCallback(false);
					_tryConnectCallback = null;
				}
			}
			break;

		case ExitGames.Client.Photon.StatusCode.EncryptionEstablished:
			_tryingConnect = false;
			if (_tryConnectCallback != null)
			{
				_tryConnectCallback(true);
				_tryConnectCallback = null;
			}
			break;

		// A drop while either attempt is pending completes it as failed, with the auth handler
		// getting reason -1, before OnDisconnectEvent subscribers run.
		case ExitGames.Client.Photon.StatusCode.Disconnect:
			_tryingConnect = false;
			_tryingAuthSession = false;
			if (_tryConnectCallback != null)
			{
				_tryConnectCallback(false);
				_tryConnectCallback = null;
			}
			if (_tryAuthSessionCallback != null)
			{
				_tryAuthSessionCallback(false, -1);
				_tryAuthSessionCallback = null;
			}
			OnDisconnectEvent();
			break;
		}
	}

	protected override void OnPeerDebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
	{
		CommonLogger.Debug("[GamePeer.OnPeerDebugReturn] level=" + level);
		CommonLogger.Debug("[GamePeer.OnPeerDebugReturn] message=" + message);
	}

	protected override void OnPeerEvent(ExitGames.Client.Photon.EventData eventData)
	{
		// nothing
	}

	protected override void OnPeerOperationResponse(ExitGames.Client.Photon.OperationResponse operationResponse)
	{
		CommonLogger.Debug("[OnPeerOperationResponse]");
		switch ((OpCode)operationResponse.OperationCode)
		{
		case OpCode.AuthSession:
			// AuthSession response

			CommonLogger.Debug("[OnPeerOperationResponse] OpCode.AuthSession");
			var response = operationResponse.ToContract<AuthSessionResponseContract>();

			if (!response.TryValidateParameters())
				CommonLogger.Debug("[GamePeer.OnPeerOperationResponse] OpCode=AuthSession ErrorMessage=\n" + response.ErrorMessage);

			// _tryingAuthSession is cleared below even when no handler is stored, so any
			// AuthSession response frees the peer for a new request.
			if (_tryAuthSessionCallback != null)
			{
				if ((AuthSessionResponseContract.ResponseCode)response.ReturnCode == AuthSessionResponseContract.ResponseCode.Success)
				{
					_tryAuthSessionCallback(true, 0);
				}
				else if ((AuthSessionResponseContract.ResponseCode)response.ReturnCode == AuthSessionResponseContract.ResponseCode.ServerShutdown)
				{
					// A shutdown answer reaches both the pending handler and
					// OnServerShutdownListen, and each receives (false, -3).
					_tryAuthSessionCallback(false, -3);
					if (OnServerShutdownListen != null)
					{
						OnServerShutdownListen (false, -3);
					}
				}
				else
				{
					_tryAuthSessionCallback(false, -2);
				}

				_tryAuthSessionCallback = null;
			}

			_tryingAuthSession = false;
			break;

		default:
			// Other opcode response
			CommonLogger.Debug("[GamePeer.OnPeerOperationResponse] OpCode=" + (OpCode)operationResponse.OperationCode);
			break;
		}
	}

	#endregion

	#region Methods

	public void TryConnect(string address, string serverName, Action<bool> tryConnectResult)
	{
		// A second call while an attempt is pending is refused at once with false, and the first
		// attempt's stored callback stays in place.
		if (_tryingConnect)
		{
			tryConnectResult(false);
			return;
		}

		if (!this.Peer.Connect(address, serverName))
		{
			if (tryConnectResult != null)
				tryConnectResult(false);
			return;
		}

		_tryingConnect = true;
		_tryConnectCallback = tryConnectResult;
	}

	public void SendAuthSessionRequest(string account, Guid session, AuthSessionResponseHandler callback)
	{
		if (_tryingAuthSession)
		{
			// Already trying auth session!
			
			CommonLogger.Debug("[GamePeer.SendAuthSessionRequest] Already trying AuthSession!");
			callback(false, 0);
			return;
		}

		// The pending state is set before sending and rolled back below if OpCustom refuses the
		// request, so a failed send leaves no stored handler and the callback gets (false, 0).
		_tryingAuthSession = true;
		_tryAuthSessionCallback = callback;

		var request = new AuthSessionRequestContract((byte)OpCode.AuthSession);

		request.Account = account;
		request.Session = session;

		if (!this.Peer.OpCustom(request.ConverToRequest(), true, 1, true))
		{
			CommonLogger.Debug("[GamePeer.SendAuthSessionRequest] OpCustom failed!");
			_tryingAuthSession = false;
			_tryAuthSessionCallback = null;
			if (callback != null)
				callback(false, 0);
			return;
		}

		_tryingAuthSession = true;
		_tryAuthSessionCallback = callback;
	}
	#endregion
}
