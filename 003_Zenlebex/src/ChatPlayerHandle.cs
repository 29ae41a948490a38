/*
 * Fills the player card from the values the caller passes and keeps the member ID and nickname in
 * fields. The whisper and invite buttons therefore act on the player opened last. The invite
 * button shows only while FriendManager reports the member is not a friend, and it hides once an
 * invite is sent. Sending a non-empty whisper also closes the card.
 */
using UnityEngine;

/// <summary>
/// Card of another chat player: level, name and lead character, with a whisper box and a friend
/// invite.
/// </summary>
public class ChatPlayerHandle : MonoBehaviour
{
    public SimpleCharacterCardHandle CharacterCard;
    public UILabel NameLabel;
    public UIInput SecretInput;
    public GameObject SecretButton;
    public GameObject InviteFriendButton;
    public GameObject CloseButton;

    /// <summary>
    /// Hold the player from the latest OpenChatPlayerUI call. SecretButtonOnClick and
    /// InviteFriendButtonOnClick read them.
    /// </summary>
    private ulong _memberID;
    private string _nickName;

    private static ChatPlayerHandle _instance;
    public static ChatPlayerHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // First access creates the panel hidden; opening shows it.
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Chat_ChatPlayer);
                _instance = panel.GetComponent<ChatPlayerHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    public void OpenChatPlayerUI(int level, string nickName, ulong memberID, uint charTypeID)
    {
        _memberID = memberID;
        _nickName = nickName;
        NameLabel.text = nickName;
        CharacterCard.SetSimpleCharacterCardData(charTypeID);
        CharacterCard.SetLevel(level);
        // Clears any whisper text left from the previous player.
        SecretInput.value = string.Empty;
        // If the member is already a friend, the invite button is hidden.
        InviteFriendButton.SetActive(!FriendManager.CheckIsFriend(memberID));
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Chat_ChatPlayer, true);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(SecretButton).onClick += SecretButtonOnClick;
        UIEventListener.Get(InviteFriendButton).onClick += InviteFriendButtonOnClick;
        UIEventListener.Get(CloseButton).onClick += CloseButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(SecretButton).onClick -= SecretButtonOnClick;
        UIEventListener.Get(InviteFriendButton).onClick -= InviteFriendButtonOnClick;
        UIEventListener.Get(CloseButton).onClick -= CloseButtonOnClick;
    }

    private void SecretButtonOnClick(GameObject go)
    {
        // An empty whisper sends nothing and leaves the card open.
        if (!string.IsNullOrEmpty(SecretInput.value))
        {
            ChatManager.SecretTo(_memberID, _nickName, SecretInput.value, null);
            CloseButtonOnClick(go);
        }
    }

    private void InviteFriendButtonOnClick(GameObject go)
    {
        FriendManager.InviteFriend(_memberID);
        // The button hides at once, so while this card stays open only one invite is sent. The
        // next OpenChatPlayerUI checks the friend state again.
        InviteFriendButton.SetActive(false);
    }

    private void CloseButtonOnClick(GameObject go)
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Chat_ChatPlayer, false);
    }
}
