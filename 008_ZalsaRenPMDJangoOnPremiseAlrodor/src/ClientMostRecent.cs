/*
 * Has the same shape as ClientFavorite: IDs, navigation references and a short list position, with
 * no check that they match.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ClientMostRecent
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
