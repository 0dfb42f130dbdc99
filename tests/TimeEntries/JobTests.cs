/*
 * Runs each time entry operation of MobilityDataService against the shared test firm database and
 * checks both the response and the rows it leaves. Each test seeds its own timekeeper with
 * TimeFirm.Seed, which first clears that timekeeper's earlier entries, batches, rates and
 * most-recent rows, so reruns start clean. Requests go through TimeFirm.Request, which serializes
 * the body to JSON and signs it with the seeded password. The resulting rows are then read back
 * with TestFirm.Scalar or Number. Distinct timekeeper numbers (400-405) keep one test's rows out
 * of another's queries.
 */
using System;
using System.Threading.Tasks;
using Tests.AlrodorGo;
using Tests.Service;
using Xunit;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using static Tests.TimeEntries.TimeFirm;

namespace Tests.TimeEntries
{
    /// <summary>One test per time entry operation (S11-S14) through MobilityDataService, on the test firm.</summary>
    public class JobTests
    {
        /// <summary>
        /// xUnit makes a new class instance per test, so each test gets its own service, built
        /// after the appSettings are restored.
        /// </summary>
        readonly MobilityDataService service = ServiceFirm.Service();

        [Fact]
        public async Task S11_GetBillingsListsThePageOfTheUsersEntriesInTheDates()
        {
            // Timekeeper 401 gets an entry on a day inside the range, so the result also shows
            // that only the caller's entries are listed.
            Seed(400);
            Seed(401);
            // Timekeeper 400 works 1, 2, 3 and 5 March, with hours equal to the day; day 5 falls
            // outside the 1-4 March range below.
            foreach (var e in new[] { (400, 1), (400, 2), (400, 3), (400, 5), (401, 2) })
                TestFirm.Scalar("INSERT INTO TimeEntry (TimekeeperSysNbr, MatterSysNbr, ClientSysNbr, EntryDate, ActualHoursWork, Narrative, EntryState, EntryStatus) VALUES (@p0, 400, 400, @p1, @p2, @p3, 0, 0)",
                    e.Item1, new DateTime(2024, 3, e.Item2), e.Item2, "day " + e.Item2);

            // Days 1, 2 and 3 match; with a page size of 2, page 2 holds one entry, and the
            // assertion shows it is day 1, so the newest dates come first.
            var page = await service.GetBillings(Request(400, new BillingRequest { FromDate = new DateTime(2024, 3, 1), ToDate = new DateTime(2024, 3, 4), PageNumber = 2, PageSize = 2 }));

            var billing = Assert.Single(page);
            Assert.Null(billing.ErrorData);
            // Matter code, matter name and client name come from the rows Seed inserts for client
            // and matter 400.
            Assert.Equal(new object[] { "day 1", 1m, new DateTime(2024, 3, 1), "0400", "Matter 400", "Client 400" },
                new object[] { billing.Explanation, billing.Duration, billing.EntryDate, billing.MatterCode, billing.MatterName, billing.ContactName });
        }

        [Fact]
        public async Task S12_SaveBillingEntriesKeepsDraftsAsTimeEntries()
        {
            Seed(402);
            // No task code rate exists after Seed, so the timekeeper's T4FS rate of 200 applies:
            // 1.5 hours × 200 = 300.0000, with rate source 3.
            TestFirm.Scalar("INSERT INTO TkprRate (TKRFeeSch, TKREmp, TKRRate) VALUES ('T4FS', 402, 200)");
            var entry = Entry(CurrentPeriod());
            // With no explanation, the stored narrative becomes "Drafting letters", the task code
            // text followed by the activity code text.
            entry.Explanation = null;

            // The entry has no BillingID, so each save inserts a new row; hence two rows below.
            var response = await service.SaveBillingEntries(Request(402, entry));
            var again = await service.SaveBillingEntries(Request(402, entry));

            // The ?? also checks the second response when the first has no error.
            Assert.Null(response.ErrorData ?? again.ErrorData);
            // Both rows are identical, so MAX simply picks one; EntryStatus 0 is the draft state.
            Assert.Equal("400|T4TC|T4AC|1.50|200.0000|3|300.0000|Y|Drafting letters|0",
                TestFirm.Scalar("SELECT MAX(CONCAT(ClientSysNbr, '|', TaskCode, '|', ActivityCode, '|', HoursToBill, '|', Rate, '|', RateSource, '|', Amount, '|', BillableFlag, '|', Narrative, '|', EntryStatus)) FROM TimeEntry WHERE TimekeeperSysNbr = 402"));
            Assert.Equal(2, Number("SELECT COUNT(*) FROM TimeEntry WHERE TimekeeperSysNbr = 402"));
            // The second save finds the most recent client, matter, task and activity rows and keeps them.
            Assert.Equal(4, Number("SELECT (SELECT COUNT(*) FROM ClientMostRecent WHERE EmployeeID = @p0) + (SELECT COUNT(*) FROM MatterMostRecent WHERE EmployeeID = @p0)"
                + " + (SELECT COUNT(*) FROM TaskCodeMostRecent WHERE EmployeeID = @p0) + (SELECT COUNT(*) FROM ActivityCodeMostRecent WHERE EmployeeID = @p0)", 402));
        }

