/*
 * Remote link states: connected via SQL or web, disconnected, or unknown.
 */
namespace Alrodor.Common
{
    public enum RemoteConnectionStatus
    {
        SqlConnected,
        WebConnected,
        Disconnected,
        Unknown
    }
}
