/*
 * Contact lookup item with an id, code and name. LookupBase adds the favourite and recent flags,
 * and ErrorData is not serialized.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class Contact : LookupBase
    {
        public string ContactID { get; set; }

        public string ContactCode { get; set; }

        public string ContactName
        {
            get;
            set;
        }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
