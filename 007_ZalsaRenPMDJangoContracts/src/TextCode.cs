/*
 * Text code lookup item with an id, description and narrative text. LookupBase adds the favourite
 * and recent flags, and ErrorData is not serialized.
 */
using Newtonsoft.Json;
using ZalsaRen.PM.DJango.Common;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class TextCode : LookupBase
    {
        

        public string TxtCodeID { get; set; }

        public string TxtCodeDesc { get; set; }

        public string TxtCodeNarrative { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
