/*
 * Joins one ExpenseEntry to one Attachment through EntryID and AttachmentID. An entry lists these
 * rows in ExpenseEntryAttachments.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ExpenseEntryAttachment
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int EntryID { get; set; }
        public int AttachmentID { get; set; }
    
        public virtual Attachment Attachment { get; set; }
        public virtual ExpenseEntry ExpenseEntry { get; set; }
    }
}
