using System;

namespace Alrodor.Common.Exceptions
{
    /// <summary>
    /// Base of the library's exceptions. A single string is a resource id, carried as the message.
    /// </summary>
    public class AlrodorException : Exception
    {
        public AlrodorException()
        {
        }

        public AlrodorException(string resourceId) : base(resourceId)
        {
        }

        public AlrodorException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
