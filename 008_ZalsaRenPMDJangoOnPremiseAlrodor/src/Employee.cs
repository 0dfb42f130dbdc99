/*
 * Carries one employee's stored values together with twenty collections of related records:
 * clients, rates, time and expense entries, batch details, approvals, and the favorite and
 * most-recent lists for activity, client, matter, task, text and expense codes. No behaviour lives
 * here beyond starting those collections empty. Reads and writes happen through a context, such as
 * the one passed to CommonRepository, whose sets include ClientMostRecents, MatterMostRecents and
 * TaskCodeMostRecents.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    using System;
    using System.Collections.Generic;
    
    public class Employee
    {
        /// <summary>
        /// The constructor gives every collection an empty HashSet, so code can enumerate or add to
        /// them on a new object without null checks. Only a later assignment through a setter can
        /// make one null again.
        /// </summary>
        public Employee()
        {
            this.Clients = new HashSet<Client>();
            this.TimeBatchDetails = new HashSet<TimeBatchDetail>();
            this.TkprRates = new HashSet<TkprRate>();
            this.TimeEntries = new HashSet<TimeEntry>();
            this.ActivityCodeFavorites = new HashSet<ActivityCodeFavorite>();
            this.ActivityCodeMostRecents = new HashSet<ActivityCodeMostRecent>();
            this.ClientFavorites = new HashSet<ClientFavorite>();
            this.ClientMostRecents = new HashSet<ClientMostRecent>();
            this.MatterFavorites = new HashSet<MatterFavorite>();
            this.MatterMostRecents = new HashSet<MatterMostRecent>();
            this.TaskCodeFavorites = new HashSet<TaskCodeFavorite>();
            this.TaskCodeMostRecents = new HashSet<TaskCodeMostRecent>();
            this.TextCodeFavorites = new HashSet<TextCodeFavorite>();
            this.TextCodeMostRecents = new HashSet<TextCodeMostRecent>();
            this.ExpenseCodeFavorites = new HashSet<ExpenseCodeFavorite>();
            this.ExpenseCodeMostRecents = new HashSet<ExpenseCodeMostRecent>();
            this.ExpenseEntries = new HashSet<ExpenseEntry>();
            this.ExpBatchDetails = new HashSet<ExpBatchDetail>();
            this.ExpenseEntryApprovals = new HashSet<ExpenseEntryApproval>();
            this.TimeEntryApprovals = new HashSet<TimeEntryApproval>();
        }
    
        public int EmpSysNbr { get; set; }
        public string EmpID { get; set; }
        public string EmpInitials { get; set; }
        public string EmpName { get; set; }
        public string EmpPassword { get; set; }
        public string EmpValidAsUser { get; set; }
        public string EmpValidAsTkpr { get; set; }
        public string EmpMnuPerm { get; set; }
        public string EmpRptPerm { get; set; }
        /// <summary>
        /// EmpOnLine is the only nullable number among the scalar fields, so unlike EmpSysNbr or
        /// EmpBudTargetRate it can hold no value at all.
        /// </summary>
        public Nullable<int> EmpOnLine { get; set; }
        public string EmpPreferences { get; set; }
        public string EmpPrsTyp { get; set; }
        public string EmpSortSeq { get; set; }
        public string EmpFeeTaxExempt { get; set; }
        /// <summary>
        /// EmpBudHrsDay is decimal and can hold fractional hours such as 7.5 exactly, while
        /// EmpBudTargetRate below is an int and keeps whole values only.
        /// </summary>
        public decimal EmpBudHrsDay { get; set; }
        public int EmpBudTargetRate { get; set; }
        public string EmpNetID { get; set; }
        public string EmpFirstName { get; set; }
        public string EmpMiddleName { get; set; }
        public string EmpLastName { get; set; }
        public string EmpEmail { get; set; }
        public byte[] EmpTimeStamp { get; set; }
    
        public virtual ICollection<Client> Clients { get; set; }
        public virtual ICollection<TimeBatchDetail> TimeBatchDetails { get; set; }
        public virtual ICollection<TkprRate> TkprRates { get; set; }
        public virtual ICollection<TimeEntry> TimeEntries { get; set; }
        public virtual ICollection<ActivityCodeFavorite> ActivityCodeFavorites { get; set; }
        public virtual ICollection<ActivityCodeMostRecent> ActivityCodeMostRecents { get; set; }
        public virtual ICollection<ClientFavorite> ClientFavorites { get; set; }
        public virtual ICollection<ClientMostRecent> ClientMostRecents { get; set; }
        public virtual ICollection<MatterFavorite> MatterFavorites { get; set; }
        public virtual ICollection<MatterMostRecent> MatterMostRecents { get; set; }
        public virtual ICollection<TaskCodeFavorite> TaskCodeFavorites { get; set; }
        public virtual ICollection<TaskCodeMostRecent> TaskCodeMostRecents { get; set; }
        public virtual ICollection<TextCodeFavorite> TextCodeFavorites { get; set; }
        public virtual ICollection<TextCodeMostRecent> TextCodeMostRecents { get; set; }
        public virtual ICollection<ExpenseCodeFavorite> ExpenseCodeFavorites { get; set; }
        public virtual ICollection<ExpenseCodeMostRecent> ExpenseCodeMostRecents { get; set; }
        public virtual ICollection<ExpenseEntry> ExpenseEntries { get; set; }
        public virtual ICollection<ExpBatchDetail> ExpBatchDetails { get; set; }
        public virtual ICollection<ExpenseEntryApproval> ExpenseEntryApprovals { get; set; }
        public virtual ICollection<TimeEntryApproval> TimeEntryApprovals { get; set; }
    }
}
