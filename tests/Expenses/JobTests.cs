using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using static Tests.AlrodorGo.TestFirm;
using static Tests.Expenses.ExpenseFirm;

namespace Tests.Expenses
{
    /// <summary>One test per expense operation (S17, S19 draft and send, S20-S23) through MobilityDataService.</summary>
    public class JobTests
    {
        internal static readonly byte[] Receipt = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
        readonly MobilityDataService service = Tests.Service.ServiceFirm.Service();

        static string Today => DateTime.Now.ToString("MMddyyyy");

        public JobTests() => Seed();

        [Fact]
        public async Task S17_GetExpensesListsTheUsersEntriesWithNamesReceiptAndRejectReason()
        {
            int id = (await service.SaveExpenseEntries(Request(500, Entry(), attachment: Receipt))).ExpenseID;
            Scalar("INSERT INTO Attachment (Name, AttachmentType, AttachmentObject, OwnerId) VALUES ('Reject', 1, @p0, 500)", Encoding.UTF8.GetBytes("{\"EAAcceptRejectReason\":\"Receipt unreadable\"}"));
            Scalar("INSERT INTO ExpenseEntryApproval (EntryID, EmployeeID, EntryStatus, StatusDate, InitialOwnerID, FinalOwnerID, AttachmentID) SELECT @p0, 500, '2', @p1, 500, 500, Id FROM Attachment WHERE Name = 'Reject' AND OwnerId = 500", id, DateTime.Now);

            var day = EntryDate().Date;
            var list = await service.GetExpenses(Request(500, new { FromDate = day, ToDate = day.AddDays(1), PageSize = 10, SearchTerm = "Matter 500" }));
            var none = await service.GetExpenses(Request(502, new { FromDate = day, ToDate = day.AddDays(1), PageSize = 10 }));

            var e = Assert.Single(list);
            Assert.Equal(new object[] { id.ToString(), "E5A", "Text E5A", "0500", "Client 500", "0001", "Matter 500", "Service User 500", 10m, 20m, "Taxi to court", "JGoExpSVC500E5A" + Today + ".jpeg", "Receipt unreadable" },
                new object[] { e.ExpenseID, e.ExpenseCode, e.ExpenseCodeDesc, e.ContactCode, e.ContactName, e.MatterCode, e.MatterName, e.UserName, e.Amount, e.Units, e.Explanation, e.AttachmentName, e.RejectReason });
            Assert.Equal(ErrorCodes.NoRecordsFound, Assert.Single(none).ErrorData.ErrorCode);
        }

        [Fact]
        public async Task S19_SaveExpenseEntriesDraftStoresTheEntryWithItsReceiptAndMostRecents()
        {
            var response = await service.SaveExpenseEntries(Request(500, Entry(), attachment: Receipt));

            Assert.Null(response.ErrorData);
            Assert.Equal(new object[] { 500, 500, 10m, 0, 4, "AlrodorGo" },
                Row("SELECT MatterSysNbr, ClientSysNbr, Amount, EntryStatus, ApplicationSysNbr, EntrySource FROM ExpenseEntry WHERE EntryID = @p0 AND CreatorSysNbr = 500", response.ExpenseID));
            Assert.Equal(Receipt, Scalar("SELECT a.AttachmentObject FROM Attachment a JOIN ExpenseEntryAttachment e ON e.AttachmentID = a.Id WHERE e.EntryID = @p0", response.ExpenseID));
            Assert.Equal(new object[] { 500, 500, "E5A" }, Row("SELECT c.SystemNumber, m.SystemNumber, x.Code FROM ClientMostRecent c, MatterMostRecent m, ExpenseCodeMostRecent x WHERE c.EmployeeID = 500 AND m.EmployeeID = 500 AND x.EmployeeID = 500"));
        }

        [Fact]
        public async Task S19_SaveExpenseEntriesSendPutsTheEntryInTodaysBatchWithFolderSysParamsAndApproval()
        {
            var first = await service.SaveExpenseEntries(Request(500, Entry(), send: true, attachment: Receipt));
            var second = await service.SaveExpenseEntries(Request(500, Entry("E5B", 6), send: true));

            Assert.Null(first.ErrorData ?? second.ErrorData);
            var batch = Row("SELECT EBBatchNbr, EBRecCount, EBTotExp, EBComment FROM ExpenseBatch WHERE EBEnteredBy = 500");
            Assert.Equal(new object[] { 2, 16m, "Alrodor Go - SVC500 Entries for " + DateTime.Now.ToString("MM/dd/yyyy") }, batch.Skip(1));
            var detail = Row("SELECT d.EBDID, d.EBDUnits, e.EntryStatus, e.CreatorSysNbr FROM ExpBatchDetail d JOIN ExpenseEntryLink l ON l.EBDID = d.EBDID JOIN ExpenseEntry e ON e.EntryID = l.EntryID WHERE d.EBDBatch = @p0 AND d.EBDRecNbr = 1", batch[0]);
            Assert.Equal(new object[] { 20m, 6, 500 }, detail.Skip(1));
            Assert.Equal("Alrodor Go - SVC500 Entries for 0", Scalar("SELECT DTTitle FROM DocumentTree WHERE DTDocClass = 5000 AND DTKeyL = @p0", batch[0]));
            Assert.Equal(new[] { batch[0], Scalar("SELECT MAX(EBDID) FROM ExpBatchDetail WHERE EBDBatch = @p0", batch[0]) },
                Rows("SELECT SpNbrValue FROM SysParam WHERE SpName IN ('LastBatchExpense', 'LastExpenseEntryId') ORDER BY SpName").Select(r => r[0]));
            Assert.Equal(new object[] { "6", Scalar("SELECT Id FROM Attachment WHERE OwnerId = 500") },
                Row("SELECT a.EntryStatus, a.AttachmentID FROM ExpenseEntryApproval a JOIN ExpenseEntryLink l ON l.EntryID = a.EntryID WHERE l.EBDID = @p0", detail[0]));
        }

