/*
 * Holds one activity code record (its code, description, text and timestamp bytes) along with four
 * collections of records that refer to it: time batch details, time entries, favorites and
 * most-recent entries.
 */
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ActivityCode
    {
        /// <summary>
        /// Each collection starts as an empty HashSet, so callers can add related records right
        /// away without a null check, though the public setters can still replace them with null.
        /// </summary>
        public ActivityCode()
        {
            this.TimeBatchDetails = new HashSet<TimeBatchDetail>();
            this.TimeEntries = new HashSet<TimeEntry>();
            this.ActivityCodeFavorites = new HashSet<ActivityCodeFavorite>();
            this.ActivityCodeMostRecents = new HashSet<ActivityCodeMostRecent>();
        }

        public string ActyCdCode { get; set; }
        public string ActyCdDesc { get; set; }
        public string ActyCdText { get; set; }
        public byte[] ActyCdTimeStamp { get; set; }

        public virtual ICollection<TimeBatchDetail> TimeBatchDetails { get; set; }
        public virtual ICollection<TimeEntry> TimeEntries { get; set; }
        public virtual ICollection<ActivityCodeFavorite> ActivityCodeFavorites { get; set; }
        public virtual ICollection<ActivityCodeMostRecent> ActivityCodeMostRecents { get; set; }
    }
}
