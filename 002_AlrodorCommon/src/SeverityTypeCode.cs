/*
 * Severity levels where NotSet is -1, so Required holds the zero default, and Conflict sits apart
 * at 100.
 */
using System.ComponentModel;

namespace Alrodor.Common
{
    public enum SeverityTypeCode
    {
        /// <summary>
        /// Displays as "*Not Set*" through its Description.
        /// </summary>
        [Description("*Not Set*")]
        NotSet = -1,

        [Description("Required Field")]
        Required = 0,

        [Description("Error")]
        Error = 1,

        [Description("Warning")]
        Warning = 2,

        [Description("Information")]
        Information = 3,

        [Description("Resolved")]
        Resolved = 4,

        [Description("Conflict")]
        Conflict = 100
    }
}
