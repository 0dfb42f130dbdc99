/*
 * Transaction kinds numbered 0 to 5, with None as the zero default.
 */
using System.ComponentModel;

namespace Alrodor.Common
{
    public enum TransactionTypeCode
    {
        None = 0,
        Time = 1,
        Expense = 2,
        Inquiry = 3,
        Task = 4,
        Rule = 5
    }
}
