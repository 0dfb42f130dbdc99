namespace Alrodor.Common
{
    /// <summary>
    /// Used by datafilter.
    /// Denotes <see cref="Alrodor.Common.DataFilter"/> criteria is for code, description, or code and description.  When empty, use criteria for code.
    /// </summary>
    public enum FilterInclusionType
    {
        /// <summary>
        /// CodeOnly is 0, the default, which matches the rule that empty criteria filter on code.
        /// </summary>
        CodeOnly = 0,
        DescriptionOnly,
        CodeThenDescription,
        CodeNumeric
    }

}
