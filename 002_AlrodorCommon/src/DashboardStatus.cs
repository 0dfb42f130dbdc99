/*
 * Dashboard state with fixed values; InProgress, at zero, is the default.
 */
namespace Alrodor.Common
{
    public enum DashboardStatus
    {
        InProgress = 0,
        Published = 1
    }
}
