namespace Alrodor.Common
{
    /// <summary>
    /// Values are explicit. Employee is 0, so it is the default when none is set.
    /// </summary>
    public enum EmployeeTypeCode
    {
        /// <summary>
        /// empType code for an employee who creates but does not own
        /// </summary>
        Employee = 0,
        /// <summary>
        /// an employee who created an item
        /// </summary>
        Creator = 1,
        /// <summary>
        /// an employee who owns an item
        /// </summary>
        Owner = 2 
    }
}
