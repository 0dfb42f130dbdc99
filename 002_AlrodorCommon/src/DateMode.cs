/*
 * Named date ranges, Today through All, numbered from zero.
 */
namespace Alrodor.Common
{    
    /// <summary>
    /// Component-model code converts these values through DateModeConvertor.
    /// </summary>
    [System.ComponentModel.TypeConverterAttribute(typeof(DateModeConvertor))]
    public enum DateMode
    {
        /// <summary>
        /// Default values
        /// </summary>
        Today,
        ThisWeek,
        LastWeek,
        ThisMonth,
        LastMonth,
        All
    }
}
