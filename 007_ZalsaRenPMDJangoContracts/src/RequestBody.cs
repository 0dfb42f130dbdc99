/*
 * Message payload text, plus an optional binary attachment and its stated size.
 */
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class RequestBody
    {
        public String MessageContent { get; set; }

        public Byte[] Attachment { get; set; }

        public Int32 AttachmentSize { get; set; }
    }
}
