/*
 * Describes a permission by its resource key and holds the unit grants that refer to it.
 */
using System.Collections.Generic;

namespace ZalsaRen.AlrodorGo.DataAccess
{
    public class OrganizationalUnitPermissionDefinition
    {
        public OrganizationalUnitPermissionDefinition()
        {
            // Starts empty, so grants can be added to a new definition without a null check.
            this.OrganizationalUnitPermissions = new HashSet<OrganizationalUnitPermission>();
        }

        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public string PermissionResourceKey { get; set; }

        public virtual ICollection<OrganizationalUnitPermission> OrganizationalUnitPermissions { get; set; }
    }
}
