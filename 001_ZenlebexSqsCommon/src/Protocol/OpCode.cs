namespace Zenlebex.Sqs.Protocol
{
    /// <summary>
    /// Operation codes of the login and game servers. Codes 0 to 6 carry the entity sync (the
    /// peers' SetSendCode), so these start at 7.
    /// </summary>
    public enum OpCode : byte
    {
        CheckVersion = 7,
        Login,
        AuthSession,
    }
}
