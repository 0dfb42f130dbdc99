/*
 * Holds one status record for a time entry: the entry and employee it belongs to, the status text
 * and its date, the initial and final owner, and an attachment number.
 */
using System;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TimeEntryApproval
    {
        public int ID { get; set; }
        public byte[] Timestamp { get; set; }
        public int EntryID { get; set; }
        public int EmployeeID { get; set; }
        public string EntryStatus { get; set; }
        public DateTime StatusDate { get; set; }
        public int InitialOwnerID { get; set; }
        public int FinalOwnerID { get; set; }
        public int AttachmentID { get; set; }

        public virtual Employee Employee { get; set; }
    }
}
