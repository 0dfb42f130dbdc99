/*
 * Answers a paged query for text codes from one firm's database. The JSON body of the request
 * gives the page number, page size, an optional search term and an optional filter. The query can
 * cover all codes, the signed-in user's recent codes or their favorite codes, and can be narrowed
 * by a substring match on code or description. Rows are sorted by code, cut to the requested page
 * and mapped to contract objects. An empty page comes back as a single placeholder item carrying
 * error data. Any exception is swallowed.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data.SqlClient;

using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;

using log4net;

using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// Holds no state: each call opens and disposes its own database context.
    /// </summary>
    public class TextCodeRepository
    {
        /// <summary>
        /// Returns the mapped codes for one page. On an exception it returns whatever codeList held
        /// at that point, which is the empty list if the failure came before a query finished.
        /// </summary>
        public async Task<List<Contracts.TextCode>> GetTextCodes(DJangoRequest request, User loginUser)
        {
            List<Contracts.TextCode> codeList = new List<Contracts.TextCode>();
            // Stays null unless the query and the placeholder step both complete, and that decides
            // which list is returned at the end.
            PagedResult<Contracts.TextCode> txtcodeResults = null;
            // The catch below has an empty body, so deserialization, connection and query failures
            // all end in a normal return.
            try
            {
                CodeRequest txtcodeRequest = JsonConvert.DeserializeObject<CodeRequest>(request.Body.MessageContent);
                // Page numbers of zero or below are treated as page 1, so skip is never negative
                // from the page side.
                txtcodeRequest.PageNumber = txtcodeRequest.PageNumber > 0 ? txtcodeRequest.PageNumber : 1;
                // Rows to pass over before the page starts; for example, page 3 with PageSize 20
                // gives (3 - 1) * 20 = 40.
                int skip = (txtcodeRequest.PageNumber - 1) * txtcodeRequest.PageSize;
                // The Entity Framework query is synchronous, so it runs on a thread-pool thread
                // and the caller awaits that work.
                await Task.Run(() =>
                {
                    // The connection string is chosen by the firm ID in the request header, so
                    // each firm is queried in its own database.
                    using (AlrodorEntities context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        // With a search term, a row matches when either its code or its
                        // description contains the term.
                        if (!string.IsNullOrEmpty(txtcodeRequest.SearchTerm))
                        {
                            switch (txtcodeRequest.Filter)
                            {
                                case "Recent":
                                    // Joins the recent-code table to the code table on the code
                                    // value, keeping only the login user's entries. A code appears
                                    // once for each matching recent entry.
                                    codeList = context.TextCodeMostRecents.Join(context.TextCodes, mr => mr.Code, tc => tc.TxtCdCode, (mr, tc) => new { mr = mr, tc = tc })
                                           .Where(h => h.mr.EmployeeID == loginUser.UserSysID && (h.tc.TxtCdCode.Contains(txtcodeRequest.SearchTerm) || h.tc.TxtCdDesc.Contains(txtcodeRequest.SearchTerm)))
                                           .OrderBy(h => h.tc.TxtCdCode)
                                           .Select(h => new Contracts.TextCode
                                           {
                                               TxtCodeID = h.tc.TxtCdCode,
                                               TxtCodeDesc = h.tc.TxtCdDesc,
                                               TxtCodeNarrative = h.tc.TxtCdText
                                           })
                                           .Skip(skip).Take(txtcodeRequest.PageSize).ToList();
                                    break;
                                case "Favorite":
                                    // Same as the recent branch, but the join uses the favorites
                                    // table for the login user.
                                    codeList = context.TextCodeFavorites.Join(context.TextCodes, f => f.Code, tc => tc.TxtCdCode, (f, tc) => new { f = f, tc = tc })
                                           .Where(h => h.f.EmployeeID == loginUser.UserSysID && (h.tc.TxtCdCode.Contains(txtcodeRequest.SearchTerm) || h.tc.TxtCdDesc.Contains(txtcodeRequest.SearchTerm)))
                                           .OrderBy(h => h.tc.TxtCdCode)
                                           .Select(h => new Contracts.TextCode
                                           {
                                               TxtCodeID = h.tc.TxtCdCode,
                                               TxtCodeDesc = h.tc.TxtCdDesc,
                                               TxtCodeNarrative = h.tc.TxtCdText
                                           })
                                           .Skip(skip).Take(txtcodeRequest.PageSize).ToList();
                                    break;
                                default:
                                    // Any other filter value, including "Offline" and null,
                                    // searches the whole code table.
                                    codeList = context.TextCodes.Where(tc => tc.TxtCdCode.Contains(txtcodeRequest.SearchTerm) || tc.TxtCdDesc.Contains(txtcodeRequest.SearchTerm))
                                   .OrderBy(tc => tc.TxtCdCode)
                                   .Select(tc => new Contracts.TextCode
                                   {
                                       TxtCodeID = tc.TxtCdCode,
                                       TxtCodeDesc = tc.TxtCdDesc,
                                       TxtCodeNarrative = tc.TxtCdText
                                   })
                                   .Skip(skip).Take(txtcodeRequest.PageSize).ToList();
                                    break;
                            }
                        }
                        else
                        {
                            // Without a search term, the filter alone decides which rows are read.
                            switch (txtcodeRequest.Filter)
                            {
                                case "Recent":
                                    codeList = context.TextCodeMostRecents.Join(context.TextCodes, mr => mr.Code, tc => tc.TxtCdCode, (mr, tc) => new { mr = mr, tc = tc })
                                           .Where(h => h.mr.EmployeeID == loginUser.UserSysID)
                                           .OrderBy(h => h.tc.TxtCdCode)
                                           .Select(h => new Contracts.TextCode
                                           {
                                               TxtCodeID = h.tc.TxtCdCode,
                                               TxtCodeDesc = h.tc.TxtCdDesc,
                                               TxtCodeNarrative = h.tc.TxtCdText
                                           })
                                           .Skip(skip).Take(txtcodeRequest.PageSize).ToList();
                                    break;
                                case "Favorite":
                                    codeList = context.TextCodeFavorites.Join(context.TextCodes, f => f.Code, tc => tc.TxtCdCode, (f, tc) => new { f = f, tc = tc })
                                           .Where(h => h.f.EmployeeID == loginUser.UserSysID)
                                           .OrderBy(h => h.tc.TxtCdCode)
                                           .Select(h => new Contracts.TextCode
                                           {
                                               TxtCodeID = h.tc.TxtCdCode,
                                               TxtCodeDesc = h.tc.TxtCdDesc,
                                               TxtCodeNarrative = h.tc.TxtCdText
                                           })
                                           .Skip(skip).Take(txtcodeRequest.PageSize).ToList();
                                    break;
                                case "Offline":
                                    // Reads every code and sets two flags for each one. IsFavorite
                                    // and IsMostRecent are true when the login user has a matching
                                    // row in that table.
                                    codeList = context.TextCodes.OrderBy(tc => tc.TxtCdCode)
                                        .Select(tc => new Contracts.TextCode
                                        {
                                            TxtCodeID = tc.TxtCdCode,
                                            TxtCodeDesc = tc.TxtCdDesc,
                                            TxtCodeNarrative = tc.TxtCdText,
                                            IsFavorite = tc.TextCodeFavorites.Where(tf => tf.EmployeeID == loginUser.UserSysID && tf.Code == tc.TxtCdCode).Any(),
                                            IsMostRecent = tc.TextCodeMostRecents.Where(tm => tm.EmployeeID == loginUser.UserSysID && tm.Code == tc.TxtCdCode).Any()
                                        })
                                        .Skip(skip).Take(txtcodeRequest.PageSize).ToList();
                                    break;
                                // Unknown or missing filters page through the whole code table
                                // without setting the flags.
                                default:
                                    // OrderBy must come before Skip, because LINQ to Entities only
                                    // supports Skip on sorted input.
                                    codeList = context.TextCodes.OrderBy(tc => tc.TxtCdCode)
                                   .Select(tc => new Contracts.TextCode
                                   {
                                       TxtCodeID = tc.TxtCdCode,
                                       TxtCodeDesc = tc.TxtCdDesc,
                                       TxtCodeNarrative = tc.TxtCdText
                                   })
                                   .Skip(skip).Take(txtcodeRequest.PageSize).ToList();
                                    break;
                            }
                        }

                        // An empty page, for example when PageSize is 0 or the page lies past the
                        // last row, becomes one item with no code data and only ErrorData set.
                        // Callers therefore get a one-item list rather than an empty one.
                        if (codeList.Count == 0)
                        {
                            Contracts.TextCode errorCode = new Contracts.TextCode()
                            {
                                ErrorData = new Error { ErrorCode = ErrorCodes.SecurityUserNotExists, ErrorMessage = "No results found" }
                            };
                            codeList.Add(errorCode);
                        }
                        // The count passed in is the size of this page, which includes a
                        // placeholder if one was added. It is not the total number of matching
                        // rows.
                        txtcodeResults = new PagedResult<Contracts.TextCode>(codeList, txtcodeRequest.PageNumber, txtcodeRequest.PageSize, codeList.Count);
                    }
                });
            }
            catch
            {
            }
            // Returns the wrapped page's data when it was built, and otherwise the local list.
            return txtcodeResults != null ? txtcodeResults.Data : codeList;
        }
    }
}
