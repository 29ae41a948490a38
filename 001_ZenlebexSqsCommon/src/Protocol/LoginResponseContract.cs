using System;
using Zenlebex.Framework.ProtocolContract;

namespace Zenlebex.Sqs.Protocol
{
    /// <summary>
    /// Answer to OpCode.Login: on Success, the game server to connect to and the session to
    /// authenticate there with.
    /// </summary>
    public class LoginResponseContract : ResponseContract
    {
        /// <summary>
        /// Success is 1, the value LoginPeer passes on and Server takes for a logged-in account.
        /// </summary>
        public enum ResponseCode
        {
            Success = 1,
            BanForTemporarily,
            BanForPermanent,
            Shutdown,
        }

        [ContractParameter(0)]
        public string GameServerAddress { get; set; }

        [ContractParameter(1)]
        public string ApplicationName { get; set; }

        [ContractParameter(2)]
        public Guid SessionID { get; set; }

        [ContractParameter(3)]
        public DateTime ExpireTime { get; set; }
    }
}
