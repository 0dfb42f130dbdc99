/*
 * Builds one page of the login user's time entries for a date range and returns it as a
 * PagedResult of Billing items. The query left-joins each entry to its matter and client, sorts
 * it, counts the full result, then fetches only the requested slice and maps each row to the
 * contract shape in memory. An empty page is replaced by one error item, and the item count is
 * written to the audit log before returning.
 */
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public partial class BillingRepository
    {
        /// <summary>
        /// One page of the login user's time entries (as timekeeper) dated from FromDate to ToDate,
        /// latest first. An empty page becomes a single item carrying a NoRecordsFound error.
        /// </summary>
        private PagedResult<Billing> GetBillingEntriesFromAlrodor(DJangoRequest request, User loginUser, AlrodorEntities context, BillingRequest billingRequest, int skip, TransactionOptions transactionOptions, EmpOption empOption)
        {
            // Each DefaultIfEmpty turns its lookup into a left outer join, so an entry with no
            // matching matter or client still appears, with m or c null. Sorting by EntryID after
            // EntryDate fixes the order of entries that share a date, so pages don't shift between
            // calls.
            var entries = from te in context.TimeEntries
                          where te.TimekeeperSysNbr == loginUser.UserSysID
                          && te.EntryDate >= billingRequest.FromDate
                          && te.EntryDate <= billingRequest.ToDate
                          from m in context.Matters.Where(m => m.MatSysNbr == te.MatterSysNbr).DefaultIfEmpty()
                          from c in context.Clients.Where(c => c.CliSysNbr == te.ClientSysNbr).DefaultIfEmpty()
                          orderby te.EntryDate descending, te.EntryID descending
                          select new { te, m, c };

            // Counted on the filtered query before Skip and Take, so this is the total across all
            // pages: 45 matching entries with skip 40 and page size 20 give 5 items and a total of
            // 45.
            long totalRecords = entries.Count();
            // ToList runs the page query first, so the null-conditional reads and ToString calls
            // below run in .NET rather than being translated to SQL. Missing hours and amount
            // become 0, and a missing start time becomes DateTime.MinValue.
            List<Billing> billings = entries.Skip(skip).Take(billingRequest.PageSize).ToList().Select(t => new Billing
            {
                BillingID = t.te.EntryID.ToString(),
                BillableFlag = t.te.BillableFlag,
                TaskCodeId = t.te.TaskCode,
                ActivityCodeId = t.te.ActivityCode,
                MatterID = t.te.MatterSysNbr?.ToString(),
                MatterCode = t.m?.MatCode,
                MatterName = t.m?.MatNickName,
                MatterBillingAgreement = t.m?.MatBillAgreeCode,
                ContactID = t.te.ClientSysNbr?.ToString(),
                ContactCode = t.c?.CliCode,
                ContactName = t.c?.CliNickName,
                Rate = t.te.Rate?.ToString(),
                Duration = t.te.ActualHoursWork ?? 0,
                Amount = t.te.Amount ?? 0,
                EntryDate = t.te.EntryDate.Value,
                StartTime = t.te.StartTime ?? DateTime.MinValue,
                Explanation = t.te.Narrative,
                BudgetPhase = t.te.BudgetPhase?.ToString(),
                Code1 = t.te.Code1,
                Code2 = t.te.Code2,
                Code3 = t.te.Code3,
                EntryStatus = t.te.EntryStatus
            }).ToList();

            if (billings.Count == 0)
            {
                // With this, the list is never empty: callers see a single item whose ErrorData is
                // set, tagged with the Time module.
                billings.Add(new Billing { ErrorData = new Error { ErrorCode = ErrorCodes.NoRecordsFound, ErrorMessage = "No results found", ErrorModule = ErrorModule.Time } });
            }
            // The logged count includes the error item, so an empty page logs 1.
            auditLog.Info("Billing Response Count:" + billings.Count, request);

            // On an empty page, totalRecords stays 0 while the list holds the single error item.
            return new PagedResult<Billing>(billings, billingRequest.PageNumber, billingRequest.PageSize, totalRecords);
        }
    }
}
