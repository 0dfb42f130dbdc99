/*
 * Connection modes with fixed values 0 to 4; autoConnect, at zero, is the default.
 */
namespace Alrodor.Common
{
    public enum ConnectionType
    {
        autoConnect = 0,
        disconnected = 1,
        directConnect = 2,
        webConnect = 3,
        mirrorConnect = 4
    }
}