        [Fact]
        public async Task S12_SaveBillingEntriesSendsEntriesInTheDaysBatchRecordedInAlrodor()
        {
            Seed(403);
            // The root must exist before sending so that the batch's document tree row has a
            // parent.
            int root = TimeEntriesRoot();

            // The two entries have different dates but end up in one batch: 2 records, 1.5 + 1.5 =
            // 3.00 hours.
            var response = await service.SaveBillingEntries(Request(403, Entry(CurrentPeriod()), send: true));
            await service.SaveBillingEntries(Request(403, Entry(CurrentPeriod().AddDays(1)), send: true));

            Assert.Null(response.ErrorData);
            // The highest detail ID of this timekeeper belongs to the second entry; TimeEntryLink
            // maps it back to its TimeEntry row.
            int tbdID = Number("SELECT MAX(TBDID) FROM TimeBatchDetail WHERE TBDTkpr = 403");
            int entryID = Number("SELECT EntryID FROM TimeEntryLink WHERE TBDID = @p0", tbdID);
            Assert.Equal("6|AlrodorGo|1.50|Call|400", TestFirm.Scalar("SELECT CONCAT(EntryStatus, '|', EntrySource, '|', HoursToBill, '|', Narrative, '|', ClientSysNbr) FROM TimeEntry WHERE EntryID = @p0 AND TimekeeperSysNbr = 403", entryID));
            // The batch comment ends with the date of sending, not the entries' dates.
            Assert.Equal("U|2|3.00|" + DateTime.Today.ToString("MM/dd/yyyy"), TestFirm.Scalar("SELECT CONCAT(TBStatus, '|', TBRecCount, '|', TBTotHrs, '|', RIGHT(TBComment, 10)) FROM TimeBatch WHERE TBEnteredBy = 403"));
            // With the firm's folder setting as it stands, the batch's folder row sits directly
            // under the root.
            Assert.Equal(root, Number("SELECT DTParentID FROM DocumentTree WHERE DTDocClass = 4900 AND DTKeyL = (SELECT TBBatchNbr FROM TimeBatch WHERE TBEnteredBy = 403)"));
            // The firm-wide counter ends at the last detail ID written.
            Assert.Equal(tbdID, Number("SELECT SpNbrValue FROM SysParam WHERE SpName = 'LastTimeEntryId'"));
            Assert.Equal("6", TestFirm.Scalar("SELECT EntryStatus FROM TimeEntryApproval WHERE EntryID = @p0", entryID));
        }

        [Fact]
        public async Task S13_RemoveTimeEntryDeletesTheUsersEntry()
        {
            Seed(404);
            // Saved as a draft, so removing it needs no batch clean-up.
            await service.SaveBillingEntries(Request(404, Entry(CurrentPeriod())));
            int entryID = Number("SELECT EntryID FROM TimeEntry WHERE TimekeeperSysNbr = 404");

            // BillingID carries the TimeEntry EntryID as text.
            var response = await service.RemoveTimeEntry(Request(404, new Billing { BillingID = entryID.ToString() }));

            Assert.Null(response.ErrorData);
            Assert.Equal(0, Number("SELECT COUNT(*) FROM TimeEntry WHERE EntryID = @p0", entryID));
        }

        [Fact]
        public async Task S14_RecallTimeEntryTakesASentEntryBackAsADraft()
        {
            Seed(405);
            // Sending first creates the batch detail, link and approval rows that the recall must
            // undo.
            await service.SaveBillingEntries(Request(405, Entry(CurrentPeriod()), send: true));
            int entryID = Number("SELECT EntryID FROM TimeEntry WHERE TimekeeperSysNbr = 405");

            var response = await service.RecallTimeEntry(Request(405, new Billing { BillingID = entryID.ToString() }));

            Assert.Null(response.ErrorData);
            // A recalled entry returns to status 0, the draft status.
            Assert.Equal(0, Number("SELECT EntryStatus FROM TimeEntry WHERE EntryID = @p0", entryID));
            // Both the detail and the link are gone, so the sum is 0.
            Assert.Equal(0, Number("SELECT (SELECT COUNT(*) FROM TimeBatchDetail WHERE TBDTkpr = 405) + (SELECT COUNT(*) FROM TimeEntryLink WHERE EntryID = @p0)", entryID));
            // The batch row itself stays, emptied of records and hours.
            Assert.Equal("0|0.00", TestFirm.Scalar("SELECT CONCAT(TBRecCount, '|', TBTotHrs) FROM TimeBatch WHERE TBEnteredBy = 405"));
            // Two approval rows remain, the lowest at status 0.
            Assert.Equal("2|0", TestFirm.Scalar("SELECT CONCAT(COUNT(*), '|', MIN(EntryStatus)) FROM TimeEntryApproval WHERE EntryID = @p0", entryID));
        }
    }
}
