/*
 * Search filters numbered 0 to 2; ExpenseCode displays as "Expense Activity Code".
 */
using System.ComponentModel;

namespace Alrodor.Common
{
    public enum SearchCriteria
    {
        [Description("None")]
        None,

        [Description("Timekeeper")]
        Timekeeper,

        [Description("Expense Activity Code")]
        ExpenseCode
    }
}
