/*
 * Pairs an employee ID and a system number with Client and Employee references and a list
 * position, and nothing keeps the IDs and references in agreement.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ClientFavorite
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int EmployeeID { get; set; }
        public int SystemNumber { get; set; }
        public short ListPosition { get; set; }

        public virtual Client Client { get; set; }
        public virtual Employee Employee { get; set; }
    }
}
