/*
 * Signals a corrupted cache file by passing a resource id to the base exception.
 */
namespace Alrodor.Common.Exceptions
{
    public class AlrodorCacheFileCorruptedException : AlrodorException
    {
        public AlrodorCacheFileCorruptedException(string resourceId)
            : base(resourceId)
        {
        }
    }
}
