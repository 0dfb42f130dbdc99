/*
 * Has the same shape as the favorite record but is a separate type: an EmployeeID and Code at a
 * ListPosition, with the matching Employee and ActivityCode objects.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ActivityCodeMostRecent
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
