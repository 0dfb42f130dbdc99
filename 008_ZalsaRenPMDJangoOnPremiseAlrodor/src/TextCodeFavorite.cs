/*
 * Puts one text code at position ListPosition in an employee's favorites list; this class does not
 * match Code to TextCode.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TextCodeFavorite
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int EmployeeID { get; set; }
        public string Code { get; set; }
        public short ListPosition { get; set; }

        public virtual Employee Employee { get; set; }
        public virtual TextCode TextCode { get; set; }
    }
}
