/*
 * Rule kinds numbered -1 to 13, each carrying Description text for display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Alrodor.Common
{
    public enum RuleTypeCode
    {
        /// <summary>
        /// Data is -1, but its Description reads "Fatal Error", so the member name and display text
        /// differ here.
        /// </summary>
        [Description("Fatal Error")]
        Data = -1,

        /// <summary>
        /// Scope holds 0, so it is this enum's default value.
        /// </summary>
        [Description("Scope")]
        Scope = 0,

        [Description("Alrodor Specific")]
        Alrodor = 1,

        [Description("Boolean")]
        Boolean = 2,

        [Description("Text")]
        Text = 3,

        [Description("Numeric")]
        Numeric = 4,

        [Description("Date")]
        Date = 5,

        [Description("Accounting")]
        Accounting = 6,

        [Description("Empty Field")]
        EmptyField = 7,

        [Description("List")]
        List = 8,

        [Description("Regular Expression")]
        RegEx = 9,

        [Description("Equation")]
        Equation = 10,

        [Description("Rule Set")]
        RuleSet = 11,

        [Description("Power Rule")]
        Power = 12,

        [Description("Field Length")]
        FieldLength = 13
    }
}
