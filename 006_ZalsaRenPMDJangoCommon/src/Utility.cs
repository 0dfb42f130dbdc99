using System;
using System.Configuration;

namespace ZalsaRen.PM.DJango.Common
{
    public static class Utility
    {
        /// <summary>
        /// Seconds since the Unix epoch in UTC, as text (as ZalsaRen.AlrodorGo.Common.Utility
        /// gives it).
        /// </summary>
        public static string GetTimestamp()
        {
            var TimeSpan = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            return TimeSpan.ToString();
        }

        /// <summary>
        /// The appSettings value of the key, or null when the key is missing.
        /// </summary>
        public static string GetAppSetting(string keyname)
        {
            return ConfigurationManager.AppSettings[keyname];
        }

        /// <summary>
        /// length characters from the 1-based position start; what lies past the end of the text
        /// is left out, so a null or short text gives "" there.
        /// </summary>
        public static string Mid(string text, int start, int length)
        {
            if (text == null || start > text.Length)
            {
                return string.Empty;
            }

            return text.Substring(start - 1, Math.Min(length, text.Length - start + 1));
        }

        /// <summary>
        /// The value rounded to the given decimals, halves away from zero (0.125 gives 0.13).
        /// </summary>
        public static decimal Round(decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }
    }
}
