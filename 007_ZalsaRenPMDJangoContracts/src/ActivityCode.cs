/*
 * Activity code lookup item, with an id and description. LookupBase adds the favourite and recent
 * flags, and ErrorData is never written to JSON.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class ActivityCode : LookupBase
    {   
        public string ActCodeID { get; set; }

        public string ActCodeDesc { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
