/*
 * Names a unit setting by resource key and lists the per-unit values stored for it; the
 * constructor starts that list as an empty set, so a new object's list is not null.
 */
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class OrganizationalUnitSettingDefinition
    {
        public OrganizationalUnitSettingDefinition()
        {
            this.OrganizationalUnitSettings = new HashSet<OrganizationalUnitSetting>();
        }

        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public string SettingResourceKey { get; set; }

        public virtual ICollection<OrganizationalUnitSetting> OrganizationalUnitSettings { get; set; }
    }
}
