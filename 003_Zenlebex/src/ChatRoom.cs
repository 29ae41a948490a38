/*
 * Keeps one member's chat session with an HTTP chat service. ChatRoomMgt builds the login, send,
 * poll, room-change and logout requests, and LitJson maps the replies into ChatLoginData objects
 * and ChatData arrays. Init must come before any request, because each request method calls
 * AssertInit, which throws while the state is still None. One _curState value decides which calls
 * may start, and while it is Login or SendingMessage, Update polls for new messages every three
 * seconds. Results reach listeners through one multicast delegate per ChatRoomEvent, each given a
 * success flag and a payload object.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using System.Text;
using LitJson;
using System;
using System.Globalization;

/// <summary>
/// One chat message as mapped from the get_message reply. LitJson fills it through the public
/// fields and property setters, so NickName and Value arrive base64 encoded and CreateTime arrives
/// as text.
/// </summary>
public class ChatData
{
    public ulong Mid;
    public ulong MemberID;
    private string _nn;
    public ulong RoomNo;
    public int Type;
    private string _vv;
    private string _ct;
    public DateTime CreateTimeDT;

    public ChatData() {}
    public string NickName
    {
        get{return _nn;}
        set
        {
            // The incoming value is base64 of UTF-8 bytes, the same encoding _escape produces on
            // the way out. A value that is not valid base64 throws during mapping, and
            // GetMessage's catch turns that into a failed callback.
            _nn = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }

    public string Value
    {
        get{return _vv;}
        set
        {
            // Decoded the same way as NickName, so the text "SGk=" becomes "Hi".
            _vv = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }

    public string CreateTime
    {
        get{return _ct;}
        set
        {
            // Keeps the raw text and parses it at once, so CreateTimeDT always matches the last
            // CreateTime assigned.
            _ct = value;
            ConvertDateTime(_ct);
        }
    }

    public void ConvertDateTime(string dtString)
    {
        // Only the exact pattern is accepted, so a single-digit month or a trailing fraction of a
        // second fails. On failure TryParseExact leaves CreateTimeDT at DateTime.MinValue, only a
        // warning is logged, and the raw string is still kept.
        if(!DateTime.TryParseExact(dtString, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out this.CreateTimeDT ))
            CommonLogger.Warn("[MarqueeData] Cannot parse DateTime string to DateTime");
        
    }

    public override string ToString()
    {
        // NickName and Value appear decoded; CreateTime is left out.
        return "(" + Mid.ToString() + "," + MemberID.ToString()+ "," + _nn + "," +  RoomNo.ToString() + "," + Type.ToString() + "," + _vv + ")";
    }
}

/// <summary>
/// Reply of both the login and change_room requests. LoginTime is parsed the same way as
/// ChatData.CreateTime.
/// </summary>
public class ChatLoginData
{
    public ulong MemberID;
    public ulong RoomNo;
    public int Rs;
    private string _loginTimeStr;
    public DateTime LoginTimeDT;

    public ChatLoginData() {}

    public string LoginTime
    {
        get{return _loginTimeStr;}
        set
        {
            _loginTimeStr = value;
            ConvertDateTime(_loginTimeStr);
        }
    }

    public void ConvertDateTime(string dtString)
    {
        // As in ChatData, a failed parse leaves LoginTimeDT at DateTime.MinValue and only logs a
        // warning.
        if(!DateTime.TryParseExact(dtString, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out this.LoginTimeDT ))
            CommonLogger.Warn("[MarqueeData] Cannot parse DateTime string to DateTime");
        
    }

    
}

/// <summary>
/// The explicit numbers do not follow declaration order; AddEventLisener and RemoveEventListener
/// switch on the names, not the numbers.
/// </summary>
public enum ChatRoomEvent
{
    ChangeRoom=6,
    GetMessage=3,
    Login=1,
    Logout=4,
    SetMessage=2,
    AppPauseOrQuit=7
}
/// <summary>
/// Every asynchronous reply sets _curState before it raises its callback, so listeners already see
/// the new state.
/// </summary>
public class ChatRoomMgt : Zenlebex.Framework.Singleton<ChatRoomMgt>
{
    public enum State
    {
        None,
        AlreadyInit,
        Login,
        SendingMessage,
        AlreadyLogout,
        Logouting,
        ChangingRoom,
        NeedLogout
    }
    /// <summary>
    /// Seconds between polls driven by Update.
    /// </summary>
    private const float GetMessageTime = 3f;
    private ulong _memberID;
    private string _nickName;
    /// <summary>
    /// Seconds gathered toward the next poll.
    /// </summary>
    private float _during;
    private Action<bool, object> _loginCb;
    private Action<bool, object> _sendMsgCb;
    private Action<bool, object> _getMsgCb;
    private Action<bool, object> _logoutCb;
    private Action<bool, object> _changeRoomCb;
    private Action<bool, object> _appQuitCb;

    /// <summary>
    /// Highest message id seen so far. It is sent with each poll and raised by GetMessage.
    /// </summary>
    private ulong _mid;

    private State _curState;
    public void Awake()
    {
        _curState = State.None;
        _memberID = 0;
        _during = 0;
        _nickName = string.Empty;
        _mid = 0;
    }

    private void Reset()
    {
        // Clears the identity and the poll timer but leaves _curState and _mid unchanged.
        _memberID = 0;
        _during = 0;
        _nickName = string.Empty;
    }

    public void AddEventLisener(ChatRoomEvent evt, Action<bool, object> callback)
    {
        // Values outside the enum match no case and are ignored. Adding the same callback twice
        // makes it run twice per event.
        switch(evt)
        {
            case ChatRoomEvent.ChangeRoom: _changeRoomCb += callback; break;
            case ChatRoomEvent.GetMessage: _getMsgCb += callback; break;
            case ChatRoomEvent.Login: _loginCb += callback; break;
            case ChatRoomEvent.Logout: _logoutCb += callback; break;
            case ChatRoomEvent.SetMessage: _sendMsgCb += callback; break;
            case ChatRoomEvent.AppPauseOrQuit: _appQuitCb += callback; break;
        }
    }

    public void RemoveEventListener(ChatRoomEvent evt, Action<bool, object> callback)
    {
        switch(evt)
        {
            // Delegate removal takes off the last matching subscription; removing one that was
            // never added has no effect.
            case ChatRoomEvent.ChangeRoom: _changeRoomCb -= callback; break;
            case ChatRoomEvent.GetMessage: _getMsgCb -= callback; break;
            case ChatRoomEvent.Login: _loginCb -= callback; break;
            case ChatRoomEvent.Logout: _logoutCb -= callback; break;
            case ChatRoomEvent.SetMessage: _sendMsgCb -= callback; break;
            case ChatRoomEvent.AppPauseOrQuit: _appQuitCb -= callback; break;
        }
    }

    public void Start()
    {
       
        
    }

    public void Update()
    {
        // Polling runs only while logged in, including while a send is pending. It stops during a
        // room change, during logout and before login completes.
        if(_curState != State.Login 
            && _curState != State.SendingMessage)
        {
            return;
        }

        _during += Zenlebex.Sqs.Common.TimeService.GameDeltaTime;
        if(_during >= GetMessageTime)
        {
            // Subtracting rather than zeroing keeps the remainder. With 1.2 s frames the total
            // goes 1.2, 2.4, 3.6, then a poll fires and 0.6 carries over, so polls average one
            // every three seconds.
            _during -= GetMessageTime;

            GetMessage(_mid);
        }
    }

    public void Init(ulong memberID, string nickName)
    {
        _memberID = memberID;
        _nickName = nickName;
        // Moves out of None so AssertInit passes; no request is sent yet.
        _curState = State.AlreadyInit;
    }

    private void AssertInit()
    {
        if(_curState == State.None)
            throw new System.Exception("[ChatRoomMgt.AssertInit] please initialize first.");
    }

    public void OnApplicationQuit()
    {
        // Logout reports its own result to _logoutCb later. The app-quit listeners are told
        // success right away, without waiting for that reply.
        Logout();
        if(_appQuitCb != null)
            _appQuitCb(true, null);
    }

    public void OnApplicationPause(bool pause)
    {
        // Only entering pause logs out. Resuming does nothing here, so Login has to be called
        // again.
        if(pause)
        {
            Logout();

            if(_appQuitCb != null)
                _appQuitCb(true, null);
        }
    }

    public void Login()
    {
        AssertInit();

        // Setting AlreadyInit before the request makes SendChatMessage refuse and stops Update
        // polling until the reply arrives.
        _curState = State.AlreadyInit;
        Zenlebex.Framework.Singleton<EasyWWW>.Instance.Get("main/?class=chat&op=login&memberID=" + _memberID + "&nickName=" + _escape(_nickName), 
            (ok, rs) => 
            {
                try
                {
                    var loginData = JsonMapper.ToObject <ChatLoginData>(rs);

                    // The state becomes Login as soon as the reply parses, and the transport flag
                    // ok is passed to listeners unchanged.
                    _curState = State.Login;
                    if(_loginCb != null)
                    {
                        _loginCb(ok, loginData);
                    }
                }
                catch(System.Exception)
                {
                    // A reply that cannot be mapped leaves the state at AlreadyInit, so no polling
                    // starts.
                    if(_loginCb != null)
                        _loginCb(false, null);
                    CommonLogger.Warn("[ChatRoomMgt.Login] login parse failed. rs = " + rs);
                }
            });
    }

    private string _escape(string org)
    {
        // The UTF-8 bytes are base64 encoded and then URL escaped, because base64 may contain '+',
        // '/' and '='. For example, "Hi" becomes "SGk=" with the '=' escaped.
        return WWW.EscapeURL(System.Convert.ToBase64String(Encoding.UTF8.GetBytes(org)));
    }


    public void SendChatMessage(int type, string value, ulong from = 0, ulong to = 0, string fromNicknmae = "", string toNickname = "")
    {
        AssertInit();
        // Sending is refused before login completes, during logout or a room change, and after
        // logout. The current State is handed to the listener as the payload.
        if(_curState == State.Logouting || _curState == State.ChangingRoom || _curState == State.AlreadyLogout || _curState == State.AlreadyInit)
        {
            CommonLogger.Warn("[ChatRoomMgt.SendMessage] failure state. cannot send message.");
            
            if(_sendMsgCb != null)
                _sendMsgCb(false, _curState);
            return;
        }

        // While the state is SendingMessage, Logout and ChangeRoom refuse to start, but polling
        // continues.
        _curState = State.SendingMessage;
        Zenlebex.Framework.Singleton<EasyWWW>.Instance.Post("main/?class=chat&op=set_message", new Dictionary<string, string> 
            { 
                {"memberID", _memberID.ToString()}, 
                {"type", type.ToString()},
                {"nickName", _escape(_nickName)},
                {"value", _escape(value)},
                {"from", from.ToString()},
                {"to", to.ToString()},
                {"fromNickName", _escape(fromNicknmae)},
                {"toNickName", _escape(toNickname)}
            },(ok, rs)=> {

                // The state returns to Login whether or not the post succeeded, and listeners get
                // the raw reply text.
                _curState = State.Login;
                if(_sendMsgCb != null)
                {
                    _sendMsgCb(ok, rs);
                }
            });
    }

    public void GetMessage(ulong mid)
    {
        AssertInit();
        
        // Unlike the other requests, this one neither checks nor changes _curState, so a direct
        // call works in any state after Init.
        Zenlebex.Framework.Singleton<EasyWWW>.Instance.Get("main/?class=chat&op=get_message&memberID=" + _memberID + "&mid=" + mid, (ok, rs) => 
            {
                try
                {
                    var msgs = JsonMapper.ToObject<ChatData []>(rs);
                    for(var i = 0; i < msgs.Length; ++i)
                    {
                        // Keeps the largest id, not the last one: with _mid at 4 and ids 5, 9, 7,
                        // it ends at 9.
                        _mid = msgs[i].Mid > _mid ? msgs[i].Mid: _mid;
                    }

                    if(_getMsgCb != null)
                    {
                        // ok is passed through as the request reported it, even though the reply
                        // parsed.
                        _getMsgCb(ok, msgs);
                    }
                }
                catch(System.Exception)
                {
                    CommonLogger.Warn("[ChatRoomMgt.GetMessage] rs = " + rs);
                    if(_getMsgCb != null)
                    {
                        _getMsgCb(false, null);
                    }
                }
            });
    }

    public void Logout()
    {
        AssertInit();
        // Logout waits for neither a pending send nor a room change. It fails at once with the
        // current state as payload, so a pause or quit arriving then sends no logout request.
        if(_curState == State.SendingMessage || _curState == State.ChangingRoom)
        {
            CommonLogger.Warn("[ChatRoomMgt.SendMessage] failure state. Logout.");

            if(_logoutCb != null)
                _logoutCb(false, _curState);
            return;
        }

        _curState = State.Logouting;


        Zenlebex.Framework.Singleton<EasyWWW>.Instance.Get("main/?class=chat&op=logout&memberID=" + _memberID + "", 
            (ok, rs) => 
            {
                // AlreadyLogout is set whatever the outcome. This stops polling and blocks sending
                // and room changes until Login runs again.
                _curState = State.AlreadyLogout;
                if(_logoutCb != null)
                {
                    _logoutCb(ok, rs);
                }
            });
    }

    public void ChangeRoom(ulong roomNo)
    {
        AssertInit();
        // Unlike sending, a room change is allowed from AlreadyInit, before login has completed.
        if(_curState == State.Logouting || _curState == State.SendingMessage || _curState == State.AlreadyLogout)
        {
            CommonLogger.Warn("[ChatRoomMgt.SendMessage] failure state. cannot send message.");

            if(_changeRoomCb != null)
                _changeRoomCb(false, _curState);
            return;
        }

        _curState = State.ChangingRoom;
        Zenlebex.Framework.Singleton<EasyWWW>.Instance.Get("main/?class=chat&op=change_room&memberID=" + _memberID + "&roomNo=" + roomNo, 
            (ok, rs) => 
            {
                // The state goes to Login before any parsing, so polling resumes even if the
                // change failed.
                _curState = State.Login;
                // With no listener, the reply is not parsed at all.
                if(_changeRoomCb != null)
                {
                    try
                    {
                        var chatLoginData = JsonMapper.ToObject<ChatLoginData>(rs);
                        if(_changeRoomCb != null)
                        {
                            _changeRoomCb(ok, chatLoginData);
                        }
                    }
                    catch(System.Exception)
                    {
                        CommonLogger.Warn("[ChatRoomMgt.ChangeRoom] rs = " + rs);
                        if(_changeRoomCb != null)
                        {
                            _changeRoomCb(false, null);
                        }
                    }
                    
                }
            });
    }

}
