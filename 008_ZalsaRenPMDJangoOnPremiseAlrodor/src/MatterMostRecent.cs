/*
 * Has the same shape as MatterFavorite (Id, Timestamp, EmployeeID, SystemNumber, ListPosition,
 * virtual Employee and Matter) but is kept in its own set.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class MatterMostRecent
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int EmployeeID { get; set; }
        public int SystemNumber { get; set; }
        public short ListPosition { get; set; }
    
        public virtual Employee Employee { get; set; }
        public virtual Matter Matter { get; set; }
    }
}
