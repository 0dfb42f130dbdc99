/*
 * A named rate whose amount is held as text, not as a number. ErrorData is not serialized.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class Rates
    {

        public string RateName { get; set; }

        public string RateAmount { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}       
