/*
 * A validation error that names the offending property next to a resource id for the message, and
 * sets a fixed help link.
 */
namespace Alrodor.Common.Exceptions
{
    public class InvalidItemException : AlrodorException
    {
        private string mPropertyName;

        public InvalidItemException(string resourceId, string propertyName) : base(resourceId)
        {
            this.HelpLink = "http://www.vendor.example";
            this.mPropertyName = propertyName;
        }

        public string propertyName
        {
            get { return this.mPropertyName; }
        }
    }
}
