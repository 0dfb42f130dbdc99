/*
 * Entity for an organizational unit, linked to its employee memberships, settings and permissions
 * through navigation collections.
 */
using System;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class OrganizationalUnit
    {
        /// <summary>
        /// The collections start as empty sets, so code can add to or enumerate them on a new unit
        /// without a null check.
        /// </summary>
        public OrganizationalUnit()
        {
            this.OrganizationalUnitEmployees = new HashSet<OrganizationalUnitEmployee>();
            this.OrganizationalUnitSettings = new HashSet<OrganizationalUnitSetting>();
            this.OrganizationalUnitPermissions = new HashSet<OrganizationalUnitPermission>();
        }

        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public int Type { get; set; }

        public virtual ICollection<OrganizationalUnitEmployee> OrganizationalUnitEmployees { get; set; }
        public virtual ICollection<OrganizationalUnitSetting> OrganizationalUnitSettings { get; set; }
        public virtual ICollection<OrganizationalUnitPermission> OrganizationalUnitPermissions { get; set; }
    }
}
