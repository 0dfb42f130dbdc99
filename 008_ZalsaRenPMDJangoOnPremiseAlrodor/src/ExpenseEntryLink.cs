/*
 * Ties an ExpenseEntry, through EntryID, to an EBDID value. Only the entry side has a reference
 * property.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ExpenseEntryLink
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public int EntryID { get; set; }
        public int EBDID { get; set; }
    
        public virtual ExpenseEntry ExpenseEntry { get; set; }
    }
}
