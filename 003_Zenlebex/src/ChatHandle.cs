/*
 * Runs the chat room panel through the static ChatManager. Opening subscribes RefreshChatList to
 * OnTransMissionTimeOut and enters a room. Entering or changing a room reports back through
 * OnRoomChanged, which redraws the list. Hiding unsubscribes and leaves the room only when a room
 * number is set. The send and change-room buttons pass the two inputs to ChatManager.
 */
using System.Collections;
using UnityEngine;
using Zenlebex.Sqs.Common;

/// <summary>
/// Chat room screen, usable in the lobby and in battle: joins the chat server on opening, lists
/// the room's messages and whispers as they arrive, sends messages and changes rooms.
/// </summary>
public class ChatHandle : MonoBehaviour
{
    public UILoopScrollView LoopSV;
    public UILabel RoomNumLabel;
    public UIInput MessageInput;
    public GameObject SendButton;
    public UIInput RoomInput;
    public GameObject ChangeRoomButton;
    public GameObject CloseButton;

    private static ChatHandle _instance;
    public static ChatHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // First access creates the panel hidden; opening shows it.
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Chat_ChatRoom);
                _instance = panel.GetComponent<ChatHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    public void OpenChatUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Chat_ChatRoom, true);
        // Removing before adding keeps one subscription, even when OpenChatUI runs twice with no
        // HideChatUI between.
        ChatManager.OnTransMissionTimeOut -= RefreshChatList;
        ChatManager.OnTransMissionTimeOut += RefreshChatList;
        ChatManager.EnterChatRoom(OnRoomChanged);
    }

    public void HideChatUI()
    {
        ChatManager.OnTransMissionTimeOut -= RefreshChatList;
        // -1 means there is no current room, so leaving is skipped when none was entered.
        if (ChatManager.CurrentRoomNum != -1)
        {
            ChatManager.LeaveChatRoom(null);
        }
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Chat_ChatRoom, false);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(SendButton).onClick += SendButtonOnClick;
        UIEventListener.Get(ChangeRoomButton).onClick += ChangeRoomButtonOnClick;
        UIEventListener.Get(CloseButton).onClick += CloseButtonOnClick;
    }

    void OnDestroy()
    {
        // Unsubscribing here as well removes the static event's reference to this component if it
        // is destroyed while still open.
        ChatManager.OnTransMissionTimeOut -= RefreshChatList;
        UIEventListener.Get(SendButton).onClick -= SendButtonOnClick;
        UIEventListener.Get(ChangeRoomButton).onClick -= ChangeRoomButtonOnClick;
        UIEventListener.Get(CloseButton).onClick -= CloseButtonOnClick;
    }

    /// <summary>
    /// isSuccess is not read, so the list is redrawn after either result.
    /// </summary>
    private void OnRoomChanged(bool isSuccess)
    {
        RefreshChatList();
    }

    /// <summary>
    /// Shows the whole list and scrolls to the newest entry.
    /// </summary>
    private void RefreshChatList()
    {
        RoomNumLabel.text = ChatManager.CurrentRoomNum.ToString();
        // JumpToTarget gets the last index. For example, 12 messages jump to index 11. An empty
        // list skips the jump because there is no entry to reach.
        ArrayList chatList = ChatManager.ReqChatList();
        LoopSV.SetDatas(chatList);
        if (chatList.Count > 0)
        {
            LoopSV.JumpToTarget(chatList.Count - 1);
        }
    }

    private void SendButtonOnClick(GameObject go)
    {
        // Empty text sends nothing and keeps the box as it is. A sent message clears the box.
        if (!string.IsNullOrEmpty(MessageInput.value))
        {
            ChatManager.SendMsg((int)ChatType.Normal, MessageInput.value, null);
            MessageInput.value = string.Empty;
        }
    }

    private void ChangeRoomButtonOnClick(GameObject go)
    {
        int roomNum;
        // Only text that parses as an integer changes the room. For example, "7" moves to room 7
        // and "abc" does nothing.
        if (int.TryParse(RoomInput.value, out roomNum))
        {
            ChatManager.ChangeRoomNum(roomNum, OnRoomChanged);
        }
    }

    private void CloseButtonOnClick(GameObject go)
    {
        HideChatUI();
    }
}
