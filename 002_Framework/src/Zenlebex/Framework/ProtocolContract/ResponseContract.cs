using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;

namespace Zenlebex.Framework.ProtocolContract
{
    /// <summary>
    /// An operation response read into the contract's ContractParameter properties. Each derived
    /// contract names its return codes in its own ResponseCode enum.
    /// </summary>
    public abstract class ResponseContract
    {
        private readonly List<string> _errors = new List<string>();

        public short ReturnCode { get; private set; }

        /// <summary>
        /// What TryValidateParameters found wrong, one line per parameter; null when nothing.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// True when every mapped parameter arrived with its property's type.
        /// </summary>
        public bool TryValidateParameters()
        {
            ErrorMessage = _errors.Count == 0 ? null : string.Join("\n", _errors);
            return _errors.Count == 0;
        }

        /// <summary>
        /// Takes the return code and sets each property whose parameter fits it; a missing or
        /// mistyped parameter leaves the property unset and is noted for TryValidateParameters.
        /// </summary>
        internal void Read(OperationResponse response)
        {
            ReturnCode = response.ReturnCode;
            foreach (KeyValuePair<byte, PropertyInfo> pair in ContractParameterAttribute.GetParameters(GetType()))
            {
                object value;
                if (response.Parameters == null || !response.Parameters.TryGetValue(pair.Key, out value))
                {
                    _errors.Add(pair.Value.Name + " (" + pair.Key + ") is missing");
                    continue;
                }
                System.Type type = pair.Value.PropertyType;
                if (value == null ? type.IsValueType : !type.IsInstanceOfType(value))
                {
                    _errors.Add(pair.Value.Name + " (" + pair.Key + ") is not a " + type.Name);
                    continue;
                }
                pair.Value.SetValue(this, value);
            }
        }
    }
}
