/*
 * Query for time entries, by date range or single date, status codes, a client-matter string and
 * billable flags, with the paging fields from RequestBase.
 */
using System;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class BillingRequest : RequestBase
    {
        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        public DateTime ForDate { get; set; }

        public IEnumerable<int> Status { get; set; }

        public string ClientMatter { get; set; }

        public IEnumerable<string> BillableFlag { get; set; }
    }
}
