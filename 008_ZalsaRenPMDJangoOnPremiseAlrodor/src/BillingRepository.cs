/*
 * Reads, saves, deletes and recalls time entries in a firm's database. Four of the five public
 * methods deserialize the request body with Json.NET, open an entity context built from the firm's
 * connection string, and do their database work inside Task.Run. Saving runs ValidateBillingEntry
 * only when the IsSendToAlrodor header flag is set. It then calls SetFieldValues, which resolves
 * the client and matter and works out hours, rate, amount, billable flag and budget phase into
 * instance fields. Those fields feed either one TimeEntry row or the SaveTimeBatch path, which
 * adds or extends a batch and adds a batch detail, a document tree node, system parameters and an
 * approval row. Save, delete and recall each wrap their writes in one database transaction that is
 * committed in a finally block.
 */
using ZalsaRen.PM.DJango.Common;
using static ZalsaRen.PM.DJango.Common.Constants;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.Security;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using System.Drawing;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
   public partial class BillingRepository 
    {
        /// <summary>
        /// The pairs _hoursSource/_hoursToBill, _rateSource/_rate and _amountSource/_amount hold a
        /// value and the code of the step that produced it. SetFieldValues keeps a pair only if its
        /// source already holds "U"; any other source is cleared together with its value before the
        /// pricing steps run.
        /// </summary>
        private string _hoursSource;
        private decimal? _hoursToBill;
        /// <summary>
        /// Set from the entry's Duration at the start of SaveBillingEntries, before SetFieldValues
        /// reads it. It is the fallback for hours to bill and the hours written to TimeEntry, batch
        /// and batch detail rows.
        /// </summary>
        private decimal? _actualHoursWork;
        private string _rateSource;
        private decimal? _rate;
        private string _amountSource;
        private decimal? _amount;
        /// <summary>
        /// Standard rate multiplied by hours to bill. It only replaces _amount when the resolved
        /// rate is exactly 0.
        /// </summary>
        private decimal? _amountAtStandardRate;
        /// <summary>
        /// Working billable flag inside SetFieldValues. Pricing steps compare it with "N" to force
        /// a zero amount, while _defaultBillableFlag is the value actually stored on the saved
        /// rows.
        /// </summary>
        private string _billableFlag;
        /// <summary>
        /// Reset to 0 by SetFieldValues and taken from the matter only when the matter's budget
        /// option is "1". It is narrowed to short when rows are built.
        /// </summary>
        private int _budgetPhase;
        /// <summary>
        /// Starts as the firm's StandardRateFee and is then replaced by the matter's fee schedule
        /// when a matter is found. Rows fall back to "STDR" when it is still null.
        /// </summary>
        private string _feeScheduleCode;
        /// <summary>
        /// Client number taken from the matter when one is found, otherwise from the looked-up
        /// client, otherwise null. The client most-recent list is only updated when it is positive.
        /// </summary>
        private int? _clientSysNbr;
        private string _defaultBillableFlag;
        /// <summary>
        /// Reset to Validation at each SetFieldValues call. SaveBillingEntries treats
        /// BillingConflict as a reason to stop before writing, and DifferentMBA, SameMBA and
        /// WarningPopUp as notices returned after the entry is saved.
        /// </summary>
        ErrorCodes _errorCode;
        /// <summary>
        /// Matter's billing agreement code, filled only when it differs from the one the app sent.
        /// It is returned to the caller as MatterBillingAgreement.
        /// </summary>
        private string _defaultMBA;
        /// <summary>
        /// BillableTime setting from FieldAccessSettings. The values "Hidden" and "Disabled" switch
        /// on the billing agreement comparison in SetFieldValues.
        /// </summary>
        private string _billableTime;

        /// <summary>
        /// log4net logger named "ServiceErrorLog", used in catch blocks together with the request's
        /// email and firm id.
        /// </summary>
        ILog errorLog = LogManager.GetLogger("ServiceErrorLog");
        /// <summary>
        /// Per-request audit trail. Info calls take the request so each line can be tied to the
        /// caller.
        /// </summary>
        OnPremiseLog auditLog = new OnPremiseLog();


        public BillingRepository() { }

        /// <summary>
        /// Get Billings
        /// </summary>
        /// <param name="request"></param>
        /// <param name="loginUser"></param>
        /// <returns></returns>
        public async Task<List<Billing>> GetEntityBillings(DJangoRequest request, User loginUser)
        {
            List<Billing> billingEntryList = new List<Billing>();
            PagedResult<Billing> billingResults = null;

            try
            {
                // The page number, page size and date range all come from the JSON message body.
                // Json.NET leaves any property missing from the JSON at its default value.
                BillingRequest billingRequest = JsonConvert.DeserializeObject<BillingRequest>(request.Body.MessageContent);

                // Page numbers of 0 or below become 1, so skip never goes negative. For example,
                // page 3 with a page size of 20 gives skip (3 - 1) * 20 = 40, and page 0 gives
                // skip 0.
                billingRequest.PageNumber  = billingRequest.PageNumber > 0 ? billingRequest.PageNumber : 1;
                int skip = ( (int) billingRequest.PageNumber - 1) * (int) billingRequest.PageSize;

                // A FromDate left at its default of 0001-01-01 means none was sent. It is then set
                // to yesterday, so the default window runs from yesterday to tomorrow.
                if (DateTime.Compare(billingRequest.FromDate, new DateTime(0001, 01, 01, 0, 0, 0))  == 0 || billingRequest.FromDate == null)
                {
                    billingRequest.FromDate = DateTime.Today.AddDays(-1);
                }

                // A missing ToDate becomes tomorrow, so entries dated today fall inside the
                // default window.
                if (DateTime.Compare(billingRequest.ToDate, new DateTime(0001, 01, 01, 0, 0, 0))  == 0 || billingRequest.ToDate == null)
                {
                    billingRequest.ToDate = DateTime.Today.AddDays(1);
                }

                // Logs the page number, skip and effective date range before the query runs, which
                // helps trace empty pages.
                auditLog.Info($"Billing Request P.No:{billingRequest.PageNumber}, Skip:{skip}, FromDate:{billingRequest.FromDate}, ToDate:{billingRequest.ToDate}", request);
               
                await Task.Run(() =>
                {
                    // The context is created per call from the connection string for the request's
                    // firm id and is disposed when the query finishes.
                    using (AlrodorEntities alrodorEntity = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        // Transaction and employee options are read from the same context and
                        // passed on, so the query sees the firm's current settings.
                        TransactionOptions transactionOptions = TransactionOptions.GetTransactionOptions(alrodorEntity);
                        EmpOption empOption = EmpOption.GetEmpOption(alrodorEntity);

                        CommonRepository comRepository = new CommonRepository();
                        int loginid = Convert.ToInt32(loginUser.UserSysID);

                        // The paged result is captured in the outer variable because the lambda
                        // cannot return it directly through Task.Run.
                        billingResults = GetBillingEntriesFromAlrodor(request, loginUser, alrodorEntity, billingRequest, skip, transactionOptions, empOption);
                    }
                });
            }
            catch (Exception billingGetException)
            {
               
                throw billingGetException;
            }

            // Only the Data list of the paged result is returned, so paging totals are not passed
            // back to the caller.
            return billingResults.Data;
        }

        /// <summary>
        /// Save Billing entries
        /// </summary>
        /// <param name="request"></param>
        /// <param name="loginUser"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> SaveBillingEntries(DJangoRequest request, User loginUser)
        {
            DJangoResponse response = new DJangoResponse();

            try
            {
                // Json.NET turns the message body into a Billing entry. Its MatterID, ContactID,
                // codes and flags drive every step below.
                Billing billingEntry = JsonConvert.DeserializeObject<Billing>(request.Body.MessageContent);
                
                // This should be in sync with Timekeeper hours calc                
                _actualHoursWork = Convert.ToDecimal(billingEntry.Duration);

                // All database work runs on a thread-pool thread inside one context and one
                // transaction.
                await Task.Run(() =>
                {
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        int loginID = Convert.ToInt32(loginUser.UserSysID);
                        CommonRepository comRepository = new CommonRepository();
                        // Every SaveChanges and ExecuteSqlCommand issued through this context on
                        // the save path runs inside this transaction. The commit in the finally
                        // block is what makes those writes permanent.
                        using (var transaction = entities.Database.BeginTransaction())
                        {
                            try
                            {
                                // Task and activity code usage, and the standard rate fee
                                // schedule, come from these options.
                                TransactionOptions transactionOptions = TransactionOptions.GetTransactionOptions(entities);

                                // Only entries sent straight to batches are checked for permission
                                // and validated. A plain save goes directly to field resolution.
                                if (request.Header.IsSendToAlrodor)
                                {
                                    // The header permission is checked before the user permission,
                                    // so at most one permission error is reported.
                                    if (!request.Header.HasSendToAlrodorPerm)
                                    {
                                        response.ErrorData = new Error() { ErrorCode = ErrorCodes.Validation, ErrorMessage = "Permission denied for Send to Alrodor. Please contact administrator.", ErrorModule = ErrorModule.Time };

                                    }
                                    else if (!loginUser.HasPermSendTimeToAlrodor)
                                    {
                                        response.ErrorData = new Error() { ErrorCode = ErrorCodes.Validation, ErrorMessage = "Permission denied for sending bill directly to Alrodor", ErrorModule = ErrorModule.Time };
                                    }
                                    else
                                    {
                                        // ValidateBillingEntry returns every problem it finds
                                        // rather than stopping at the first. Any error at all
                                        // blocks the save with a BillingConflict error whose
                                        // details are in ErrorMessages.
                                        response.ErrorMessages = ValidateBillingEntry(entities, billingEntry, loginUser, comRepository);

                                        if (response.ErrorMessages.Count > 0)
                                        {
                                            response.ErrorData = new Error() { ErrorCode = ErrorCodes.BillingConflict, ErrorMessage = "Validation Failed. Please provide the required/valid data", ErrorModule = ErrorModule.Dev };
                                        }
                                    }
                                }

                                // A null ErrorData at this point means the permission and
                                // validation checks passed, or were skipped for a non-send save.
                                if (response.ErrorData == null)
                                {
                                    // Getting Matter sys number as master matter check
                                    int matterID = Convert.ToInt32(billingEntry.MatterID);

                                    // FieldAccessSettings supplies the BillableTime setting that
                                    // SetFieldValues uses to choose how the billable flag is set.
                                    FieldAccessSettings fieldAccessSettings = new FieldAccessSettings(loginUser, request.Header.FirmID);
                                    // SetFieldValues writes its results into the instance fields
                                    // and _errorCode. Every later step reads those fields, so it
                                    // has to run before any row is built.
                                    SetFieldValues(entities, matterID, loginID, request, billingEntry, fieldAccessSettings, transactionOptions);

                                    // A client or matter mismatch stops the save here. No time
                                    // entry, batch or most-recent row is written.
                                    if (_errorCode == ErrorCodes.BillingConflict)
                                    {
                                        response.ErrorData = new Error() { ErrorCode = _errorCode, ErrorMessage = "Failed to create billing due to Client or Matter mismatch", ErrorModule = ErrorModule.Billing };
                                    }
                                    else
                                    {
                                        // not To Alrodor , add to TimeEntry table
                                        if (!(request.Header.IsSendToAlrodor))
                                        {
                                            // A matter id of 0 or below is stored as a null
                                            // matter. The period fields are taken from the entry
                                            // date's year and month, and the creation and modified
                                            // stamps reuse the entry date rather than the current
                                            // time.
                                            TimeEntry timeEntry = new TimeEntry()
                                            {
                                                MatterSysNbr = matterID > 0 ? (int?)matterID : null,// matter number -1 for non matter type of entries,
                                                ClientSysNbr = _clientSysNbr,
                                                TimekeeperSysNbr = loginID,
                                                BudgetPhase = Convert.ToInt16(_budgetPhase),
                                                EntryDate = billingEntry.EntryDate.Date,
                                                StartTime = billingEntry.EntryDate,
                                                PeriodYear = (short)billingEntry.EntryDate.Year,
                                                PeriodNumber = (short)billingEntry.EntryDate.Month,
                                                FeeScheduleCode = _feeScheduleCode ?? "STDR",
                                                BillableFlag = _defaultBillableFlag,
                                                ActualHoursWork = _actualHoursWork ?? decimal.Zero,
                                                HoursSource = _hoursSource, //user ented time hours source
                                                HoursToBill = _actualHoursWork ?? decimal.Zero,
                                                RateSource = _rateSource ?? String.Empty,
                                                Rate = _rate,
                                                AmountSource = _amountSource ?? String.Empty,
                                                Amount = _amount ?? decimal.Zero,
                                                Narrative = ExpandNarrativeText(entities, billingEntry.TaskCodeId, billingEntry.ActivityCodeId, billingEntry.Explanation) ?? string.Empty,
                                                CreatorSysNbr = loginID,
                                                OwnerSysNbr = loginID,
                                                LastModifiedUserSysNbr = loginID,
                                                LastModifiedApplicationSysNbr = 4,
                                                ApplicationSysNbr = 4,
                                                EntryState = (byte)EntryStateFlag.EntrySave,
                                                EntryStatus = billingEntry.EntryStatus,
                                                EntrySource = "AlrodorGo",
                                                CreationDate = billingEntry.EntryDate.Date,
                                                CreationTime = billingEntry.EntryDate,
                                                LastModifiedDate = billingEntry.EntryDate.Date,
                                                LastModifiedTime = billingEntry.EntryDate,
                                                Code1 = billingEntry.Code1,
                                                Code2 = billingEntry.Code2,
                                                Code3 = billingEntry.Code3
                                            };

                                            // The task and activity codes are copied onto the row
                                            // only when the firm's transaction options enable
                                            // them. The narrative, however, uses the codes either
                                            // way.
                                            if (transactionOptions.UseTaskCode)
                                            {
                                                timeEntry.TaskCode = billingEntry.TaskCodeId;
                                            }
                                            if (transactionOptions.UseActivityCode)
                                            {
                                                timeEntry.ActivityCode = billingEntry.ActivityCodeId;
                                            }

                                            // AddTimeEntry calls SaveChanges at once, so the row
                                            // is written inside the open transaction before the
                                            // most-recent lists are updated.
                                            AddTimeEntry(entities, timeEntry);

                                            auditLog.Info("Time entry saved successfully", request);
                                        }
                                        else
                                        {
                                            // Send mode writes to batch tables instead of adding a
                                            // new TimeEntry row. SaveTimeBatch reads the same
                                            // instance fields that SetFieldValues filled.
                                            SaveTimeBatch(entities, billingEntry, comRepository, loginUser, request);
                                        }

                                        // Each most-recent list is keyed by value and employee. An
                                        // existing row is looked up first so that a second use of
                                        // the same client does not add a duplicate;
                                        // SingleOrDefault expects at most one such row.
                                        if (_clientSysNbr.HasValue && _clientSysNbr.Value > 0)
                                        {
                                            var clientMostRecent = entities.ClientMostRecents.Where(c => c.SystemNumber == this._clientSysNbr && c.EmployeeID == loginID).SingleOrDefault();
                                            if (clientMostRecent == null)
                                            {
                                                clientMostRecent = new ClientMostRecent
                                                {
                                                    ListPosition = 0,
                                                    SystemNumber = _clientSysNbr.HasValue ? _clientSysNbr.Value : 0,
                                                    EmployeeID = loginID
                                                };
                                            }
                                            // The row is passed on whether it is new, with
                                            // ListPosition 0, or already stored.
                                            comRepository.AddClientMostRecents(entities, clientMostRecent);
                                            auditLog.Info("Client most recents added successfully", request);
                                        }

                                        // Only real matters, with a positive id, are recorded.
                                        // Non-matter entries skip the matter list.
                                        if (matterID > 0)
                                        {
                                            var matterMostRecent = entities.MatterMostRecents.Where(c => c.SystemNumber == matterID && c.EmployeeID == loginID).SingleOrDefault();
                                            if (matterMostRecent == null)
                                            {
                                                matterMostRecent = new MatterMostRecent
                                                {
                                                    ListPosition = 0,
                                                    SystemNumber = matterID,
                                                    EmployeeID = loginID
                                                };
                                            }
                                            comRepository.AddMatterMostRecents(entities, matterMostRecent);
                                            auditLog.Info("Matter most recents added successfully", request);
                                        }
                                        // A blank or whitespace task code skips the task code
                                        // list. The activity code list below follows the same
                                        // rule.
                                        if (!String.IsNullOrWhiteSpace(billingEntry.TaskCodeId))
                                        {
                                            var taskCodeMostRecent = entities.TaskCodeMostRecents.Where(c => c.Code == billingEntry.TaskCodeId && c.EmployeeID == loginID).SingleOrDefault();
                                            if (taskCodeMostRecent == null)
                                            {
                                                taskCodeMostRecent = new TaskCodeMostRecent
                                                {
                                                    ListPosition = 0,
                                                    Code = billingEntry.TaskCodeId,
                                                    EmployeeID = loginID
                                                };
                                            }
                                            comRepository.AddTaskCodeMostRecents(entities, taskCodeMostRecent);
                                            auditLog.Info("Taskcode most recents added successfully", request);
                                        }

                                        if (!String.IsNullOrWhiteSpace(billingEntry.ActivityCodeId))
                                        {
                                            var activityCodeMostRecent = entities.ActivityCodeMostRecents.Where(c => c.Code == billingEntry.ActivityCodeId && c.EmployeeID == loginID).SingleOrDefault();
                                            if (activityCodeMostRecent == null)
                                            {
                                                activityCodeMostRecent = new ActivityCodeMostRecent
                                                {
                                                    ListPosition = 0,
                                                    Code = billingEntry.ActivityCodeId,
                                                    EmployeeID = loginID
                                                };
                                            }

                                            // AddActivityCodeMostRecents adds a row whose Id is 0.
                                            // For a stored row it clears Timestamp, so SaveChanges
                                            // writes that change.
                                            AddActivityCodeMostRecents(entities, activityCodeMostRecent);
                                            auditLog.Info("Activitycode most recents added successfully", request);
                                        }

                                        // These codes do not block the save. They are returned
                                        // together with the saved entry so the app can show the
                                        // billing agreement or warning message.
                                        if (_errorCode == ErrorCodes.DifferentMBA || _errorCode == ErrorCodes.SameMBA || _errorCode == ErrorCodes.WarningPopUp)
                                        {
                                            response.ErrorData = new Error() { ErrorCode = _errorCode };
                                            // Only a differing agreement sends back the matter's
                                            // own agreement code.
                                            if (_errorCode == ErrorCodes.DifferentMBA)
                                            {
                                                response.MatterBillingAgreement = _defaultMBA;
                                            }

                                            response.BillableTime = _billableTime;
                                        }
                                    }
                                }                              
                            }
                            catch (Exception ex)
                            {
                                // The transaction is rolled back and the error is logged with the
                                // caller's email and firm id, then rethrown to the outer catch.
                                transaction.Rollback();
                                errorLog.Error($"Save Billing Entries: {ex.Message}{ex.InnerException}, Email:{request.Header.Email}, FirmID: {request.Header.FirmID}");
                                throw ex;
                            }
                            finally
                            {
                                // Sysid is set to "True" in the finally block, so it is set on
                                // every path that reaches it, including ones that return
                                // ErrorData.
                                response.Sysid = "True";
                                transaction.Commit();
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
        /// Delete time entry
        /// </summary>
        /// <param name="request"></param>
        /// <param name="loginUser"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> DeleteTimeEntry(DJangoRequest request, User loginUser)
        {
            DJangoResponse response = new DJangoResponse();

            try
            {
                Billing billingEntry = JsonConvert.DeserializeObject<Billing>(request.Body.MessageContent);

                await Task.Run(() =>
                {
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        int loginid = Convert.ToInt32(loginUser.UserSysID);
                        using (var transaction = entities.Database.BeginTransaction())
                        {
                            try
                            {
                                // BillingID carries the TimeEntry EntryID. Convert.ToInt32 turns
                                // it into the key used in both the lookup and the delete.
                                int entryID = Convert.ToInt32(billingEntry.BillingID);

                                // Matching on both entry id and timekeeper means a user can only
                                // delete entries they own; another user's entry behaves as if it
                                // were not found.
                                var timeEntry = entities.TimeEntries.Where(te => te.EntryID == entryID && te.TimekeeperSysNbr == loginid).SingleOrDefault();

                                if (timeEntry != null)
                                {
                                    // The delete is a raw SQL statement with the same two
                                    // conditions as the lookup. It does not go through the tracked
                                    // entity that was just loaded.
                                    RemoveTimeEntry(entities, entryID, loginid);

                                    auditLog.Info("Time entry removed successfully", request);
                                }
                                else
                                {
                                    // A missing or foreign entry is reported as a validation error
                                    // rather than an exception, so the transaction still commits
                                    // with no changes.
                                    response.ErrorData = new Error()
                                    {
                                        ErrorCode = ErrorCodes.Validation,
                                        ErrorMessage = "Unable to delete the billing, the entry may be deleted.",
                                        ErrorModule = ErrorModule.Time
                                    };

                                    auditLog.Info($"Failed to remove time entry. Billing not found {entryID}", request);

                                }
                            }
                            catch (Exception ex)
                            {
                                transaction.Rollback();
                                errorLog.Error($"Remove Time Entry: {ex.Message}{ex.InnerException}, Email:{request.Header.Email}, FirmID: {request.Header.FirmID}");
                                throw ex;
                            }
                            finally
                            {
                                response.Sysid = "True";
                                transaction.Commit();
                            }
                        }
                    }

                });
            }
            catch (Exception billingRemoveException)
            {
                throw billingRemoveException;
            }

            return response;
        }

        /// <summary>
        /// Recall Time entry
        /// </summary>
        /// <param name="request"></param>
        /// <param name="loginUser"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> RecallTimeEntry(DJangoRequest request, User loginUser)
        {
            DJangoResponse response = new DJangoResponse();

            try
            {
                Billing billingEntry = JsonConvert.DeserializeObject<Billing>(request.Body.MessageContent);

                await Task.Run(() =>
                {
                    using (AlrodorEntities entities = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                    {
                        int loginID = Convert.ToInt32(loginUser.UserSysID);
                        using (var transaction = entities.Database.BeginTransaction())
                        {
                            try
                            {
                                // BillingID is used as the TimeEntry EntryID here, the same way as
                                // in delete.
                                int entryID = Convert.ToInt32(billingEntry.BillingID);

                                var timeEntry = entities.TimeEntries
                                    .Where(te => te.EntryID == entryID && te.TimekeeperSysNbr == loginID)
                                    .SingleOrDefault();

                                if (timeEntry != null)
                                {
                                    // Status 0 is the value a recall sets, so an entry already at
                                    // 0 is refused instead of being recalled twice.
                                    if (timeEntry.EntryStatus != 0)
                                    {
                                        // The batch clean-up runs before the status change. Its
                                        // result says whether a batch link was removed and so
                                        // whether a fresh approval row is needed.
                                        bool isNewApprovalEntryRequire = RecallTimeEntry(entities, request, entryID, loginID);

                                        // update time entry
                                        timeEntry.EntryStatus = 0;
                                        // The entity is marked Modified and saved at once, so the
                                        // new status is written inside the transaction before the
                                        // approval row is added.
                                        entities.Entry(timeEntry).State = EntityState.Modified;
                                        entities.SaveChanges();

                                        auditLog.Info("Time entry recalled successfully", request);

                                        // The approval row records status "0" with the user as
                                        // employee and as initial and final owner, matching the
                                        // status just written.
                                        if (isNewApprovalEntryRequire)
                                        {
                                            // add a new e appr record corres to status 0
                                            TimeEntryApproval timeEntryApproval = new TimeEntryApproval
                                            {
                                                AttachmentID = 0,
                                                EmployeeID = loginID,
                                                EntryID = entryID,
                                                EntryStatus = "0",
                                                FinalOwnerID = loginID,
                                                InitialOwnerID = loginID,
                                                StatusDate = DateTime.Now
                                            };
                                            AddTimeEntryApproval(entities, timeEntryApproval);
                                            auditLog.Info("Time entry approval saved successfully", request);
                                        }
                                    }
                                    else
                                    {
                                        response.ErrorData = new Error()
                                        {
                                            ErrorCode = ErrorCodes.Validation,
                                            ErrorMessage = "Time Entry is recalled already. Cannot be recalled again.",
                                            ErrorModule = ErrorModule.Time
                                        };

                                        auditLog.Info($"Failed to recall time entry. Time Entry was already recalled {entryID}", request);

                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                transaction.Rollback();
                                errorLog.Error($"Recall Time Entry: {ex.Message}{ex.InnerException}, Email:{request.Header.Email}, FirmID: {request.Header.FirmID}");
                                throw ex;
                            }
                            finally
                            {
                                response.Sysid = "True";
                                transaction.Commit();
                            }
                        }
                    }

                });
            }
            catch (Exception recallExcpetion)
            {
                throw recallExcpetion;
            }

            return response;
        }

        /// <summary>
        /// Get field Access settings
        /// </summary>
        /// <param name="request"></param>
        /// <param name="loginUser"></param>
        /// <returns></returns>
        public async Task<FieldAccess> GetFieldAccessSettings(DJangoRequest request, User loginUser)
        {
            FieldAccess fieldAccess = new FieldAccess();
            try
            {
                await Task.Run(() =>
                {
                    // No database access happens here. Only the BillableTime value is copied from
                    // the user's field access settings for the firm.
                    FieldAccessSettings fieldAccessSettings = new FieldAccessSettings(loginUser, request.Header.FirmID);
                    fieldAccess.BillableTime = fieldAccessSettings.BillableTime;
                    auditLog.Info("Field access:" + fieldAccess.BillableTime, request);
                });
            }
            catch (Exception fieldAccessException)
            {
                errorLog.Error($"Field Access Settings Exception: {fieldAccessException.Message}{fieldAccessException.InnerException}, Email:{request.Header.Email}, FirmID: {request.Header.FirmID}");
                throw fieldAccessException;
            }

            return fieldAccess;
        }

        /// <summary>
        /// Undoes the batch side of a sent entry. It finds the TimeEntryLink for the entry, takes
        /// the batch detail's amount and hours off the batch totals, then deletes the detail and
        /// the link. It returns true only when a link existed, which tells the caller to add a
        /// status "0" approval row.
        /// </summary>
        private bool RecallTimeEntry(AlrodorEntities context, DJangoRequest request, int entryID, int loginID)
        {
            bool isNewApprovalEntryRequire = false;

            // get related TBD 
            var telData = context.TimeEntryLinks.Where(tel => tel.EntryID == entryID).SingleOrDefault();

            if (telData != null)
            {
                var tbdID = telData.TBDID;
                // The detail and its batch must both belong to the logged-in user; otherwise the
                // batch totals are left as they are.
                var tbDetails = context.TimeBatchDetails.Where(tbd => tbd.TBDID == tbdID && tbd.TBDTkpr == loginID).SingleOrDefault();

                if (tbDetails != null)
                {
                    var tbData = context.TimeBatches.Where(tb => tb.TBBatchNbr == tbDetails.TBDBatch && tb.TBEnteredBy == loginID).SingleOrDefault();

                    if (tbData != null)
                    {
                        // For example, a batch with 3 records, fees of 500.00 and 4.0 hours,
                        // recalling a detail worth 150.00 and 1.5 hours, ends with 2 records,
                        // 350.00 and 2.5 hours.
                        tbData.TBRecCount -= 1;
                        tbData.TBTotFees -= tbDetails.TBDAmount;
                        tbData.TBTotHrs -= tbDetails.TBDHoursToBill;

                        context.Entry(tbData).State = EntityState.Modified;
                        context.SaveChanges();
                    }
                }

                // remove tbd based on match of  and  & TBD time entry link
                context.Database.ExecuteSqlCommand(
                    "DISABLE TRIGGER [dbo].[MyAlrodor_TimeBatchDetail_Delete] on [dbo].[TimeBatchDetail]; " +
                    "Delete from TimeBatchDetail WITH (ROWLOCK) WHERE TBDID = {0} and TBDTkpr = {1}; " +
                    "ENABLE TRIGGER [dbo].[MyAlrodor_TimeBatchDetail_Delete] on [dbo].[TimeBatchDetail];",
                    tbdID, loginID);

                // remove time entry ref from CIK_TimeEntryLink  based on TBDID
                context.Database.ExecuteSqlCommand(
                     "Delete from TimeEntryLink WITH (ROWLOCK) WHERE TBDID = {0} and EntryID = {1}",
                    tbdID, entryID);

                auditLog.Info("Time batch detail and entry link removed successfully", request);

                isNewApprovalEntryRequire = true;
            }

            return isNewApprovalEntryRequire;
        }

        /// <summary>
        /// Finds the TimeEntryLink for a batch detail id and updates the linked TimeEntry: status
        /// 6, entry source "AlrodorGo", and EntryDate cut back to its date part. It then saves and
        /// returns the linked entry id, which SaveTimeBatch uses for the approval row.
        /// </summary>
        private int UpdateTimeEntryTbl(AlrodorEntities context, int tbdID, DateTime entryDateTime)
        {
            TimeEntryLink timeEntryLink = context.TimeEntryLinks.Where(telink => telink.TBDID == tbdID).SingleOrDefault();

            if (timeEntryLink != null)
            {
                var teData = context.TimeEntries.Where(te => te.EntryID == timeEntryLink.EntryID).SingleOrDefault();

                if (teData != null)
                {
                    teData.EntryStatus = 6;
                    teData.EntrySource = "AlrodorGo";
                    // Value is read without a null check, so this step expects the linked entry to
                    // have an EntryDate.
                    teData.EntryDate = teData.EntryDate.Value.Date;
                }
            }

            context.SaveChanges();
            return timeEntryLink.EntryID;
        }

        // get time batch maximum batch number from transactions
        private int GetTimeBatchMaxNbr(AlrodorEntities context, string batchComment, string transactionFolder, out bool isNewBatch)
        {
            // Chooses the batch to add to. It reuses an unposted ("U") batch whose comment matches
            // and whose number has a RecordTime document tree node with the transaction folder in
            // its title. Otherwise it returns the highest batch number plus one, for example 58
            // when the top batch is 57, and sets isNewBatch.
            isNewBatch = false;
            int tbMaxNbr = 0;

            try
            {
                // The comment includes the user id and today's date, so only batches started by
                // the same comment text on the same day can match.
                List<int> tbBatchNbrData = context.TimeBatches.Where(x => x.TBComment == batchComment && x.TBStatus == "U").Select(x => x.TBBatchNbr).ToList();

                if (tbBatchNbrData.Any())
                {
                    foreach (int tbBatchNbr in tbBatchNbrData)
                    {
                        // The node's DTKeyL equals the batch number, so a match returns the batch
                        // number itself. The first batch with a node wins.
                        int? dtkeyl = context.DocumentTrees.Where(y => y.DTKeyL == tbBatchNbr && y.DTTitle.Contains(transactionFolder) && y.DTDocClass == (int)DocumentTreeDocClass.RecordTime).Select(y => y.DTKeyL).SingleOrDefault();
                        tbMaxNbr = dtkeyl ?? 0;

                        if (tbMaxNbr > 0)
                        {
                            break;
                        }
                    }
                }

                if (tbMaxNbr <= 0)
                {
                    isNewBatch = true;
                    // DefaultIfEmpty(0) keeps Max from throwing on an empty table, so the first
                    // batch ever gets number 1.
                    tbMaxNbr = context.TimeBatches.Select(x => x.TBBatchNbr).DefaultIfEmpty(0).Max();
                    tbMaxNbr++;
                }
            }
            catch
            {
                throw;
            }

            return tbMaxNbr;
        }

        /// <summary>
        /// Returns the next detail id across the whole table and, through tbdRecNbr, the next
        /// record number within the batch. For example, a batch holding records 1 to 3 and a table
        /// whose top TBDID is 900 give record 4 and id 901; an empty batch gives record 1. If a
        /// query throws, the returned id is 0.
        /// </summary>
        private int? GetTimeBatchDetailsMaxNbr(AlrodorEntities context, int tbMaxNbr, out int tbdRecNbr)
        {
            tbdRecNbr = 1;
            int? tbdMaxID;

            try
            {
                // DefaultIfEmpty(0) turns an empty batch into 0, which the next line maps to
                // record 1.
                tbdRecNbr = context.TimeBatchDetails.Where(x => x.TBDBatch == tbMaxNbr).Select(x => x.TBDRecNbr).DefaultIfEmpty(0).Max();
                tbdRecNbr = tbdRecNbr > 0 ? tbdRecNbr + 1 : 1;

                int? maxid = context.TimeBatchDetails.Select(x => x.TBDID).DefaultIfEmpty(0).Max();
                tbdMaxID = maxid == null ? (int?)null : (maxid + 1);
            }
            catch
            {
                tbdMaxID = 0;
            }

            return tbdMaxID;
        }

        /// <summary>
        /// Posts one entry into the user's batch for the day. It picks or creates the batch header,
        /// adds one detail row priced from the instance fields, adds a document tree node for a new
        /// batch number, updates system parameters, marks the linked time entry, and adds an
        /// approval row. Each step saves at once, inside the caller's transaction.
        /// </summary>
        private void SaveTimeBatch(AlrodorEntities context, Billing billingEntry, CommonRepository commonRepo, User loginUser, DJangoRequest request)
        {
            // create the batch based on user entries
            string accPrdNbr = commonRepo.GetSysParam(context, "CurAcctPrdNbr").ToString("D2");
            string accPrdYear = commonRepo.GetSysParam(context, "CurAcctPrdYear") + "-" + accPrdNbr;
            // This exact comment text is what GetTimeBatchMaxNbr matches on, so changing its
            // format stops today's existing batch from being reused.
            string batchComment = "Alrodor Go - " + loginUser.UserId + " Entries for " + DateTime.Now.ToString("MM/dd/yyyy");

            MiscOptions miscOptions = MiscOptions.GetMiscOptions(context);
            // The folder option is turned into an integer and back to text, so it can be matched
            // inside document tree titles.
            string transactionFolder = Convert.ToInt32(miscOptions.TransactionFolder).ToString();

            bool isNewBatch;

            int tbMaxNbr = GetTimeBatchMaxNbr(context, batchComment, transactionFolder, out isNewBatch);

            int loginID = Convert.ToInt32(loginUser.UserSysID);

            // A new batch starts with a record count of 1 and totals equal to this entry's hours
            // and amount. It is stamped as entered, opened and posted by the user today.
            if (isNewBatch)
            {
                TimeBatch timeBatchData = new TimeBatch()
                {
                    TBBatchNbr = tbMaxNbr,
                    TBBatchType = "1",
                    TBStatus = "U",
                    TBTotHrs = _actualHoursWork ?? decimal.Zero,
                    TBTotFees = _amount ?? decimal.Zero,
                    TBRecCount = 1,
                    TBComment = batchComment,
                    TBDateEntered = DateTime.Now.Date,
                    TBLastOpenedDate = DateTime.Now.Date,
                    TBDatePosted = DateTime.Now.Date,
                    TBLastOpenedBy = loginID,
                    TBLastUsedBy = loginID,
                    TBPostedBy = loginID,
                    TBEnteredBy = loginID
                };
                AddTimeBatch(context, timeBatchData);
                auditLog.Info("Time batch saved successfully", request);
            }
            else
            {
                // Reusing a batch adds this entry's amount and hours to the running totals and
                // increases the count by one. Those are the same fields the recall path takes away
                // from.
                var timeBatchData = context.TimeBatches.Where(tb => tb.TBBatchNbr == tbMaxNbr && tb.TBEnteredBy == loginID).SingleOrDefault();
                timeBatchData.TBRecCount += 1;
                timeBatchData.TBTotFees += _amount ?? decimal.Zero;
                timeBatchData.TBTotHrs += _actualHoursWork ?? decimal.Zero;
                context.Entry(timeBatchData).State = EntityState.Modified;
                context.SaveChanges();
                auditLog.Info("Time batch updated successfully", request);
            }

            // add time batch detail records
            int tbdRecNbr;
            // The detail id is assigned here rather than generated by the database, and the same
            // id is later written to LastTimeEntryId and used to find the time entry link.
            int? tbdMaxID = GetTimeBatchDetailsMaxNbr(context, tbMaxNbr, out tbdRecNbr);

            // Hours to bill on the detail use _actualHoursWork, like the batch totals. Missing
            // codes become a single space, the bill note is two spaces, and the fee schedule falls
            // back to "STDR".
            TimeBatchDetail timeBatchDetail = new TimeBatchDetail()
            {
                TBDID = tbdMaxID,
                TBDBatch = tbMaxNbr,
                TBDRecNbr = tbdRecNbr,
                TBDRecType = "1",
                TBDPosted = "N",
                TBDDate = billingEntry.EntryDate.Date,
                TBDPrdYear = (short)billingEntry.EntryDate.Year,
                TBDPrdNbr = (short)billingEntry.EntryDate.Month,
                TBDTkpr = loginID,
                TBDMatter = Convert.ToInt32(billingEntry.MatterID),
                TBDBudgPhase = Convert.ToInt16(_budgetPhase),
                TBDFeeSched = _feeScheduleCode ?? "STDR",
                TBDTaskCd = billingEntry.TaskCodeId,
                TBDActivityCd = billingEntry.ActivityCodeId,
                TBDBillableFlg = _defaultBillableFlag,
                TBDActualHrsWrk = _actualHoursWork ?? decimal.Zero,
                TBDHoursSource = _hoursSource ?? String.Empty,
                TBDHoursToBill = _actualHoursWork ?? decimal.Zero,
                TBDRateSource = _rateSource ?? String.Empty,
                TBDRate = _rate,
                TBDAmountSource = _amountSource ?? String.Empty,
                TBDAmount = _amount ?? decimal.Zero,
                TBDCode1 = billingEntry.Code1 ?? " ",
                TBDCode2 = billingEntry.Code2 ?? " ",
                TBDCode3 = billingEntry.Code3 ?? " ",
                TBDBillNote = "  ",
                TBDNarrative = ExpandNarrativeText(context, billingEntry.TaskCodeId, billingEntry.ActivityCodeId, billingEntry.Explanation) ?? string.Empty,
                TBDStopWatch = 0
            };

            TimeBatchDetail tbd = timeBatchDetail;

            AddTimeBatchDetails(context, tbd);
            auditLog.Info("Time batch details saved successfully", request);
           
            //add document batch record
            bool isDocTreeExist = commonRepo.IsDocumentTreeExist(context, DocumentTreeDocClass.RecordTime, tbMaxNbr, transactionFolder);
            if (!isDocTreeExist)
            {
                DocumentTree documentTree = new DocumentTree()
                {
                    DTSystemCreated = "Y",
                    DTDocClass = (int)DocumentTreeDocClass.RecordTime,
                    DTDocType = "R",
                    // key to the time batch (campaign/ batch comment/ creation or last open or last used date) time part
                    DTKeyL = tbMaxNbr,
                    DTKeyT = null,
                    // Folder for current fiscal year.Search for existing
                    DTParentID = commonRepo.GetDocumentTreeFolder(context, accPrdYear, loginUser.UserId, DocumentTreeDocClass.RecordTime, miscOptions.TransactionFolder),
                    // Title to hold the user name and batch comment value
                    DTTitle = "Alrodor Go - " + loginUser.UserId + " Entries for " + transactionFolder,
                    // set the new max as id of document tree
                    DTDocID = commonRepo.GetDocumentTreeMaxNbr(context)
                };

                commonRepo.AddDocumentTree(context, documentTree);
                auditLog.Info("Document tree created successfully", request);

                // The new node id and batch number are stored as the last used values, right after
                // the node is added.
                commonRepo.UpdateSysParam(context, "LastSysNbrDocTree", documentTree.DTDocID);
                commonRepo.UpdateSysParam(context, "LastBatchTime", tbMaxNbr);
            }

            // update timeentry id to sys param table
            commonRepo.UpdateSysParam(context, "LastTimeEntryId", tbdMaxID ?? 0);
            auditLog.Info("SysParams updated successfully", request);

            // update time entry table and save  
            int recordEntryId = UpdateTimeEntryTbl(context, tbdMaxID ?? 0, billingEntry.EntryDate);
            auditLog.Info("Time entry updated successfully", request);

            // Add time entry approval record
            TimeEntryApproval timeEntryApproval = new TimeEntryApproval
            {
                AttachmentID = 0,
                EmployeeID = loginID,
                EntryID = recordEntryId,
                EntryStatus = "6",
                FinalOwnerID = loginID,
                InitialOwnerID = loginID,
                StatusDate = DateTime.Now
            };
            AddTimeEntryApproval(context, timeEntryApproval);
            auditLog.Info("Time entry approval saved successfully", request);
        }

        /// <summary>
        /// Adds the entry and saves immediately. It returns the generated EntryID when at least one
        /// row was written, and otherwise the row count of 0.
        /// </summary>
        private int AddTimeEntry(AlrodorEntities context, TimeEntry te)
        {
            context.TimeEntries.Add(te);
            int rowCnt = context.SaveChanges();
            return rowCnt > 0 ? (int)te.EntryID : rowCnt;
        }

        /// <summary>
        /// Same pattern as AddTimeEntry. It returns the approval row's generated ID, or 0 when
        /// nothing was saved.
        /// </summary>
        private int AddTimeEntryApproval(AlrodorEntities context, TimeEntryApproval tea)
        {
            context.TimeEntryApprovals.Add(tea);
            int rowCnt = context.SaveChanges();
            return rowCnt > 0 ? (int)tea.ID : rowCnt;
        }

        /// <summary>
        /// Raw SQL delete, limited to the given timekeeper. Rows are removed even though any
        /// tracked copy in the context still looks unchanged.
        /// </summary>
        private void RemoveTimeEntry(AlrodorEntities context, int entryID, int loginID)
        {
            context.Database.ExecuteSqlCommand("Delete from TimeEntry where EntryID = {0} and TimekeeperSysNbr = {1}", entryID, loginID);
        }

        /// <summary>
        /// A row with Id 0 is new and is added. A stored row only has Timestamp cleared, so
        /// SaveChanges writes that change. When nothing changes, the row count is 0 and 0 is
        /// returned instead of the Id.
        /// </summary>
        private int AddTextCodeMostRecents(AlrodorEntities context, TextCodeMostRecent tcmr)
        {
            if (tcmr.Id == 0)
            {
                context.TextCodeMostRecents.Add(tcmr);
            }
            else
            {
                tcmr.Timestamp = null;
            }

            int rowCnt = context.SaveChanges();
            return rowCnt > 0 ? (int)tcmr.Id : rowCnt;
        }

        /// <summary>
        /// Same add-or-touch rule as AddTextCodeMostRecents, used for the activity code list in
        /// SaveBillingEntries.
        /// </summary>
        private int AddActivityCodeMostRecents(AlrodorEntities context, ActivityCodeMostRecent acmr)
        {
            if (acmr.Id == 0)
            {
                context.ActivityCodeMostRecents.Add(acmr);
            }
            else
            {
                acmr.Timestamp = null;
            }

            int rowCnt = context.SaveChanges();
            return rowCnt > 0 ? (int)acmr.Id : rowCnt;
        }

        /// <summary>
        /// Returns the batch number that was passed in, since GetTimeBatchMaxNbr chose it
        /// beforehand, or 0 if nothing was written.
        /// </summary>
        private int AddTimeBatch(AlrodorEntities context, TimeBatch tmbatch)
        {
            context.TimeBatches.Add(tmbatch);
            int rowCnt = context.SaveChanges();
            return rowCnt > 0 ? (int)tmbatch.TBBatchNbr : rowCnt;
        }

        /// <summary>
        /// Returns the detail's TBDID after saving, or 0 when no rows were written.
        /// </summary>
        private int? AddTimeBatchDetails(AlrodorEntities context, TimeBatchDetail tbd)
        {
            context.TimeBatchDetails.Add(tbd);
            int rowCnt = context.SaveChanges();
            // when try to return TBD id and not other it fails , there is only one autogenerated column TBD id for the entity 
            return rowCnt > 0 ? tbd.TBDID : rowCnt;
        }

        /// <summary>
        /// Set field values based on master matter logic
        /// type : business method
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="MatterSysNbr"></param>
        /// <param name="loginUser"></param>
        /// <param name="billingEntry"></param>
        private void SetFieldValues(AlrodorEntities entities, int MatterSysNbr, int TimekeeperSysNbr, DJangoRequest request, Billing billingEntry, FieldAccessSettings fieldAccessSettings, TransactionOptions transactionOptions)
        {
            // Resolves the entry against the database and fills every pricing field. First the
            // client and matter are checked, and a mismatch sets BillingConflict and stops. Then
            // the billable flag and budget phase are set. Hours, rate and amount are filled by a
            // chain of lookups in which each step only fills values that are still empty, and the
            // first match wins.
            try
            {
                // Validation is the neutral starting value. Only the codes set further down change
                // how the caller behaves.
                _errorCode = ErrorCodes.Validation;

                int CliSysNbr = Convert.ToInt32(billingEntry.ContactID);

                Client client = null;
                // The client is looked up only when a code was sent. With a positive ContactID and
                // a blank code, the client stays null and the check below reports a conflict.
                if (!String.IsNullOrWhiteSpace(billingEntry.ContactCode))
                {
                    int clientCodeSize = CommonHelper.GetClientCodeSize(request.Header.FirmID, out string clientCodeDataType);
                    auditLog.Info($"Client Code Size:{clientCodeSize}, Data Type:{clientCodeDataType}", request);

                    // For numeric codes only the last clientCodeSize characters are compared once
                    // the stored code is longer than 4 characters. For example, with size 3,
                    // "000123" compares as "123"; a code of 4 or fewer characters is compared
                    // whole.
                    if (clientCodeDataType == "N")
                    {
                        client = entities.Clients.Where(p => p.CliSysNbr == CliSysNbr && p.CliCode.Substring(p.CliCode.Length > 4 ? p.CliCode.Length - clientCodeSize : 0) == billingEntry.ContactCode).FirstOrDefault();
                    }
                    else
                    {
                        client = entities.Clients.Where(p => p.CliSysNbr == CliSysNbr && p.CliCode == billingEntry.ContactCode).FirstOrDefault();
                    }
                }

                // Only check CliSysNbr;  if the Client dictionary is empty, then it's because 
                // there's no Code/Name; and we should NOT check the dictionary
                if (CliSysNbr > 0 && client == null)
                {
                    _errorCode = ErrorCodes.BillingConflict;
                    auditLog.Info($"Error Code:{(int)ErrorCodes.BillingConflict} Client Mismatch Code: {billingEntry.ContactCode}", request);
                }
                else
                {
                    Matter matter = null;
                    int matCodeSize = CommonHelper.GetMatterCodeSize(request.Header.FirmID, out string matDataType);
                    auditLog.Info($"Matter Code Size:{matCodeSize}, Data Type:{matDataType}", request);

                    if (!String.IsNullOrWhiteSpace(billingEntry.MatterCode))
                    {
                        // Numeric matter codes are trimmed to their last matCodeSize characters,
                        // like client codes. In both branches the matter must also belong to the
                        // same client number.
                        if (matDataType == "N")
                        {
                            matter = entities.Matters.Where(
                                p => p.MatSysNbr == MatterSysNbr &&
                                p.MatCliNbr == CliSysNbr &&
                                p.MatCode.Substring(p.MatCode.Length > 4 ? p.MatCode.Length - matCodeSize : 0) == billingEntry.MatterCode).FirstOrDefault();
                        }
                        else
                        {
                            matter = entities.Matters.Where(
                            p => p.MatSysNbr == MatterSysNbr &&
                            p.MatCliNbr == CliSysNbr &&
                                p.MatCode == billingEntry.MatterCode).FirstOrDefault();
                        }
                    }
                    else
                    {
                        // Without a matter code the matter is found by its number alone, with no
                        // client check.
                        matter = entities.Matters.Where(
                        p => p.MatSysNbr == MatterSysNbr).FirstOrDefault();
                    }

                    // Only check MatSysNbr; if the Matter dictionary is empty, then it's because 
                    // there's no Code/Name; and we should NOT check the dictionary
                    if (MatterSysNbr > 0 && matter == null)
                    {
                        _errorCode = ErrorCodes.BillingConflict;
                        auditLog.Info($"Error Code:{(int)ErrorCodes.BillingConflict} Matter Mismatch Code: {billingEntry.MatterCode}", request); ;
                    }
                    else
                    {
                        Employee employee = entities.Employees.Where(em => em.EmpSysNbr == TimekeeperSysNbr).FirstOrDefault();

                        decimal standardRate = default(decimal);

                        // set firm's standard rate
                        if (transactionOptions != null)
                        {
                            this._feeScheduleCode = transactionOptions.StandardRateFee;
                            standardRate = GetStandardRate(entities, transactionOptions.StandardRateFee, TimekeeperSysNbr);
                        }

                        // The matter's client wins over the looked-up client, so a matter found by
                        // number alone still sets the client.
                        _clientSysNbr = matter?.MatCliNbr ?? client?.CliSysNbr;

                        // These three resets clear any pair whose source is not "U", so values
                        // from an earlier call on this instance are not carried into a new entry.
                        if (_hoursSource != "U")
                        {
                            _hoursToBill = null;
                            _hoursSource = null;
                        }

                        if (_amountSource != "U")
                        {
                            _amount = null;
                            _amountSource = null;
                        }

                        if (_rateSource != "U")
                        {
                            _rate = null;
                            _rateSource = null;
                        }

                        _billableTime = fieldAccessSettings.BillableTime;
                        _billableFlag = billingEntry.BillableFlag;
                        _defaultBillableFlag = null;
                        // Budget phase and default agreement are reset for each call. Budget phase
                        // is 0 here, so the matter check below always applies the matter's phase
                        // when its option is "1".
                        _budgetPhase = 0;
                        _defaultMBA = null;
                        string persType = "";

                        // A missing employee leaves the person type empty, so the person type rate
                        // lookups below find a row only if one is stored with an empty type.
                        if (employee != null) { persType = employee.EmpPrsTyp; }

                        auditLog.Info("FA Settings:" + _billableTime, request);

                        if (matter != null)
                        {
                            // The matter's fee schedule replaces the firm default for the later
                            // lookups that use _feeScheduleCode and for the saved rows.
                            _feeScheduleCode = matter.MatFeeSch;
                            //Billable Flag Section
                            if (_billableFlag == null)
                            {
                                if (matter.MatBillAgreeCode != "N" && matter.MatBillAgreeCode != "B")
                                {
                                    _billableFlag = "Y";
                                }
                                else
                                {
                                    _billableFlag = "N";
                                }
                            }

                            // Setting the amount source for non-billable work keeps the later
                            // zero-amount logic on a defined source.
                            if (_billableFlag == "N") { _amountSource = "3"; }

                            //This should only be used when the "Billable" field is hidden, so as to give user an opportunity 
                            //to know the "Billable" matching the MBA on the matter.
                            if (_billableTime == "Hidden" || _billableTime == "Disabled")
                            {
                                // The agreement comparison runs only when the app sent a flag
                                // containing Y or N. Equal codes set SameMBA; differing codes set
                                // DifferentMBA and keep the matter's code so it can be returned.
                                if (!String.IsNullOrWhiteSpace(billingEntry.BillableFlag) &&
                                    (billingEntry.BillableFlag.Contains("Y") || billingEntry.BillableFlag.Contains("N")))
                                {
                                    // This is a matching condition , before this no check 
                                    if (matter.MatBillAgreeCode == billingEntry.MatterBillingAgreement)
                                    {
                                        _errorCode = ErrorCodes.SameMBA;
                                        auditLog.Info($"Error Code:{(int)ErrorCodes.SameMBA} Same MBA with Billable Flag", request);
                                    }
                                    else
                                    {
                                        _errorCode = ErrorCodes.DifferentMBA;
                                        _defaultMBA = matter.MatBillAgreeCode;
                                        auditLog.Info("MBA from App:" + billingEntry.MatterBillingAgreement, request);
                                        auditLog.Info($"Error Code:{(int)ErrorCodes.DifferentMBA} Different MBA with Billable Flag", request);
                                    }
                                }

                                // When the billable field is hidden or disabled the derived or
                                // sent flag is stored, since the user could not change it in the
                                // app.
                                _defaultBillableFlag = _billableFlag;
                            }
                            else
                            {
                                // When the field is editable, a non-blank flag from the app wins
                                // over the derived one.
                                if (!String.IsNullOrWhiteSpace(billingEntry.BillableFlag))
                                {
                                    _defaultBillableFlag = billingEntry.BillableFlag;
                                }
                                else
                                {
                                    _defaultBillableFlag = _billableFlag;
                                }
                            }

                            auditLog.Info("Billable Flag Set as:" + _defaultBillableFlag, request);

                            if ((matter.MatBudgetOption == "1") && (_budgetPhase == 0))
                            {
                                _budgetPhase = matter.MatBudgetPhase;
                            }
                        }
                        else
                        {
                            auditLog.Info("Empty Matter from App", request);
                            //Include case for "Always add time to Non-Billable matter option" enabled
                            //which means the matter is empty.
                            if ((_billableTime == "Hidden" || _billableTime == "Disabled") && (!String.IsNullOrWhiteSpace(billingEntry.BillableFlag) && (billingEntry.BillableFlag.Contains("Y") || billingEntry.BillableFlag.Contains("N"))))
                            {
                                _errorCode = ErrorCodes.WarningPopUp;
                                auditLog.Info($"Error Code:{(int)ErrorCodes.WarningPopUp} No Matter received but Billable Flag is {billingEntry.BillableFlag}", request);
                            }
                            _billableFlag = "Y";
                            _defaultBillableFlag = _billableFlag;
                            auditLog.Info("Billable Flag Set as:" + _defaultBillableFlag, request);
                        }

                        // Calculation based on matter and activity fee code
                        try
                        {
                            // Step one uses the task code rate on the matter's fee schedule, with
                            // source "1". Each of hours, rate and amount is taken only if the task
                            // code's matching Use flag is "Y" and the current source is not "U";
                            // non-billable work gets an amount of 0.
                            if (matter != null && !string.IsNullOrEmpty(billingEntry.TaskCodeId))
                            {
                                string feeSch = matter.MatFeeSch;
                                string taskCode = billingEntry.TaskCodeId;
                                TaskCodeRate taskCodeRate = entities.TaskCodeRates.Where(tc => tc.TCRFeeSch == feeSch && tc.TCRTaskCd == taskCode).FirstOrDefault();
                                if (taskCodeRate != null)
                                {
                                    TaskCode taskcode = entities.TaskCodes.Where(tc => tc.TaskCdCode == taskCode).FirstOrDefault();

                                    if (taskcode != null)
                                    {
                                        if (_hoursSource != "U" && taskcode.TaskCdUseHrs == "Y")
                                        {
                                            _hoursToBill = taskCodeRate.TCRHrs;
                                            _hoursSource = "1";
                                        }
                                        if (_rateSource != "U" && taskcode.TaskCdUseRate == "Y")
                                        {
                                            _rate = taskCodeRate.TCRRate;
                                            _rateSource = "1";
                                        }
                                        if (_amountSource != "U" && taskcode.TaskCdUseAmt == "Y")
                                        {
                                            _amount = _billableFlag == "N" ? _amount = 0 : _amount = taskCodeRate.TCRAmt;
                                            _amountSource = "1";
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            errorLog.Error($"Set field Values- Matter TaskCode hr/rt/amt calc: {ex.Message}{ex.InnerException}");
                            throw;
                        }

                        // loop for taskcode and firm standard rate
                        try
                        {
                            // Step two repeats the task code lookup on _feeScheduleCode, which is
                            // the matter's schedule when a matter exists, otherwise the firm
                            // standard. It fills only values still empty, with source "2".
                            if (!string.IsNullOrEmpty(billingEntry.TaskCodeId))
                            {
                                string feeSch = _feeScheduleCode;
                                string taskCode = billingEntry.TaskCodeId;

                                TaskCodeRate taskCodeRate = entities.TaskCodeRates.Where(tc => tc.TCRFeeSch == feeSch && tc.TCRTaskCd == taskCode).FirstOrDefault();
                                if (taskCodeRate != null)
                                {
                                    TaskCode taskcode = entities.TaskCodes.Where(tc => tc.TaskCdCode == taskCode).FirstOrDefault();

                                    if (taskcode != null)
                                    {
                                        if (_hoursSource != "U" && !_hoursToBill.HasValue && taskcode.TaskCdUseHrs == "Y")
                                        {
                                            _hoursToBill = taskCodeRate.TCRHrs;
                                            _hoursSource = "2";
                                        }

                                        if (_rateSource != "U" && !_rate.HasValue && taskcode.TaskCdUseRate == "Y")
                                        {
                                            _rate = taskCodeRate.TCRRate;
                                            _rateSource = "2";
                                        }
                                        if (_amountSource != "U" && !_amount.HasValue && taskcode.TaskCdUseAmt == "Y")
                                        {
                                            _amount = _billableFlag == "N" ? _amount = 0 : _amount = taskCodeRate.TCRAmt;
                                            _amountSource = "2";
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            errorLog.Error($"Set field Values- Firm TaskCode hr/rt/amt calc: {ex.Message}{ex.InnerException}");
                            throw;
                        }

                        // When no task code supplied hours, the actual hours worked become the
                        // hours to bill, with source "W".
                        if (_hoursSource != "U" && !_hoursToBill.HasValue && _actualHoursWork.HasValue)
                        {
                            _hoursToBill = _actualHoursWork;
                            _hoursSource = "W";
                        }

                        // if taskcode does not provide the rates and amt
                        // continue by using the matter rate for timekeeper

                        // rate and amt calc
                        try
                        {
                            // Step three uses the timekeeper's rate on the matter's fee schedule,
                            // with rate source "3". The amount is hours to bill times rate,
                            // rounded to 2 places; for example, 1.25 hours at 210.50 is 263.125,
                            // which Math.Round's default to-even rule makes 263.12. Null hours
                            // convert to 0.
                            if (matter != null)
                            {
                                TkprRate tkprRate = entities.TkprRates.Where(tr => tr.TKREmp == TimekeeperSysNbr && tr.TKRFeeSch == matter.MatFeeSch).FirstOrDefault();

                                if (tkprRate != null)
                                {
                                    if (!_rate.HasValue)
                                    {
                                        _rate = tkprRate.TKRRate;
                                        _rateSource = "3";
                                    }

                                    if (!_amount.HasValue && _rate.HasValue)
                                    {
                                        _amount = _billableFlag == "N"
                                            ? _amount = 0
                                            : _amount = Math.Round(Convert.ToDecimal(_hoursToBill) * Convert.ToDecimal(_rate), 2);
                                        _amountSource = "3";
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            errorLog.Error($"Set field Values- Matter Tkpr rt/amt calc: {ex.Message}{ex.InnerException}");
                            throw;
                        }

                        // loop for matter / person type , rates and amt
                        try
                        {
                            // Step four uses the person type rate on the matter's fee schedule,
                            // with rate source "5". The amount is computed whenever a rate exists,
                            // even if this lookup found nothing.
                            if (matter != null)
                            {
                                PersTypRate persTypeRate = entities.PersTypRates.Where(pr => pr.PTRFeeSch == matter.MatFeeSch && pr.PTRPrsTyp == persType).FirstOrDefault();

                                if (persTypeRate != null)
                                {
                                    if (!_rate.HasValue)
                                    {
                                        _rate = persTypeRate.PTRRate;
                                        _rateSource = "5";
                                    }
                                }

                                if (!_amount.HasValue && _rate.HasValue)
                                {
                                    _amount = _billableFlag == "N"
                                        ? _amount = 0
                                        : _amount = Math.Round(Convert.ToDecimal(_hoursToBill) * Convert.ToDecimal(_rate), 2);
                                    _amountSource = "3";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            errorLog.Error($"Set field Values- Matter Pertype rt/amt calc: {ex.Message}{ex.InnerException}");
                            throw;
                        }

                        try
                        {
                            // Step five uses the timekeeper's rate on the fixed "STDR" schedule,
                            // with rate source "4", whether or not a matter was found.
                            var tkprRate = entities.TkprRates.Where(tr => tr.TKREmp == TimekeeperSysNbr && tr.TKRFeeSch == "STDR").FirstOrDefault();

                            if (tkprRate != null)
                            {
                                if (!_rate.HasValue)
                                {
                                    _rate = tkprRate.TKRRate;
                                    _rateSource = "4";
                                }

                                if (!_amount.HasValue && _rate.HasValue)
                                {
                                    _amount = _billableFlag == "N"
                                        ? _amount = 0
                                        : _amount = Math.Round(Convert.ToDecimal(_hoursToBill) * Convert.ToDecimal(_rate), 2);
                                    _amountSource = "3";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            errorLog.Error($"Set field Values- Firm Tkpr rt/amt calc: {ex.Message}{ex.InnerException}");
                            throw;
                        }

                        try
                        {
                            // Step six uses the person type rate on the current fee schedule.
                            // Computed amounts in steps three to six all get amount source "3".
                            var persTypeRate = entities.PersTypRates.Where(pr => pr.PTRFeeSch == _feeScheduleCode && pr.PTRPrsTyp == persType).FirstOrDefault();

                            if (persTypeRate != null)
                            {
                                if (!_rate.HasValue)
                                {
                                    _rate = persTypeRate.PTRRate;
                                    _rateSource = "5";
                                }
                                if (!_amount.HasValue && _rate.HasValue)
                                {
                                    _amount = _billableFlag == "N"
                                        ? _amount = 0
                                        : _amount = Math.Round(Convert.ToDecimal(_hoursToBill) * Convert.ToDecimal(_rate), 2);
                                    _amountSource = "3";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            errorLog.Error($"Set field Values- Firm Perstype rt/amt calc: {ex.Message}{ex.InnerException}");
                            throw;
                        }

                        // Calculate what they would be if we used the standard rate
                        _amountAtStandardRate = standardRate.ToString() != "0" ? (decimal?)(standardRate * _hoursToBill) : (decimal?)0.0M;

                        // Set default source, if none
                        if ((_hoursSource != "1") && (_hoursSource != "2") && (_hoursSource != "U"))
                        {
                            _hoursSource = "W";
                            _hoursToBill = _actualHoursWork;
                        }
                        // A resolved rate of exactly 0 falls back to the standard rate with source
                        // "1", and its amount becomes the standard-rate amount. A null rate is
                        // left as it is.
                        if ((_rate == 0) && (_rate != null))
                        {
                            _rate = standardRate;
                            _rateSource = "1";
                            _amount = _amountAtStandardRate;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                errorLog.Error($"Set Field Values error General: {ex.Message}{ex.InnerException}");
                throw;
            }
        }

        /// <summary>
        /// Builds a narrative only when none was given. The task code's text plus a space comes
        /// first, then the activity code's text is appended; for example, "Research" and "Drafting"
        /// give "Research Drafting". Each text is skipped if it is already contained. A non-blank
        /// narrative is returned unchanged, and null codes with a null narrative return null.
        /// </summary>
        private string ExpandNarrativeText(AlrodorEntities entities, string taskcode, string actcode, string narrative)
        {
            if (string.IsNullOrWhiteSpace(narrative))
            {
                if (taskcode != null)
                {
                    var taskCodes = entities.TaskCodes.Where(t => t.TaskCdCode == taskcode).FirstOrDefault();

                    if (taskCodes != null)
                    {
                        if (narrative == null || !narrative.Contains(taskCodes.TaskCdText))
                        {
                            // This assignment replaces a whitespace-only narrative, so leading
                            // blanks do not survive when a task code text is found.
                            narrative = taskCodes.TaskCdText + " ";
                        }
                    }
                }

                if (actcode != null)
                {
                    var activityCodes = entities.ActivityCodes.Where(a => a.ActyCdCode == actcode).FirstOrDefault();

                    if (activityCodes != null)
                    {
                        if (narrative == null || !narrative.Contains(activityCodes.ActyCdText))
                        {
                            // With no task code text, the activity text is appended to whatever
                            // blank or null narrative came in; += on null yields just the activity
                            // text.
                            narrative += activityCodes.ActyCdText;
                        }
                    }
                }
            }

            return narrative;
        }

        /// <summary>
        /// Looks up the timekeeper's rate on the given fee schedule. A missing row gives 0, which
        /// SetFieldValues treats as having no standard rate.
        /// </summary>
        private decimal GetStandardRate(AlrodorEntities entities, string standardRateFee, int TimekeeperSysNbr)
        {
            var tkprRate = entities.TkprRates.Where(r => r.TKRFeeSch == standardRateFee && r.TKREmp == TimekeeperSysNbr).FirstOrDefault();

            return tkprRate != null ? tkprRate.TKRRate : decimal.Zero;
        }

        /// <summary>
        /// Collects every validation error for an entry being sent straight to batches: a missing
        /// date, the entry's period against the current accounting period, locked periods, client
        /// and matter existence, and required task or activity codes. An empty list means the entry
        /// passed.
        /// </summary>
        private List<Error> ValidateBillingEntry(AlrodorEntities entities, Billing billingEntry, User loginUser, CommonRepository commonRepo)
        {
            List<Error> errors = new List<Error>();

            if (billingEntry != null)
            {
                //Validate period, report an error if the time entry's period date is before Accounting Period's period,  otherwise continue
                if (billingEntry.EntryDate == DateTime.MinValue)
                {
                    errors.Add(new Error() { ErrorCode = ErrorCodes.Error, ErrorMessage = $"Start date field is required", ErrorModule = ErrorModule.BillingTime });
                }
                else
                {
                    // The current accounting period comes from system parameters as a month-like
                    // period number and a year. The entry's month and year are compared against
                    // them.
                    int periodNumber = commonRepo.GetSysParam(entities, "CurAcctPrdNbr");
                    int periodYear = commonRepo.GetSysParam(entities, "CurAcctPrdYear");

                    int entryPrdNbr = billingEntry.EntryDate.Month;
                    int entryPrdYearNbr = billingEntry.EntryDate.Year;

                    // Time entry is before current period/PrdNbr/year 
                    if ((periodYear < entryPrdYearNbr) ||
                        ((periodYear == entryPrdYearNbr) && (periodNumber < entryPrdNbr)))
                    {
                        errors.Add(new Error() { ErrorCode = ErrorCodes.InvalidData, ErrorMessage = "Entry period doesn't exist in any accounting period.", ErrorModule = ErrorModule.Dev });
                    }
                    else
                    {
                        // Time entry is after current period/PrdNbr/year , and user doesn't have permission to enter a time entry in a past period, then warn user 
                        if ((periodYear > entryPrdYearNbr || ((periodYear == entryPrdYearNbr) && (periodNumber > entryPrdNbr))) && !loginUser.HasPermSubmitTimePrior)
                        {
                            errors.Add(new Error() { ErrorCode = ErrorCodes.InvalidData, ErrorMessage = "Entries are not allowed in prior periods.", ErrorModule = ErrorModule.Dev });
                        }
                        else
                        {
                            // Time entry is for a locked period / state =1 , and Misc Option for transactions locked, disallow(dissallow transactions in locked periods), then show a message and disallow the save.
                            MiscOptions miscOptions = MiscOptions.GetMiscOptions(entities);
                            // When the firm disallows transactions in locked periods, any
                            // accounting period row for the entry's month and year with state 1
                            // blocks the save. SingleOrDefault expects at most one such row.
                            if (miscOptions.DisallowTransInLockedPeriods)
                            {
                                ActngPeriod actData = entities.ActngPeriods.Where(a => a.PrdNbr == entryPrdNbr && a.PrdYear == entryPrdYearNbr && a.PrdState == 1).SingleOrDefault();

                                if (actData != null)
                                {
                                    errors.Add(new Error() { ErrorCode = ErrorCodes.InvalidData, ErrorMessage = "Entries are not allowed in locked periods", ErrorModule = ErrorModule.Dev });
                                }
                            }
                        }
                    }
                }

                // Client and matter checks run even when the date check failed, so several errors
                // can be returned together.
                int contactID = Convert.ToInt32(billingEntry.ContactID);
                if (contactID <= 0)
                {
                    errors.Add(new Error() { ErrorCode = ErrorCodes.Error, ErrorMessage = "Client or Matter should not be empty or null and should be valid data", ErrorModule = ErrorModule.Billing });
                }
                else
                {
                    Client client = entities.Clients.Where(p => p.CliSysNbr == contactID).FirstOrDefault();

                    if (client == null)
                    {
                        errors.Add(new Error() { ErrorCode = ErrorCodes.InvalidData, ErrorMessage = "The client does not exist in the database", ErrorModule = ErrorModule.Billing });
                    }
                    else
                    {
                        int matterID = Convert.ToInt32(billingEntry.MatterID);
                        if (matterID <= 0)
                        {
                            errors.Add(new Error() { ErrorCode = ErrorCodes.Error, ErrorMessage = "Client or Matter should not be empty or null and should be valid data", ErrorModule = ErrorModule.Matter });
                        }
                        else
                        {
                            // The matter must belong to the same client, which is the same pairing
                            // SetFieldValues checks when matter codes are sent.
                            Matter matter = entities.Matters.Where(p => p.MatCliNbr == contactID && p.MatSysNbr == matterID).FirstOrDefault();

                            if (matter == null)
                            {
                                errors.Add(new Error() { ErrorCode = ErrorCodes.InvalidData, ErrorMessage = "The matter does not exist in the database", ErrorModule = ErrorModule.Billing });
                            }
                            else
                            {
                                // Each required-code flag is checked on its own, so a matter
                                // requiring both can add two errors.
                                bool bTaskCodeRequired = matter.MatReqTaskCdOnTime == "Y";
                                bool bActivityCodeRequired = matter.MatReqActyCdOnTime == "Y";

                                //Check to see if the task code is required but missing 
                                if (bTaskCodeRequired && (String.IsNullOrWhiteSpace(billingEntry.TaskCodeId)))
                                {
                                    errors.Add(new Error() { ErrorCode = ErrorCodes.Error, ErrorMessage = "Task Code is required", ErrorModule = ErrorModule.Task });
                                }

                                //Check to see if the activity code is required but missing
                                if (bActivityCodeRequired && String.IsNullOrWhiteSpace(billingEntry.ActivityCodeId))
                                {
                                    errors.Add(new Error() { ErrorCode = ErrorCodes.Error, ErrorMessage = "Activity Code is required", ErrorModule = ErrorModule.Activity });
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A body that deserialized to null yields this single error and no other checks.
                errors.Add(new Error() { ErrorCode = ErrorCodes.InvalidData, ErrorMessage = "Request body should not be empty or null", ErrorModule = ErrorModule.Time });
            }

            return errors;
        }
    }
}
