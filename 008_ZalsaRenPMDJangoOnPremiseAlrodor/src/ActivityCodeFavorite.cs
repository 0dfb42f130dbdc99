/*
 * Places one employee's favorite activity code at a ListPosition, holding the raw EmployeeID and
 * Code values beside the Employee and ActivityCode objects.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ActivityCodeFavorite
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int EmployeeID { get; set; }
        public string Code { get; set; }
        public short ListPosition { get; set; }

        public virtual ActivityCode ActivityCode { get; set; }
        public virtual Employee Employee { get; set; }
    }
}
