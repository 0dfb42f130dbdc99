/*
 * Reader keys: system number or code, each optionally by timestamp.
 */
namespace Alrodor.Common
{
    public enum WebServiceDataReaderType
    {
        SystemNumber = 0,
        Code = 1,
        SystemNumberByTimestamp = 2,
        CodeByTimestamp = 3
    }
}
