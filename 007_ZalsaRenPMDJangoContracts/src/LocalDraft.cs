/*
 * Counts of locally saved time and expense drafts, plus a local-draft flag.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class LocalDraft
    {
        public int Time_DraftCount { get; set; }

        public int Expense_DraftCount { get; set; }

        public bool IsLocalDraftEntry { get; set; }
    }
}
