/*
 * Where data comes from; values are implicit, so local is 0 and favorRemote is 3.
 */
namespace Alrodor.Common
{
    public enum Datasource
    {
       local,
       remote,
       mirror,
       favorRemote
    }
}
