namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// The Type of a chat line, as the chat server stores it and the client sets it for its own
    /// notices. The chat table holds one text per type under the member's name.
    /// </summary>
    public enum ChatType
    {
        /// <summary>
        /// A player's message; its text is the speaker prefix.
        /// </summary>
        Normal = 0,
        CreateRoom = 1,
        JoinRoom = 2,
        /// <summary>
        /// The join notice a player sends on entering a room; it is shown as a JoinRoom line.
        /// </summary>
        Notify = JoinRoom,
        /// <summary>
        /// A refused room change, carrying the room number.
        /// </summary>
        GoToRoom = 3,
        /// <summary>
        /// A room number out of range.
        /// </summary>
        NoticeField = 4,
        /// <summary>
        /// Messages sent too fast.
        /// </summary>
        NoticeServer = 5,
        /// <summary>
        /// A whisper this player sent.
        /// </summary>
        SecretFrom = 6,
        /// <summary>
        /// A whisper this player received.
        /// </summary>
        SecretTo = 7,
    }
}
