/*
 * Lookup groupings with implicit values, All being 0 and CrossReference 3; each Description
 * repeats the member name.
 */
using System.ComponentModel;

namespace Alrodor.Common
{
    public enum LookupGroupCode
    {
        [Description("All")]
        All,

        [Description("Favorites")]
        Favorites,

        [Description("MostRecents")]
        MostRecents,

        [Description("CrossReference")]
        CrossReference
    }
}
