/*
 * Result of a client version check: the current and previous version strings, a mismatch flag and
 * two status strings. ErrorData is not serialized.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class VersionInfo
    {
        public string CurrentVersion { get; set; }

        public string PreviousVersion { get; set; }

        public bool VersionMismatch { get; set; }

        public string ApplicationMismatch { get; set; }
        public string AppUpgradeLoginStatus { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
