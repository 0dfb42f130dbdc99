/*
 * Holds one approval record for an expense entry: entry and employee IDs, the EntryStatus text
 * with its date, initial and final owner IDs, an attachment ID and a reason. Only Employee has a
 * reference property, and EntryID refers to the entry by value alone.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    using System;
    
    public class ExpenseEntryApproval
    {
        public int ID { get; set; }
        public byte[] Timestamp { get; set; }
        public int EntryID { get; set; }
        public int EmployeeID { get; set; }
        public string EntryStatus { get; set; }
        public System.DateTime StatusDate { get; set; }
        public int InitialOwnerID { get; set; }
        public int FinalOwnerID { get; set; }
        public int AttachmentID { get; set; }
        public string AcceptRejectReason { get; set; }
    
        public virtual Employee Employee { get; set; }
    }
}
