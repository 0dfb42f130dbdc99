/*
 * Names a permission by resource key, which the repository compares with fixed strings to set time
 * and expense access; each definition lists the unit permissions that use it.
 */
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class OrganizationalUnitPermissionDefinition
    {
        public OrganizationalUnitPermissionDefinition()
        {
            this.OrganizationalUnitPermissions = new HashSet<OrganizationalUnitPermission>();
        }

        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public string PermissionResourceKey { get; set; }

        public virtual ICollection<OrganizationalUnitPermission> OrganizationalUnitPermissions { get; set; }
    }
}
