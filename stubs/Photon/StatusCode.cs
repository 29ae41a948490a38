// Replacement for the Photon client library (ExitGames.Client.Photon): the connection states a
// peer reports to its listener.
namespace ExitGames.Client.Photon
{
    public enum StatusCode
    {
        Connect,
        Disconnect,
        ExceptionOnConnect,
        EncryptionEstablished,
    }
}
