using System;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Xunit;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using static Tests.AlrodorGo.TestFirm;
using static Tests.Expenses.ExpenseFirm;

namespace Tests.Expenses
{
    /// <summary>The expense-code multiplier and units, client/matter checks, send validation and receipts the expense operations rest on.</summary>
    public class RuleTests
    {
        readonly MobilityDataService service = Tests.Service.ServiceFirm.Service();

        public RuleTests() => Seed();

        [Theory]
        [InlineData("500", "E5A", 10, "E5MS", 0.5, 20, "Y")]   // the matter's schedule
        [InlineData("500", "E5B", 10, "STDR", 3, 3.33, "N")]   // not in the matter's schedule: the firm's standard one, units rounded
        [InlineData("500", "E5C", 10, "STDR", 1, 10, "N")]     // in no schedule: multiplier 1
        [InlineData(null, "E5C", 10, "E5CS", 2, 5, "N")]       // no matter: the client's schedule
        [InlineData("500", null, 10, "STDR", 1, 10, "N")]      // no expense code
        public async Task TheScheduleRateGivesMultiplierAndUnits(string matter, string code, double amount, string schedule, double multiplier, double units, string summarize)
        {
            var entry = Entry(code, (decimal)amount);
            if (matter == null)
                entry.MatterID = entry.MatterCode = null;

            var response = await service.SaveExpenseEntries(Request(500, entry));

            Assert.Equal(new object[] { schedule, (decimal)multiplier, (decimal)units, summarize },
                Row("SELECT ExpenseScheduleCode, Multiplier, Units, Summarize FROM ExpenseEntry WHERE EntryID = @p0", response.ExpenseID));
        }

        [Theory]
        [InlineData("500", "0999", "500", "0001", true)]   // client code not the client's
        [InlineData("500", "0500", "502", "0003", true)]   // matter of another client
        [InlineData("501", "0501", "502", "0003", false)]  // numeric client code 10501 matched by its last four digits
        public async Task ClientAndMatterMustMatchTheirCodes(string client, string clientCode, string matter, string matterCode, bool mismatch)
        {
            var entry = Entry();
            (entry.ContactID, entry.ContactCode, entry.MatterID, entry.MatterCode) = (client, clientCode, matter, matterCode);

            var response = await service.SaveExpenseEntries(Request(500, entry));

            Assert.Equal(mismatch ? ErrorCodes.ClientOrMatterMismatch : (ErrorCodes?)null, response.ErrorData?.ErrorCode);
            Assert.Equal(mismatch, response.ExpenseID == 0);
        }

        [Theory]
        [InlineData(500, "", "500", "500", "", "Expense Code is required")]
        [InlineData(500, "E5Z", "500", "500", "", "Expense Code does not exist in the database")]
        [InlineData(500, "E5A", "", "", "", "Client or Matter should not be empty or null and should be valid data")]
        [InlineData(500, "E5A", "500", "502", "", "The matter does not exist in the database")]
        [InlineData(500, "E5A", "500", "501", "", "Task Code is required")]
        [InlineData(500, "E5A", "500", "500", "+1", "Entry period doesn't exist in any accounting period.")]
        [InlineData(501, "E5A", "500", "500", "-1", "Entries are not allowed in prior periods.")]
        [InlineData(500, "E5A", "500", "500", "2005-05-10", "Entries are not allowed in locked periods")]
        [InlineData(502, "E5A", "500", "500", "", "Permission denied for sending expense directly to Alrodor")]
        public async Task SendingRefusesAnEntryWithoutCodesPeriodOrPermission(int user, string code, string client, string matter, string date, string message)
        {
            var entry = Entry(code);
            (entry.ContactID, entry.MatterID) = (client, matter);
            entry.EntryDate = date.Contains("-0") ? DateTime.Parse(date) : EntryDate(date == "" ? 0 : int.Parse(date));

            var response = await service.SaveExpenseEntries(Request(user, entry, send: true));

            Assert.NotNull(response.ErrorData);
            Assert.Contains(message, response.ErrorMessages.Select(m => m.ErrorMessage).Append(response.ErrorData.ErrorMessage));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM ExpenseBatch WHERE EBEnteredBy = @p0", user)));
        }

        [Fact]
        public async Task AReceiptWithoutBytesIsRefusedAndNothingStored()
        {
            int id = (await service.SaveExpenseEntries(Request(500, Entry(), attachment: new byte[0]))).ExpenseID;

            await Assert.ThrowsAsync<FaultException>(() => service.SaveExpenseAttachment(Request(500, new { ExpenseID = id, ExpenseCode = "E5A" })));

            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM Attachment WHERE OwnerId = 500")));
        }
    }
}
