/*
 * Expense list query. It takes a date range, int status codes of the same type as
 * Expense.EntryStatus, a client-matter string and an expense code, plus RequestBase paging.
 */
using System;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class ExpenseRequestBase : RequestBase
    {
        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        public IEnumerable<int> Status { get; set; }

        public string ClientMatter { get; set; }

        public string ExpenseCode { get; set; }

    }
}
