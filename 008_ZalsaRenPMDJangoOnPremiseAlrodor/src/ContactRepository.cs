/*
 * Returns one page of a firm's clients as Contact items. The request body is read as a
 * ContactRequest and the page number is normalized. The query then runs on a worker thread: it
 * narrows the clients to the user's recent or favorite ones, applies the search term, sorts by
 * nickname and takes the page. Each item is flagged with whether the client is a favorite or
 * recent for this user, and an empty page becomes one error item.
 */
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class ContactRepository
    {
        OnPremiseLog auditLog = new OnPremiseLog();

        /// <summary>
        /// One page of the firm's clients by name: the login user's recent or favorite ones
        /// (filter "Recent", "Favorite") or all, those whose code or name holds the search term
        /// when one is given. An empty page becomes a single item carrying a NoRecordsFound error.
        /// </summary>
        public async Task<List<Contracts.Contact>> GetContacts(DJangoRequest request, User loginUser)
        {
            List<Contracts.Contact> contactList = null;
            ContactRequest contactRequest = JsonConvert.DeserializeObject<ContactRequest>(request.Body.MessageContent);
            // A page number of 0 or below becomes 1, so skip is never negative: page 3 with size
            // 25 gives skip 50. PageSize is not checked, and a size of 0 yields an empty page and
            // so the error item.
            contactRequest.PageNumber = (contactRequest.PageNumber > 0) ? contactRequest.PageNumber : 1;
            int skip = (contactRequest.PageNumber - 1) * contactRequest.PageSize;

            // contactList is assigned inside this lambda and read only after the await, so it
            // holds the result once the task completes; an exception in the lambda surfaces at the
            // await.
            await Task.Run(() =>
            {
                using (AlrodorEntities db = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                {
                    string filter = contactRequest.Filter;
                    string searchTerm = contactRequest.SearchTerm;
                    auditLog.Info($"Contact Filter:{filter}, Search Term:{searchTerm}", request);

                    // Kept as an IQueryable, so the optional filters below compose into one SQL
                    // query.
                    IQueryable<Client> clients = db.Clients;
                    // The filter is compared exactly and case-sensitively; any other value,
                    // including null, lists all clients.
                    if (filter == "Recent")
                    {
                        clients = clients.Where(c => c.ClientMostRecents.Any(cm => cm.EmployeeID == loginUser.UserSysID));
                    }
                    else if (filter == "Favorite")
                    {
                        clients = clients.Where(c => c.ClientFavorites.Any(cf => cf.EmployeeID == loginUser.UserSysID));
                    }

                    if (!string.IsNullOrEmpty(searchTerm))
                    {
                        // The term matches if it is found in either the code or the nickname.
                        clients = clients.Where(c => c.CliCode.Contains(searchTerm) || c.CliNickName.Contains(searchTerm));
                    }

                    // The OrderBy must come before Skip, because Entity Framework refuses to page
                    // an unordered query.
                    contactList = clients.OrderBy(c => c.CliNickName).Select(c => new Contracts.Contact
                    {
                        ContactID = c.CliSysNbr.ToString(),
                        ContactCode = c.CliCode,
                        ContactName = c.CliNickName,
                        IsFavorite = c.ClientFavorites.Any(cf => cf.EmployeeID == loginUser.UserSysID),
                        IsMostRecent = c.ClientMostRecents.Any(cm => cm.EmployeeID == loginUser.UserSysID)
                    }).Skip(skip).Take(contactRequest.PageSize).ToList();

                    if (contactList.Count == 0)
                    {
                        // Unlike the billing error item, this one sets only the code and the
                        // message.
                        contactList.Add(new Contracts.Contact { ErrorData = new Error { ErrorCode = ErrorCodes.NoRecordsFound, ErrorMessage = "No results found" } });
                    }
                    auditLog.Info($"Contact Count:{contactList.Count}", request);
                }
            });

            return contactList;
        }
    }
}
