using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;

namespace Zenlebex.Framework.ProtocolContract
{
    /// <summary>
    /// An operation request whose parameters are the contract's ContractParameter properties.
    /// </summary>
    public abstract class RequestContract
    {
        protected RequestContract(byte operationCode)
        {
            OperationCode = operationCode;
        }

        public byte OperationCode { get; private set; }

        /// <summary>
        /// The request to send: every mapped property under its code, null values included.
        /// </summary>
        public OperationRequest ConverToRequest()
        {
            var parameters = new Dictionary<byte, object>();
            foreach (KeyValuePair<byte, PropertyInfo> pair in ContractParameterAttribute.GetParameters(GetType()))
                parameters[pair.Key] = pair.Value.GetValue(this);
            return new OperationRequest { OperationCode = OperationCode, Parameters = parameters };
        }
    }
}
