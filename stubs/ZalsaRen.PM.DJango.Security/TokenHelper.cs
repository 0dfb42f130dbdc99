// Stand-in for ZalsaRen.PM.DJango.Security.TokenHelper, the maker's token library (not among the parts).
// A token is the values in order (a null as empty) joined as UTF-8 text and hashed: SHA-256 for the
// one-argument form, an HMAC with the key and the named algorithm for the other; the hash as Base64.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace ZalsaRen.PM.DJango.Security
{
    public class TokenHelper
    {
        public enum EncryptionAlgorithm
        {
            SHA256
        }

        public string GenerateToken(List<string> values)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Join(values)));
            }
        }

        public string GenerateToken(List<string> values, string key, EncryptionAlgorithm algorithm)
        {
            using (var hmac = HMAC.Create("HMAC" + algorithm))
            {
                hmac.Key = Encoding.UTF8.GetBytes(key);
                return Convert.ToBase64String(hmac.ComputeHash(Join(values)));
            }
        }

        private static byte[] Join(List<string> values)
        {
            var text = new StringBuilder();
            foreach (var value in values)
            {
                text.Append(value ?? string.Empty);
            }
            return Encoding.UTF8.GetBytes(text.ToString());
        }
    }
}
