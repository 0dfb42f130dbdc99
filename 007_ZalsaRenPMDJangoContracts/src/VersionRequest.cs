/*
 * Sends the client's app version and user agent string for a version check.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class VersionRequest
    {
        public string AppVersion { get; set; }
        public string UserAgent { get; set; }
    }
}
