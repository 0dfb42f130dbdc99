/*
 * Links an organizational unit, by int ID, to an employee identified by a string ID.
 */
namespace ZalsaRen.AlrodorGo.DataAccess
{
    public class OrganizationalUnitEmployee
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int OrganizationalUnitID { get; set; }
        public string EmployeeID { get; set; }
    }
}
