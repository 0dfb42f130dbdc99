/*
 * Holds an employee ID, an expense code string and a short ListPosition, with references to the
 * Employee and ExpenseCode objects.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ExpenseCodeFavorite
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
