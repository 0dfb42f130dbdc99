/*
 * Names the expense whose attachment is wanted, by ExpenseID and ExpenseCode.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class ExpenseAttachmentRequest
    {
        public string ExpenseID { get; set; }

        public string ExpenseCode { get; set; }

    }
}
