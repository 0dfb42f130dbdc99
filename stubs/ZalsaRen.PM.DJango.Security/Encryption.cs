// Stand-in for ZalsaRen.PM.DJango.Security.Encryption, the maker's decryption helpers (not among the parts).
// The project's rule on hidden strings: nothing is decoded here. Each call returns the text it is given,
// so the settings on this machine hold plain values.
namespace ZalsaRen.PM.DJango.Security
{
    public static class Encryption
    {
        public static string DecryptFromHex(string value, string key)
        {
            return value;
        }

        public static string DecryptString(string value, string key)
        {
            return value;
        }
    }
}
