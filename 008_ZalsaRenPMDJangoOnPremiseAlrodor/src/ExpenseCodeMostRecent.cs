/*
 * Has the same fields as ExpenseCodeFavorite, but as a separate type it sits in its own sets on
 * Employee and ExpenseCode.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ExpenseCodeMostRecent
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int EmployeeID { get; set; }
        public string Code { get; set; }
        public short ListPosition { get; set; }
    
        public virtual Employee Employee { get; set; }
        public virtual ExpenseCode ExpenseCode { get; set; }
    }
}
