/*
 * Keeps five earlier password values for one mobile user, one per level property. Rows are keyed
 * by MOPMEID, an int like MobileEmployee.MobileEmployeeID.
 */
namespace ZalsaRen.AlrodorGo.DataAccess
{
    public class MobileOldPassword
    {
        public int MOPMEID { get; set; }
        public string MOPOldPasswordLvl1 { get; set; }
        public string MOPOldPasswordLvl2 { get; set; }
        public string MOPOldPasswordLvl3 { get; set; }
        public string MOPOldPasswordLvl4 { get; set; }
        public string MOPOldPasswordLvl5 { get; set; }
        public byte[] MOPTimestamp { get; set; }
    }
}
