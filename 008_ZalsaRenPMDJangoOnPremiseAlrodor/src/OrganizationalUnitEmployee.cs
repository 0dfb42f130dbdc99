/*
 * Links one employee, by string EmployeeID, to an organizational unit; the repository matches
 * EmployeeID against the logged-in user's id.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class OrganizationalUnitEmployee
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int OrganizationalUnitID { get; set; }
        public string EmployeeID { get; set; }

        public virtual OrganizationalUnit OrganizationalUnit { get; set; }
    }
}
