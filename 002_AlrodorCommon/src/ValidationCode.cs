/*
 * Chooses rule type sets: All is 0, followed by Alrodor and Compliance.
 */
using System.ComponentModel;

namespace Alrodor.Common
{
    public enum ValidationCode
    {
        [Description("All Rule Types")]
        All = 0,

        [Description("Alrodor Rule Types")]
        Alrodor = 1,

        [Description("Compliance Rule Types")]
        Compliance = 2
    }

}
