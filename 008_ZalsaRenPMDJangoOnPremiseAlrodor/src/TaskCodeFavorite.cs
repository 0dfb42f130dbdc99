/*
 * Puts one task code at position ListPosition in an employee's favorites list.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TaskCodeFavorite
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        /// <summary>
        /// Nothing in this class keeps EmployeeID and Code matched to the Employee and TaskCode
        /// references below.
        /// </summary>
        public int EmployeeID { get; set; }
        public string Code { get; set; }
        public short ListPosition { get; set; }
        public virtual Employee Employee { get; set; }
        public virtual TaskCode TaskCode { get; set; }
    }
}
