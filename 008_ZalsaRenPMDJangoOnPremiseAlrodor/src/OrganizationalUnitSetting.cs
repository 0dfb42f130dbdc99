/*
 * Holds one organizational unit's value for a setting, stored as raw bytes, with navigations to
 * the unit and to the setting's definition.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class OrganizationalUnitSetting
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int OrganizationalUnitID { get; set; }
        public int SettingID { get; set; }
        public byte[] Value { get; set; }

        public virtual OrganizationalUnit OrganizationalUnit { get; set; }
        public virtual OrganizationalUnitSettingDefinition OrganizationalUnitSettingDefinition { get; set; }
    }
}
