/*
 * Stores one attachment's name, type code and content bytes, with an optional size, owner id and
 * creation date, plus the ExpenseEntryAttachment records tied to it.
 */
using System;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class Attachment
    {
        public Attachment()
        {
            this.ExpenseEntryAttachments = new HashSet<ExpenseEntryAttachment>();
        }

        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public string Name { get; set; }
        public short AttachmentType { get; set; }
        public byte[] AttachmentObject { get; set; }
        /// <summary>
        /// These three nullable fields stay null when unset, and AttachmentSize is stored apart
        /// from AttachmentObject, with nothing here keeping it equal to the byte length.
        /// </summary>
        public Nullable<int> AttachmentSize { get; set; }
        public Nullable<int> OwnerId { get; set; }
        public Nullable<System.DateTime> CreationDate { get; set; }

        public virtual ICollection<ExpenseEntryAttachment> ExpenseEntryAttachments { get; set; }
    }
}
