/*
 * One expense entry as exchanged in JSON. The matter, contact, task and expense code each appear
 * as an id plus text, alongside the units, amounts, custom codes, status and inline attachment
 * details. The attachment content is held here as a string, while ExpenseAttachment holds the same
 * kind of content as a byte array keyed by ExpenseID and ExpenseCode. ErrorData is not serialized.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class Expense
    {
        public string ExpenseID { get; set; }

        public string TaskCodeId { get; set; }

        public string TaskCodeDesc { get; set; }

        public string TaskDesc { get; set; }

        public string MatterID { get; set; }

        public string MatterCode { get; set; }

        public string MatterName { get; set; }

        public string MatterBillingAgreement { get; set; }

        public string ContactID { get; set; }

        public string ContactCode { get; set; }

        public string ContactName { get; set; }

        public string ExpenseCode { get; set; }

        public string ExpenseCodeDesc { get; set; }

        public int AttachmentID { get; set; }

        public string AttachmentName { get; set; }

        public int AttachmentSize { get; set; }

        public string AttachmentObject { get; set; }

        /// <summary>
        /// HasAttachment is stored on its own and is not derived from AttachmentID or
        /// AttachmentObject, so whoever fills this object sets it to match them.
        /// </summary>
        public bool HasAttachment { get; set; }

        public bool IsAlrodorGoAttachment { get; set; }

        public string Summarize { get; set; }

        /// <summary>
        /// Units, Multiplier and Amount are all stored values; no code here keeps Amount equal to
        /// Units times Multiplier.
        /// </summary>
        public decimal Units { get; set; }

        public decimal Multiplier { get; set; }

        public decimal Amount { get; set; }

        public DateTime EntryDate { get; set; }

        public bool UseIncurredBy { get; set; }

        public string Explanation { get; set; }

        public string BudgetPhase { get; set; }

        public string Code1 { get; set; }

        public string Code2 { get; set; }

        public string Code3 { get; set; }

        public int EntryStatus { get; set; }

        public string SecUserId { get; set; }

        /// <summary>
        /// Name of the user who created the entry, and the reason given when it was rejected.
        /// </summary>
        public string UserName { get; set; }

        public string RejectReason { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
