/*
 * Month view response that holds the day cells, the status totals in Summary and the heat-map
 * settings. ErrorData is left out of JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalsaRen.PM.DJango.Common;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class CalendarSummary
    {
        public List<Calendar> Calendar { get; set; }

        public Summary Summary { get; set; }

        public CalendarSettings Settings { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
