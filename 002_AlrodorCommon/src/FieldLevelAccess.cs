namespace Alrodor.Common
{
    // C# enum display only the value in VSDocVar tempate since it only display the field based on name.

    public enum FieldLevelAccess
    {
        /* THIS MODIFICATION AFFECTS WEB SERVICE INTERFACE DEFINITION: REQUIRED ACTION *****
         * WSDL GENERATED 2006/06/08 2:30PM
         * 2006.05.09 - Removed the nonvisible flag from FieldLevelAccess and stored it in the ComboColumn object
         * 2006.05.11 - Changed values from bit shift to sequential value
         * 2007.10.26 - Updated to match current values from result
         * 2009.08.07 - Updated to match comment from result
         *****************************************************************************************************************/
         /// <summary>
         /// Active means that any edgets created from the combo column
         /// cannot have their visibility toggled programmatically or
         /// by the user.
         /// </summary>
        Active = 4,
        /// <summary>
        /// Toggle visibility
        /// </summary>
        Enabled = 3,
        /// <summary>
        /// Always hide widgets
        /// </summary>
        Disabled = 2,
        /// <summary>
        /// Always show wigets
        /// </summary>
        Hidden = 1
    }
}
