/*
 * Asks for rates by start date, matter and task, along with the paging fields.
 */
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class RateRequest : RequestBase
    {
        public DateTime StartDate { get; set; }

        public string MatterID { get; set; }

        public string TaskID { get; set; }
    }
}
