using System;

namespace Alrodor.Common.Exceptions
{
    /// <summary>
    /// Base of the dashboard exceptions; the message is the text given.
    /// </summary>
    public class DashboardException : Exception
    {
        public DashboardException(string message) : base(message)
        {
        }
    }
}
