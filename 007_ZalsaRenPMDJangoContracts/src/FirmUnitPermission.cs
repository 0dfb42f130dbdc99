/*
 * Says whether the firm unit may use time entry and expense entry. ErrorData is not serialized.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class FirmUnitPermission
    {
        public bool CanUseTime { get; set; }

        public bool CanUseExpense { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
