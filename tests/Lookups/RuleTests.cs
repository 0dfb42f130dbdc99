/*
 * Exercises the lookup, matter, billing-agreement, calendar, offline-data and inquiry operations
 * of MobilityDataService against rows written by Seed. Seed runs before every test case because
 * xUnit builds a new instance of the class for each case. Each test serializes a request body with
 * Json.NET, wraps it with Request and awaits one service call. It then compares either a
 * comma-joined string of codes from Show or the error code in ErrorData. The matter test swaps the
 * SubscriptionType system parameter for its case and writes the saved value back in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Tests.AlrodorGo;
using Xunit;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using static Tests.Lookups.LookupFirm;

namespace Tests.Lookups
{
    /// <summary>The filters, search terms, paging, code sizes, settings and error answers the lookups, calendar and inquiry rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Each test instance gets its own service from ServiceFirm, so this field is not shared
        /// between cases.
        /// </summary>
        readonly MobilityDataService service = Tests.Service.ServiceFirm.Service();

        public RuleTests() => Seed();

        /// <summary>
        /// Recent and Favorite keep the user's codes (expense codes' recent ones newest first), a search term wins over
        /// Offline, an empty page is one error item; pages count from 1 (0 is the first), two to a page.
        /// </summary>
        [Theory]
        [InlineData("Task", "Recent", "", 1, "L3T1,L3T3")]
        [InlineData("Task", "Favorite", "Two", 1, "L3T2")]
        [InlineData("Task", "Offline", "Three", 1, "L3T3")]
        [InlineData("Task", "Recent", "Two", 1, "!1008")]
        [InlineData("Task", null, "L3", 0, "L3T1,L3T2")]
        [InlineData("Task", null, "L3", 2, "L3T3")]
        [InlineData("Act", "Recent", "Three", 1, "L3A3")]
        [InlineData("Act", "Favorite", "", 1, "L3A2")]
        [InlineData("Act", "Offline", "One", 1, "L3A1")]
        [InlineData("Act", null, "Four", 1, "!1008")]
        [InlineData("Text", "Recent", "", 1, "L3X1,L3X3")]
        [InlineData("Text", "Favorite", "Two", 1, "L3X2")]
        [InlineData("Text", "Offline", "Three", 1, "L3X3")]
        [InlineData("Text", "Favorite", "One", 1, "!1008")]
        [InlineData("Expense", "Recent", "", 1, "L3E3,L3E1")]
        [InlineData("Expense", "Favorite", "Text", 1, "L3E2")]
        [InlineData("Expense", null, "Text Three", 1, "L3E3")]
        [InlineData("Expense", "Recent", "Two", 1, "!1008")]
        [InlineData("Contact", "Recent", "", 1, "L3C300+")]
        [InlineData("Contact", "Favorite", "Gamma", 1, "!1008")]
        [InlineData("Contact", null, "L3", 2, "L3C302")]
        public async Task LookupsFilterSearchAndPage(string kind, string filter, string search, int page, string expected)
        {
            // PageSize is fixed at 2, so the "L3" task search holds L3T1,L3T2 on page 1 and only
            // L3T3 on page 2. Page 0 answers the same as page 1. Json.NET writes a null Filter as
            // a JSON null, which is how the rows without a filter reach the service.
            var request = Request(JsonConvert.SerializeObject(new { Filter = filter, SearchTerm = search, PageNumber = page, PageSize = 2 }));

            // Any kind other than Task, Act, Text and Expense falls through to GetContacts. Each
            // branch hands Show the key field of its own answer type.
            string codes = kind == "Task" ? Show(await service.GetTaskCodes(request), c => c.TaskCodeID)
                : kind == "Act" ? Show(await service.GetActCodes(request), c => c.ActCodeID)
                : kind == "Text" ? Show(await service.GetTextCodes(request), c => c.TxtCodeID)
                : kind == "Expense" ? Show(await service.GetExpenseCodes(request), c => c.ExpCode)
                : Show(await service.GetContacts(request), c => c.ContactCode);

            // This is exact string equality, so the order of codes counts. The expense Recent row
            // expects L3E3 before L3E1, while the other Recent rows stay in code order.
            Assert.Equal(expected, codes);
        }

        /// <summary>Matters search their code and name with the filter; a tenant firm's codes are cut to the code sizes (4).</summary>
        [Theory]
        [InlineData(300, "Merger", 0, "301 L3M301 L3C300")]
        [InlineData(300, "Lease", 1, "300 M300 C300")]
        [InlineData(399, null, 0, "")]
        public async Task GetMattersSearchesTheClientsMatters(int client, string filter, int subscription, string expected)
        {
            // The current value is saved before it is changed, so the finally block can put it
            // back even when the call or an assertion throws. Each row given to RestoreSysParams
            // is a name, an integer value and a text value, here DBNull.
            var saved = TestFirm.SaveSysParams("SubscriptionType");
            TestFirm.RestoreSysParams(new List<object[]> { new object[] { "SubscriptionType", subscription, DBNull.Value } });
            try
            {
                // PageSize 10 keeps every matching matter on one page, so the expected string
                // lists them all.
                var matters = await service.GetMatters(Request(JsonConvert.SerializeObject(new { ContactID = client, Filter = filter, PageSize = 10 })));

                // Each matter becomes "id code contactCode", and the matters are joined with
                // commas. Client 399 has none, giving the empty string. With subscription 1 the
                // codes come back cut to four characters, M300 and C300 in the second row.
                Assert.Equal(expected, string.Join(",", matters.Select(m => $"{m.MatterId} {m.MatterCode} {m.RelatedContactCode}")));
            }
            finally
            {
                TestFirm.RestoreSysParams(saved);
            }
        }

        [Fact]
        public async Task GetMatterBillingAgreementOfAnUnknownMatterAnswersNotFound()
        {
            // An unknown matter comes back as an answer carrying ErrorData, not as an exception.
            var matter = await service.GetMatterBillingAgreement(Request("{\"MatterID\":399}"));

            Assert.Equal(ErrorCodes.ObjectNotFound, matter.ErrorData.ErrorCode);
        }

        [Fact]
        public async Task ACalendarWithoutUnitSettingsUsesTheDefaultsAndMayColourWeekends()
        {
            // Calendar holds the month's days from index 0, hence day - 1 below. The second call
            // differs in the month's separator and has no weekend flag, and its answer is expected
            // to carry no Calendar.
            var summary = await service.GetCalendarSummary(Request("{\"YearMonth\":\"2021-04\",\"EnableWeekendColor\":true}", 301));
            var wrongMonth = await service.GetCalendarSummary(Request("{\"YearMonth\":\"2021/04\"}", 301));

            // Target 4 of 0-8: 3.6-4.4 hours white, more green, less red.
            Assert.Equal(new[] { "ARGB=(255,255,255,255)", "ARGB=(255,255,0,0)", "ARGB=(255,0,128,0)", "ARGB=(255,255,0,0)" },
                new[] { 3, 4, 5, 6 }.Select(day => summary.Calendar[day - 1].Color));
            Assert.Null(wrongMonth.Calendar);
        }

        [Fact]
        public async Task OfflineDataLeavesOutTheExpenseCodesWithoutTheExpensePermission()
        {
            // PageSize 500 lets every offline task code land on one page.
            var data = await service.GetOfflineData(Request("{\"Filter\":\"Offline\",\"PageSize\":500}", 301));

            Assert.False(data.UserPermission.CanUseExpense);
            // Without the expense permission the list is null, not empty.
            Assert.Null(data.ExpenseCodes);
            Assert.Equal("L3T1,L3T2,L3T3", Show(data.TaskCodes, c => c.TaskCodeID));
        }

        [Fact]
        public async Task AClientsInquiryAddsUpAllItsMatters()
        {
            // ContactID is sent as the string "300". Asking by client adds up every matter of that
            // client.
            var inquiry = await service.GetInquirySummary(Request("{\"ContactID\":\"300\"}"));

            // Matter 301 adds posted time 10, AR 200 billed 100 days ago, prepaid 25, trust 50 and a later payment.
            Assert.Equal(new[] { 160.75m, 700, 200, 900, 175, 430, 430 },
                new[] { inquiry.UnBilledTotal, inquiry.Due_31_60_Days, inquiry.Due_91_120_Days, inquiry.BalanceDue, inquiry.PrepaidBalance, inquiry.PrepaidCashBalance, inquiry.TrustAccountBalance });
            // This is exact DateTime equality against DateTime.Today offsets, so the reported
            // dates must carry no time of day.
            Assert.Equal(new[] { DateTime.Today.AddDays(-45), DateTime.Today.AddDays(-5) }, new[] { inquiry.LastBillDate, inquiry.LastReceiptDate });
        }

        /// <summary>A matter must be the client's; a client must exist; one of the two must be given.</summary>
        [Theory]
        [InlineData("301", "300", ErrorCodes.OnPremise_Invalid_MatterId)]
        [InlineData("399", null, ErrorCodes.OnPremise_Invalid_ContactID)]
        [InlineData("0", "0", ErrorCodes.OnPremise_Empty_ContactId_and_MatterId)]
        [InlineData(null, " ", ErrorCodes.OnPremise_Empty_ContactId_and_MatterId)]
        public async Task GetInquirySummaryAnswersAnUnknownMatterOrClient(string client, string matter, ErrorCodes expected)
        {
            // Both IDs are sent as strings, and "0", a blank or a null counts as not given, so the
            // last two rows get the same error. The first row pairs a matter with a contact it
            // does not belong to.
            var inquiry = await service.GetInquirySummary(Request(JsonConvert.SerializeObject(new { ContactID = client, MatterID = matter })));

            Assert.Equal(expected, inquiry.ErrorData.ErrorCode);
        }
    }
}
