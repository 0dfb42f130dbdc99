/*
 * Asks for one month's calendar by a YearMonth string, with paging.
 */
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class CalendarSummaryRequest : RequestBase
    {
        public String YearMonth { get; set; }

        public bool EnableWeekendColor { get; set; }
    }
}
