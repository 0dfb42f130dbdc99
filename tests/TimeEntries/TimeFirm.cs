using System;
using System.Linq;
using Newtonsoft.Json;
using Tests.AlrodorGo;
using Tests.Service;
using ZalsaRen.PM.DJango.Contracts;

namespace Tests.TimeEntries
{
    /// <summary>
    /// The rows the time entry tests seed in the test firm: timekeepers, clients and matters 400-499, codes T4*,
    /// fee schedule T4FS, person type T4; and the firm-wide period rows, added only where missing.
    /// </summary>
    internal static class TimeFirm
    {
        /// <summary>
        /// Timekeeper id (password pass&lt;id&gt;, person type T4, no entries, batches, rates or units); clients 400 and 401
        /// (codes 0400, 0401) with matters of the same numbers and codes (fee schedule T4FS, agreement H; 401 requires
        /// task and activity codes); task code T4TC (its rate used) and activity code T4AC.
        /// </summary>
        internal static void Seed(int id, string menuPermissions = "Y")
        {
            TestFirm.Scalar("DELETE FROM TimeEntryLink WHERE EntryID IN (SELECT EntryID FROM TimeEntry WHERE TimekeeperSysNbr = @p0)", id);
            TestFirm.Scalar("DELETE FROM DocumentTree WHERE DTDocClass = 4900 AND DTKeyL IN (SELECT TBBatchNbr FROM TimeBatch WHERE TBEnteredBy = @p0)", id);
            foreach (var row in new[] { "TimeEntry.TimekeeperSysNbr", "TimeEntryApproval.EmployeeID", "TimeBatchDetail.TBDTkpr", "TimeBatch.TBEnteredBy", "TkprRate.TKREmp",
                "ClientMostRecent.EmployeeID", "MatterMostRecent.EmployeeID", "TaskCodeMostRecent.EmployeeID", "ActivityCodeMostRecent.EmployeeID" })
                TestFirm.Scalar("DELETE FROM " + row.Replace(".", " WHERE ") + " = @p0", id);
            foreach (var rows in new[] { "Client WHERE CliSysNbr IN (400, 401)", "Matter WHERE MatSysNbr IN (400, 401)", "TaskCode WHERE TaskCdCode = 'T4TC'",
                "ActivityCode WHERE ActyCdCode = 'T4AC'", "TaskCodeRate WHERE TCRTaskCd = 'T4TC'", "PersTypRate WHERE PTRPrsTyp = 'T4'" })
                TestFirm.Scalar("DELETE FROM " + rows);
            ServiceFirm.SeedUser(id, "pass" + id, menuPermissions);
            TestFirm.Scalar("UPDATE Employee SET EmpPrsTyp = 'T4' WHERE EmpSysNbr = @p0", id);
            TestFirm.Scalar("DELETE FROM OrganizationalUnitEmployee WHERE EmployeeID = @p0", "SVC" + id);
            foreach (var n in new[] { (400, "N"), (401, "Y") })
            {
                Insert("Client (CliSysNbr, CliCode, CliNickName", "@p0, @p1, @p2", "CliDateOpened, CliBillMonth, CliBillCycle, CliExpThreshold, CliFeeThreshold, CliInterestPcnt,"
                    + " CliInterestDays, CliDiscountPcnt, CliSurchargePcnt, CliThresholdOption", n.Item1, "0" + n.Item1, "Client " + n.Item1);
                Insert("Matter (MatSysNbr, MatCliNbr, MatBillTo, MatCode, MatNickName, MatFeeSch, MatBillAgreeCode, MatReqTaskCdOnTime, MatReqActyCdOnTime",
                    "@p0, @p0, @p0, @p1, @p2, 'T4FS', 'H', @p3, @p3", "MatFltFeeOrRetainer, MatBillMonth, MatBillCycle, MatExpThreshold, MatFeeThreshold, MatInterestPcnt,"
                    + " MatInterestDays, MatDiscountPcnt, MatSurchargePcnt, MatSplitThreshold, MatSplitPriorAmtBld, MatBudgetPhase, MatLastPaymtAmt, MatARLastBill, MatPaySinceLastBill,"
                    + " MatAdjSinceLastBill, MatPPDBalance, MatDateOpened, MatDateClosed, MatDateLastWork, MatDateLastExp, MatDateLastBill, MatDateLastStmt, MatDateLastPaymt",
                    n.Item1, "0" + n.Item1, "Matter " + n.Item1, n.Item2);
            }
            TestFirm.Scalar("INSERT INTO TaskCode (TaskCdCode, TaskCdUseHrs, TaskCdUseRate, TaskCdUseAmt, TaskCdText) VALUES ('T4TC', 'N', 'Y', 'N', 'Drafting')");
            TestFirm.Scalar("INSERT INTO ActivityCode (ActyCdCode, ActyCdText) VALUES ('T4AC', 'letters')");
        }

