/*
 * Carries a single success message as a plain settable string.
 */
namespace ZalsaRen.PM.DJango.Common
{
    public class Sucess
    {
        public string Message { get; set; }
    }
}
