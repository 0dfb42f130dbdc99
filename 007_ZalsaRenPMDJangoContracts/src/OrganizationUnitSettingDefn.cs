/*
 * One setting value for an organizational unit. Value is typed object, so callers check and
 * convert its runtime type.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class OrganizationUnitSettingDefn
    {
        public int Id { get; set; }

        public int OrganizationalUnitID { get; set; }

        public int SettingID { get; set; }

        public object Value { get; set; }

        public string SettingResourceKey { get; set; }
    }
}
