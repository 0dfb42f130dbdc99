/*
 * Exercises the rules behind saving, sending, removing and recalling time entries, each test on
 * its own timekeeper (410-417) seeded by TimeFirm.Seed. Most theories change one input or firm row
 * per case, call SaveBillingEntries through a signed request, and then check the error code or
 * messages together with the rows written. Client and matter 401 require task and activity codes,
 * while 400 does not, and matter n belongs to client n; several cases depend on this. The folder
 * test bypasses the service and calls CommonRepository with an AlrodorEntities context on the
 * firm's connection string.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Tests.AlrodorGo;
using Tests.Service;
using Xunit;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using static Tests.TimeEntries.TimeFirm;

namespace Tests.TimeEntries
{
    /// <summary>The checks, rate cascade, periods and warnings the time entry operations rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// A fresh service per test instance, with appSettings in place.
        /// </summary>
        readonly MobilityDataService service = ServiceFirm.Service();

        /// <summary>
        /// Each case breaks exactly one link: contact code 0401 against client 400, matter code
        /// 0401 against matter 400, or matter 401 (client 401) under client 400.
        /// </summary>
        [Theory]
        [InlineData("0401", "400", "0400")]
        [InlineData("0400", "400", "0401")]
        [InlineData("0400", "401", "0401")]
        public async Task AClientOrMatterMismatchSavesNothing(string contactCode, string matterID, string matterCode)
        {
            Seed(410);
            var entry = Entry(CurrentPeriod());
            entry.ContactCode = contactCode;
            entry.MatterID = matterID;
            entry.MatterCode = matterCode;

            var response = await service.SaveBillingEntries(Request(410, entry));

            Assert.Equal(ErrorCodes.BillingConflict, response.ErrorData.ErrorCode);
            // The conflict stops the save entirely, so no draft is left behind.
            Assert.Equal(0, Number("SELECT COUNT(*) FROM TimeEntry WHERE TimekeeperSysNbr = 410"));
        }

        /// <summary>The rate comes from the task code's rate, else the timekeeper's, the person type's, the timekeeper's standard rate; a zero rate takes the standard rate.</summary>
        [Theory]
        [InlineData(100, 200, 300, 400, "Y", "100.0000|1|150.0000")]
        [InlineData(null, 200, 300, 400, "Y", "200.0000|3|300.0000")]
        [InlineData(null, null, 300, 400, "Y", "300.0000|5|450.0000")]
        [InlineData(null, null, null, 400, "Y", "400.0000|4|600.0000")]
        [InlineData(null, 0, null, 400, "Y", "400.0000|1|600.0000")]
        [InlineData(null, 200, null, null, "N", "200.0000|3|0.0000")]
        public async Task TheRateCascades(int? taskRate, int? tkprRate, int? persTypeRate, int? standardRate, string billable, string expected)
        {
            Seed(411);
            // Rates are looked up under T4FS, the fee schedule Seed gives matters 400 and 401, so
            // a row under another schedule would not count.
            if (taskRate != null) TestFirm.Scalar("INSERT INTO TaskCodeRate (TCRFeeSch, TCRTaskCd, TCRHrs, TCRRate, TCRAmt) VALUES ('T4FS', 'T4TC', 0, @p0, 0)", taskRate);
            if (tkprRate != null) TestFirm.Scalar("INSERT INTO TkprRate (TKRFeeSch, TKREmp, TKRRate) VALUES ('T4FS', 411, @p0)", tkprRate);
            if (persTypeRate != null) TestFirm.Scalar("INSERT INTO PersTypRate (PTRFeeSch, PTRPrsTyp, PTRRate) VALUES ('T4FS', 'T4', @p0)", persTypeRate);
            // The standard rate is a TkprRate row under schedule STDR, separate from the T4FS
            // timekeeper rate.
            if (standardRate != null) TestFirm.Scalar("INSERT INTO TkprRate (TKRFeeSch, TKREmp, TKRRate) VALUES ('STDR', 411, @p0)", standardRate);
            var entry = Entry(CurrentPeriod());
            // Amount = 1.5 hours × rate, e.g. 1.5 × 300 = 450.0000 for the person type case; with
            // "N" the rate and source are kept but the amount is 0.0000.
            entry.BillableFlag = billable;

            await service.SaveBillingEntries(Request(411, entry));

            // The last case shows that a zero timekeeper rate yields rate 400 with source 1, not
            // source 4.
            Assert.Equal(expected, TestFirm.Scalar("SELECT CONCAT(Rate, '|', RateSource, '|', Amount) FROM TimeEntry WHERE TimekeeperSysNbr = 411"));
        }

        /// <summary>
        /// Matter 401 requires both codes, so both messages appear in that order; matter "0" is not
        /// a valid matter, and matter 401 under client 400 does not match any matter.
        /// </summary>
        [Theory]
        [InlineData("401", "401", null, "T4AC", "Task Code is required")]
        [InlineData("401", "401", "T4TC", null, "Activity Code is required")]
        [InlineData("401", "401", null, null, "Task Code is required|Activity Code is required")]
        [InlineData("401", "0", "T4TC", "T4AC", "Client or Matter should not be empty or null and should be valid data")]
        [InlineData("400", "401", "T4TC", "T4AC", "The matter does not exist in the database")]
        public async Task SendingChecksTheRequiredFields(string contactID, string matterID, string taskCode, string activityCode, string expected)
        {
            Seed(412);
            // Built from scratch instead of Entry, so the task and activity codes can be left
            // null.
            var entry = new Billing { ContactID = contactID, MatterID = matterID, TaskCodeId = taskCode, ActivityCodeId = activityCode, Duration = 1, EntryDate = CurrentPeriod() };

            var response = await service.SaveBillingEntries(Request(412, entry, send: true));

            Assert.Equal(ErrorCodes.BillingConflict, response.ErrorData.ErrorCode);
            Assert.Equal(expected, string.Join("|", response.ErrorMessages.Select(e => e.ErrorMessage)));
            // The checks run before any batch detail is written.
            Assert.Equal(0, Number("SELECT COUNT(*) FROM TimeBatchDetail WHERE TBDTkpr = 412"));
        }

        /// <summary>Menu permission 90 lets the user send time, 1 also lets him send it to a prior period.</summary>
        [Theory]
        [InlineData(1, 1, false, "Entry period doesn't exist in any accounting period.")]
        [InlineData(-1, 90, false, "Entries are not allowed in prior periods.")]
        [InlineData(-1, 1, false, null)]
        [InlineData(-300, 1, true, "Entries are not allowed in locked periods")]
        public async Task SendingTakesEntriesOfOpenPeriodsUpToTheCurrentOne(int months, int menuPosition, bool locked, string expected)
        {
            // The permission string has its 'Y' at menuPosition: 1 gives "Y", and 90 gives 89 'N's
            // followed by 'Y'.
            Seed(413, new string('N', menuPosition - 1) + "Y");
            // +1 is next month, -1 the prior month, -300 twenty-five years back.
            DateTime date = CurrentPeriod().AddMonths(months);
            if (locked)
            {
                // Adds a one-day period for that month only where none exists; the update covers
                // the case where one already did, so the period ends with state 1 either way.
                TestFirm.Scalar("INSERT INTO ActngPeriod (PrdYear, PrdNbr, PrdStartDate, PrdEndDate, PrdState) SELECT @p0, @p1, @p2, @p2, 1 WHERE NOT EXISTS (SELECT 1 FROM ActngPeriod WHERE PrdYear = @p0 AND PrdNbr = @p1)", date.Year, date.Month, date.Date);
                TestFirm.Scalar("UPDATE ActngPeriod SET PrdState = 1 WHERE PrdYear = @p0 AND PrdNbr = @p1", date.Year, date.Month);
            }

            var response = await service.SaveBillingEntries(Request(413, Entry(date), send: true));

            // At most one message is expected; null means the send went through.
            Assert.Equal(expected, response.ErrorMessages.SingleOrDefault()?.ErrorMessage);
            // Exactly one batch detail exists only when no message was returned.
            Assert.Equal(expected == null ? 1 : 0, Number("SELECT COUNT(*) FROM TimeBatchDetail WHERE TBDTkpr = 413"));
        }

        /// <summary>With the Billable field hidden or disabled, a billable flag sent is checked against the matter's billing agreement.</summary>
        [Theory]
        [InlineData("Hidden", "400", "H", ErrorCodes.SameMBA, null)]
        [InlineData("Disabled", "400", "N", ErrorCodes.DifferentMBA, "H")]
        [InlineData("Hidden", "0", null, ErrorCodes.WarningPopUp, null)]
        [InlineData(null, "400", "N", null, null)]
        public async Task AHiddenBillableFieldWarnsOfTheBillingAgreement(string billableTime, string matterID, string agreement, ErrorCodes? expected, string matterAgreement)
        {
            Seed(415);
            if (billableTime != null)
                ServiceFirm.SeedUnit(410, 415, new[] { ("FieldAccess.BillableTime", (object)billableTime) }, new (string, int)[0]);
            var entry = Entry(CurrentPeriod());
            entry.MatterID = entry.ContactID = matterID;
            // Matter "0" is sent without codes, which gives the WarningPopUp case.
            entry.MatterCode = entry.ContactCode = matterID == "0" ? null : "0400";
            entry.BillableFlag = "Y";
            // The sent agreement is compared with the matter's agreement H: H gives SameMBA, N
            // gives DifferentMBA and returns "H".
            entry.MatterBillingAgreement = agreement;

            var response = await service.SaveBillingEntries(Request(415, entry));

            // ErrorData is null when nothing is warned, so the expected code is null too.
            Assert.Equal(expected, response.ErrorData?.ErrorCode);
            Assert.Equal(matterAgreement, response.MatterBillingAgreement);
            // Every case still saves the entry; these codes are warnings, not refusals.
            Assert.Equal(1, Number("SELECT COUNT(*) FROM TimeEntry WHERE TimekeeperSysNbr = 415"));
        }

        /// <summary>With a transaction folder option, a batch goes two folder levels down the "Time Entries" root, made on first use.</summary>
        [Theory]
        [InlineData(MiscOptions.TransactionFolders.ByAccountingPeriodUserID, "2001-04/SVC419")]
        [InlineData(MiscOptions.TransactionFolders.ByUserIDAccountingPeriod, "SVC419/2001-04")]
        public void BatchFoldersLieUnderTheTimeEntriesRoot(MiscOptions.TransactionFolders option, string expected)
        {
            int root = TimeEntriesRoot();
            // Removes the folders from earlier runs so that the first call below must create them.
            TestFirm.Scalar("DELETE FROM DocumentTree WHERE DTDocClass = 4900 AND DTTitle IN ('2001-04', 'SVC419')");
            using (var context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(ServiceFirm.FirmID)))
            {
                // The first call creates both levels and returns the lower folder's ID.
                int folder = new CommonRepository().GetDocumentTreeFolder(context, "2001-04", "SVC419", Constants.DocumentTreeDocClass.RecordTime, option);

                // A second call finds the existing folders instead of adding new ones.
                Assert.Equal(folder, new CommonRepository().GetDocumentTreeFolder(context, "2001-04", "SVC419", Constants.DocumentTreeDocClass.RecordTime, option));
                // Follows the folder to its parent and grandparent: e.g. root/2001-04/SVC419, with
                // the grandparent's ID expected to be the root.
                Assert.Equal(root + "/" + expected, TestFirm.Scalar("SELECT CONCAT(g.DTDocID, '/', p.DTTitle, '/', f.DTTitle) FROM DocumentTree f JOIN DocumentTree p ON p.DTDocID = f.DTParentID"
                    + " JOIN DocumentTree g ON g.DTDocID = p.DTParentID WHERE f.DTDocID = @p0 AND f.DTDocClass = 4900 AND p.DTDocClass = 4900", folder));
            }
        }

        [Fact]
        public async Task RemoveAndRecallRefuseEntriesTheyCannotTake()
        {
            // Timekeeper 417 exists only to own a request for another user's entry.
            Seed(416);
            Seed(417);
            await service.SaveBillingEntries(Request(416, Entry(CurrentPeriod())));
            var entry = new Billing { BillingID = Number("SELECT EntryID FROM TimeEntry WHERE TimekeeperSysNbr = 416").ToString() };

            // 417 does not own the entry, so the removal is refused.
            var otherUsers = await service.RemoveTimeEntry(Request(417, entry));
            // The entry is still a draft and was never sent, so there is nothing to recall.
            var draft = await service.RecallTimeEntry(Request(416, entry));

            Assert.Equal("Unable to delete the billing, the entry may be deleted.", otherUsers.ErrorData.ErrorMessage);
            Assert.Equal("Time Entry is recalled already. Cannot be recalled again.", draft.ErrorData.ErrorMessage);
            // Neither refused call removed the entry.
            Assert.Equal(1, Number("SELECT COUNT(*) FROM TimeEntry WHERE TimekeeperSysNbr = 416"));
        }
    }
}
