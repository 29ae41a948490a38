using Zenlebex.Framework.ProtocolContract;

namespace Zenlebex.Sqs.Protocol
{
    /// <summary>
    /// OpCode.Login: the account to log in to the login server. AccountType is an AccountType value.
    /// </summary>
    public class LoginRequestContract : RequestContract
    {
        public LoginRequestContract(byte operationCode)
            : base(operationCode)
        {
        }

        [ContractParameter(0)]
        public string Account { get; set; }

        [ContractParameter(1)]
        public short AccountType { get; set; }

        [ContractParameter(2)]
        public string Password { get; set; }

        [ContractParameter(3)]
        public string NickName { get; set; }
    }
}
