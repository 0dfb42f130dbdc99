/*
 * Carries a year, its number of periods and a close status, with the ActngPeriod records that
 * refer back to it.
 */
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ActngYear
    {
        public ActngYear()
        {
            this.ActngPeriods = new HashSet<ActngPeriod>();
        }

        public short AYYear { get; set; }
        /// <summary>
        /// Nothing checks this count against the size of ActngPeriods.
        /// </summary>
        public short AYNbrOfPrds { get; set; }
        public string AYCloseStatus { get; set; }
        public byte[] AYTimestamp { get; set; }

        public virtual ICollection<ActngPeriod> ActngPeriods { get; set; }
    }
}
