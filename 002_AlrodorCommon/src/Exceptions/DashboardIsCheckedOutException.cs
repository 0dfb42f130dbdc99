/*
 * A dashboard exception for a checked-out dashboard; the users string is put into the message
 * exactly as given.
 */
namespace Alrodor.Common.Exceptions
{
    public class DashboardIsCheckedOutException : DashboardException
    {
        public DashboardIsCheckedOutException(string users) : base("The dashboard is checked out by " + users + ".")
        {
        }

        public DashboardIsCheckedOutException() : base("The dashboard is checked out.")
        {
        }
    }
}
