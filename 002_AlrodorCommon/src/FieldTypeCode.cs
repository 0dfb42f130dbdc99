namespace Alrodor.Common
{
    /// <summary>
    /// Values for ufldfieldtypecode
    /// </summary>
    public enum FieldTypeCode
    {
        // C# enum display only the value in VSDocVar tempate since it only display the field based on name.

        /// <summary>
        /// C'haracter
        /// </summary>
        Character = 67,
        /// <summary>
        /// N'umeric
        /// </summary>
        Numeric = 78,
        /// <summary>
        /// U'ndefined (Not Used)
        /// </summary>
        NotUsed = 88
    }
}
