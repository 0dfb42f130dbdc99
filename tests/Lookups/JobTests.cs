using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using static Tests.Lookups.LookupFirm;

namespace Tests.Lookups
{
    /// <summary>One test per lookup, calendar, offline and inquiry operation (S5-S10, S16, S18, S25, S26) through MobilityDataService.</summary>
    public class JobTests
    {
        readonly MobilityDataService service = Tests.Service.ServiceFirm.Service();

        public JobTests() => Seed();

        [Fact]
        public async Task S5_GetMattersListsTheClientsOpenUnlockedMattersByName()
        {
            var matters = await service.GetMatters(Request("{\"ContactID\":300,\"PageSize\":10}"));

            Assert.Equal(new[] { "300 L3M300 L3 Alpha Lease L3C300 1", "301 L3M301 L3 Alpha Merger L3C300 1" },
                matters.Select(m => $"{m.MatterId} {m.MatterCode} {m.MatterName} {m.RelatedContactCode} {m.AccessCode}"));
        }

        [Fact]
        public async Task S6_GetMatterBillingAgreementAnswersTheMatterWithCodesCutToTheirSizes()
        {
            var matter = await service.GetMatterBillingAgreement(Request("{\"MatterID\":300}"));

            Assert.Null(matter.ErrorData);
            Assert.Equal(new[] { "300", "M300", "H", "300", "C300", "L3 Alpha" },
                new[] { matter.MatterId, matter.MatterCode, matter.MatterBillingAgreement, matter.RelatedContactID, matter.RelatedContactCode, matter.RelatedContactName });
        }

        [Fact]
        public async Task S7_GetContactsSearchesTheClientsAndMarksTheUsersOnes()
        {
            var contacts = await service.GetContacts(Request("{\"SearchTerm\":\"L3\",\"PageSize\":10}"));

            Assert.Equal("L3C300 L3 Alpha+,L3C301 L3 Beta*,L3C302 L3 Gamma", Show(contacts, c => c.ContactCode + " " + c.ContactName));
        }

        [Fact]
        public async Task S8_GetTaskCodesSearchesCodeAndDescription()
        {
            var codes = await service.GetTaskCodes(Request("{\"SearchTerm\":\"L3T\",\"PageSize\":10}"));

            Assert.Equal("L3T1 TaskCode One,L3T2 TaskCode Two,L3T3 TaskCode Three", Show(codes, c => c.TaskCodeID + " " + c.TaskCodeDesc));
        }

        [Fact]
        public async Task S9_GetActCodesListsTheUsersRecentOnes()
        {
            var codes = await service.GetActCodes(Request("{\"Filter\":\"Recent\",\"PageSize\":10}"));

            Assert.Equal("L3A1,L3A3", Show(codes, c => c.ActCodeID));
        }

        [Fact]
        public async Task S10_GetTextCodesAnswersTheNarratives()
        {
            var codes = await service.GetTextCodes(Request("{\"SearchTerm\":\"L3X\",\"PageSize\":10}"));

            Assert.Equal("L3X1 Text One,L3X2 Text Two,L3X3 Text Three", Show(codes, c => c.TxtCodeID + " " + c.TxtCodeNarrative));
        }

        [Fact]
        public async Task S18_GetExpenseCodesListsTheUsersFavourites()
        {
            var codes = await service.GetExpenseCodes(Request("{\"Filter\":\"Favorite\",\"PageSize\":10}"));

            Assert.Equal("L3E2 ExpenseCode Two Text Two", Show(codes, c => $"{c.ExpCode} {c.ExpCodeDesc} {c.ExpCodeNarrative}"));
        }

        [Fact]
        public async Task S16_GetCalendarSummaryColoursEachDayByTheUnitsHeatMapSettings()
        {
            var summary = await service.GetCalendarSummary(Request("{\"YearMonth\":\"2021-3\"}"));

            Assert.Equal(new object[] { "ARGB=(255,0,0,255)", "ARGB=(255,255,255,255)", 6m }, new object[] { summary.Settings.HeatMapColorHigh, summary.Settings.HeatMapColorTarget, summary.Settings.HoursWorkedTarget });
            Assert.Equal(31, summary.Calendar.Count);
            // Target 6 of 0-8: 5.4-6.2 hours take the target colour; weekends are grey.
            Assert.Equal(new[] { "1 6 2 ARGB=(255,255,255,255)", "2 2 1 ARGB=(255,255,0,0)", "6 9 1 ARGB=(255,128,128,128)" },
                summary.Calendar.Where(c => c.TotalEntries > 0).Select(c => $"{c.Date.Day} {c.HoursWorked:0} {c.TotalEntries} {c.Color}"));
            var statuses = summary.Summary.StatuswiseEntries;
            Assert.Equal(new[] { 1, 2, 1, 0 }, new[] { statuses.Draft, statuses.Recorded, statuses.Billed, statuses.Posted });
            Assert.Equal(17m, summary.Summary.TotalHoursLogged);
        }

        [Fact]
        public async Task S25_GetOfflineDataJoinsThePermissionAndEveryLookup()
        {
            var data = await service.GetOfflineData(Request("{\"Filter\":\"Offline\",\"PageSize\":500,\"ContactID\":301}"));

            Assert.Null(data.ErrorData);
            Assert.True(data.UserPermission.CanUseExpense);
            Assert.Equal("L3C300+,L3C301*,L3C302", Show(data.Contacts, c => c.ContactCode));
            // The matters read the filter as their search text.
            Assert.Equal(new[] { "304" }, data.Matters.Select(m => m.MatterId));
            Assert.Equal("L3T1+,L3T2*,L3T3+", Show(data.TaskCodes, c => c.TaskCodeID));
            Assert.Equal("L3A1+,L3A2*,L3A3+", Show(data.ActivityCodes, c => c.ActCodeID));
            Assert.Equal("L3X1+,L3X2*,L3X3+", Show(data.TextCodes, c => c.TxtCodeID));
            Assert.Equal("L3E1+,L3E2*,L3E3+", Show(data.ExpenseCodes, c => c.ExpCode));
        }

        [Fact]
        public async Task S26_GetInquirySummaryAddsUpTheMattersBalances()
        {
            var inquiry = await service.GetInquirySummary(Request("{\"ContactID\":\"300\",\"MatterID\":\"300\"}"));

            Assert.Null(inquiry.ErrorData);
            // Unbilled: recorded time 120.50 and expense 30.25; AR 1000 less 300 paid, billed 45 days ago.
            Assert.Equal(new[] { 150.75m, 0, 700, 0, 0, 0, 700, 150, 380, 380 },
                new[] { inquiry.UnBilledTotal, inquiry.DueCurrent, inquiry.Due_31_60_Days, inquiry.Due_61_90_Days, inquiry.Due_91_120_Days, inquiry.Due_121_PlusDays,
                    inquiry.BalanceDue, inquiry.PrepaidBalance, inquiry.PrepaidCashBalance, inquiry.TrustAccountBalance });
            Assert.Equal(new[] { DateTime.Today.AddDays(-45), DateTime.Today.AddDays(-10) }, new[] { inquiry.LastBillDate, inquiry.LastReceiptDate });
        }
    }
}
