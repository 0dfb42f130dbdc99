/*
 * Reads, saves, deletes and recalls the logged-in user's expense entries and their attachments,
 * and lists expense codes. Each public method deserializes JSON from request.Body.MessageContent
 * and does its work inside Task.Run, on a new AlrodorEntities context built from the header's
 * FirmID. A save goes one of two ways. Without the header's IsSendToAlrodor flag it inserts a
 * plain ExpenseEntry row; with the flag it validates the entry and writes an expense batch, a
 * batch detail, a document tree node, system parameters and an approval row. Both ways first call
 * SetFieldValues, which leaves its results in instance fields that the row builders read
 * afterwards. The write methods run inside one database transaction, and the read methods return a
 * single item carrying NoRecordsFound error data instead of an empty result.
 */
using log4net;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ExpenseCodeItem = ZalsaRen.PM.DJango.Contracts.ExpenseCode;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public partial class ExpenseRepository
    {
        #region ObjectDeclarations

        /// <summary>
        /// Fields in this region are per-call scratch state shared across methods: SetFieldValues
        /// and GetESRMultiplier write them, and SaveExpenseEntries and SaveExpenseBatch read them
        /// right after, so that call order must be kept. SetFieldValues sets this one to "U" on
        /// each run that gets past the client and matter checks.
        /// </summary>
        private string _amountSource;
        /// <summary>
        /// Budget phase copied from the matter when its MatBudgetOption is "1", otherwise 0; stored
        /// as Int16 in both the entry and the batch detail.
        /// </summary>
        private int _budgetPhase;
        /// <summary>
        /// Written by GetESRMultiplier each time it is called, so it holds the last schedule tried,
        /// or the default schedule when the entry has no expense code.
        /// </summary>
        private string _expenseScheduleCode;
        /// <summary>
        /// Nullable client number taken from the matter's MatCliNbr; the client most-recents update
        /// runs only when it is greater than zero, and null counts as not greater.
        /// </summary>
        private int? _clientSysNbr;
        /// <summary>
        /// Entry amount divided by _multiplier and rounded to two decimals; see SetFieldValues for
        /// a worked case.
        /// </summary>
        private decimal _units;
        /// <summary>
        /// Rate multiplier found for the expense code in the chosen schedule, or 1 when no rate row
        /// matched.
        /// </summary>
        private decimal _multiplier;
        /// <summary>
        /// Summarize flag from the matched rate row's ESRSumry, or "N" when no code was given or no
        /// rate matched.
        /// </summary>
        private string _summarize;
        /// <summary>
        /// Only SetFieldValues writes this field, and only with ClientOrMatterMismatch;
        /// SaveExpenseEntries checks it immediately after that call to decide whether to stop.
        /// </summary>
        private ErrorCodes _errorCode;

        #endregion

        /// <summary>
        /// log4net logger named "ServiceErrorLog"; the catch blocks write to it along with the
        /// request's email and FirmID before rethrowing.
        /// </summary>
        private ILog errorLog = LogManager.GetLogger("ServiceErrorLog");

        /// <summary>
        /// Audit trail for the normal flow; most Info calls pass the request so each line can be
        /// tied back to it.
        /// </summary>
        private OnPremiseLog auditLog = new OnPremiseLog();

        /// <summary>
        /// Process the Expense entries request
        /// </summary>
        /// <param name="request">DJango Request</param>
        /// <param name="loginUser">Login User</param>
        /// <returns>List of Expense Entries</returns>
        public async Task<List<Expense>> GetExpenseEntries(DJangoRequest request, User loginUser)
        {
            // Stays empty unless the query returns rows; on zero rows a single error item is added
            // instead, so callers always get at least one element.
            List<Expense> expenseEntryList = new List<Expense>();
            // Same prefix that SaveAttachment puts at the start of each attachment name, which
            // lets the query below pick up only attachments this user saved through that path.
            string ExpenseAttachFileName = "JGoExp" + loginUser.UserId;
            PagedResult<Expense> expenseResults = null;
            try
            {
                //Deserializes the request body to ExpenseRequestBase object
                ExpenseRequestBase expenseRequest = JsonConvert.DeserializeObject<ExpenseRequestBase>(request.Body.MessageContent);
                // A page number of zero or less becomes 1. PageSize is used as sent, so a PageSize
                // of 0 makes Take return nothing and the response becomes the "No results found"
                // item.
                expenseRequest.PageNumber = expenseRequest.PageNumber > 0 ? expenseRequest.PageNumber : 1;
                // Offset into the ordered results, for example page 3 with PageSize 20 gives skip
                // = 40, so rows 41 to 60 come back.
                int skip = (expenseRequest.PageNumber - 1) * expenseRequest.PageSize;

                //Time period for expense entries is set to +- a day as default
                if (DateTime.Compare(expenseRequest.FromDate, DateTime.MinValue) == 0)
                {
                    // DateTime.MinValue is what an absent FromDate deserializes to; it is replaced
                    // by yesterday at midnight so the window defaults to a span around today.
                    expenseRequest.FromDate = DateTime.Today.AddDays(-1);
                }
                // A missing ToDate becomes tomorrow at midnight; together with the FromDate
                // default the window runs from yesterday 00:00 through tomorrow 00:00.
                if (DateTime.Compare(expenseRequest.ToDate, DateTime.MinValue) == 0)
                {
                    expenseRequest.ToDate = DateTime.Today.AddDays(1);
                }
                auditLog.Info("Expense Request P.No:" + expenseRequest.PageNumber + ", Skip:" + skip + ", FromDate:" + expenseRequest.FromDate + ", ToDate:" + expenseRequest.ToDate
                    + ", Code:" + expenseRequest.ExpenseCode, request);

                // Computed outside the query so the empty-code and empty-search cases become
                // constant conditions in the generated SQL rather than per-row string checks.
                bool noExpenseCode = string.IsNullOrWhiteSpace(expenseRequest.ExpenseCode), noSearchTerm = string.IsNullOrWhiteSpace(expenseRequest.SearchTerm);
                await Task.Run(() =>
                {
                    // Only this method passes entityConnection: true to GetConStrSQL. The query
                    // joins entries to clients, matters and users through the where clause, which
                    // acts as inner joins. It left-joins expense codes, external entries,
                    // attachments and approvals with DefaultIfEmpty, so each combination of
                    // matching attachment and approval rows yields its own result row. The search
                    // term is matched against several text columns, including Units and Amount
                    // turned to strings.
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID, entityConnection: true)))
                    {
                        //Get the Expense entries and filter with the search term
                        List<Expense> tlist = (from tle in entities.ExpenseEntries
                                               from cl in entities.Clients
                                               from ma in entities.Matters
                                               from u in entities.Users
                                               from ec in entities.ExpenseCodes
                                               .Where(t => t.ExpCdCode == tle.ExpenseCode).DefaultIfEmpty()
                                               from eec in entities.ExternalEntries
                                               .Where(t => t.EntryID == tle.EntryID).DefaultIfEmpty()
                                               from eea1 in entities.ExpenseEntryAttachments
                                               .Where(t => t.EntryID == tle.EntryID).DefaultIfEmpty()
                                               from atc in entities.Attachments
                                               .Where(t => t.Id == eea1.AttachmentID
                                               && t.Name.Contains(ExpenseAttachFileName)).DefaultIfEmpty()
                                               from eea2 in entities.ExpenseEntryApprovals
                                               .Where(t => t.EntryID == tle.EntryID).DefaultIfEmpty()
                                               from attc2 in entities.Attachments
                                               .Where(t => t.Id == eea2.AttachmentID).DefaultIfEmpty()
                                               where tle.CreatorSysNbr == loginUser.UserSysID
                                               && tle.MatterSysNbr == ma.MatSysNbr
                                               && tle.ClientSysNbr == cl.CliSysNbr
                                               && tle.CreatorSysNbr == u.SystemNumber
                                               && (noExpenseCode || tle.ExpenseCode.Contains(expenseRequest.ExpenseCode))
                                               && tle.EntryDate >= expenseRequest.FromDate
                                               && tle.EntryDate <= expenseRequest.ToDate
                                               && (noSearchTerm
                                               || u.Name.Contains(expenseRequest.SearchTerm)
                                               || tle.ExpenseCode.Contains(expenseRequest.SearchTerm)
                                               || cl.CliNickName.Contains(expenseRequest.SearchTerm)
                                               || ma.MatDescription.Contains(expenseRequest.SearchTerm)
                                               || ec.ExpCdText.Contains(expenseRequest.SearchTerm)
                                               || (eec.EmergencyServices.Contains(expenseRequest.SearchTerm))
                                               || ma.MatCode.Contains(expenseRequest.SearchTerm)
                                               || cl.CliCode.Contains(expenseRequest.SearchTerm)
                                               || tle.Units.ToString().Contains(expenseRequest.SearchTerm)
                                               || tle.Amount.ToString().Contains(expenseRequest.SearchTerm))
                                               select new
                                               {
                                                   // Only this anonymous projection runs in SQL; after
                                                   // AsEnumerable, the ordering by LastModifiedDate
                                                   // then LastModifiedTime (newest first), the mapping
                                                   // to Expense and Skip/Take all run in memory over
                                                   // every row that passed the filter. ImageLink is the
                                                   // matched attachment's name or empty. RejectReason
                                                   // prefers the approval attachment's bytes, decoded
                                                   // as UTF-8 JSON into RejectAttachment, and falls
                                                   // back to the approval row's AcceptRejectReason. The
                                                   // (DateTime) cast on EntryDate throws if a row's
                                                   // EntryDate is null.
                                                   es = tle,
                                                   cs = cl,
                                                   ms = ma,
                                                   us = u,
                                                   ecs = ec,
                                                   ImageLink = atc != null && !string.IsNullOrEmpty(atc.Name) ? atc.Name : string.Empty,
                                                   attc2,
                                                   eea2,
                                               })
                                               .AsEnumerable()
                                               .OrderByDescending(t => t.es.LastModifiedDate)
                                               .ThenByDescending(t => t.es.LastModifiedTime)
                                               .Select(t => new Expense
                                               {
                                                   ExpenseCode = t.es.ExpenseCode,
                                                   ExpenseCodeDesc = t.ecs != null ? t.ecs.ExpCdText : null,
                                                   ExpenseID = t.es.EntryID.ToString(),
                                                   ContactCode = t.cs.CliCode,
                                                   ContactID = t.cs.CliSysNbr.ToString(),
                                                   ContactName = t.cs.CliNickName,
                                                   MatterCode = t.ms.MatCode,
                                                   MatterName = t.ms.MatDescription,
                                                   MatterID = t.ms.MatSysNbr.ToString(),
                                                   Code1 = t.es.Code1,
                                                   Code2 = t.es.Code2,
                                                   Code3 = t.es.Code3,
                                                   Units = t.es.Units ?? 0,
                                                   EntryDate = (DateTime)t.es.EntryDate,
                                                   Amount = t.es.Amount ?? 0,
                                                   Explanation = t.es.Narrative,
                                                   UserName = t.us != null ? t.us.Name : string.Empty,
                                                   EntryStatus = t.es.EntryStatus,
                                                   AttachmentName = t.ImageLink,
                                                   RejectReason = t.attc2 != null && !string.IsNullOrEmpty(t.attc2.Name) ?
                                                   JsonConvert.DeserializeObject<ExpenseRepository.RejectAttachment>(System.Text.Encoding.UTF8.GetString(t.attc2.AttachmentObject)).EAAcceptRejectReason
                                                   : (t.eea2 != null ? t.eea2.AcceptRejectReason : string.Empty),
                                                   TaskCodeId = t.es.TaskCode
                                               }).Skip(skip).Take(expenseRequest.PageSize).ToList<Expense>();

                        // Zero rows, whether from filtering or from a page past the end, is
                        // reported as one Expense whose only content is NoRecordsFound error data.
                        if (tlist.Count == 0)
                        {
                            Expense errorEntry = new Expense
                            {
                                ErrorData = new Error { ErrorCode = ErrorCodes.NoRecordsFound, ErrorMessage = "No results found", ErrorModule = ErrorModule.Default }
                            };
                            expenseEntryList.Add(errorEntry);
                            auditLog.Info("Expense Reponse Count: No records found", request);
                        }
                        else
                        {
                            expenseEntryList = tlist;
                            auditLog.Info("Expense Reponse Count:" + expenseEntryList.Count, request);
                        }
                        // The total count passed in is the size of this page's list, not of the
                        // whole filtered set.
                        expenseResults = new PagedResult<Expense>(expenseEntryList, expenseRequest.PageNumber, expenseRequest.PageSize, expenseEntryList.Count);
                    }
                });
            }
            catch (Exception expenseGetException)
            {
                throw expenseGetException;
            }
            // Only the page's data is returned; the page metadata held in PagedResult is discarded
            // here.
            return expenseResults.Data;
        }

        /// <summary>
        /// Process the Expense Code request
        /// </summary>
        /// <param name="request">DJango Request</param>
        /// <param name="loginUser">Login User</param>
        /// <returns>List of Expense Entries</returns>
        public async Task<List<ExpenseCodeItem>> GetExpenseCodes(DJangoRequest request, User loginUser)
        {
            // Filled by exactly one switch branch below; it stays empty when the chosen query
            // finds nothing, which triggers the error item at the end.
            List<ExpenseCodeItem> expCodeList = new List<ExpenseCodeItem>();
            PagedResult<ExpenseCodeItem> expCodeResults = null;
            try
            {
                //Deserializes the request body to ExpenseRequestBase object
                ExpenseRequestBase expCodeRequest = JsonConvert.DeserializeObject<ExpenseRequestBase>(request.Body.MessageContent);
                // Same paging rule as GetExpenseEntries: page 0 or less becomes 1, and skip =
                // (page - 1) * PageSize.
                expCodeRequest.PageNumber = expCodeRequest.PageNumber > 0 ? expCodeRequest.PageNumber : 1;
                int skip = (expCodeRequest.PageNumber - 1) * expCodeRequest.PageSize;
                string cliCodeDataType = string.Empty;
                // Returns the firm's client code size and data type; neither value is read in this
                // method.
                int cliCodeSize = CommonHelper.GetClientCodeSize(request.Header.FirmID, out cliCodeDataType);

                await Task.Run(() =>
                {
                    // A new context per call, disposed when the lambda ends; no transaction
                    // because this method only reads.
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        // Picks the source list; the match is case-sensitive and exact, so any
                        // other value, including null, falls to the default branch.
                        string filter = expCodeRequest.Filter;
                        auditLog.Info("Expense Code Filter:" + filter + ", Search Term:" + expCodeRequest.SearchTerm, request);
                        // A non-empty search term narrows every branch to codes whose ExpCdCode or
                        // ExpCdText contains it. A whitespace-only term still counts as present
                        // here, since only IsNullOrEmpty is checked.
                        if (!string.IsNullOrEmpty(expCodeRequest.SearchTerm))
                        {
                            //Filter expense code result on search term
                            switch (filter)
                            {
                                // "Recent" with a search term: the user's most-recent list joined
                                // to the code table.
                                case "Recent":
                                    // Inner join on the code string, so most-recent rows whose
                                    // code no longer exists in ExpenseCodes are dropped. Ordering
                                    // by Timestamp descending puts the latest use first, and
                                    // paging is applied in SQL after ordering.
                                    expCodeList = entities.ExpenseCodeMostRecents
                                        .Join(entities.ExpenseCodes,
                                        r => r.Code,
                                        e => e.ExpCdCode,
                                        (r, e) => new { r, e }
                                        )
                                        .Where(h => h.r.EmployeeID == loginUser.UserSysID
                                            && (h.e.ExpCdCode.Contains(expCodeRequest.SearchTerm) || h.e.ExpCdText.Contains(expCodeRequest.SearchTerm))
                                            )
                                        .OrderByDescending(h => h.r.Timestamp)
                                        .Select(h => new ExpenseCodeItem
                                        {
                                            ExpActive = h.e.ExpActive,
                                            ExpCode = h.e.ExpCdCode,
                                            ExpCodeDesc = h.e.ExpCdDesc,
                                            ExpCodeNarrative = h.e.ExpCdText
                                        }).Skip(skip).Take(expCodeRequest.PageSize).ToList<ExpenseCodeItem>();
                                    break;
                                // "Favorite" with a search term: the user's favourites joined to
                                // the code table.
                                case "Favorite":
                                    // Same join shape as the recent branch, but ordered
                                    // alphabetically by code, because favourites carry no usage
                                    // order here.
                                    expCodeList = entities.ExpenseCodeFavorites
                                        .Join(entities.ExpenseCodes,
                                        f => f.Code,
                                        e => e.ExpCdCode,
                                        (f, e) => new { f, e }
                                        )
                                        .Where(h => h.f.EmployeeID == loginUser.UserSysID
                                            && (h.e.ExpCdCode.Contains(expCodeRequest.SearchTerm) || h.e.ExpCdText.Contains(expCodeRequest.SearchTerm))
                                            )
                                        .OrderBy(h => h.e.ExpCdCode)
                                        .Select(h => new ExpenseCodeItem
                                        {
                                            ExpActive = h.e.ExpActive,
                                            ExpCode = h.e.ExpCdCode,
                                            ExpCodeDesc = h.e.ExpCdDesc,
                                            ExpCodeNarrative = h.e.ExpCdText
                                        }).Skip(skip).Take(expCodeRequest.PageSize).ToList<ExpenseCodeItem>();
                                    break;
                                // Any other filter with a search term searches the whole code
                                // table.
                                default:
                                    // Unlike the two branches above, this one is not limited to
                                    // the login user, so every code in the firm's table can match.
                                    expCodeList = entities.ExpenseCodes
                                        .Where(e => (e.ExpCdCode.Contains(expCodeRequest.SearchTerm) || e.ExpCdText.Contains(expCodeRequest.SearchTerm))
                                        ).OrderBy(e => e.ExpCdCode)
                                        .Select(e => new ExpenseCodeItem
                                        {
                                            ExpActive = e.ExpActive,
                                            ExpCode = e.ExpCdCode,
                                            ExpCodeDesc = e.ExpCdDesc,
                                            ExpCodeNarrative = e.ExpCdText
                                        }).Skip(skip).Take(expCodeRequest.PageSize).ToList<ExpenseCodeItem>();
                                    break;
                            }
                        }
                        else
                        {
                            //Filter expense code result on filter param
                            switch (filter)
                            {
                                // "Recent" with no search term returns the user's whole
                                // most-recent list, newest first, one page at a time.
                                case "Recent":
                                    expCodeList = entities.ExpenseCodeMostRecents
                                        .Join(entities.ExpenseCodes,
                                        r => r.Code,
                                        e => e.ExpCdCode,
                                        (r, e) => new { r, e }
                                        )
                                        .Where(h => h.r.EmployeeID == loginUser.UserSysID)
                                        .OrderByDescending(h => h.r.Timestamp)
                                        .Select(h => new ExpenseCodeItem
                                        {
                                            ExpActive = h.e.ExpActive,
                                            ExpCode = h.e.ExpCdCode,
                                            ExpCodeDesc = h.e.ExpCdDesc,
                                            ExpCodeNarrative = h.e.ExpCdText
                                        }).Skip(skip).Take(expCodeRequest.PageSize).ToList<ExpenseCodeItem>();
                                    break;
                                // "Favorite" with no search term returns all of the user's
                                // favourites, ordered by code.
                                case "Favorite":
                                    expCodeList = entities.ExpenseCodeFavorites
                                        .Join(entities.ExpenseCodes,
                                        f => f.Code,
                                        e => e.ExpCdCode,
                                        (f, e) => new { f, e }
                                        )
                                        .Where(h => h.f.EmployeeID == loginUser.UserSysID)
                                        .OrderBy(h => h.e.ExpCdCode)
                                        .Select(h => new ExpenseCodeItem
                                        {
                                            ExpActive = h.e.ExpActive,
                                            ExpCode = h.e.ExpCdCode,
                                            ExpCodeDesc = h.e.ExpCdDesc,
                                            ExpCodeNarrative = h.e.ExpCdText
                                        }).Skip(skip).Take(expCodeRequest.PageSize).ToList<ExpenseCodeItem>();
                                    break;
                                // "Offline" exists only in the no-search-term switch. With a
                                // search term, "Offline" falls to that switch's default branch and
                                // these flags are never filled.
                                case "Offline":
                                    // Returns every code in code order and adds two per-user flags
                                    // through the code's navigation collections, so a client can
                                    // hold the full list and still tell favourites and recent
                                    // codes apart.
                                    expCodeList = entities.ExpenseCodes
                                        .OrderBy(e => e.ExpCdCode)
                                        .Select(e => new ExpenseCodeItem
                                        {
                                            ExpActive = e.ExpActive,
                                            ExpCode = e.ExpCdCode,
                                            ExpCodeDesc = e.ExpCdDesc,
                                            ExpCodeNarrative = e.ExpCdText,
                                            // for favorite
                                            IsFavorite = e.ExpenseCodeFavorites.Any(ef => ef.EmployeeID == loginUser.UserSysID && ef.Code == e.ExpCdCode),
                                            // for most recent
                                            IsMostRecent = e.ExpenseCodeMostRecents.Any(em => em.EmployeeID == loginUser.UserSysID && em.Code == e.ExpCdCode)
                                        }).Skip(skip).Take(expCodeRequest.PageSize).ToList<ExpenseCodeItem>();
                                    break;
                                // No search term and an unrecognised filter: every code, ordered
                                // by code, paged.
                                default:
                                    expCodeList = entities.ExpenseCodes.OrderBy(e => e.ExpCdCode)
                                        .Select(e => new ExpenseCodeItem
                                        {
                                            ExpActive = e.ExpActive,
                                            ExpCode = e.ExpCdCode,
                                            ExpCodeDesc = e.ExpCdDesc,
                                            ExpCodeNarrative = e.ExpCdText
                                        }).Skip(skip).Take(expCodeRequest.PageSize).ToList<ExpenseCodeItem>();
                                    break;
                            }
                        }

                        // Same empty-result rule as GetExpenseEntries: one item carrying
                        // NoRecordsFound replaces an empty list.
                        if (expCodeList.Count == 0)
                        {
                            ExpenseCodeItem errorEntry = new ExpenseCodeItem
                            {
                                ErrorData = new Error { ErrorCode = ErrorCodes.NoRecordsFound, ErrorMessage = "No results found", ErrorModule = ErrorModule.Default }
                            };
                            expCodeList.Add(errorEntry);
                            auditLog.Info("Expense Code Reponse Count: No records found", request);
                        }
                        else
                        {
                            auditLog.Info("Expense Code Reponse Count:" + expCodeList.Count, request);
                        }
                        // Total count is the page size actually returned, as in GetExpenseEntries.
                        expCodeResults = new PagedResult<ExpenseCodeItem>(expCodeList, expCodeRequest.PageNumber, expCodeRequest.PageSize,
                            expCodeList.Count);
                    }
                });
            }
            catch (Exception expCdGetException)
            {
                throw expCdGetException;
            }
            // Only the list inside the PagedResult goes back to the caller.
            return expCodeResults.Data;
        }

        /// <summary>
        /// Function to save the expense entry
        /// </summary>
        /// <param name="request">DJango Request</param>
        /// <param name="loginUser">Login User</param>
        /// <returns>Expense response</returns>
        public async Task<DJangoResponse> SaveExpenseEntries(DJangoRequest request, User loginUser)
        {
            // Sysid is set to "True" in the finally block below on every path that reaches it,
            // including validation failures, so callers must read ErrorData to tell success from
            // failure.
            DJangoResponse response = new DJangoResponse();
            try
            {
                //Deserializes the request body to Expense object
                Expense expenseEntry = JsonConvert.DeserializeObject<Expense>(request.Body.MessageContent);

                // All database work, including validation, runs on a thread-pool thread inside one
                // context and one transaction.
                await Task.Run(() =>
                {
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        // Used as creator, owner, modifier and employee id on every row written
                        // below; Convert.ToInt32 throws if UserSysID cannot be converted.
                        int loginID = Convert.ToInt32(loginUser.UserSysID);
                        CommonRepository commonRepo = new CommonRepository();
                        // The transaction covers the entry, batch, attachment and most-recents
                        // writes, because each helper calls SaveChanges on this same context.
                        using (DbContextTransaction dbContextTransaction = entities.Database.BeginTransaction())
                        {
                            try
                            {
                                // Read once and passed into SetFieldValues, which takes the
                                // default rate schedule from it (StandardRateExpense, or "STDR"
                                // when null).
                                TransactionOptions transactionOptions = TransactionOptions.GetTransactionOptions(entities);

                                //Validates the user permission and other required fields
                                //only when send to alrodor flag is set
                                if (request.Header.IsSendToAlrodor)
                                {
                                    // The three permission and validation outcomes are exclusive:
                                    // a header permission failure is reported before the user
                                    // permission is checked, and field validation runs only when
                                    // both pass.
                                    if (!request.Header.HasSendToAlrodorPerm)
                                    {
                                        response.ErrorData = new Error { ErrorCode = ErrorCodes.NoPermission, ErrorMessage = "Permission denied for Send to Alrodor. Please contact administrator.", ErrorModule = ErrorModule.Response };
                                    }
                                    else if (!loginUser.HasPermSendExpenseToAlrodor)
                                    {
                                        // This check uses the user's own permission, separate from
                                        // the header permission checked just above.
                                        response.ErrorData = new Error { ErrorCode = ErrorCodes.NoPermission, ErrorMessage = "Permission denied for sending expense directly to Alrodor", ErrorModule = ErrorModule.Response };
                                    }
                                    else
                                    {
                                        // The full list of field errors goes back in
                                        // ErrorMessages, while ErrorData carries a single
                                        // ValidationFailed summary only when that list is
                                        // non-empty.
                                        response.ErrorMessages = ValidateExpenseEntry(entities, expenseEntry, loginUser, commonRepo);
                                        // ValidateExpenseEntry never returns null, so Count can be
                                        // read directly.
                                        if (response.ErrorMessages.Count > 0)
                                        {
                                            response.ErrorData = new Error { ErrorCode = ErrorCodes.ValidationFailed, ErrorMessage = "Validation Failed. Please provide the required/valid data", ErrorModule = ErrorModule.Default };
                                        }
                                    }
                                }

                                //Save the expense entry only if there is no error
                                if (response.ErrorData == null)
                                {
                                    // A missing MatterID or ContactID becomes 0; Convert.ToInt32
                                    // throws on non-numeric text, and that exception reaches the
                                    // catch below, which rolls back.
                                    int matterID = !string.IsNullOrWhiteSpace(expenseEntry.MatterID) ? Convert.ToInt32(expenseEntry.MatterID) : default(int);
                                    int contactID = !string.IsNullOrWhiteSpace(expenseEntry.ContactID) ? Convert.ToInt32(expenseEntry.ContactID) : default(int);

                                    // Must run before either save path: it fills _amountSource,
                                    // _budgetPhase, _expenseScheduleCode, _clientSysNbr,
                                    // _multiplier, _units and _summarize, which the row builders
                                    // read.
                                    SetFieldValues(entities, request, expenseEntry, transactionOptions);
                                    // A mismatch found by SetFieldValues stops the save before any
                                    // row is written; the transaction still commits in finally,
                                    // with nothing pending.
                                    if (_errorCode == ErrorCodes.ClientOrMatterMismatch)
                                    {
                                        response.ErrorData = new Error { ErrorCode = _errorCode, ErrorMessage = "Failed to create expense due to Client or Matter mismatch", ErrorModule = ErrorModule.Client };
                                    }
                                    else
                                    {
                                        // Without the send flag the expense becomes a single
                                        // ExpenseEntry row; with it, SaveExpenseBatch handles the
                                        // batch tables instead.
                                        if (!request.Header.IsSendToAlrodor)
                                        {
                                            // Zero or negative ids become null foreign keys.
                                            // PeriodYear and PeriodNbr come from the entry date's
                                            // year and month. The creation and last-modified
                                            // stamps come from the entry date itself, not from the
                                            // server clock, and blank optional codes are stored as
                                            // null rather than as empty strings.
                                            ExpenseEntry expEntry = new ExpenseEntry
                                            {
                                                MatterSysNbr = matterID <= 0 ? null : (int?)matterID,
                                                ClientSysNbr = contactID <= 0 ? null : (int?)contactID,
                                                BudgetPhase = Convert.ToInt16(_budgetPhase),
                                                EntryDate = expenseEntry.EntryDate.Date,
                                                PeriodYear = (short)expenseEntry.EntryDate.Year,
                                                PeriodNbr = (short)expenseEntry.EntryDate.Month,
                                                ExpenseScheduleCode = _expenseScheduleCode ?? "STDR",
                                                TaskCode = !string.IsNullOrWhiteSpace(expenseEntry.TaskCodeId) ? expenseEntry.TaskCodeId : null,
                                                AmountSource = _amountSource ?? string.Empty,
                                                Amount = expenseEntry.Amount,
                                                Narrative = expenseEntry.Explanation ?? string.Empty,
                                                CreatorSysNbr = loginID,
                                                OwnerSysNbr = loginID,
                                                LastModifiedUserSysNbr = loginID,
                                                LastModifiedApplicationSysNbr = (int)Constants.Applications.AlrodorGo,
                                                ApplicationSysNbr = (int)Constants.Applications.AlrodorGo,
                                                EntryState = (int)Constants.ExpenseEntryState.Regular,
                                                EntryStatus = expenseEntry.EntryStatus,
                                                EntrySource = "AlrodorGo",
                                                CreationDate = expenseEntry.EntryDate.Date,
                                                CreationTime = expenseEntry.EntryDate,
                                                LastModifiedDate = expenseEntry.EntryDate.Date,
                                                LastModifiedTime = expenseEntry.EntryDate,
                                                Code1 = !string.IsNullOrWhiteSpace(expenseEntry.Code1) ? expenseEntry.Code1 : null,
                                                Code2 = !string.IsNullOrWhiteSpace(expenseEntry.Code2) ? expenseEntry.Code2 : null,
                                                Code3 = !string.IsNullOrWhiteSpace(expenseEntry.Code3) ? expenseEntry.Code3 : null,
                                                ExpenseCode = !string.IsNullOrWhiteSpace(expenseEntry.ExpenseCode) ? expenseEntry.ExpenseCode : null,
                                                Multiplier = _multiplier,
                                                Units = _units,
                                                Summarize = _summarize
                                            };
                                            // Incurred-by is set to the login user when the user
                                            // both uses and requires it, or when the entry itself
                                            // asks for it; otherwise it is left unset.
                                            if ((loginUser.UseIncurredBy && loginUser.RequireIncurredBy) || expenseEntry.UseIncurredBy)
                                            {
                                                expEntry.IncurredBySysNbr = loginID;
                                            }
                                            // Returns the database-generated EntryID when
                                            // SaveChanges wrote rows, otherwise 0.
                                            response.ExpenseID = AddExpenseEntry(entities, expEntry);
                                            auditLog.Info("Expense entry saved successfully", request);

                                            // The attachment is saved only after the entry exists,
                                            // because SaveAttachment links it to the new EntryID.
                                            if (request.Body.Attachment != null && request.Body.Attachment.Any())
                                            {
                                                ExpenseAttachment attachedRequest = new ExpenseAttachment()
                                                {
                                                    ExpenseCode = expenseEntry.ExpenseCode,
                                                    ExpenseID = Convert.ToString(response.ExpenseID),
                                                    AttachmentObject = request.Body.Attachment
                                                };
                                                SaveAttachment(entities, request, loginUser, attachedRequest);
                                            }
                                        }
                                        //Save the data to the ExpenseBatch and ExpenseBatchDetails tables
                                        else
                                        {
                                            // Takes the batch route; the entry id there comes from
                                            // the expense entry link row found by
                                            // UpdateExpenseEntryTbl, not from this method.
                                            SaveExpenseBatch(entities, expenseEntry, commonRepo, loginUser, request);
                                        }

                                        //Save the client details to client most recents table
                                        if (_clientSysNbr > 0)
                                        {
                                            // Looks for this user's existing most-recent row for
                                            // the client. SingleOrDefault throws if more than one
                                            // row matches the pair, and that exception rolls the
                                            // whole save back.
                                            ClientMostRecent ClientMostRecFromDB = entities.ClientMostRecents
                                            .SingleOrDefault(c => c.SystemNumber == _clientSysNbr && c.EmployeeID == loginID);

                                            // A new row starts at ListPosition 0; an existing row
                                            // is passed on unchanged for the repository to handle.
                                            if (ClientMostRecFromDB == null)
                                                ClientMostRecFromDB = new ClientMostRecent() { ListPosition = 0, SystemNumber = _clientSysNbr ?? 0, EmployeeID = loginID };

                                            // Runs for both save paths, because _clientSysNbr
                                            // comes from the matter lookup in SetFieldValues, not
                                            // from the request.
                                            commonRepo.AddClientMostRecents(entities, ClientMostRecFromDB);
                                            auditLog.Info("Client most recents added successfully", request);
                                        }

                                        //Save the matter details to matter most recents table
                                        if (matterID > 0)
                                        {
                                            // Same find-or-create pattern as for the client, keyed
                                            // on the matter system number and the login id.
                                            MatterMostRecent MatterMostRecFromDB = entities.MatterMostRecents
                                            .SingleOrDefault(c => c.SystemNumber == matterID && c.EmployeeID == loginID);

                                            if (MatterMostRecFromDB == null)
                                                MatterMostRecFromDB = new MatterMostRecent() { ListPosition = 0, SystemNumber = matterID, EmployeeID = loginID };

                                            commonRepo.AddMatterMostRecents(entities, MatterMostRecFromDB);
                                            auditLog.Info("Matter most recents added successfully", request);
                                        }

                                        //Save the expense code to expense code most recents table
                                        if (!string.IsNullOrWhiteSpace(expenseEntry.ExpenseCode))
                                        {
                                            // Same pattern for the expense code.
                                            // AddExpenseCodeMostRecents below either inserts the
                                            // new row or refreshes the existing one.
                                            ExpenseCodeMostRecent ExpCodeMostRecFromDB = entities.ExpenseCodeMostRecents
                                                .SingleOrDefault(c => c.Code == expenseEntry.ExpenseCode && c.EmployeeID == loginID);

                                            if (ExpCodeMostRecFromDB == null)
                                                ExpCodeMostRecFromDB = new ExpenseCodeMostRecent() { ListPosition = 0, Code = expenseEntry.ExpenseCode, EmployeeID = loginID };

                                            // Unlike the client, matter and task updates, this one
                                            // uses the local helper rather than CommonRepository.
                                            AddExpenseCodeMostRecents(entities, ExpCodeMostRecFromDB);
                                            auditLog.Info("Expensecode most recents added successfully", request);
                                        }

                                        //Save the task code to task code most recents table
                                        if (!string.IsNullOrWhiteSpace(expenseEntry.TaskCodeId))
                                        {
                                            // Same find-or-create pattern for the task code,
                                            // skipped when no task code was sent.
                                            TaskCodeMostRecent TaskCodeMostRecFromDB = entities.TaskCodeMostRecents
                                                .SingleOrDefault(c => c.Code == expenseEntry.TaskCodeId && c.EmployeeID == loginID);
                                            if (TaskCodeMostRecFromDB == null)
                                                TaskCodeMostRecFromDB = new TaskCodeMostRecent() { ListPosition = 0, Code = expenseEntry.TaskCodeId, EmployeeID = loginID };
                                            commonRepo.AddTaskCodeMostRecents(entities, TaskCodeMostRecFromDB);
                                            auditLog.Info("Taskcode most recents added successfully", request);
                                        }
                                    }
                                }

                            }
                            catch (Exception billingSaveException)
                            {
                                // Undoes every SaveChanges made in this transaction before the
                                // exception is logged and rethrown to the caller.
                                dbContextTransaction.Rollback();
                                errorLog.Error("Save Expense Entries: " + billingSaveException.Message + billingSaveException.InnerException + ", Email:" + request.Header.Email + ", FirmID: " + request.Header.FirmID);
                                throw billingSaveException;
                            }
                            finally
                            {
                                // Reached whether the try block succeeded, returned an error, or
                                // threw.
                                response.Sysid = "True";
                                // Commits whatever this transaction wrote; when validation or a
                                // mismatch stopped the save, there is nothing to commit.
                                dbContextTransaction.Commit();
                            }
                        }
                    }
                });
            }
            catch (Exception billingSaveException)
            {
                throw billingSaveException;
            }
            return response;
        }

        /// <summary>
        /// Function to remove a unsend expense entry
        /// </summary>
        /// <param name="request">DJango Request</param>
        /// <param name="loginUser">Login User</param>
        /// <returns>Expense response</returns>
        public async Task<DJangoResponse> DeleteExpenseEntry(DJangoRequest request, User loginUser)
        {
            // As in SaveExpenseEntries, Sysid becomes "True" in finally, and a missing entry is
            // reported only through ErrorData.
            DJangoResponse response = new DJangoResponse();
            try
            {
                //Deserializes the request body to Expense object
                Expense expenseEntry = JsonConvert.DeserializeObject<Expense>(request.Body.MessageContent);
                await Task.Run(() =>
                {
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        int loginid = Convert.ToInt32(loginUser.UserSysID);
                        using (DbContextTransaction dbContextTransaction = entities.Database.BeginTransaction())
                        {
                            try
                            {
                                // Convert.ToInt32 returns 0 for a null ExpenseID, which matches no
                                // entry and leads to the InvalidData error.
                                int entryID = Convert.ToInt32(expenseEntry.ExpenseID);
                                // The creator filter means a user can only delete entries they
                                // created; someone else's id is treated the same as a missing one.
                                ExpenseEntry expenseEntryFromDB = entities.ExpenseEntries.Where(te => te.EntryID == entryID && te.CreatorSysNbr == loginid).SingleOrDefault();
                                if (expenseEntryFromDB != null)
                                {
                                    // The delete goes through raw SQL with the same id and creator
                                    // filter, so the entity loaded above is only used as an
                                    // existence check.
                                    RemoveExpenseEntry(entities, entryID, loginid);
                                    auditLog.Info("Expense entry removed successfully", request);
                                }
                                else
                                {
                                    // Reported as invalid data rather than an exception, so the
                                    // transaction still commits with no changes.
                                    response.ErrorData = new Error { ErrorCode = ErrorCodes.InvalidData, ErrorMessage = "Unable to delete the expense, the entry may be deleted.", ErrorModule = ErrorModule.Default };
                                    auditLog.Info("Failed to remove expense entry. Expense not found " + entryID, request);
                                }
                            }
                            catch (Exception expRemoveException)
                            {
                                dbContextTransaction.Rollback();
                                errorLog.Error("Remove Expense Entry: " + expRemoveException.Message + expRemoveException.InnerException + ", Email:" + request.Header.Email + ", FirmID: " + request.Header.FirmID);
                                throw expRemoveException;
                            }
                            finally
                            {
                                // Runs on both the found and not-found paths; the not-found case
                                // differs only by ErrorData.
                                response.Sysid = "True";
                                dbContextTransaction.Commit();
                            }
                        }
                    }
                });
            }
            catch (Exception expenseRemoveException)
            {
                throw expenseRemoveException;
            }
            return response;
        }

        /// <summary>
        /// Function to recall
        /// </summary>
        /// <param name="request">DJango Request</param>
        /// <param name="loginUser">Login User</param>
        /// <returns>Expense response</returns>
        public async Task<DJangoResponse> RecallExpenseEntry(DJangoRequest request, User loginUser)
        {
            // Sysid is set to "True" on every path. An id that matches no entry of this user
            // produces neither a change nor an error.
            DJangoResponse response = new DJangoResponse();
            try
            {
                //Deserializes the request body to Expense object
                Expense expenseEntry = JsonConvert.DeserializeObject<Expense>(request.Body.MessageContent);
                await Task.Run(() =>
                {
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        int loginID = Convert.ToInt32(loginUser.UserSysID);
                        using (DbContextTransaction dbContextTransaction = entities.Database.BeginTransaction())
                        {
                            try
                            {
                                //Get the expense entry using entryid and login id
                                int entryID = Convert.ToInt32(expenseEntry.ExpenseID);
                                // Restricted to entries the login user created, as in
                                // DeleteExpenseEntry.
                                ExpenseEntry expenseEntryFromDB = entities.ExpenseEntries.Where(te => te.EntryID == entryID && te.CreatorSysNbr == loginID).SingleOrDefault();
                                if (expenseEntryFromDB != null)
                                {
                                    // Status 0 marks a recalled entry here: any other status is
                                    // recalled, while 0 is rejected as already recalled.
                                    if (expenseEntryFromDB.EntryStatus != 0)
                                    {
                                        // Removes the batch detail and link when the entry was
                                        // batched, and returns whether a link existed. This must
                                        // run before the status change so the batch totals are
                                        // reduced first.
                                        bool recalled = RecallExpenseEntry(entities, request, entryID, loginID);
                                        //Update ExpenseEntry status to recall
                                        expenseEntryFromDB.EntryStatus = 0;
                                        // Marks the whole entity modified, so SaveChanges writes
                                        // all its columns, not just EntryStatus.
                                        entities.Entry(expenseEntryFromDB).State = EntityState.Modified;
                                        entities.SaveChanges();

                                        auditLog.Info("Expense entry recalled successfully", request);

                                        //Add row to ExpenseEntryApprovals only when the entry is removed from the Expense Batch.
                                        if (recalled)
                                        {
                                            // An approval history row with status "0" is added
                                            // only when a batch link was removed; an entry that
                                            // was never batched is recalled without one.
                                            ExpenseEntryApproval expenseEntryApproval = new ExpenseEntryApproval
                                            {
                                                EmployeeID = loginID,
                                                EntryID = entryID,
                                                EntryStatus = "0",
                                                FinalOwnerID = loginID,
                                                InitialOwnerID = loginID,
                                                StatusDate = DateTime.Now
                                            };
                                            AddExpenseEntryApproval(entities, expenseEntryApproval);
                                            auditLog.Info("Expense entry approval saved successfully", request);
                                        }
                                    }
                                    else
                                    {
                                        // A second recall of the same entry is refused with
                                        // InvalidData; nothing is written.
                                        response.ErrorData = new Error { ErrorCode = ErrorCodes.InvalidData, ErrorMessage = "Expense Entry is recalled already. Cannot be recalled again.", ErrorModule = ErrorModule.Default };
                                        auditLog.Info("Failed to recall expense entry. Expense Entry was already recalled " + entryID, request);
                                    }
                                }
                            }
                            catch (Exception expenseRecallException)
                            {
                                dbContextTransaction.Rollback();
                                errorLog.Error("Recall Expense Entry: " + expenseRecallException.Message + expenseRecallException.InnerException + ", Email:" + request.Header.Email + ", FirmID: " + request.Header.FirmID);
                                throw expenseRecallException;
                            }
                            finally
                            {
                                response.Sysid = "True";
                                dbContextTransaction.Commit();
                            }
                        }
                    }
                });
            }
            catch (Exception recallException)
            {
                throw recallException;
            }
            return response;
        }

        /// <summary>
        /// Function to remove expense batch details and expense entry link entry from db
        /// </summary>
        /// <param name="context">EntityFramework context</param>
        /// <param name="request">DJango Request</param>
        /// <param name="entryID">Entry ID</param>
        /// <param name="loginID">Login ID</param>
        /// <returns></returns>
        private bool RecallExpenseEntry(AlrodorEntities context, DJangoRequest request, int entryID, int loginID)
        {
            // Stays false when the entry has no link row, meaning it was never placed in a batch.
            bool isRecalled = false;

            //Get expense entry link using entryid
            ExpenseEntryLink expLinkFromDB = context.ExpenseEntryLinks
                .Where(eel => eel.EntryID == entryID).SingleOrDefault();
            if (expLinkFromDB != null)
            {
                // EBDID identifies the batch detail row that belongs to this entry; it is used
                // both to find that row and in the raw deletes below.
                int ebdID = expLinkFromDB.EBDID;
                //Get ExpenseBatchDetail from db using ebdid
                ExpBatchDetail ebDetails = context.ExpBatchDetails
                .Where(ebd => ebd.EBDID == ebdID).SingleOrDefault();

                //Update ExpenseBatch
                if (ebDetails != null)
                {
                    // Only a batch entered by the same user is adjusted. If the batch belongs to
                    // someone else, or is gone, the totals stay as they are but the detail and
                    // link are still deleted.
                    ExpenseBatch expBatchFromDB = context.ExpenseBatches
                        .Where(tb => tb.EBBatchNbr == ebDetails.EBDBatch && tb.EBEnteredBy == loginID).SingleOrDefault();
                    if (expBatchFromDB != null)
                    {
                        // Takes this detail's share out of the batch, for example a batch with 3
                        // records totalling 150 and a detail amount of 40 becomes 2 records
                        // totalling 110.
                        expBatchFromDB.EBRecCount = expBatchFromDB.EBRecCount - 1;
                        expBatchFromDB.EBTotExp = expBatchFromDB.EBTotExp - ebDetails.EBDAmount;
                        context.Entry(expBatchFromDB).State = EntityState.Modified;
                        context.SaveChanges();
                    }
                }

                //Remove ExpenseBatchDetail row using SQL Command
                context.Database.ExecuteSqlCommand("DISABLE TRIGGER [dbo].[MyAlrodor_ExpenseBatchDetail_Delete] on [dbo].[ExpBatchDetail]; Delete from ExpBatchDetail WITH (ROWLOCK) WHERE EBDID = {0}; ENABLE TRIGGER [dbo].[MyAlrodor_ExpenseBatchDetail_Delete] on [dbo].[ExpBatchDetail];", ebdID);
                // Removes the link only for this exact detail and entry pair.
                context.Database.ExecuteSqlCommand("Delete from ExpenseEntryLink WITH (ROWLOCK) WHERE EBDID = {0} and EntryID = {1}", ebdID, entryID);

                auditLog.Info("Expense batch detail and entry link removed successfully", request);
                // True once a link existed and the deletes ran, even if the detail or batch row
                // was not found.
                isRecalled = true;

            }
            return isRecalled;
        }

        /// <summary>
        /// Function to get the expense attachment
        /// </summary>
        /// <param name="request">DJango Request</param>
        /// <param name="loginUser">Login User</param>
        /// <returns>Expense Attachments</returns>
        public async Task<ExpenseAttachment> GetExpenseAttachment(DJangoRequest request, User loginUser)
        {
            // Deserialized outside the try block, so malformed JSON throws before any database
            // work starts.
            ExpenseAttachment attachmentRequest = JsonConvert.DeserializeObject<ExpenseAttachment>(request.Body.MessageContent);
            ExpenseAttachment expenseAttachment = new ExpenseAttachment();

            try
            {
                await Task.Run(() =>
                {
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        int entryID = Convert.ToInt32(attachmentRequest.ExpenseID);
                        int loginid = Convert.ToInt32(loginUser.UserSysID);

                        // The attachment must belong to the requested entry, have the requested
                        // AttachmentID, and sit on an entry the login user created, so other
                        // users' attachments are never returned. SingleOrDefault throws if more
                        // than one row matches.
                        expenseAttachment = entities.ExpenseEntryAttachments
                            .Join(entities.Attachments,
                            te => te.AttachmentID,
                            at => at.Id,
                            (te, at) => new { te, at }
                            ).Where(h => h.te.EntryID == entryID && h.te.AttachmentID == attachmentRequest.AttachmentID
                                && entities.ExpenseEntries.Any(ee => ee.EntryID == h.te.EntryID && ee.CreatorSysNbr == loginid))
                            .Select(h => new ExpenseAttachment
                            {
                                AttachmentID = h.te.AttachmentID,
                                AttachmentName = h.at.Name,
                                AttachmentObject = h.at.AttachmentObject,
                                AttachmentSize = h.at.AttachmentSize ?? 0,
                                ExpenseID = h.te.EntryID.ToString(),
                            }).SingleOrDefault();

                        // No match, whether from a wrong id or another user's entry, yields an
                        // item carrying only NoRecordsFound error data.
                        if (expenseAttachment == null)
                        {
                            expenseAttachment = new ExpenseAttachment
                            {
                                ErrorData = new Error { ErrorCode = ErrorCodes.NoRecordsFound, ErrorMessage = "No results found", ErrorModule = ErrorModule.Default }
                            };
                        }
                    }
                });
            }
            catch (Exception attachException)
            {
                throw attachException;
            }
            return expenseAttachment;
        }

        /// <summary>
        /// Function to save the expense attachment
        /// </summary>
        /// <param name="request">DJango Request</param>
        /// <param name="loginUser">Login User</param>
        /// <returns>Expense response</returns>
        public async Task<DJangoResponse> SaveExpenseAttachment(DJangoRequest request, User loginUser)
        {
            DJangoResponse response = new DJangoResponse();
            try
            {
                await Task.Run(() =>
                {
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        int loginID = Convert.ToInt32(loginUser.UserSysID);
                        using (DbContextTransaction dbContextTransaction = entities.Database.BeginTransaction())
                        {
                            try
                            {
                                // Parsed inside the transaction's try block, so bad JSON rolls
                                // back and is logged like any other failure.
                                ExpenseAttachment expenseAttachRequest = JsonConvert.DeserializeObject<ExpenseAttachment>(request.Body.MessageContent);
                                // The file bytes come from the request body's Attachment field,
                                // not from the JSON, and replace whatever the JSON held.
                                expenseAttachRequest.AttachmentObject = request.Body.Attachment;
                                // The JSON must carry ExpenseID (the entry to link to) and may
                                // carry ExpenseCode, which becomes part of the generated name.
                                SaveAttachment(entities, request, loginUser, expenseAttachRequest);
                            }
                            catch (Exception expenseAttachException)
                            {
                                dbContextTransaction.Rollback();
                                errorLog.Error("Add Expense Attachment: " + expenseAttachException.Message + expenseAttachException.InnerException + ", Email:" + request.Header.Email + ", FirmID: " + request.Header.FirmID);
                                throw expenseAttachException;
                            }
                            finally
                            {
                                response.Sysid = "True";
                                dbContextTransaction.Commit();
                            }
                        }
                    }
                });
            }
            catch (Exception expenseAttachExcpetion)
            {
                throw expenseAttachExcpetion;
            }
            return response;
        }

        /// <summary>
        /// Function to add/update attachment in db
        /// </summary>
        /// <param name="context"></param>
        /// <param name="request">DJango Request</param>
        /// <param name="loginUser">Login User</param>
        /// <param name="expenseAttachRequest">Expense Request object</param>
        private int SaveAttachment(AlrodorEntities context, DJangoRequest request, User loginUser, ExpenseAttachment expenseAttachRequest)
        {
            // Stays 0 unless AddAttachment saves a row; 0 means no link row is added and the
            // caller receives 0.
            int attID = 0;
            int loginID = Convert.ToInt32(loginUser.UserSysID);
            int entryID = Convert.ToInt32(expenseAttachRequest.ExpenseID);

            //To check if the attachment already exist then name the attachment
            string attachmentName = "JGoExp" + loginUser.UserId + (expenseAttachRequest.ExpenseCode ?? string.Empty) + DateTime.Now.Date.ToString("MMddyyyy");
            // Counts this owner's linked attachments whose name already contains today's base
            // name, which gives the suffix for the next one.
            int count = context.ExpenseEntryAttachments
                    .Join(context.Attachments,
                    te => te.AttachmentID,
                    at => at.Id,
                    (te, at) => new { te, at }
                    ).Where(h => h.at.OwnerId == loginID && h.at.Name.Contains(attachmentName))
                    .Select(h => h.te).Count();
            // The first file of the day for a user and code gets no suffix; after that the count
            // is appended, for example two earlier matches give base + "-2" + ".jpeg". The
            // extension is always ".jpeg", whatever the bytes are.
            expenseAttachRequest.AttachmentName = attachmentName + (count > 0 ? "-" + count : string.Empty) + ".jpeg";
            if (expenseAttachRequest.AttachmentObject != null && expenseAttachRequest.AttachmentObject.Any())
            {
                auditLog.Info("Attachment Name: " + expenseAttachRequest.AttachmentName + " Size: " + (expenseAttachRequest.AttachmentObject.Length / 1024) + "KB", request);
            }
            else
            {
                auditLog.Info("No attachment found", request);
            }

            // Stored with the Expense attachment type and the login user as owner, which is what
            // the count above and GetExpenseAttachment filter on.
            Attachment attachment = new Attachment
            {
                AttachmentObject = expenseAttachRequest.AttachmentObject,
                AttachmentSize = expenseAttachRequest.AttachmentObject.Length,
                AttachmentType = (int)Constants.AttachmentType.Expense,
                CreationDate = DateTime.Now,
                Name = expenseAttachRequest.AttachmentName,
                OwnerId = loginID
            };
            // Returns the generated Id when SaveChanges wrote rows, otherwise 0.
            attID = AddAttachment(context, attachment);
            auditLog.Info("Attachment saved successfully", request);

            // The link row that ties the attachment to the entry is written only after the
            // attachment row has a real id.
            if (attID > 0)
            {
                ExpenseEntryAttachment expenseEntryAttachment = new ExpenseEntryAttachment
                {
                    AttachmentID = attID,
                    EntryID = entryID
                };
                AddExpenseAttachmentEntry(context, expenseEntryAttachment);
                auditLog.Info("Expense attachment entry added successfully", request);
            }

            // SaveExpenseBatch uses this id as the approval row's AttachmentID.
            return attID;
        }

        /// <summary>
        /// Function to set the values for fields such as narration etc
        /// </summary>
        /// <param name="entities">EntityFramework context</param>
        /// <param name="request">DJango Request</param>
        /// <param name="expenseEntry">Expense Entry</param>
        private void SetFieldValues(AlrodorEntities entities, DJangoRequest request, Expense expenseEntry, TransactionOptions transactionOptions)
        {
            // Multiplier used when the entry has no expense code.
            int _multiple = 1;

            try
            {
                // A missing ContactID becomes 0, which turns off the client mismatch check below.
                int cliSysNbr = !string.IsNullOrWhiteSpace(expenseEntry.ContactID) ? Convert.ToInt32(expenseEntry.ContactID) : default(int);
                Client clientFromDB = null;
                if (!string.IsNullOrWhiteSpace(expenseEntry.ContactCode))
                {
                    string cliCodeDataType = string.Empty;
                    int cliCodeSize = CommonHelper.GetClientCodeSize(request.Header.FirmID, out cliCodeDataType);
                    auditLog.Info("Client Code Size:" + cliCodeSize + ", Data Type:" + cliCodeDataType, request);
                    // For data type "N", a stored code longer than 4 characters is compared by its
                    // last cliCodeSize characters, for example "000123" with size 3 compares as
                    // "123". Codes of 4 characters or fewer are compared whole. Any other data
                    // type needs an exact match.
                    if (cliCodeDataType == "N")
                    {
                        // The lookup requires both the system number and the code to agree, so a
                        // code from another client is not accepted.
                        clientFromDB = entities.Clients
                            .Where(p => p.CliSysNbr == cliSysNbr && p.CliCode.Substring(p.CliCode.Length > 4 ? p.CliCode.Length - cliCodeSize : 0) == expenseEntry.ContactCode)
                            .FirstOrDefault();
                    }
                    else
                    {
                        // Exact comparison of the full stored code with the code sent.
                        clientFromDB = entities.Clients
                            .Where(p => p.CliSysNbr == cliSysNbr && p.CliCode == expenseEntry.ContactCode)
                            .FirstOrDefault();
                    }
                }

                //To prevent no client, client/matter mismatch issue, this check can be removed once the client is need when entering the expense
                if (cliSysNbr > 0 && clientFromDB == null)
                {
                    // A ContactID greater than zero with no matching client stops here. This
                    // includes a request that sends ContactID but no ContactCode, because the
                    // lookup above is skipped and clientFromDB stays null.
                    _errorCode = ErrorCodes.ClientOrMatterMismatch;
                    auditLog.Info("Error Code:" + (int)ErrorCodes.ClientOrMatterMismatch + " Client Mismatch Code: " + expenseEntry.ContactCode, request);
                    return;
                }

                Matter matterFromDB = null;
                // Missing MatterID becomes 0; the lookups below then search for matter 0.
                int matSysNbr = !string.IsNullOrWhiteSpace(expenseEntry.MatterID) ? Convert.ToInt32(expenseEntry.MatterID) : default(int);
                string matCodeDataType = string.Empty;
                // Fetched even when no matter code was sent, because the size and type are logged
                // on every call.
                int matCodeSize = CommonHelper.GetMatterCodeSize(request.Header.FirmID, out matCodeDataType);
                auditLog.Info("Matter Code Size:" + matCodeSize + ", Data Type:" + matCodeDataType, request);
                if (!string.IsNullOrWhiteSpace(expenseEntry.MatterCode))
                {
                    if (matCodeDataType == "N")
                    {
                        // Same suffix rule as the client code, and the matter must also belong to
                        // the client resolved from ContactID.
                        matterFromDB = entities.Matters
                            .Where(p => p.MatSysNbr == matSysNbr && p.MatCliNbr == cliSysNbr && p.MatCode.Substring(p.MatCode.Length > 4 ? p.MatCode.Length - matCodeSize : 0) == expenseEntry.MatterCode)
                            .FirstOrDefault();
                    }
                    else
                    {
                        matterFromDB = entities.Matters
                            .Where(p => p.MatSysNbr == matSysNbr && p.MatCliNbr == cliSysNbr && p.MatCode == expenseEntry.MatterCode)
                            .FirstOrDefault();
                    }
                }
                else
                {
                    // With no matter code only the system number is checked, and the client is not
                    // compared.
                    matterFromDB = entities.Matters
                        .Where(p => p.MatSysNbr == matSysNbr)
                        .FirstOrDefault();
                }

                //To prevent no matter, matter mismatch issue, this check can be removed once the matter is need when entering the expense
                if (matSysNbr > 0 && matterFromDB == null)
                {
                    // A MatterID greater than zero that no lookup matched stops the save with the
                    // same mismatch code as the client check.
                    _errorCode = ErrorCodes.ClientOrMatterMismatch;
                    auditLog.Info("Error Code:" + (int)ErrorCodes.ClientOrMatterMismatch + " Matter Mismatch Code: " + expenseEntry.MatterCode, request);
                    return;
                }

                // Defaults set before the matter can change them.
                _amountSource = "U";
                _budgetPhase = 0;
                if (matterFromDB != null)
                {
                    // The client for the most-recents update comes from the matter, so it stays as
                    // set by an earlier call when no matter was found.
                    _clientSysNbr = matterFromDB.MatCliNbr;
                    // The phase is copied only when the matter's budget option is "1".
                    if (matterFromDB.MatBudgetOption == "1" && _budgetPhase == 0)
                    {
                        _budgetPhase = matterFromDB.MatBudgetPhase;
                    }
                }

                decimal? tmpMult = null;
                // Schedule used when the entry has no code, and the last fallback when the client
                // or matter schedule has no rate for the code.
                string defaultSchedule = transactionOptions?.StandardRateExpense ?? "STDR";
                // No expense code: multiplier 1, default schedule and summarize "N", and no rate
                // table lookup.
                if (string.IsNullOrWhiteSpace(expenseEntry.ExpenseCode))
                {
                    tmpMult = _multiple;
                    _expenseScheduleCode = defaultSchedule;
                    _summarize = "N";
                }
                else
                {
                    // The matter's schedule is used when ContactID, MatterID and ExpenseCode are
                    // all present. The client's schedule is used when only ContactID and
                    // ExpenseCode are. With no ContactID, only the default schedule is tried.
                    if (!string.IsNullOrWhiteSpace(expenseEntry.ContactID) && !string.IsNullOrWhiteSpace(expenseEntry.MatterID) && !string.IsNullOrWhiteSpace(expenseEntry.ExpenseCode))
                    {
                        // GetESRMultiplier also overwrites _expenseScheduleCode and _summarize, so
                        // the last schedule tried is the one saved with the entry.
                        tmpMult = GetESRMultiplier(entities, matterFromDB.MatExpSch, expenseEntry.ExpenseCode);
                    }
                    else if (!string.IsNullOrWhiteSpace(expenseEntry.ContactID) && !string.IsNullOrWhiteSpace(expenseEntry.ExpenseCode))
                    {
                        // Reads clientFromDB, which is set only when ContactCode was sent.
                        tmpMult = GetESRMultiplier(entities, clientFromDB.CliExpSch, expenseEntry.ExpenseCode);
                    }
                    // No rate in the first schedule, or no schedule tried: the default schedule is
                    // tried, which also resets _expenseScheduleCode to it.
                    if (!tmpMult.HasValue)
                    {
                        tmpMult = GetESRMultiplier(entities, defaultSchedule, expenseEntry.ExpenseCode);
                    }
                }
                // When no schedule has a rate for the code, the multiplier falls back to 1.
                _multiplier = tmpMult ?? 1;

                // Units are the amount divided by the multiplier and rounded to two places away
                // from zero, for example 10 / 3 = 3.333… gives 3.33 and 1.005 / 1 gives 1.01. A
                // multiplier of 0 throws DivideByZeroException, which is logged below and
                // rethrown.
                _units = Decimal.Round(expenseEntry.Amount / _multiplier, 2, MidpointRounding.AwayFromZero);
            }
            catch (Exception error)
            {
                // Logged without the request details, then rethrown with the original stack.
                errorLog.Error("Set Field Values error General: " + error.Message + error.InnerException);
                throw;
            }
        }

        /// <summary>
        /// Function to add new expense entry
        /// </summary>
        /// <param name="context"></param>
        /// <param name="exp">Expense Entry</param>
        private int AddExpenseEntry(AlrodorEntities context, ExpenseEntry exp)
        {
            // Saves everything pending on the shared context, not only this entry.
            context.ExpenseEntries.Add(exp);
            int resultCode = context.SaveChanges();
            // EF fills EntryID from the database on insert; 0 is returned only when nothing was
            // written.
            return resultCode > 0 ? exp.EntryID : resultCode;
        }

        /// <summary>
        /// Function to add ExpenseEntryApproval
        /// </summary>
        /// <param name="context"></param>
        /// <param name="eea">ExpenseEntryApproval Entry</param>
        private int AddExpenseEntryApproval(AlrodorEntities context, ExpenseEntryApproval eea)
        {
            // Returns the new approval Id, or 0 if SaveChanges wrote nothing.
            context.ExpenseEntryApprovals.Add(eea);
            int resultCode = context.SaveChanges();
            return resultCode > 0 ? eea.ID : resultCode;
        }

        /// <summary>
        /// Function to remove ExpenseEntry
        /// </summary>
        /// <param name="context">EntityFramework Context</param>
        /// <param name="entryID">Entry ID</param>
        /// <param name="loginID">Login ID</param>
        private void RemoveExpenseEntry(AlrodorEntities context, int entryID, int loginID)
        {
            // Raw SQL, so no tracked entity is updated; the creator filter repeats the ownership
            // rule of DeleteExpenseEntry.
            context.Database.ExecuteSqlCommand("Delete from ExpenseEntry where EntryID = {0} and CreatorSysNbr = {1}", entryID, loginID);
        }

        /// <summary>
        /// Function to add ExpenseCodeMostRecent
        /// </summary>
        /// <param name="context"></param>
        /// <param name="ecmr">ExpenseCodeMostRecent Entry</param>
        private int AddExpenseCodeMostRecents(AlrodorEntities context, ExpenseCodeMostRecent ecmr)
        {
            // A default Id means the row was newly built by the caller, so it is inserted.
            if (ecmr.Id == default(int))
            {
                context.ExpenseCodeMostRecents.Add(ecmr);
            }
            else
            {
                // An existing row is already tracked by this context, so clearing Timestamp marks
                // it changed and SaveChanges writes the null.
                ecmr.Timestamp = null;
            }
            int resultCode = context.SaveChanges();
            return resultCode > 0 ? ecmr.Id : resultCode;
        }

        /// <summary>
        /// Function to add an attachment
        /// </summary>
        /// <param name="context"></param>
        /// <param name="attachment"></param>
        /// <returns></returns>
        private int AddAttachment(AlrodorEntities context, Attachment attachment)
        {
            // Same insert-or-refresh rule as AddExpenseCodeMostRecents; SaveAttachment always
            // passes a new row, so it always inserts.
            if (attachment.Id == default(int))
            {
                context.Attachments.Add(attachment);
            }
            else
            {
                attachment.Timestamp = null;
            }
            int resultCode = context.SaveChanges();
            return resultCode > 0 ? attachment.Id : resultCode;
        }

        /// <summary>
        /// Function to add a expense attachment
        /// </summary>
        /// <param name="context"></param>
        /// <param name="eea">ExpenseAttachment Entry</param>
        /// <returns></returns>
        private int AddExpenseAttachmentEntry(AlrodorEntities context, ExpenseEntryAttachment eea)
        {
            // Links an attachment to an entry; the returned id is not used by SaveAttachment.
            context.ExpenseEntryAttachments.Add(eea);
            int resultCode = context.SaveChanges();
            return resultCode > 0 ? eea.Id : resultCode;
        }

        /// <summary>
        /// Function to add a ExpenseBatch
        /// </summary>
        /// <param name="context"></param>
        /// <param name="expbatch">ExpenseBatch</param>
        /// <returns></returns>
        private int AddExpenseBatch(AlrodorEntities context, ExpenseBatch expbatch)
        {
            // The batch number is set by the caller from GetExpenseBatchMaxNbr, so the value
            // returned here is that same number.
            context.ExpenseBatches.Add(expbatch);
            int resultCode = context.SaveChanges();
            return resultCode > 0 ? expbatch.EBBatchNbr : resultCode;
        }

        /// <summary>
        /// Function to add ExpenseBatchDetail
        /// </summary>
        /// <param name="context"></param>
        /// <param name="ebd">ExpenseBatchDetail </param>
        /// <returns></returns>
        private int? AddExpenseBatchDetails(AlrodorEntities context, ExpBatchDetail ebd)
        {
            // EBDID is set by the caller from GetExpenseBatchDetailsMaxNbr; 0 comes back when
            // nothing was written.
            context.ExpBatchDetails.Add(ebd);
            int resultCode = context.SaveChanges();
            return resultCode > 0 ? ebd.EBDID : (int?)resultCode;
        }

        /// <summary>
        /// Function to update ExpenseEntry
        /// </summary>
        /// <param name="context"></param>
        /// <param name="loginUser">Login user</param>
        /// <param name="ebdID">ExpenseBatchDetailID </param>
        /// <returns  >Expense Entry ID</returns>
        private int UpdateExpenseEntryTbl(AlrodorEntities context, User loginUser, int ebdID, bool useIncurredBy)
        {
            // Finds the link row for the new batch detail, which must already exist when this
            // runs; SaveExpenseBatch calls this right after inserting the detail.
            ExpenseEntryLink expLink = context.ExpenseEntryLinks
                .Where(eelink => eelink.EBDID == ebdID).SingleOrDefault();

            // The entry is found through the link's EntryID, not through the request.
            ExpenseEntry expense = context.ExpenseEntries
                .Where(eeData => eeData.EntryID == expLink.EntryID).SingleOrDefault();

            if (expense != null)
            {
                // Marks the entry as moved into a batch; the recall path later resets this status
                // to 0.
                expense.EntryStatus = (int)Constants.ExpenseEntryState.AlrodorGo; //6 - to denote the expense entry moved from alrodor go
                expense.EntrySource = "AlrodorGo";
                // Drops the time part so the stored entry date is midnight.
                expense.EntryDate = expense.EntryDate.Value.Date;
                if ((loginUser.UseIncurredBy && loginUser.RequireIncurredBy) || useIncurredBy)
                {
                    expense.IncurredBySysNbr = loginUser.UserSysID;
                }
                else
                {
                    expense.IncurredBySysNbr = null;
                }
            }
            // Saves the status change, and anything else pending on the context.
            context.SaveChanges();
            // This entry id becomes the ExpenseID for the attachment and the EntryID for the
            // approval row.
            return expLink.EntryID;
        }

        /// <summary>
        /// Function to get next batch number
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private int GetExpenseBatchMaxNbr(AlrodorEntities context, string batchComment, string transactionFolder, out bool isNewBatch)
        {
            // Stays false when an existing batch is reused; true tells SaveExpenseBatch to insert
            // a new batch row.
            isNewBatch = false;
            int EBMaxNbr = 0;
            List<int> ebnbrlist;
            int? tmpInt;

            try
            {

                // Candidate batches have status "U" and the same comment; the comment includes the
                // user id and today's date, so only this user's batches from today match.
                ebnbrlist = context.ExpenseBatches
                    .Where(x => x.EBComment == batchComment && x.EBStatus == "U")
                    .Select(x => x.EBBatchNbr).ToList();

                if (ebnbrlist.Any())
                {
                    foreach (int item in ebnbrlist)
                    {
                        // A candidate is reused only when a document tree node of the ExpenseEntry
                        // class has DTKeyL equal to the batch number and a title containing the
                        // transaction folder. SingleOrDefault throws if more than one node
                        // matches.
                        tmpInt = context.DocumentTrees
                        .Where(y => y.DTKeyL == item && y.DTTitle.Contains(transactionFolder) && y.DTDocClass == (int)Constants.DocumentTreeDocClass.ExpenseEntry)
                        .Select(y => y.DTKeyL).SingleOrDefault();

                        // No matching node gives 0, and the loop moves to the next candidate; the
                        // first match wins.
                        EBMaxNbr = tmpInt ?? 0;
                        if (EBMaxNbr > 0)
                        {
                            break;
                        }
                    }
                }
                //In the case if there is no EBMaxNbr for the assocated transaction folder create a new EBMaxNbr
                if (!(EBMaxNbr > 0))
                {
                    // No reusable batch: a new number is needed and the caller must create the
                    // batch row.
                    isNewBatch = true;
                    // One more than the highest batch number in the table, or 1 when the table is
                    // empty, for example a highest of 57 gives 58.
                    EBMaxNbr = context.ExpenseBatches.Select(x => x.EBBatchNbr).DefaultIfEmpty(0).Max();
                    EBMaxNbr++;
                }
            }
            catch
            {
                throw;
            }
            return EBMaxNbr;
        }

        /// <summary>
        /// Get next batch detail number from the DB
        /// </summary>
        /// <param name="context"></param>
        /// <param name="ebMaxNbr">EBMaxNbr</param>
        /// <param name="ebdRecNbr">EBDRecNbr out param</param>
        /// <returns>Max EBDIF</returns>
        private int? GetExpenseBatchDetailsMaxNbr(AlrodorEntities context, int ebMaxNbr, out int ebdRecNbr)
        {
            // Record numbers count within one batch, while the returned EBDID counts across the
            // whole table.
            ebdRecNbr = 1;
            int? mEBDID;
            int? tmpMaxEbdid;
            int? iIntResult;
            try
            {
                //get next EBDIF record #
                ebdRecNbr = (int)context.ExpBatchDetails.Where(x => x.EBDBatch == ebMaxNbr).Select(x => x.EBDRecNbr).DefaultIfEmpty(0).Max();
                // The next record number in the batch, for example records 1 to 4 give 5, and an
                // empty batch gives 1.
                ebdRecNbr = ebdRecNbr > 0 ? ebdRecNbr + 1 : 1;

                //get next EBDID
                tmpMaxEbdid = context.ExpBatchDetails.Select(x => x.EBDID).DefaultIfEmpty(0).Max();

                // DefaultIfEmpty(0) means an empty table gives 0 here, so the next EBDID is 1.
                mEBDID = tmpMaxEbdid;

                // The next free EBDID, for example a highest of 900 gives 901.
                iIntResult = (mEBDID == null) ? (int?)null : mEBDID + 1;

            }
            catch
            {
                // Any failure in the two queries returns 0 instead of throwing, and 0 then goes
                // into the new detail's EBDID.
                iIntResult = 0;
            }
            return iIntResult;
        }

        /// <summary>
        /// Save an expense batch to db
        /// </summary>
        /// <param name="context">EntityFramework Context</param>
        /// <param name="expenseEntry">Expense entry</param>
        /// <param name="commonRepo">Common Repository</param>
        /// <param name="loginUser">Login User Details</param>
        /// <param name="request">DJango request</param>
        private void SaveExpenseBatch(AlrodorEntities context, Expense expenseEntry, CommonRepository commonRepo, User loginUser, DJangoRequest request)
        {
            //Get edit period
            string _curEditPrd = commonRepo.GetSysParam(context, "CurAcctPrdNbr").ToString("D2");
            // Period number padded to two digits, for example 3 becomes "03", then prefixed with
            // the period year and a hyphen; used to find the document tree folder.
            string _trnYearMonth = commonRepo.GetSysParam(context, "CurAcctPrdYear") + "-" + _curEditPrd;

            //Title of the batch
            string strTemp = "Alrodor Go - " + loginUser.UserId + " Entries for " + DateTime.Now.ToString("MM/dd/yyyy");

            // Supplies the transaction folder used both to pick a batch and to title and place its
            // document tree node.
            MiscOptions misc = MiscOptions.GetMiscOptions(context);
            // The folder value goes through an integer conversion and back to a string before use
            // in titles and matches.
            string _transactionFolder = (Convert.ToInt32(misc.TransactionFolder)).ToString();

            //Gets next ExpenseMaxNbr
            bool isNewBatch = false;
            // Reuses today's open batch for this user and folder when one exists, otherwise
            // returns a new number.
            int EBMaxNbr = GetExpenseBatchMaxNbr(context, strTemp, _transactionFolder, out isNewBatch);

            int loginID = Convert.ToInt32(loginUser.UserSysID);

            // A new batch starts with one record and the entry amount as its total; a reused batch
            // is incremented by the same values, keeping the count and total in step with its
            // detail rows.
            if (isNewBatch)
            {
                //Create new batch
                ExpenseBatch expBatch = new ExpenseBatch
                {
                    EBBatchNbr = EBMaxNbr,
                    EBBatchType = "1",
                    EBStatus = "U",
                    EBRecCount = 1,
                    EBLastOpenedBy = loginID,
                    EBLastUsedBy = loginID,
                    EBPostedBy = loginID,
                    EBComment = strTemp,
                    EBDateEntered = DateTime.Now.Date,
                    EBLastOpenedDate = DateTime.Now.Date,
                    EBDatePosted = DateTime.Now.Date,
                    EBEnteredBy = loginID,
                    EBTotExp = expenseEntry.Amount
                };
                // The batch row must exist before the detail row, which carries its number in
                // EBDBatch.
                AddExpenseBatch(context, expBatch);
                auditLog.Info("Expense batch saved successfully", request);
            }
            else
            {
                //Update ExpenseBatch
                ExpenseBatch expBatch = context.ExpenseBatches.Where(eb => eb.EBBatchNbr == EBMaxNbr && eb.EBEnteredBy == loginID).SingleOrDefault();
                // Looked up by number and creator. SingleOrDefault returns null when the reused
                // batch was entered by another user, and that null then throws here, rolling back
                // the save.
                expBatch.EBRecCount = expBatch.EBRecCount + 1;
                expBatch.EBTotExp = expBatch.EBTotExp + expenseEntry.Amount;
                context.Entry(expBatch).State = EntityState.Modified;
                context.SaveChanges();
                auditLog.Info("Expense batch updated successfully", request);
            }

            //get next EBDIF record #
            int ebdRecNbr;
            // Called after the batch row is saved, so the record number reflects the batch's
            // current detail rows.
            int? expenseBatchDetailMaxNbr = GetExpenseBatchDetailsMaxNbr(context, EBMaxNbr, out ebdRecNbr);

            //add expense batch details
            ExpBatchDetail expBatchDetails = new ExpBatchDetail
            {
                EBDID = expenseBatchDetailMaxNbr,
                EBDBatch = (int)EBMaxNbr,
                EBDRecNbr = ebdRecNbr,
                EBDRecType = "1",
                EBDPosted = "N",
                EBDDate = expenseEntry.EntryDate.Date,
                EBDPrdYear = (short)expenseEntry.EntryDate.Year,
                EBDPrdNbr = (short)expenseEntry.EntryDate.Month,
                EBDAuthBy = (loginUser.UseIncurredBy && loginUser.RequireIncurredBy) || expenseEntry.UseIncurredBy ? (int?)loginID : null,
                EBDMatter = Convert.ToInt32(expenseEntry.MatterID),
                EBDBudgPhase = Convert.ToInt16(_budgetPhase),
                EBDExpSched = _expenseScheduleCode ?? "STDR",
                EBDExpCd = expenseEntry.ExpenseCode,
                EBDBudgTaskCd = !string.IsNullOrWhiteSpace(expenseEntry.TaskCodeId) ? expenseEntry.TaskCodeId : null,
                EBDSummarize = _summarize,
                EBDUnits = _units,
                EBDMult = _multiplier,
                EBDAmountSource = _amountSource ?? string.Empty,
                EBDAmount = expenseEntry.Amount,
                EBDCode1 = expenseEntry.Code1 ?? " ",
                EBDCode2 = expenseEntry.Code2 ?? " ",
                EBDCode3 = expenseEntry.Code3 ?? " ",
                EBDBillNote = "  ",
                EBDNarrative = expenseEntry.Explanation ?? string.Empty
            };
            // Inserted before UpdateExpenseEntryTbl, which looks up the link row keyed on this
            // EBDID.
            AddExpenseBatchDetails(context, expBatchDetails);
            auditLog.Info("Expense batch details saved successfully", request);

            //Save document tree only if new records added
            bool IsDocTreeExists = commonRepo.IsDocumentTreeExist(context, Constants.DocumentTreeDocClass.ExpenseEntry, EBMaxNbr, _transactionFolder);
            // One document tree node per batch and folder; later entries added to the same batch
            // skip this block and the two system parameter updates inside it.
            if (!IsDocTreeExists)
            {
                //Save the document tree
                DocumentTree doctree = new DocumentTree();
                doctree.DTSystemCreated = "Y";
                doctree.DTDocClass = (int)Constants.DocumentTreeDocClass.ExpenseEntry;
                doctree.DTDocType = "R";
                doctree.DTKeyL = EBMaxNbr;
                doctree.DTKeyT = null;
                // The parent folder comes from the period string and the user id.
                doctree.DTParentID = commonRepo.GetDocumentTreeFolder(context, _trnYearMonth, loginUser.UserId, Constants.DocumentTreeDocClass.ExpenseEntry, misc.TransactionFolder);
                doctree.DTTitle = "Alrodor Go - " + loginUser.UserId + " Entries for " + _transactionFolder;
                doctree.DTDocID = commonRepo.GetDocumentTreeMaxNbr(context);
                commonRepo.AddDocumentTree(context, doctree);
                auditLog.Info("Document tree created successfully", request);

                // Records the last ids issued for document tree nodes and expense batches in the
                // system parameter table.
                commonRepo.UpdateSysParam(context, "LastSysNbrDocTree", doctree.DTDocID);
                commonRepo.UpdateSysParam(context, "LastBatchExpense", EBMaxNbr);
            }

            //update SysParamTable for Last ID's
            commonRepo.UpdateSysParam(context, "LastExpenseEntryId", expenseBatchDetailMaxNbr ?? 0);

            // LastExpenseEntryId was just set to the new EBDID, or 0 when none was issued.
            auditLog.Info("SysParams updated successfully", request);

            //Update ExpenseEntry status in db
            int entryId = UpdateExpenseEntryTbl(context, loginUser, expenseBatchDetailMaxNbr ?? 0, expenseEntry.UseIncurredBy);

            auditLog.Info("Expense entry updated successfully", request);

            //Add attachment if any
            int attId = 0;
            // Attached after the entry id is known from the link, so the attachment is tied to the
            // same entry as the batch detail.
            if (request.Body.Attachment != null && request.Body.Attachment.Any())
            {
                ExpenseAttachment expenseAttachRequest = new ExpenseAttachment()
                {
                    ExpenseCode = expenseEntry.ExpenseCode,
                    ExpenseID = Convert.ToString(entryId),
                    AttachmentObject = request.Body.Attachment
                };
                attId = SaveAttachment(context, request, loginUser, expenseAttachRequest);
            }

            //Add ExpenseEntryApproval
            ExpenseEntryApproval expApproval = new ExpenseEntryApproval
            {
                AttachmentID = attId,
                EmployeeID = loginID,
                EntryID = entryId,
                EntryStatus = Convert.ToString((int)Constants.ExpenseEntryState.AlrodorGo), //6 - to denote the expense entry moved from alrodor go
                FinalOwnerID = loginID,
                InitialOwnerID = loginID,
                StatusDate = DateTime.Now
            };
            // The approval row records the move into the batch, with the attachment id, or 0 when
            // there is none.
            AddExpenseEntryApproval(context, expApproval);
            auditLog.Info("Expense entry approval saved successfully", request);
        }

        /// <summary>
        /// Get ESR Multiplier
        /// </summary>
        /// <param name="context"></param>
        /// <param name="expSchCode">ExpSchRate Code</param>
        /// <param name="expCode">Expense Code</param>
        /// <returns>Multiplier</returns>
        private decimal? GetESRMultiplier(AlrodorEntities context, string expSchCode, string expCode)
        {
            // Null means no rate row matched, and the caller then tries the next schedule.
            decimal? result = default(decimal?);
            // Overwrites the shared schedule code even when no rate matches, so the last schedule
            // tried is the one saved.
            _expenseScheduleCode = expSchCode;

            // At most one rate row per schedule and code pair is expected; SingleOrDefault throws
            // if there are more.
            ExpSchRate expSchRate = context.ExpSchRates
                .Where(e => e.ESRSch == _expenseScheduleCode && e.ESRCode == expCode)
                .SingleOrDefault();

            if (expSchRate != null)
            {
                // Summarize flag and multiplier both come from the same rate row.
                _summarize = expSchRate.ESRSumry;
                result = expSchRate.ESRMult;
            }
            else
            {
                // No rate row: summarize falls back to "N", and the caller decides the multiplier.
                _summarize = "N";
            }

            return result;
        }

        /// <summary>
        /// Function to validate the expense entry
        /// </summary>
        /// <param name="entities">EntityFramework context</param>
        /// <param name="expenseEntry">Expense Entry</param>
        /// <param name="loginUser">Login User</param>
        /// <param name="commonRepo">Common Repository</param>
        /// <returns>List of Error messages</returns>
        private List<Error> ValidateExpenseEntry(AlrodorEntities entities, Expense expenseEntry, User loginUser, CommonRepository commonRepo)
        {
            // Errors pile up rather than stopping at the first one, except along the client,
            // matter and task chain, where each later check needs the earlier one to pass.
            List<Error> errorMessages = new List<Error>();
            // A null body produces only the single error at the bottom.
            if (expenseEntry != null)
            {
                //Validating Entry date 
                if (expenseEntry.EntryDate == DateTime.MinValue)
                {
                    // A missing entry date (DateTime.MinValue) skips the period checks entirely.
                    errorMessages.Add(new Error { ErrorCode = ErrorCodes.EmptyInput, ErrorMessage = "Start date field is required", ErrorModule = ErrorModule.Date });
                }
                else
                {
                    // The current accounting period comes from system parameters and the entry
                    // period from the entry date's year and month.
                    int currAcctingPrdNbr = commonRepo.GetSysParam(entities, "CurAcctPrdNbr"),
                         currAcctingYearNbr = commonRepo.GetSysParam(entities, "CurAcctPrdYear"),
                         entryPrdNbr = expenseEntry.EntryDate.Month,
                         entryPrdYearNbr = expenseEntry.EntryDate.Year;

                    //Validate the entry period
                    if (currAcctingYearNbr < entryPrdYearNbr || (currAcctingYearNbr == entryPrdYearNbr && currAcctingPrdNbr < entryPrdNbr))
                    {
                        // An entry after the current period is refused, for example with the
                        // current period at month 6 of a year, month 7 of that year fails here.
                        errorMessages.Add(new Error { ErrorCode = ErrorCodes.NoActivePeriods, ErrorMessage = "Entry period doesn't exist in any accounting period.", ErrorModule = ErrorModule.Account });
                    }
                    else if ((currAcctingYearNbr > entryPrdYearNbr || (currAcctingYearNbr == entryPrdYearNbr && currAcctingPrdNbr > entryPrdNbr)) && !loginUser.HasPermSubmitExpensePrior)
                    {
                        // An entry before the current period, for example month 5 when the current
                        // period is month 6, fails unless the user has HasPermSubmitExpensePrior.
                        errorMessages.Add(new Error { ErrorCode = ErrorCodes.NoActivePeriods, ErrorMessage = "Entries are not allowed in prior periods.", ErrorModule = ErrorModule.Account });
                    }
                    else
                    {
                        MiscOptions misc = MiscOptions.GetMiscOptions(entities);
                        // The locked-period check runs only for an entry in the current period, or
                        // in a prior period the user may submit to, and only when the firm's
                        // options disallow transactions in locked periods.
                        if (misc.DisallowTransInLockedPeriods)
                        {
                            // Looks for a locked accounting period matching the entry's month and
                            // year. SingleOrDefault throws if more than one row matches.
                            ActngPeriod actngPeriod = entities.ActngPeriods.Where(a => a.PrdNbr == entryPrdNbr && a.PrdYear == entryPrdYearNbr && a.PrdState == (int)Constants.ActngPrdState.Locked).SingleOrDefault();
                            if (actngPeriod != null)
                            {
                                errorMessages.Add(new Error { ErrorCode = ErrorCodes.NoActivePeriods, ErrorMessage = "Entries are not allowed in locked periods", ErrorModule = ErrorModule.Account });
                            }
                        }
                    }
                }

                //Validating the expense code field
                if (string.IsNullOrWhiteSpace(expenseEntry.ExpenseCode))
                {
                    // The expense code is required in the send path, although the plain save path
                    // accepts an entry without one.
                    errorMessages.Add(new Error { ErrorCode = ErrorCodes.EmptyInput, ErrorMessage = "Expense Code is required", ErrorModule = ErrorModule.ExpenseCode });
                }
                else
                {
                    // The code must exist in the code table; the rate schedule is not checked
                    // here.
                    ExpenseCode expCodeFromDB = entities.ExpenseCodes.Where(e => e.ExpCdCode == expenseEntry.ExpenseCode).FirstOrDefault();
                    if (expCodeFromDB == null)
                    {
                        errorMessages.Add(new Error { ErrorCode = ErrorCodes.NoActivePeriods, ErrorMessage = "Expense Code does not exist in the database", ErrorModule = ErrorModule.ExpenseCode });
                    }
                }

                int cliSysNbr = !string.IsNullOrWhiteSpace(expenseEntry.ContactID) ? Convert.ToInt32(expenseEntry.ContactID) : default(int);
                // ContactID missing, 0 or negative fails; Convert.ToInt32 throws on non-numeric
                // text.
                if (cliSysNbr <= 0)
                {
                    // The client checks stop here, so matter and task are not checked when there
                    // is no client.
                    errorMessages.Add(new Error { ErrorCode = ErrorCodes.EmptyInput, ErrorMessage = "Client or Matter should not be empty or null and should be valid data", ErrorModule = ErrorModule.Client });
                }
                else
                {
                    Client cliFromDB = entities.Clients
                    .Where(p => p.CliSysNbr == cliSysNbr).FirstOrDefault();

                    //Validating the client field
                    if (cliFromDB == null)
                    {
                        errorMessages.Add(new Error { ErrorCode = ErrorCodes.NoActivePeriods, ErrorMessage = "The client does not exist in the database", ErrorModule = ErrorModule.Client });
                    }
                    else
                    {
                        // Checked only after the client is found.
                        int matterID = !string.IsNullOrWhiteSpace(expenseEntry.MatterID) ? Convert.ToInt32(expenseEntry.MatterID) : default(int);

                        if (matterID <= 0)
                        {
                            errorMessages.Add(new Error { ErrorCode = ErrorCodes.EmptyInput, ErrorMessage = "Client or Matter should not be empty or null and should be valid data", ErrorModule = ErrorModule.Matter });
                        }
                        else
                        {
                            // The matter must belong to the client sent, not just exist.
                            Matter matFromDB = entities.Matters
                            .Where(p => p.MatCliNbr == cliSysNbr && p.MatSysNbr == matterID).FirstOrDefault();

                            //Validating the matter field
                            if (matFromDB == null)
                            {
                                errorMessages.Add(new Error { ErrorCode = ErrorCodes.NoActivePeriods, ErrorMessage = "The matter does not exist in the database", ErrorModule = ErrorModule.Client });
                            }
                            else
                            {
                                // A task code is required only when the matter's MatReqTaskCdOnExp
                                // is "Y".
                                if (matFromDB.MatReqTaskCdOnExp == "Y" && string.IsNullOrWhiteSpace(expenseEntry.TaskCodeId))
                                {
                                    errorMessages.Add(new Error { ErrorCode = ErrorCodes.EmptyInput, ErrorMessage = "Task Code is required", ErrorModule = ErrorModule.Task });
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The body-empty error uses the same NoActivePeriods code that the existence
                // checks above use.
                errorMessages.Add(new Error { ErrorCode = ErrorCodes.NoActivePeriods, ErrorMessage = "Request body should not be empty or null", ErrorModule = ErrorModule.Default });
            }
            return errorMessages;
        }
    }
}
