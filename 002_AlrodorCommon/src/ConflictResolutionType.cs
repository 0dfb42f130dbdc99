/*
 * Ways to settle a local/remote conflict; MarkAsConflict, at zero, is the default.
 */
namespace Alrodor.Common
{
    public enum ConflictResolutionType : int
    {
        MarkAsConflict = 0,
        KeepLocalVersion,
        KeepRemoteVersion		
    }

}
