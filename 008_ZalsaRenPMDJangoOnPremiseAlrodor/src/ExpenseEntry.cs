/*
 * Holds one expense entry: where it is charged (client, matter, budget phase, task), when (entry
 * date and period), what (schedule, code, units, multiplier, amount source, amount), and who
 * incurred, created, owns and last changed it. It also carries posting, split, state and source
 * values. Only EntryID, EntryState and EntryStatus are plain ints, and every other value field can
 * be null. The constructor starts the attachment and link sets empty.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    using System;
    using System.Collections.Generic;
    
    public class ExpenseEntry
    {
        public ExpenseEntry()
        {
            this.ExpenseEntryAttachments = new HashSet<ExpenseEntryAttachment>();
            this.ExpenseEntryLinks = new HashSet<ExpenseEntryLink>();
        }
    
        public int EntryID { get; set; }
        public byte[] TimeStamp { get; set; }
        public Nullable<int> ClientSysNbr { get; set; }
        public Nullable<int> MatterSysNbr { get; set; }
        public Nullable<short> BudgetPhase { get; set; }
        public string TaskCode { get; set; }
        public Nullable<System.DateTime> EntryDate { get; set; }
        public Nullable<short> PeriodYear { get; set; }
        public Nullable<short> PeriodNbr { get; set; }
        public string ExpenseScheduleCode { get; set; }
        public string ExpenseCode { get; set; }
        public string Summarize { get; set; }
        public Nullable<decimal> Units { get; set; }
        public Nullable<decimal> Multiplier { get; set; }
        public string AmountSource { get; set; }
        public Nullable<decimal> Amount { get; set; }
        public Nullable<int> IncurredBySysNbr { get; set; }
        public string Code1 { get; set; }
        public string Code2 { get; set; }
        public string Code3 { get; set; }
        public string BillNote { get; set; }
        public string Narrative { get; set; }
        public Nullable<System.DateTime> PostDate { get; set; }
        public Nullable<int> PostIn { get; set; }
        public Nullable<int> CreatorSysNbr { get; set; }
        public Nullable<int> OwnerSysNbr { get; set; }
        public Nullable<int> ApplicationSysNbr { get; set; }
        public int EntryState { get; set; }
        /// <summary>
        /// EntryStatus here is an int, while ExpenseEntryApproval.EntryStatus is a string.
        /// </summary>
        public int EntryStatus { get; set; }
        public Nullable<int> SplitTemplateId { get; set; }
        public Nullable<int> SplitID { get; set; }
        public Nullable<System.DateTime> CreationDate { get; set; }
        public Nullable<int> LastModifiedApplicationSysNbr { get; set; }
        public Nullable<int> LastModifiedUserSysNbr { get; set; }
        public Nullable<System.DateTime> LastModifiedDate { get; set; }
        public Nullable<System.DateTime> CreationTime { get; set; }
        public Nullable<System.DateTime> LastModifiedTime { get; set; }
        public string SplitData { get; set; }
        public string EntrySource { get; set; }
    
        public virtual Employee Employee { get; set; }
        /// <summary>
        /// The TaskCode and ExpenseCode names already belong to the string fields, and a class
        /// cannot have two members of one name, so the references to those records are named
        /// ExpenseCode1 and TaskCode1.
        /// </summary>
        public virtual ExpenseCode ExpenseCode1 { get; set; }
        public virtual Matter Matter { get; set; }
        public virtual TaskCode TaskCode1 { get; set; }
        public virtual ICollection<ExpenseEntryAttachment> ExpenseEntryAttachments { get; set; }
        public virtual ICollection<ExpenseEntryLink> ExpenseEntryLinks { get; set; }
        public virtual ActngPeriod ActngPeriod { get; set; }
    }
}
