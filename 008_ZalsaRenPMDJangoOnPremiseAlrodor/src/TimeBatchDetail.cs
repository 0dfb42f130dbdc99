/*
 * Holds one detail row of a time batch: batch and record numbers, posting flag, date, accounting
 * period, timekeeper, matter, budget phase, fee schedule, task and activity codes, hours, rate and
 * amount with the source of each, extra codes, notes and narrative. TBDBatch carries the owning
 * batch's number, while TimeBatch points to the batch object itself; the other navigation
 * properties link the activity code, employee, matter and task code.
 */
using System;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TimeBatchDetail
    {
        public int TBDBatch { get; set; }
        public int TBDRecNbr { get; set; }
        public string TBDRecType { get; set; }
        public string TBDPosted { get; set; }
        public DateTime TBDDate { get; set; }
        public short TBDPrdYear { get; set; }
        public short TBDPrdNbr { get; set; }
        public int TBDTkpr { get; set; }
        public int TBDMatter { get; set; }
        public short TBDBudgPhase { get; set; }
        public string TBDFeeSched { get; set; }
        public string TBDTaskCd { get; set; }
        public string TBDActivityCd { get; set; }
        public string TBDBillableFlg { get; set; }
        public decimal TBDActualHrsWrk { get; set; }
        public string TBDHoursSource { get; set; }
        public decimal TBDHoursToBill { get; set; }
        public string TBDRateSource { get; set; }
        /// <summary>
        /// Rate may be null, unlike Amount and both hour fields, so code reading it has to handle a
        /// missing rate.
        /// </summary>
        public decimal? TBDRate { get; set; }
        public string TBDAmountSource { get; set; }
        public decimal TBDAmount { get; set; }
        public string TBDCode1 { get; set; }
        public string TBDCode2 { get; set; }
        public string TBDCode3 { get; set; }
        public string TBDBillNote { get; set; }
        public int TBDStopWatch { get; set; }
        public string TBDNarrative { get; set; }
        public int? TBDID { get; set; }
        public byte[] TBDTimeStamp { get; set; }

        public virtual ActivityCode ActivityCode { get; set; }
        public virtual Employee Employee { get; set; }
        public virtual Matter Matter { get; set; }
        public virtual TaskCode TaskCode { get; set; }
        public virtual TimeBatch TimeBatch { get; set; }
    }
}