        [Fact]
        public async Task S20_RemoveExpenseEntryDeletesTheUsersEntryOnce()
        {
            int id = (await service.SaveExpenseEntries(Request(500, Entry()))).ExpenseID;

            var removed = await service.RemoveExpenseEntry(Request(500, new { ExpenseID = id }));
            var again = await service.RemoveExpenseEntry(Request(500, new { ExpenseID = id }));

            Assert.Null(removed.ErrorData);
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM ExpenseEntry WHERE EntryID = @p0", id)));
            Assert.Equal(ErrorCodes.InvalidData, again.ErrorData.ErrorCode);
        }

        [Fact]
        public async Task S21_RecallExpenseEntryTakesASentEntryOutOfItsBatchOnce()
        {
            await service.SaveExpenseEntries(Request(500, Entry(), send: true));
            var id = Convert.ToInt32(Scalar("SELECT EntryID FROM ExpenseEntry WHERE CreatorSysNbr = 500"));

            var recalled = await service.RecallExpenseEntry(Request(500, new { ExpenseID = id }));
            var again = await service.RecallExpenseEntry(Request(500, new { ExpenseID = id }));

            Assert.Null(recalled.ErrorData);
            Assert.Equal(new object[] { 0, 0, 0, 0, 0m }, Row("SELECT e.EntryStatus, (SELECT COUNT(*) FROM ExpenseEntryLink WHERE EntryID = @p0), (SELECT COUNT(*) FROM ExpBatchDetail WHERE EBDBatch = b.EBBatchNbr), b.EBRecCount, b.EBTotExp FROM ExpenseEntry e, ExpenseBatch b WHERE e.EntryID = @p0 AND b.EBEnteredBy = 500", id));
            Assert.Equal("0", Scalar("SELECT EntryStatus FROM ExpenseEntryApproval WHERE EntryID = @p0 AND AttachmentID = 0 ORDER BY ID DESC", id));
            Assert.Equal(ErrorCodes.InvalidData, again.ErrorData.ErrorCode);
        }

        [Fact]
        public async Task S22_GetExpenseAttachmentAnswersTheReceiptToItsOwnerOnly()
        {
            int id = (await service.SaveExpenseEntries(Request(500, Entry(), attachment: Receipt))).ExpenseID;
            int attachment = Convert.ToInt32(Scalar("SELECT AttachmentID FROM ExpenseEntryAttachment WHERE EntryID = @p0", id));

            var receipt = await service.GetExpenseAttachment(Request(500, new { ExpenseID = id, AttachmentID = attachment }));
            var other = await service.GetExpenseAttachment(Request(501, new { ExpenseID = id, AttachmentID = attachment }));

            Assert.Equal(new object[] { Receipt, Receipt.Length, id.ToString(), "JGoExpSVC500E5A" + Today + ".jpeg" },
                new object[] { receipt.AttachmentObject, receipt.AttachmentSize, receipt.ExpenseID, receipt.AttachmentName });
            Assert.Equal(ErrorCodes.NoRecordsFound, other.ErrorData.ErrorCode);
        }

        [Fact]
        public async Task S23_SaveExpenseAttachmentAddsNumberedReceiptsToAnEntry()
        {
            int id = (await service.SaveExpenseEntries(Request(500, Entry()))).ExpenseID;
            var content = new { ExpenseID = id, ExpenseCode = "E5A" };

            var first = await service.SaveExpenseAttachment(Request(500, content, attachment: Receipt));
            await service.SaveExpenseAttachment(Request(500, content, attachment: Receipt));

            Assert.Equal("True", first.Sysid);
            string name = "JGoExpSVC500E5A" + Today;
            Assert.Equal(new[] { name + ".jpeg", name + "-1.jpeg" }, Rows("SELECT a.Name FROM Attachment a JOIN ExpenseEntryAttachment e ON e.AttachmentID = a.Id WHERE e.EntryID = @p0 ORDER BY a.Id", id).Select(r => r[0]));
        }
    }
}
