/*
 * Reads open matters and their clients from a firm's own SQL database and returns them as contract
 * Matter objects. Each method deserializes a MatterRequest from the JSON body and builds an Entity
 * Framework context from the firm's connection string. It runs its query inside Task.Run and keeps
 * only matters whose lock flag is "0" or "2" and whose status flag is "O" or "F". GetMatters
 * returns one page of a client's matters. GetMatterBillingAgreement returns a single matter by its
 * system number. Matter and client codes longer than the firm's configured sizes are cut down to
 * their rightmost characters.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using ZalsaRen.PM.DJango.Contracts;
using Newtonsoft.Json;
using ZalsaRen.PM.DJango.Common;
using System.Threading.Tasks;
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class MatterRepository
    {
        private OnPremiseLog auditLog = new OnPremiseLog();

        public MatterRepository()
        {
        }

        /// <summary>
        /// Returns one page of matters for the client in ContactID, or an empty list when nothing
        /// matches or the page lies past the end; every item gets AccessCode "1".
        /// </summary>
        public async Task<List<ZalsaRen.PM.DJango.Contracts.Matter>> GetMatters(DJangoRequest request, User loginUser)
        {
            var mattRequest = JsonConvert.DeserializeObject<MatterRequest>(request.Body.MessageContent);
            List<ZalsaRen.PM.DJango.Contracts.Matter> matterList = new List<ZalsaRen.PM.DJango.Contracts.Matter>();
            PagedResult<ZalsaRen.PM.DJango.Contracts.Matter> matterResults = null;
            try
            {
                // A page number of zero or less is treated as page 1. For example, page 3 with
                // PageSize 20 gives skip 40, so rows 41 to 60 in nickname order are returned;
                // PageSize 0 makes Take return no rows.
                mattRequest.PageNumber = mattRequest.PageNumber > 0 ? mattRequest.PageNumber : 1;
                int skip = (mattRequest.PageNumber - 1) * mattRequest.PageSize;
                // The firm's configured matter code length, used below to trim matter codes.
                int matCodeSize = CommonHelper.GetMatterCodeSize(request.Header.FirmID, out string matCodeDataType);
                await Task.Run(() =>
                {
                    using (AlrodorEntities dbContext = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {

                        string searchText = mattRequest.Filter;
                        // A null or empty Filter adds no text condition; otherwise the matter code
                        // or nickname must contain it. The orderby must come before Skip, because
                        // LINQ to Entities does not accept Skip on an unordered query.
                        var result = (from m in dbContext.Matters
                                      join c in dbContext.Clients
                                      on m.MatCliNbr equals c.CliSysNbr
                                      where ((m.MatLockFlag == "0" || m.MatLockFlag == "2") &&
                                      (m.MatStatusFlag == "O" || m.MatStatusFlag == "F") &&
                                      (string.IsNullOrEmpty(searchText) ? 1 == 1 : (m.MatCode.Contains(searchText) || m.MatNickName.Contains(searchText)))
                                      && c.CliSysNbr == mattRequest.ContactID
                                      )
                                      orderby m.MatNickName
                                      select new { m, c })
                                    .Skip(skip).Take(mattRequest.PageSize);

                        // Any runs its own database query; the foreach loops below run the paged
                        // query again to read the rows.
                        if (result.Any())
                        {
                            int clientCodeSize = CommonHelper.GetClientCodeSize(request.Header.FirmID);
                            //If Instance based subscription return items as is.
                            if (Constants.SubscriptionType.Instance == TenantHelper.GetFirmSubscriptionType(request.Header.FirmID))
                            {
                                foreach (var item in result)
                                {
                                    matterList.Add(new ZalsaRen.PM.DJango.Contracts.Matter { MatterId = item.m.MatSysNbr.ToString(), MatterName = item.m.MatNickName, MatterCode = item.m.MatCode, MatterBillingAgreement = item.m.MatBillAgreeCode, RelatedContactID = item.c.CliSysNbr.ToString(), RelatedContactCode = item.c.CliCode, RelatedContactName = item.c.CliNickName, AccessCode = "1" });

                                }
                            }
                            else
                            {
                                string matterCode = string.Empty;
                                string clientCode = string.Empty;
                                foreach (var item in result)
                                {
                                    matterCode = item.m.MatCode;
                                    clientCode = item.c.CliCode;

                                    // Keeps the rightmost characters: with matCodeSize 4,
                                    // "00012345" becomes "2345". Codes that are already short
                                    // enough are left as they are.
                                    if (matterCode.Length > matCodeSize)
                                        matterCode = matterCode.Substring(matterCode.Length - matCodeSize);

                                    if (clientCode.Length > clientCodeSize)
                                        clientCode = clientCode.Substring(clientCode.Length - clientCodeSize);

                                    matterList.Add(new ZalsaRen.PM.DJango.Contracts.Matter { MatterId = item.m.MatSysNbr.ToString(), MatterName = item.m.MatNickName, MatterCode = matterCode, MatterBillingAgreement = item.m.MatBillAgreeCode, RelatedContactID = item.c.CliSysNbr.ToString(), RelatedContactCode = clientCode, RelatedContactName = item.c.CliNickName, AccessCode = "1" });
                                }
                            }
                            // The count passed here is the number of rows on this page, not a
                            // total across pages.
                            matterResults = new PagedResult<ZalsaRen.PM.DJango.Contracts.Matter>(matterList, mattRequest.PageNumber, mattRequest.PageSize, matterList.Count);
                        }
                    }
                });
            }
            catch (Exception ex)
            { }
            // When a page was built, the list is taken from the PagedResult's Data; otherwise the
            // list is returned as it stands, which is empty when no rows matched.
            return matterResults != null ? matterResults.Data : matterList;
        }

        /// <summary>
        /// Looks up one matter by MatterID, joined to its client. If no open, unlocked matter has
        /// that number, it returns a Matter whose ErrorData carries ObjectNotFound. AccessCode is
        /// left unset here.
        /// </summary>
        public async Task<ZalsaRen.PM.DJango.Contracts.Matter> GetMatterBillingAgreement(DJangoRequest request, User loginUser)
        {
            var mattRequest = JsonConvert.DeserializeObject<MatterRequest>(request.Body.MessageContent);
            ZalsaRen.PM.DJango.Contracts.Matter mba = new ZalsaRen.PM.DJango.Contracts.Matter();

            try
            {
                await Task.Run(() =>
                {
                    using (AlrodorEntities dbContext = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {

                        string searchText = mattRequest.Filter;

                            // SingleOrDefault throws InvalidOperationException if more than one
                            // row matches. The catch below then absorbs it, and the method returns
                            // the empty Matter created before the try.
                            mba = (from m in dbContext.Matters
                                                        join c in dbContext.Clients
                                                          on m.MatCliNbr equals c.CliSysNbr
                                                        where ((m.MatLockFlag == "0" || m.MatLockFlag == "2") &&
                                                              (m.MatStatusFlag == "O" || m.MatStatusFlag == "F") &&
                                                              m.MatSysNbr == mattRequest.MatterID
                                                              )
                                                        orderby m.MatNickName
                                                        select new ZalsaRen.PM.DJango.Contracts.Matter()
                                                        {
                                                            MatterId = m.MatSysNbr.ToString(),
                                                            MatterName = m.MatNickName,
                                                            MatterCode = m.MatCode,
                                                            MatterBillingAgreement = m.MatBillAgreeCode,
                                                            RelatedContactID = c.CliSysNbr.ToString(),
                                                            RelatedContactCode = c.CliCode.ToString(),
                                                            RelatedContactName = c.CliNickName.ToString()
                                                        }).SingleOrDefault();
                        if (mba == null)
                        {
                            mba = new ZalsaRen.PM.DJango.Contracts.Matter
                            {
                                ErrorData = new ZalsaRen.PM.DJango.Common.Error()
                                {
                                    ErrorCode = ZalsaRen.PM.DJango.Common.ErrorCodes.ObjectNotFound,
                                    ErrorMessage = "No results found"
                                }
                            };
                        }
                        else
                        {
                            // Unlike GetMatters, trimming here applies whatever the firm's
                            // subscription type.
                            int matCodeSize = CommonHelper.GetMatterCodeSize(request.Header.FirmID);
                            int clientCodeSize = CommonHelper.GetClientCodeSize(request.Header.FirmID);
                            if (mba.MatterCode.Length > matCodeSize)
                                mba.MatterCode = mba.MatterCode.Substring(mba.MatterCode.Length - matCodeSize);

                            if (mba.RelatedContactCode.Length > clientCodeSize)
                                mba.RelatedContactCode = mba.RelatedContactCode.Substring(mba.RelatedContactCode.Length - clientCodeSize);
                        }

                    }

                });
            }
            catch (Exception ex)
            {
            }
            return mba;
        }
    }
}
