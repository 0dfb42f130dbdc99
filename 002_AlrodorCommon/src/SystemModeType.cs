/*
 * System operating modes: Normal (0, the default), Backup, and Maintenance.
 */
namespace Alrodor.Common
{
    public enum SystemModeType
    {
        Normal,
        Backup,
        Maintenance
    }
}
