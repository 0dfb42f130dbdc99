/*
 * Holds one line of an expense batch: the line's date and period (EBDPrdYear, EBDPrdNbr), matter,
 * budget phase and task, expense schedule and code, units, optional multiplier, and amount. It
 * also references its Employee, ExpenseBatch, Matter, TaskCode and ExpenseCode objects. Unlike
 * ExpenseEntry, its date, period, matter, units and amount are required values.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    using System;
    
    public class ExpBatchDetail
    {
        public int EBDBatch { get; set; }
        public int EBDRecNbr { get; set; }
        public string EBDRecType { get; set; }
        public string EBDPosted { get; set; }
        public System.DateTime EBDDate { get; set; }
        public short EBDPrdYear { get; set; }
        public short EBDPrdNbr { get; set; }
        public int EBDMatter { get; set; }
        public short EBDBudgPhase { get; set; }
        public string EBDBudgTaskCd { get; set; }
        public string EBDExpSched { get; set; }
        public string EBDExpCd { get; set; }
        public string EBDSummarize { get; set; }
        public decimal EBDUnits { get; set; }
        /// <summary>
        /// EBDMult may be null while EBDUnits always has a value.
        /// </summary>
        public Nullable<decimal> EBDMult { get; set; }
        public string EBDAmountSource { get; set; }
        public decimal EBDAmount { get; set; }
        public Nullable<int> EBDAuthBy { get; set; }
        public string EBDCode1 { get; set; }
        public string EBDCode2 { get; set; }
        public string EBDCode3 { get; set; }
        public string EBDBillNote { get; set; }
        public string EBDNarrative { get; set; }
        public string EBDAutoSuppress { get; set; }
        /// <summary>
        /// ExpenseEntryLink carries a field of the same name, as a non-nullable int.
        /// </summary>
        public Nullable<int> EBDID { get; set; }
        public byte[] EBDTimeStamp { get; set; }
    
        public virtual Employee Employee { get; set; }
        public virtual ExpenseBatch ExpenseBatch { get; set; }
        public virtual Matter Matter { get; set; }
        public virtual TaskCode TaskCode { get; set; }
        public virtual ExpenseCode ExpenseCode { get; set; }
    }
}
