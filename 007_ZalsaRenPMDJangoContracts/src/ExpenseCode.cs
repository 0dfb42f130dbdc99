/*
 * Expense code lookup item with a code, description and narrative text, plus an active marker held
 * as a string. ErrorData stays out of JSON.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class ExpenseCode : LookupBase
    {
        public string ExpCode { get; set; }

        public string ExpCodeDesc { get; set; }

        public string ExpCodeNarrative { get; set; }

        public string ExpActive { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
