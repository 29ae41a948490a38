using Zenlebex.Framework.ProtocolContract;

namespace Zenlebex.Sqs.Protocol
{
    /// <summary>
    /// Answer to OpCode.AuthSession; it has no parameters. Any code but these two means the session
    /// was refused.
    /// </summary>
    public class AuthSessionResponseContract : ResponseContract
    {
        public enum ResponseCode
        {
            Success,
            ServerShutdown,
        }
    }
}
