/*
 * Carries the BillableTime access setting as text, with ErrorData kept out of JSON.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class FieldAccess
    {
        public string BillableTime { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
