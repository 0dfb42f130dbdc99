/*
 * A dashboard exception for a name already in use; the optional status name is inserted verbatim,
 * e.g. "Duplicate dashboard name in Draft.  Please enter a different name."
 */
namespace Alrodor.Common.Exceptions
{
    public class DashboardNameDuplicateException : DashboardException
    {
        public DashboardNameDuplicateException()
            : base(
                "Duplicate dashboard name.  Please enter a different name.")
        {
        }

        public DashboardNameDuplicateException(string statusName)
            : base(
                "Duplicate dashboard name in " + statusName +  ".  Please enter a different name.")
        {
        }
    }
}
