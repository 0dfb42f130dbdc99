using System.Net;
using System.Text;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    /// <summary>
    /// Builds the HTML body of the local draft notification: one table row per user with the
    /// number of time and expense drafts the user keeps on the device.
    /// </summary>
    public class NotificationHelper
    {
        private readonly StringBuilder _tableRows = new StringBuilder();

        public void AddTableRow(string userID, string name, string email, int timeDraftCount, int expenseDraftCount)
        {
            _tableRows.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>",
                WebUtility.HtmlEncode(userID), WebUtility.HtmlEncode(name), WebUtility.HtmlEncode(email), timeDraftCount, expenseDraftCount);
        }

        public string GetHTML()
        {
            return "<html><body><p>The following users have local draft entries within AlrodorGo that are not yet sent to Alrodor.</p>" +
                "<table border=\"1\" cellpadding=\"4\" cellspacing=\"0\">" +
                "<tr><th>User ID</th><th>Name</th><th>Email</th><th>Time Drafts</th><th>Expense Drafts</th></tr>" +
                _tableRows.ToString() +
                "</table></body></html>";
        }

        public void ClearTableRow()
        {
            _tableRows.Clear();
        }
    }
}
