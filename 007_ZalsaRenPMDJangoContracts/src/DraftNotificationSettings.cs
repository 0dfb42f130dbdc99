/*
 * Settings record for draft notifications: the target database name, an on/off switch, a frequency
 * string and the last run time.
 */
using Newtonsoft.Json;
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class DraftNotificationSettings
    {
        public string AlrodorDBName { get; set; }
        public bool IsActive { get; set; }
        public string Frequency { get; set; }
        public DateTime LastRunTime { get; set; }
    }
}
