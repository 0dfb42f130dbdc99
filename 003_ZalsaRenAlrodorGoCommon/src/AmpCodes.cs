/*
 * Names the four AMP states, numbered 0 to 3, from expired to extended.
 */
namespace ZalsaRen.AlrodorGo.Common
{
    public enum AmpCodes
    {
        AMPExpired = 0,
        AMPValid = 1,
        AMP30DaysToExpire = 2,
        AMPExtended = 3
    }
}
