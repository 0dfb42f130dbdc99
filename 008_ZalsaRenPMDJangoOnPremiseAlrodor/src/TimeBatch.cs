/*
 * Holds one time batch: its number, comment, type, status, record count, the user numbers and
 * dates for entry, opening, posting and last use, an optional journal batch number, hour and fee
 * totals, and the detail rows that belong to it.
 */
using System;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TimeBatch
    {
        public TimeBatch()
        {
            // The details start as an empty set so rows can be added at once without a null check.
            this.TimeBatchDetails = new HashSet<TimeBatchDetail>();
        }

        public int TBBatchNbr { get; set; }
        public string TBComment { get; set; }
        public string TBBatchType { get; set; }
        public string TBStatus { get; set; }
        public int TBRecCount { get; set; }
        public int TBEnteredBy { get; set; }
        public DateTime TBDateEntered { get; set; }
        public int TBLastOpenedBy { get; set; }
        public DateTime TBLastOpenedDate { get; set; }
        public int TBPostedBy { get; set; }
        public DateTime TBDatePosted { get; set; }
        public int TBLastUsedBy { get; set; }
        public Nullable<int> TBJEBatchNbr { get; set; }
        public decimal TBTotHrs { get; set; }
        public decimal TBTotFees { get; set; }
        public byte[] TBTimeStamp { get; set; }

        public virtual ICollection<TimeBatchDetail> TimeBatchDetails { get; set; }
    }
}
