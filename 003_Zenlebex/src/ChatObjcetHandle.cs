/*
 * One line of the chat list. Init accepts public ChatData or whispered ChatSecretData. The
 * matching SetData builds the text from the chat template for the message type and stores the
 * other player's ID. Clicking the line asks ChatManager for that player's info, except for the
 * local player or lines marked not clickable. The callback opens ChatPlayerHandle with the
 * player's computed level.
 */
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
/// <summary>
/// ChatObjcetHandle.cs
/// </summary>
/// <remarks>
/// ChatMessage
/// </remarks>
public class ChatObjcetHandle : UILoopScrollItem
{

    public GameObject ClickArea;
    public UILabel Content;

    private bool _isRegistered = false;
    /// <summary>
    /// The player whose info a click requests; for whispers this is the other party.
    /// </summary>
    private ulong _playerID = 0;
    private bool _isQuit = false;
    private UIEventListener _listener;
    /// <summary>
    /// Reset to true on each SetData; only JoinRoom lines turn it off.
    /// </summary>
    private bool _isClickable = true;

    #region  // MonoBehaviour
    public override void Init(object data)
    {
        this.GameObject.SetActive(true);
        if (data is ChatData)
        {
            SetData((ChatData)data);
        }
        else if (data is ChatSecretData)
        {
            SetData((ChatSecretData)data);
        }

    }

    // Use this for initialization
    void Start()
    {
        // Assignment replaces any other click handler on ClickArea.
        UIEventListener.Get(ClickArea).onClick = this.PlayerOnClick;
    }

    void OnDestroy()
    {

    }

    private void PlayerOnClick(GameObject go)
    {
        if (!_isClickable)
        {
            return;
        }
        // Clicking one's own message does nothing.
        if (_playerID != Server.Agent.MemberID)
        {
            ChatManager.GetPlayerInfo(_playerID,OnPlayerInfoCallback);
        }
    }

    private void OnPlayerInfoCallback(MemberInfoData data)
    {
        // A MemberID of 0 is treated as a failed lookup.
        if (data.MemberID != 0)
        {
            CharactersAttributeData tmpCharactersAttributeData;
            if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(data.CharTypeID, out tmpCharactersAttributeData))
            {
                // The level comes from the character's star count and the player's experience. If
                // the character type is missing from the table, nothing opens and nothing is
                // logged.
                ChatPlayerHandle.Instance.OpenChatPlayerUI(CharacterLevelAttributeData.FindLevel(tmpCharactersAttributeData.Stars, data.Exp), data.NickName, data.MemberID, data.CharTypeID);
            }
        }
        else
        {
            Zenlebex.Framework.Logging.CommonLogger.Warn("[ChatObjcetHandle.OnPlayerInfoCallback] get player info fail on id : " + _playerID);
        }
    }
    #endregion  // MonoBehaviour

    #region // function
    private void SetData(ChatData data)
    {
        string type = string.Empty;
        _isClickable = true;
        _playerID = data.MemberID;
        // Templates take different arguments by type: room lines get the nickname and room number,
        // GoToRoom only the room number, and Normal the nickname, with the message appended.
        switch ((ChatType)data.Type)
        {
            case ChatType.CreateRoom:
                type = string.Format(ChatAttributeData.GetChatMessage((ChatType)data.Type), data.NickName, data.RoomNo);
                break;
            case ChatType.JoinRoom:
                _isClickable = false;
                type = string.Format(ChatAttributeData.GetChatMessage((ChatType)data.Type), data.NickName, data.RoomNo);
                break;
            case ChatType.GoToRoom:
                type = string.Format(ChatAttributeData.GetChatMessage((ChatType)data.Type), data.RoomNo);
                break;
            case  ChatType.Normal:
                type = string.Format(ChatAttributeData.GetChatMessage((ChatType)data.Type), data.NickName) + data.Value;
                break;
            // Notices use their template unformatted. Types not listed leave the text empty.
            case ChatType.NoticeField:
            case ChatType.NoticeServer:
                type = ChatAttributeData.GetChatMessage((ChatType)data.Type);
                break;

        }
        Content.text = type;


    }
    /// <summary>
    /// For notice types _playerID is not set, so it keeps the value from the row's previous use.
    /// </summary>
    private void SetData(ChatSecretData data)
    {
        string type = string.Empty;
        _isClickable = true;
        switch ((ChatType)data.Type)
        {
            case ChatType.SecretFrom:
                // A SecretFrom line names and links the recipient (ToID); a SecretTo line names
                // and links the sender (FromID).
                type = string.Format(ChatAttributeData.GetChatMessage((ChatType)data.Type), data.ToNickName) + data.Value;
                _playerID = data.ToID;
                break;
            case ChatType.SecretTo:
                type = string.Format(ChatAttributeData.GetChatMessage((ChatType)data.Type), data.FromNickName) + data.Value;
                _playerID = data.FromID;
                break;
            case ChatType.NoticeField:
            case ChatType.NoticeServer:
                type = ChatAttributeData.GetChatMessage((ChatType)data.Type);
                break;

        }
        Content.text = type;
    }


    #endregion  // function

}
