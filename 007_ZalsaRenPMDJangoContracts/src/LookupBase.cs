/*
 * Favourite and most-recent flags shared by the lookup items that derive from it.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class LookupBase
    {
        public bool IsFavorite { get; set; }
              

        public bool IsMostRecent { get; set; }
    }
}
