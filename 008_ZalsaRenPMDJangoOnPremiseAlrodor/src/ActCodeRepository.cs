/*
 * Reads one page of activity codes from a firm's database, chosen by a filter and optional search
 * text carried as JSON in the request body. GetActCodes deserializes the body, clamps the page
 * number and works out how many rows to skip. It then opens a context for the header's firm on a
 * thread-pool task and runs one of four query shapes. Each query orders by code before paging. An
 * empty page becomes a single placeholder entry carrying a not-found error, and any exception is
 * caught so that the list built so far is returned.
 */
using System.Collections.Generic;
using System.Linq;
using ZalsaRen.PM.DJango.Contracts;
using Newtonsoft.Json;
using ZalsaRen.PM.DJango.Common;
using System.Threading.Tasks;
using System;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// This is the Repository class having methods to read ActCode information
    /// </summary>
    public class ActCodeRepository
    {
        /// <summary>
        /// Holds no state; each call opens and disposes its own database context.
        /// </summary>
        public ActCodeRepository()
        {

        }

        /// <summary>
        /// Returns the page's items rather than the paged wrapper. The login user's UserSysID
        /// scopes the Recent and Favorite results, and the flags set in the unsearched Offline
        /// query.
        /// </summary>
        public async Task<List<ZalsaRen.PM.DJango.Contracts.ActivityCode>> GetActCodes(DJangoRequest request, User loginUser)
        {
            List<ZalsaRen.PM.DJango.Contracts.ActivityCode> codeList = new List<ZalsaRen.PM.DJango.Contracts.ActivityCode>();
            PagedResult<ZalsaRen.PM.DJango.Contracts.ActivityCode> actcodeResults = null;
            try
            {
                // If the body is not valid JSON, or deserializes to null, the exception lands in
                // the catch and the caller gets the initial empty list.
                CodeRequest actcodeRequest = JsonConvert.DeserializeObject<CodeRequest>(request.Body.MessageContent);
                // Zero or negative page numbers become 1, so the skip below is never negative; for
                // example, PageNumber 0 becomes 1 and gives skip 0.
                actcodeRequest.PageNumber = actcodeRequest.PageNumber > 0 ? actcodeRequest.PageNumber : 1;

                // For example, PageNumber 3 with PageSize 20 gives skip 40, so rows 41 to 60 come
                // back. PageSize is not checked, and a value of 0 yields an empty page and
                // therefore the placeholder.
                int skip = (actcodeRequest.PageNumber - 1) * actcodeRequest.PageSize;

                // The synchronous Entity Framework query runs on the thread pool. codeList and
                // actcodeResults are assigned inside the lambda and read after the await.
                await Task.Run(() =>
                {
                    // The connection string is chosen per firm from the header's FirmID, and the
                    // context is disposed when this block ends.
                    using (var ctx = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        // Filter values match exactly and case-sensitively; any other value,
                        // including null, falls to the default branch.
                        switch (actcodeRequest.Filter)
                        {
                            case "Recent":
                                // A null or empty SearchTerm means no text filter is applied;
                                // otherwise it matches as a substring of either the code or the
                                // description.
                                if (!string.IsNullOrEmpty(actcodeRequest.SearchTerm))
                                {
                                    // Inner-joins the user's recent entries to the code table on
                                    // the code value, so a code with several recent rows for this
                                    // user appears once per row. Ordering before Skip keeps pages
                                    // consistent, and LINQ to Entities requires an ordering for
                                    // Skip.
                                    codeList = ctx.ActivityCodeMostRecents.Join(ctx.ActivityCodes, m => m.Code, tc => tc.ActyCdCode,
                                    (m, tc) => new { m, tc }).Where(h => h.m.EmployeeID == loginUser.UserSysID &&
                                    (h.tc.ActyCdCode.Contains(actcodeRequest.SearchTerm) || h.tc.ActyCdDesc.Contains(actcodeRequest.SearchTerm))).OrderBy(h => h.tc.ActyCdCode).Select(m => new ZalsaRen.PM.DJango.Contracts.ActivityCode
                                    {
                                        ActCodeID = m.tc.ActyCdCode,
                                        ActCodeDesc = m.tc.ActyCdDesc
                                    }).Skip(skip).Take(actcodeRequest.PageSize).ToList();
                                }
                                else
                                {
                                    // Same join and ordering as the searched case, limited only by
                                    // the user's ID.
                                    codeList = ctx.ActivityCodeMostRecents.Join(ctx.ActivityCodes, m => m.Code, tc => tc.ActyCdCode,
                                  (m, tc) => new { m, tc }).Where(h => h.m.EmployeeID == loginUser.UserSysID).OrderBy(h => h.tc.ActyCdCode).Select(m => new ZalsaRen.PM.DJango.Contracts.ActivityCode
                                  {
                                      ActCodeID = m.tc.ActyCdCode,
                                      ActCodeDesc = m.tc.ActyCdDesc
                                  }).Skip(skip).Take(actcodeRequest.PageSize).ToList();
                                }
                                break;
                            case "Favorite":
                                if (!string.IsNullOrEmpty(actcodeRequest.SearchTerm))
                                {
                                    // Same shape as the Recent branch, but driven by the user's
                                    // favorites table.
                                    codeList = ctx.ActivityCodeFavorites.Join(ctx.ActivityCodes, m => m.Code, tc =>
                                     tc.ActyCdCode, (m, tc) => new { m, tc }).Where(h => h.m.EmployeeID == loginUser.UserSysID &&
                                     (h.tc.ActyCdCode.Contains(actcodeRequest.SearchTerm) || h.tc.ActyCdDesc.Contains(actcodeRequest.SearchTerm)))
                                     .OrderBy(h => h.tc.ActyCdCode).Select(m => new ZalsaRen.PM.DJango.Contracts.ActivityCode
                                     {
                                         ActCodeID = m.tc.ActyCdCode,
                                         ActCodeDesc = m.tc.ActyCdDesc
                                     }).Skip(skip).Take(actcodeRequest.PageSize).ToList();
                                }
                                else
                                {
                                    // Lists all of the user's favorites, joined to code details
                                    // and paged by code.
                                    codeList = ctx.ActivityCodeFavorites.Join(ctx.ActivityCodes, m => m.Code, tc => tc.ActyCdCode,
                                      (m, tc) => new { m, tc })
                                     .Where(h => h.m.EmployeeID == loginUser.UserSysID).OrderBy(h => h.tc.ActyCdCode)
                                     .Select(m => new ZalsaRen.PM.DJango.Contracts.ActivityCode
                                     {
                                         ActCodeID = m.tc.ActyCdCode,
                                         ActCodeDesc = m.tc.ActyCdDesc
                                     }).Skip(skip).Take(actcodeRequest.PageSize).ToList();
                                }
                                break;
                            // Offline reads the whole code table, with no per-user join.
                            case "Offline":
                                if (!string.IsNullOrEmpty(actcodeRequest.SearchTerm))
                                {
                                    codeList = ctx.ActivityCodes
                                      .Where(m => m.ActyCdCode.Contains(actcodeRequest.SearchTerm) || m.ActyCdDesc.Contains(actcodeRequest.SearchTerm))
                                      .OrderBy(m => m.ActyCdCode)
                                      .Select(m => new ZalsaRen.PM.DJango.Contracts.ActivityCode
                                      {
                                          ActCodeID = m.ActyCdCode,
                                          ActCodeDesc = m.ActyCdDesc
                                      }).Skip(skip).Take(actcodeRequest.PageSize).ToList();
                                }
                                else
                                {
                                    // This unsearched Offline query is the only one that fills
                                    // IsFavorite and IsMostRecent, using the code's navigation
                                    // collections filtered to this user. Every other branch leaves
                                    // those flags at their defaults.
                                    codeList = ctx.ActivityCodes
                                       .OrderBy(m => m.ActyCdCode)
                                       .Select(m => new ZalsaRen.PM.DJango.Contracts.ActivityCode
                                       {
                                           ActCodeID = m.ActyCdCode,
                                           ActCodeDesc = m.ActyCdDesc,
                                           IsFavorite = m.ActivityCodeFavorites.Any(af => af.EmployeeID == loginUser.UserSysID && af.Code == m.ActyCdCode),
                                           IsMostRecent = m.ActivityCodeMostRecents.Any(am => am.EmployeeID == loginUser.UserSysID && am.Code == m.ActyCdCode)
                                       }).Skip(skip).Take(actcodeRequest.PageSize).ToList();
                                }
                                break;
                            // The default branch matches Offline except that it never sets the
                            // favorite or recent flags.
                            default:
                                if (!string.IsNullOrEmpty(actcodeRequest.SearchTerm))
                                {
                                    codeList = ctx.ActivityCodes
                                      .Where(m => m.ActyCdCode.Contains(actcodeRequest.SearchTerm) || m.ActyCdDesc.Contains(actcodeRequest.SearchTerm))
                                      .OrderBy(m => m.ActyCdCode)
                                      .Select(m => new ZalsaRen.PM.DJango.Contracts.ActivityCode
                                      {
                                          ActCodeID = m.ActyCdCode,
                                          ActCodeDesc = m.ActyCdDesc
                                      }).Skip(skip).Take(actcodeRequest.PageSize).ToList();
                                }
                                else
                                {
                                    codeList = ctx.ActivityCodes
                                      .OrderBy(m => m.ActyCdCode)
                                      .Select(m => new ZalsaRen.PM.DJango.Contracts.ActivityCode
                                      {
                                          ActCodeID = m.ActyCdCode,
                                          ActCodeDesc = m.ActyCdDesc
                                      }).Skip(skip).Take(actcodeRequest.PageSize).ToList();

                                }
                                break;
                        }

                        // An empty page is replaced by one item holding only ErrorData, so callers
                        // see a count of 1 and must check ErrorData to tell "no results" apart
                        // from a real code.
                        if (codeList.Count == 0)
                        {
                            ZalsaRen.PM.DJango.Contracts.ActivityCode actCode = new ZalsaRen.PM.DJango.Contracts.ActivityCode();
                            actCode.ErrorData = new Error { ErrorCode = ErrorCodes.RecordsNotFound, ErrorMessage = "No results found" };
                            codeList.Add(actCode);
                        }

                        // The count passed in is the number of items on this page, which is 1 for
                        // the placeholder, not a count of all matching rows.
                        actcodeResults = new PagedResult<ZalsaRen.PM.DJango.Contracts.ActivityCode>(codeList, actcodeRequest.PageNumber, actcodeRequest.PageSize, codeList.Count);
                    }
                });
            }
            catch (Exception)
            {

            }
            // Returns the wrapper's Data when the query completed. Otherwise it returns codeList,
            // which is the empty initial list when the failure came before any query result.
            return actcodeResults != null ? actcodeResults.Data : codeList;
        }
    }
}
