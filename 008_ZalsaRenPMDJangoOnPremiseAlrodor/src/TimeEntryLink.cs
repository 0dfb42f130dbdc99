/*
 * Ties a time entry, by EntryID and the TimeEntry object, to the number held in TBDID.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TimeEntryLink
    {
        public int Id { get; set; }
        public byte[] TimeStamp { get; set; }
        public int EntryID { get; set; }
        public int TBDID { get; set; }

        public virtual TimeEntry TimeEntry { get; set; }
    }
}
