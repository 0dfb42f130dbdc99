using System.ComponentModel;

namespace Alrodor.Common
{
    public enum LookupStyle
    {
        /// <summary>
        /// Contains is 0, so an unset style matches anywhere in the text instead of only at the
        /// start.
        /// </summary>
        [Description("Contains")]
        /// <summary>This Property Indicates 'Contains'</summary>
        Contains = 0,

        [Description("StartsWith")]
        /// <summary>This Property Indicates 'Starts With'</summary>
        StartsWith = 1
    }
}
