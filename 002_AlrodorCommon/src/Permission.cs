/*
 * Three-state permission where Deny is -1, so NotSet stays the zero default.
 */
using System.ComponentModel;

namespace Alrodor.Common
{
    public enum Permission
    {
        [Description("Deny")]
        Deny = -1,

        [Description("Not Set")]
        NotSet = 0,

        [Description("Grant")]
        Grant = 1
    }
}
