/*
 * A range error that records which property was out of range, with a resource id for the message
 * and a fixed help link.
 */
namespace Alrodor.Common.Exceptions
{
    public class OutOfRangeException : AlrodorException
    {
        private string mPropertyName;

        public OutOfRangeException(string resourceId, string propertyName) : base(resourceId)
        {
            this.HelpLink = "http://www.vendor.example";
            this.mPropertyName = propertyName;
        }

        public string PropertyName
        {
            get { return this.mPropertyName; }
        }
    }
}