        /// <summary>Inserts a row whose other NOT NULL columns (zeros) hold 0 or, for dates, 2020-01-01.</summary>
        static void Insert(string tableColumns, string values, string zeros, params object[] args) =>
            TestFirm.Scalar("INSERT INTO " + tableColumns + ", " + zeros + ") VALUES (" + values + ", "
                + string.Join(", ", zeros.Split(',').Select(c => c.Contains("Date") ? "'2020-01-01'" : "0")) + ")", args);

        /// <summary>The firm's current accounting period (SysParams CurAcctPrdYear, CurAcctPrdNbr), set to this month where missing, with the Last* rows the send path counts on.</summary>
        internal static DateTime CurrentPeriod()
        {
            foreach (var p in new[] { ("CurAcctPrdNbr", DateTime.Today.Month), ("CurAcctPrdYear", DateTime.Today.Year), ("LastSysNbrDocTree", 0), ("LastBatchTime", 0), ("LastTimeEntryId", 0) })
                TestFirm.Scalar("INSERT INTO SysParam (SpName, SpNbrValue) SELECT @p0, @p1 WHERE NOT EXISTS (SELECT 1 FROM SysParam WHERE SpName = @p0)", p.Item1, p.Item2);
            return new DateTime(Number("SELECT SpNbrValue FROM SysParam WHERE SpName = 'CurAcctPrdYear'"), Number("SELECT SpNbrValue FROM SysParam WHERE SpName = 'CurAcctPrdNbr'"), 15, 10, 30, 0);
        }

        /// <summary>The document tree's root folder of time entries, added where missing.</summary>
        internal static int TimeEntriesRoot()
        {
            TestFirm.Scalar("INSERT INTO DocumentTree (DTDocID, DTSystemCreated, DTDocClass, DTDocType, DTParentID, DTTitle) SELECT id, 'Y', 4900, 'F', 0, 'Time Entries' FROM (SELECT COALESCE(MAX(DTDocID), 0) + 1 AS id FROM DocumentTree) t"
                + " WHERE NOT EXISTS (SELECT 1 FROM DocumentTree WHERE DTDocClass = 4900 AND DTTitle = 'Time Entries')");
            return Number("SELECT MAX(DTDocID) FROM DocumentTree WHERE DTDocClass = 4900 AND DTTitle = 'Time Entries'");
        }

        internal static int Number(string sql, params object[] values) => Convert.ToInt32(TestFirm.Scalar(sql, values));

        /// <summary>A request of user id with this body, sent to Alrodor (with the app's permission flag) or kept as a draft.</summary>
        internal static DJangoRequest Request(int id, object body, bool send = false)
        {
            var request = ServiceFirm.Request(ServiceFirm.Email(id), "pass" + id, JsonConvert.SerializeObject(body));
            request.Header.IsSendToAlrodor = request.Header.HasSendToAlrodorPerm = send;
            return request;
        }

        /// <summary>1.5 hours on matter 400 of client 400 with task T4TC and activity T4AC at this date.</summary>
        internal static Billing Entry(DateTime date) => new Billing
        {
            ContactID = "400", ContactCode = "0400", MatterID = "400", MatterCode = "0400",
            TaskCodeId = "T4TC", ActivityCodeId = "T4AC", Duration = 1.5m, EntryDate = date, Explanation = "Call"
        };
    }
}
