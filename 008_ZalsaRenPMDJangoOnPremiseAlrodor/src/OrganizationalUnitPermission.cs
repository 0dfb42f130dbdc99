/*
 * Assigns a permission definition to an organizational unit; the repository counts a row as
 * granted only when PermissionType is not 0, then reads the definition's resource key.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class OrganizationalUnitPermission
    {
        public int Id { get; set; }
        public byte[] Timestamp { get; set; }
        public int OrganizationalUnitId { get; set; }
        public int PermissionId { get; set; }
        public int PermissionType { get; set; }

        public virtual OrganizationalUnit OrganizationalUnit { get; set; }
        public virtual OrganizationalUnitPermissionDefinition OrganizationalUnitPermissionDefinition { get; set; }
    }
}
