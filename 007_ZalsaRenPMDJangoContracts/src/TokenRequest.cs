/*
 * Carries a temporary token and a password token, plus the RequestBase fields.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class TokenRequest : RequestBase
    {
        public string TempToken { get; set; }
        public string PwdToken { get; set; }
    }
}
