/*
 * Entry totals for a period: the hours logged and a count of entries in each of ten statuses, from
 * Memorandum through Billed.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    /// <summary>
    /// Each status has its own int count, and nothing here ties their sum to any other total.
    /// </summary>
    public class StatuswiseEntries
    {
        public int Memorandum { get; set; }
        public int Draft { get; set; }
        public int ReadyToSubmit { get; set; }
        public int PendingApproval { get; set; }
        public int DelegatedPendingApproval { get; set; }
        public int Rejected { get; set; }
        public int Recorded { get; set; }
        public int Posted { get; set; }
        public int OnPrebill { get; set; }
        public int Billed { get; set; }
    }



    public class Summary
    {
        public decimal TotalHoursLogged { get; set; }

        public StatuswiseEntries StatuswiseEntries { get; set; }
    }
}
