/*
 * Return data types numbered 0 to 6, each with a Description that matches both the member name and
 * the matching System type name.
 */
using System;
using System.ComponentModel;

namespace Alrodor.Common
{
    public enum ReturnTypes
    {
        [Description("String")]
        String = 0,
        [Description("Boolean")]
        Boolean = 1,
        [Description("Decimal")]
        Decimal = 2,
        [Description("Double")]
        Double = 3,
        [Description("Int32")]
        Int32 = 4,
        [Description("Single")]
        Single = 5,
        [Description("DateTime")]
        DateTime = 6
    }
}
