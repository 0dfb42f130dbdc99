/*
 * Expense entry as submitted. Every field is a String, including the date, status, amount and
 * incurred-by flag, so no type checks happen here and each value has to be parsed before it is
 * used. This class does not derive from RequestBase, so it has no paging fields.
 */
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class ExpenseRequest
    {
        public String ContactID { get; set; }

        public String ContactCode { get; set; }

        public String MatterID { get; set; }

        public String MatterCode { get; set; }

        public String ExpenseCode { get; set; }

        public String TaskCodeId { get; set; }

        public String Code1 { get; set; }

        public String Code2 { get; set; }

        public String Code3 { get; set; }

        public String Explanation { get; set; }

        public String EntryDate { get; set; }

        public String EntryStatus { get; set; }

        public String Amount { get; set; }

        public String UseIncurredBy { get; set; }
    }
}
