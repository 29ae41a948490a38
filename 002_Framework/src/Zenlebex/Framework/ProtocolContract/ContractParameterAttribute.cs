using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenlebex.Framework.ProtocolContract
{
    /// <summary>
    /// Maps a property of a request or response contract to the operation parameter of the byte
    /// Code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ContractParameterAttribute : Attribute
    {
        public ContractParameterAttribute(byte code)
        {
            Code = code;
        }

        public byte Code { get; private set; }

        /// <summary>
        /// The mapped properties of a contract type, by parameter code.
        /// </summary>
        internal static Dictionary<byte, PropertyInfo> GetParameters(Type contractType)
        {
            var parameters = new Dictionary<byte, PropertyInfo>();
            foreach (PropertyInfo property in contractType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var attribute = property.GetCustomAttribute<ContractParameterAttribute>();
                if (attribute != null)
                    parameters[attribute.Code] = property;
            }
            return parameters;
        }
    }
}
