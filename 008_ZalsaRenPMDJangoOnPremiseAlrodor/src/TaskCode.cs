/*
 * Describes one task code with its description, text and three string flags, and links it to the
 * rate, time, expense, favorite and most-recent records that use it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TaskCode
    {
        /// <summary>
        /// Starts every collection as an empty HashSet so callers can add to it at once without a
        /// null check; a setter can still replace one with null.
        /// </summary>
        public TaskCode()
        {
            TimeBatchDetails = new HashSet<TimeBatchDetail>();
            TaskCodeRates = new HashSet<TaskCodeRate>();
            TimeEntries = new HashSet<TimeEntry>();
            TaskCodeFavorites = new HashSet<TaskCodeFavorite>();
            TaskCodeMostRecents = new HashSet<TaskCodeMostRecent>();
            ExpBatchDetails = new HashSet<ExpBatchDetail>();
            ExpenseEntries = new HashSet<ExpenseEntry>();
        }

        public string TaskCdCode { get; set; }
        public string TaskCdDesc { get; set; }
        /// <summary>
        /// These three flags are strings, not bools, and this class gives their values no meaning
        /// or check.
        /// </summary>
        public string TaskCdUseHrs { get; set; }
        public string TaskCdUseRate { get; set; }
        public string TaskCdUseAmt { get; set; }
        public string TaskCdText { get; set; }
        public byte[] TaskCdTimeStamp { get; set; }

        public virtual ICollection<TimeBatchDetail> TimeBatchDetails { get; set; }
        public virtual ICollection<TaskCodeRate> TaskCodeRates { get; set; }
        public virtual ICollection<TimeEntry> TimeEntries { get; set; }
        public virtual ICollection<TaskCodeFavorite> TaskCodeFavorites { get; set; }
        public virtual ICollection<TaskCodeMostRecent> TaskCodeMostRecents { get; set; }
        public virtual ICollection<ExpBatchDetail> ExpBatchDetails { get; set; }
        public virtual ICollection<ExpenseEntry> ExpenseEntries { get; set; }
    }
}
