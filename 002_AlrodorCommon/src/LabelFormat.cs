using System;
using System.ComponentModel;

namespace Alrodor.Common
{
    /// <summary>
    /// Each member carries a Description text alongside a fixed explicit value. None is 0, the
    /// default of an unset field, so an uninitialized format means no formatting.
    /// </summary>
    public enum LabelFormat
    {
        [Description("None")]
        /// <summary>This Property Indicates 'NO FORMAT'</summary>
        None = 0,

        [Description("Decimal")]
        /// <summary>This Property formats decimal.</summary>
        Decimal = 1,

        [Description("Currency")]
        /// <summary>This Property formats currency.</summary>
        Currency = 2,

        [Description("Integer")]
        /// <summary>This Property formats an integer.</summary>
        Integer = 3,

        [Description("Date")]
        /// <summary>This Property formats date.</summary>
        Date = 4
    }
}
