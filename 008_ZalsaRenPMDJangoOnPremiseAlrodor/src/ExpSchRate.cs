namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// One expense schedule rate, keyed by schedule and expense code: the multiplier and the
    /// summarize flag of that code under that schedule.
    /// </summary>
    public class ExpSchRate
    {
        public string ESRSch { get; set; }
        public string ESRCode { get; set; }
        public System.Nullable<decimal> ESRMult { get; set; }
        public string ESRSumry { get; set; }

        public virtual ExpenseCode ExpenseCode { get; set; }
    }
}
