/*
 * Holds one time entry: client and matter, budget phase, date and start time, accounting period,
 * timekeeper, fee schedule, task and activity codes, hours, rates and amounts with their sources,
 * extra codes, notes, split details, posting data, state and status, and creation and modification
 * details. Nearly every value is nullable, so an entry can exist with most fields unset; only
 * EntryID, EntryState and EntryStatus are non-nullable value types. TaskCode and ActivityCode hold
 * plain string codes, so the linked code objects are named ActivityCode1 and TaskCode1, since a
 * class cannot have two members with one name.
 */
using System;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TimeEntry
    {
        public TimeEntry()
        {
            // The links start as an empty set so they can be added without a null check.
            this.TimeEntryLinks = new HashSet<TimeEntryLink>();
        }

        public int EntryID { get; set; }
        public byte[] TimeStamp { get; set; }
        public Nullable<int> ClientSysNbr { get; set; }
        public Nullable<int> MatterSysNbr { get; set; }
        public Nullable<short> BudgetPhase { get; set; }
        public Nullable<System.DateTime> EntryDate { get; set; }
        public Nullable<System.DateTime> StartTime { get; set; }
        public Nullable<short> PeriodYear { get; set; }
        public Nullable<short> PeriodNumber { get; set; }
        public Nullable<int> TimekeeperSysNbr { get; set; }
        public string FeeScheduleCode { get; set; }
        public string TaskCode { get; set; }
        public string ActivityCode { get; set; }
        public string BillableFlag { get; set; }
        public Nullable<decimal> ActualHoursWork { get; set; }
        public string HoursSource { get; set; }
        public Nullable<decimal> HoursToBill { get; set; }
        public string RateSource { get; set; }
        public Nullable<decimal> Rate { get; set; }
        public string AmountSource { get; set; }
        public Nullable<decimal> Amount { get; set; }
        /// <summary>
        /// StandardRate and AmountAtStandardRate sit beside Rate and Amount, so one entry can carry
        /// both the billed figures and the figures at the standard rate.
        /// </summary>
        public Nullable<decimal> StandardRate { get; set; }
        public Nullable<decimal> AmountAtStandardRate { get; set; }
        public string Code1 { get; set; }
        public string Code2 { get; set; }
        public string Code3 { get; set; }
        public string BillNote { get; set; }
        public string Narrative { get; set; }
        public Nullable<int> AccruedTime { get; set; }
        public Nullable<System.DateTime> PostDate { get; set; }
        public Nullable<int> PostIn { get; set; }
        public Nullable<int> CreatorSysNbr { get; set; }
        public Nullable<int> OwnerSysNbr { get; set; }
        public Nullable<int> ApplicationSysNbr { get; set; }
        public int EntryState { get; set; }
        public int EntryStatus { get; set; }
        public Nullable<int> SplitTemplateID { get; set; }
        public Nullable<int> SplitID { get; set; }
        public Nullable<System.DateTime> CreationDate { get; set; }
        public Nullable<int> LastModifiedApplicationSysNbr { get; set; }
        public Nullable<int> LastModifiedUserSysNbr { get; set; }
        public Nullable<System.DateTime> LastModifiedDate { get; set; }
        public string SplitData { get; set; }
        public Nullable<System.DateTime> CreationTime { get; set; }
        public Nullable<System.DateTime> LastModifiedTime { get; set; }
        public string EntrySource { get; set; }

        public virtual ActivityCode ActivityCode1 { get; set; }
        public virtual Employee Employee { get; set; }
        public virtual Matter Matter { get; set; }
        public virtual TaskCode TaskCode1 { get; set; }
        public virtual ICollection<TimeEntryLink> TimeEntryLinks { get; set; }
        public virtual ActngPeriod ActngPeriod { get; set; }
    }
}
