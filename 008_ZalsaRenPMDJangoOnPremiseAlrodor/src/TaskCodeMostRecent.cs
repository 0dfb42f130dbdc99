/*
 * Puts one task code at position ListPosition in an employee's most-recent list, with the same
 * fields as the favorites record.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TaskCodeMostRecent
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int EmployeeID { get; set; }
        public string Code { get; set; }
        public short ListPosition { get; set; }
        public virtual Employee Employee { get; set; }
        public virtual TaskCode TaskCode { get; set; }
    }
}
