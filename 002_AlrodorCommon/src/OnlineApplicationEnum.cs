namespace Alrodor.Common
{
    /// <summary>Product list for Website online application </summary>
    public enum OnlineApplicationEnum
    {
        /// <summary>
        /// Values are powers of two, so products can be combined as bit flags, for example 1 | 8 =
        /// 9.
        /// </summary>
        Alrodor = 1,
        AlrodorForTheWeb = 2,
        EFO = 4,
        MyAlrodor = 8,
        MyAlrodorMobility = 16,
        AlrodorSuite = 32
    }
}
