/*
 * Lookup states, implicitly numbered Idle 0, Loading 1 and Running 2.
 */
namespace Alrodor.Common
{
    public enum LookupStatus
    {
        Idle,
        Loading,
        Running
    }
}
