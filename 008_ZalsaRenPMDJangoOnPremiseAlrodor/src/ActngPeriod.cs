/*
 * Carries PrdYear and PrdNbr, a start and end date, a state and timestamp bytes, together with its
 * expense entries, time entries and the ActngYear it links to.
 */
using System;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ActngPeriod
    {
        /// <summary>
        /// Both collections start empty, but the ActngYear reference is not set here and stays null
        /// until assigned.
        /// </summary>
        public ActngPeriod()
        {
            this.ExpenseEntries = new HashSet<ExpenseEntry>();
            this.TimeEntries = new HashSet<TimeEntry>();
        }

        public short PrdYear { get; set; }
        public short PrdNbr { get; set; }
        /// <summary>
        /// These dates are non-nullable, so an unset one reads as DateTime.MinValue, and nothing
        /// here checks that the start comes before the end.
        /// </summary>
        public System.DateTime PrdStartDate { get; set; }
        public System.DateTime PrdEndDate { get; set; }
        public int PrdState { get; set; }
        public byte[] PrdTimeStamp { get; set; }

        public virtual ICollection<ExpenseEntry> ExpenseEntries { get; set; }
        public virtual ICollection<TimeEntry> TimeEntries { get; set; }
        public virtual ActngYear ActngYear { get; set; }
    }
}
