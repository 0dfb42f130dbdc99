/*
 * Serves paged task code lookups. A JSON body from the request is parsed into paging, filter and
 * search settings. One Entity Framework query against the firm's database is then picked by
 * whether a search term is present and by the filter value. "Recent" and "Favorite" keep only
 * codes joined to the logged-in user's rows, "Offline" returns every code with per-user flags, and
 * other filters return all codes. An empty page is replaced by one item carrying a not-found
 * error, and any exception yields null.
 */
using ZalsaRen.PM.DJango.Contracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class CodeRepository
    {
        /// <summary>
        /// Shared by every call on this instance; each log line is tied to the incoming request.
        /// </summary>
        OnPremiseLog auditLog = new OnPremiseLog();

        /// <summary>
        /// Returns the page's items, or one error item when the page is empty. It returns null if
        /// parsing, the connection or a query throws, because the catch discards the exception and
        /// codeResults stays unset.
        /// </summary>
        public async Task<List<Contracts.TaskCode>> GetTaskCodes(DJangoRequest request, User loginUser)
        {
            List<Contracts.TaskCode> codeList = new List<Contracts.TaskCode>();
            // Assigned only inside the background work, so a failure before that point leaves it
            // null and produces a null return.
            PagedResult<Contracts.TaskCode> codeResults = null;
            try
            {
                CodeRequest codeRequest = JsonConvert.DeserializeObject<CodeRequest>(request.Body.MessageContent);
                // Page numbers of zero or below fall back to the first page, so skip is never
                // negative on that account; PageSize is used as sent.
                codeRequest.PageNumber = (codeRequest.PageNumber > 0) ? codeRequest.PageNumber : 1;
                // For example, page 3 with size 20 skips 40 rows and takes rows 41 to 60 in code
                // order, while page 0 becomes 1 and skips 0.
                int skip = (codeRequest.PageNumber - 1) * codeRequest.PageSize;

                // The database work is synchronous, so it runs on a thread pool thread and the
                // caller awaits its completion.
                await Task.Run(() =>
                {
                    // The connection string is chosen by the firm ID in the request header, and
                    // the context is disposed once the page is built.
                    using (AlrodorEntities db = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        string filter = codeRequest.Filter;
                        auditLog.Info($"Task Code Filter:{filter}, Search Term:{codeRequest.SearchTerm}", request);

                        // A search term takes priority over the filter; with one, "Offline"
                        // matches no case and falls to the general search over all codes.
                        if(!string.IsNullOrEmpty(codeRequest.SearchTerm))
                        {
                            switch (filter)
                            {
                                case "Recent":
                                    // Joins the user's recent entries to task codes on the code
                                    // value, then keeps rows whose code or description contains
                                    // the search term.
                                    codeList = db.TaskCodeMostRecents.Join
                                    (db.TaskCodes,
                                    m => m.Code, tc => tc.TaskCdCode,
                                    (m, tc) => new { m, tc })
                                    .Where(h => h.m.EmployeeID == loginUser.UserSysID && (h.tc.TaskCdCode.Contains(codeRequest.SearchTerm) || h.tc.TaskCdDesc.Contains(codeRequest.SearchTerm)))
                                    .OrderBy(h => h.tc.TaskCdCode).Select(h => new Contracts.TaskCode { TaskCodeID = h.tc.TaskCdCode, TaskCodeDesc = h.tc.TaskCdDesc }).Skip(skip).Take(codeRequest.PageSize).ToList();
                                    break;
                                case "Favorite":
                                    codeList = db.TaskCodeFavorites.Join
                                     (db.TaskCodes,
                                     m => m.Code, tc => tc.TaskCdCode,
                                     (m, tc) => new { m, tc })
                                     .Where(h => h.m.EmployeeID == loginUser.UserSysID && (h.tc.TaskCdCode.Contains(codeRequest.SearchTerm) || h.tc.TaskCdDesc.Contains(codeRequest.SearchTerm)))
                                     .OrderBy(h => h.tc.TaskCdCode).Select(h => new Contracts.TaskCode { TaskCodeID = h.tc.TaskCdCode, TaskCodeDesc = h.tc.TaskCdDesc }).Skip(skip).Take(codeRequest.PageSize).ToList();
                                    break;
                                default:
                                    // Ordering before Skip is required for paging in Entity
                                    // Framework and keeps the page order stable between requests.
                                    codeList = (db.TaskCodes).Where(m => m.TaskCdCode.Contains(codeRequest.SearchTerm) || m.TaskCdDesc.Contains(codeRequest.SearchTerm)).OrderBy(m => m.TaskCdCode).Select(m => new Contracts.TaskCode { TaskCodeID = m.TaskCdCode, TaskCodeDesc = m.TaskCdDesc }).Skip(skip).Take(codeRequest.PageSize).ToList();                                    
                                    break;
                            }
                        }
                        else if (filter == "Offline")
                        {
                            // Unlike the other branches, each code also carries whether the user
                            // has it as a favorite and as a recent entry, both computed within the
                            // same query.
                            codeList = (db.TaskCodes).OrderBy(m => m.TaskCdCode).
                                    Select(m => new Contracts.TaskCode
                                    {
                                        TaskCodeID = m.TaskCdCode,
                                        TaskCodeDesc = m.TaskCdDesc,
                                        IsFavorite = m.TaskCodeFavorites.Where(tf => tf.EmployeeID == loginUser.UserSysID && tf.Code == m.TaskCdCode).Any(),
                                        IsMostRecent = m.TaskCodeMostRecents.Where(tm => tm.EmployeeID == loginUser.UserSysID && tm.Code == m.TaskCdCode).Any(),                                        
                                    }).Skip(skip).Take(codeRequest.PageSize).ToList();
                        }
                        else
                        {
                            switch (filter)
                            {
                                case "Recent":
                                    codeList = db.TaskCodeMostRecents.Join
                                    (db.TaskCodes,
                                    m => m.Code, tc => tc.TaskCdCode,
                                    (m, tc) => new { m, tc })
                                    .Where(h => h.m.EmployeeID == loginUser.UserSysID)
                                    .OrderBy(h => h.tc.TaskCdCode).Select(h => new Contracts.TaskCode { TaskCodeID = h.tc.TaskCdCode, TaskCodeDesc = h.tc.TaskCdDesc }).Skip(skip).Take(codeRequest.PageSize).ToList();
                                    break;
                                case "Favorite":
                                    codeList = db.TaskCodeFavorites.Join
                                     (db.TaskCodes,
                                     m => m.Code, tc => tc.TaskCdCode,
                                     (m, tc) => new { m, tc })
                                     .Where(h => h.m.EmployeeID == loginUser.UserSysID)
                                     .OrderBy(h => h.tc.TaskCdCode).Select(h => new Contracts.TaskCode { TaskCodeID = h.tc.TaskCdCode, TaskCodeDesc = h.tc.TaskCdDesc }).Skip(skip).Take(codeRequest.PageSize).ToList();
                                    break;
                                default:
                                    // With no search term and no matching filter, this pages
                                    // through the whole task code table.
                                    codeList = (db.TaskCodes).OrderBy(m => m.TaskCdCode).Select(m => new Contracts.TaskCode { TaskCodeID = m.TaskCdCode, TaskCodeDesc = m.TaskCdDesc }).Skip(skip).Take(codeRequest.PageSize).ToList();
                                    break;
                            }
                        }

                        // A zero page size also lands here, since Take(0) returns nothing.
                        if (codeList.Count == 0)
                        {
                            // The placeholder carries only the error, so callers get a one-item
                            // list instead of an empty one.
                            Contracts.TaskCode code = new Contracts.TaskCode() { ErrorData = new Common.Error{ ErrorCode = Common.ErrorCodes.NotFound, ErrorMessage = "No results found" } };
                            codeList.Add(code);
                            auditLog.Info("Task Code Response: No records found", request);
                        }
                        else
                        {
                            auditLog.Info($"Task Code Count:{codeList.Count()}", request);
                        }
                        // The count passed is the number of items in this page's list, including
                        // the placeholder when nothing matched.
                        codeResults = new PagedResult<Contracts.TaskCode>(codeList, codeRequest.PageNumber, codeRequest.PageSize, codeList.Count);

                    }
                });

               
            }
            catch {                
            }

            // The null-conditional returns null when the work threw before codeResults was set.
            return codeResults?.Data;
        }
    }
}
