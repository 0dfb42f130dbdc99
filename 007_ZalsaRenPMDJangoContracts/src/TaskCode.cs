/*
 * Task code lookup item with an id and description. LookupBase adds its flags, and ErrorData is
 * not serialized.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class TaskCode : LookupBase
    {   
        public string TaskCodeID { get; set; }

        public string TaskCodeDesc { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
