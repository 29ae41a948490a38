using System;
using Zenlebex.Framework.ProtocolContract;

namespace Zenlebex.Sqs.Protocol
{
    /// <summary>
    /// OpCode.AuthSession: the session the login server gave the account, shown to the game server.
    /// </summary>
    public class AuthSessionRequestContract : RequestContract
    {
        public AuthSessionRequestContract(byte operationCode)
            : base(operationCode)
        {
        }

        [ContractParameter(0)]
        public string Account { get; set; }

        [ContractParameter(1)]
        public Guid Session { get; set; }
    }
}
