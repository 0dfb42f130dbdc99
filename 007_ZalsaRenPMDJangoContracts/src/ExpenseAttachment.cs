/*
 * Attachment of one expense, with its id, name, size and content. Newtonsoft writes the byte array
 * as a base64 string, and AttachmentSize is set separately from the array's length.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class ExpenseAttachment
    {
        public int AttachmentID { get; set; }

        public string AttachmentName { get; set; }

        public int AttachmentSize { get; set; }

        public byte[] AttachmentObject { get; set; }

        public string ExpenseID { get; set; }

        public string ExpenseCode { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
