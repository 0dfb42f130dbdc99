/*
 * Grants one permission to one organizational unit. It carries an int type and a navigation
 * property to the permission's definition.
 */
namespace ZalsaRen.AlrodorGo.DataAccess
{
    public class OrganizationalUnitPermission
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int OrganizationalUnitId { get; set; }
        public int PermissionId { get; set; }
        public int PermissionType { get; set; }

        /// <summary>
        /// Virtual, so Entity Framework can load the definition lazily through a proxy when lazy
        /// loading is enabled.
        /// </summary>
        public virtual OrganizationalUnitPermissionDefinition OrganizationalUnitPermissionDefinition { get; set; }
    }
}
