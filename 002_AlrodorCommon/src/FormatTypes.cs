namespace Alrodor.Common
{
    /// <summary>
    /// added 10/30/2007
    /// remove from reuse of alrodor ; they are defined in locally in each project
    /// </summary>
    public enum FormatTypes
    {
        // C# enum display only the value in VSDocVar tempate since it only display the field based on name.
        /// <summary>
        /// Date/Time
        /// </summary>
        DateTime = 'd',
        /// <summary>
        /// Currency
        /// </summary>
        Currency = 'c',
        /// <summary>
        /// Number
        /// </summary>
        Number = 'g',
        /// <summary>
        /// Percentage
        /// </summary>
        Percentage = 'p',
        /// <summary>
        /// Character
        /// </summary>
        String = 's'
    }
}
