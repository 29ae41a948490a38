using ExitGames.Client.Photon;
using Zenlebex.Framework.ProtocolContract;

namespace Zenlebex.Framework.PhotonClientUtility
{
    public static class OperationResponseExtension
    {
        /// <summary>
        /// Reads the response into a new contract of type T; see ResponseContract.TryValidateParameters.
        /// </summary>
        public static T ToContract<T>(this OperationResponse response) where T : ResponseContract, new()
        {
            var contract = new T();
            contract.Read(response);
            return contract;
        }
    }
}
