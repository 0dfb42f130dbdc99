/*
 * Reports an item that cannot be deleted, with a resource id and a fixed help link.
 */
namespace Alrodor.Common.Exceptions
{
    public class CannotDeleteItemException : AlrodorException
    {
        public CannotDeleteItemException(string resourceId) : base(resourceId)
        {
            this.HelpLink = "http://www.vendor.example";
        }
    }
}
