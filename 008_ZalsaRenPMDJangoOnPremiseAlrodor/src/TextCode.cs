/*
 * Holds one text code's description and text, and links it to the favorite and most-recent records
 * that use it.
 */
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TextCode
    {
        /// <summary>
        /// Both collections start empty, so they are never null on a new instance.
        /// </summary>
        public TextCode()
        {
            TextCodeFavorites = new HashSet<TextCodeFavorite>();
            TextCodeMostRecents = new HashSet<TextCodeMostRecent>();
        }

        public string TxtCdCode { get; set; }
        public string TxtCdDesc { get; set; }
        public string TxtCdText { get; set; }
        public byte[] TxtCdTimeStamp { get; set; }
        public virtual ICollection<TextCodeFavorite> TextCodeFavorites { get; set; }
        public virtual ICollection<TextCodeMostRecent> TextCodeMostRecents { get; set; }
    }
}
