/*
 * Exposes a service contract whose operations handle billing (time) entries, expenses, matters,
 * contacts, lookup codes, calendar, permission, inquiry and offline data for an authenticated
 * caller. Most operations follow one pattern: write a Begins audit entry, validate the caller
 * through TokenManager.IsValidateUserToken, and pass the request and the validated user to a
 * repository created for that call. When validation returns a non-zero status, the operation
 * returns a result object whose ErrorData holds an InvalidUserToken error. Any exception is
 * written to the error log with the caller's header details and rethrown as a FaultException. The
 * two fields are the only state the methods share.
 */
using System;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.Common;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using log4net;
using System.Data.Entity;
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// service has all methods that perform tasks against Business Logic  
    /// </summary>
    public class MobilityDataService : IMobilityDataService
    {
        /// <summary>
        /// log4net logger looked up by the name "ErrorLog"; only the catch blocks write to it, each
        /// time with the exception text plus the header's Email, FirmID and MessageType.
        /// </summary>
        private ILog errorLog = LogManager.GetLogger("ErrorLog");
        /// <summary>
        /// Audit logger every method writes Begins, step and Ends entries to, always passing the
        /// request along with the message.
        /// </summary>
        private OnPremiseLog auditLog = new OnPremiseLog();

        /// <summary>
        /// Save Billing Data Rest Service
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> SaveBillingEntries(DJangoRequest request)
        {
            // A new repository is created on each call, so no repository state carries over
            // between requests.
            BillingRepository billingRepository = new BillingRepository();
            DJangoResponse mobcopResponse;

            try
            {
				// The Begins entry comes before validation, so every call leaves an audit trace
				// even when the token is rejected or an exception follows.
				auditLog.Info("SaveBillingEntries:-->Begins", request);

				// The returned user serves two roles: its isValidUser status decides the branch,
				// and on success the whole object goes to the repository as the caller's identity.
				var loginUser = TokenManager.IsValidateUserToken(request);

                // Only status 0 counts as valid here; statuses 1, 2 and 3, which Login tells
                // apart, all land in the single InvalidUserToken branch below.
                if (loginUser.isValidUser == 0)
                {
                    // This message is written after validation succeeds and before any repository
                    // work, so it appears even if the save that follows fails.
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The repository builds the response itself; its ErrorData is passed back
                    // unchanged and is not checked before the success message below.
                    mobcopResponse = await billingRepository.SaveBillingEntries(request, loginUser);
                    auditLog.Info("Billing details are saved successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: ", request);
                    // The rejection is returned as a normal response, not a fault, so the client
                    // learns of it only by reading ErrorData.ErrorCode, which here is
                    // InvalidUserToken.
                    DJangoResponse  invalidTokenResponse = new DJangoResponse
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    mobcopResponse = invalidTokenResponse;
                }
            }
            catch (Exception ex)
            {
                // The log line puts the exception message and its inner exception next to the
                // caller's Email, FirmID and MessageType, so one failing request can be tied to
                // one firm and message type.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" +
                 request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                // The fault text comes from the inner exception alone; when the caught exception
                // has no inner exception, the null-conditional passes null, and the outer message
                // reaches only the error log.
                throw new FaultException(ex.InnerException?.ToString());
            }
            // The Ends entry is written only on the paths that return; a call that faults leaves a
            // Begins entry with no matching Ends in the audit log.
            auditLog.Info("SaveBillingEntries:-->Ends", request);
            // On the rejected path this is the ErrorData-only response built above; on the valid
            // path it is whatever the repository returned.
            return mobcopResponse;
        }

        /// <summary>
        /// Mobcop Rest Service to Get all Matters
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Matter details</returns>
        public async Task<List<Contracts.Matter>> GetMatters(DJangoRequest request)
        {
			// Repository for matter data, created per call like the others and used only inside
			// this method.
			MatterRepository matterRepository = new MatterRepository();

			List<Contracts.Matter> matterList;

            try
            {
				auditLog.Info("GetMatters:-->Begins", request);
                // The same token check as every other data operation; the status it sets is read
                // only once, by the branch below.
                var loginUser = TokenManager.IsValidateUserToken(request);  

                // Status 0 is the single path that reaches the repository; any other value
                // produces the one-item error list.
                if (loginUser.isValidUser == 0)
                {
                    // Unlike most methods, this audit message does not append the status value.
                    auditLog.Info("Successfully generated token: ", request);
                    // The repository's list is returned as is, with no filtering or merging in
                    // this layer.
                    matterList = (await matterRepository.GetMatters(request, loginUser));
					auditLog.Info("Matters are received successfully", request);
				}
                else
                {
                    auditLog.Info("Token validation failed: ", request);
                    // A placeholder Matter carrying only ErrorData is built so that the operation
                    // can still return its usual list type.
                    Contracts.Matter matter = new Contracts.Matter
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    // For example, a caller with a rejected token gets a list of Count 1 whose
                    // only Matter has ErrorCode InvalidUserToken, so clients must check the first
                    // item's ErrorData instead of testing for an empty list.
                    matterList = new List<Contracts.Matter> { matter };
                }

            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations, so entries from every method can
                // be searched by FirmID or Email in the same way.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" + 
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				// Wrapping in FaultException hands the client a SOAP fault instead of the raw
				// exception type.
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Written only when no exception escaped the try block.
            auditLog.Info("GetMatters:-->Ends", request);
            return matterList;
        }

        /// <summary>
        /// Get task codes
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<List<Contracts.TaskCode>> GetTaskCodes(DJangoRequest request)
        {
            // Repository for task codes; the same CodeRepository type is used again for
            // GetOfflineData.
            CodeRepository codeRepository = new CodeRepository();
            List<Contracts.TaskCode> codeList;
            try
            {
				// The Begins and Ends entries of this method are tagged GetBillingCodes, not
				// GetTaskCodes, so the audit log must be searched under that tag.
				auditLog.Info("GetBillingCodes:-->Begins", request);
                // The validation result is kept in loginUser and passed to the repository, which
                // receives both the raw request and the validated user.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    // This message and the failure message below append the status value, so a
                    // rejected call records which non-zero code it got.
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The list comes straight from the repository and is returned without any
                    // change.
                    codeList = (await codeRepository.GetTaskCodes(request, loginUser));
					auditLog.Info("Taskcodes are received successfully", request);
				}
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // Error placeholder built the same way as in GetMatters: one TaskCode with
                    // only ErrorData set.
                    Contracts.TaskCode taskCode = new Contracts.TaskCode
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    // A rejected call therefore returns one item, never an empty list.
                    codeList = new List<Contracts.TaskCode> { taskCode };
                }

            }
            catch (Exception ex)
            {
                // If the exception came from the repository, its inner exception is what reaches
                // the client in the fault below.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" +
                 request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Tagged GetBillingCodes to match the Begins entry of this method.
            auditLog.Info("GetBillingCodes:-->Ends", request);
            return codeList;
        }


        /// <summary>
        /// Get Contacts
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<List<Contact>> GetContacts(DJangoRequest request)
        {
            // Repository for contacts, also reused for the contact part of GetOfflineData.
            ContactRepository cotactRepository = new ContactRepository();
            List<Contact> contactList;
            try
            {
				// Begins entry, written before any check on the caller.
				auditLog.Info("GetContacts:-->Begins", request);
                // Any non-zero status from this call skips the repository entirely.
                var loginUser = TokenManager.IsValidateUserToken(request);  

                // Status 0 is the only value that counts as valid.
                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The awaited repository call does the lookup for the validated user; this
                    // method adds nothing to the result.
                    contactList = (await cotactRepository.GetContacts(request, loginUser));
					auditLog.Info("Contacts are received successfully", request);
				}
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // Placeholder Contact that carries only the InvalidUserToken error.
                    Contact contact = new Contact
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    // One-item list, following the same error convention as the other list
                    // operations.
                    contactList = new List<Contact> { contact };
                }

            }
            catch (Exception ex)
            {
                // The header fields used here are read from the request object, not from the
                // validated user.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" +
                 request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry, reached only when no exception was thrown.
            auditLog.Info("GetContacts:-->Ends", request);
            return contactList;
        }

        /// <summary>
        /// Get Activity Codes
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<List<Contracts.ActivityCode>> GetActCodes(DJangoRequest request)
        {
            // ActCodeRepository serves activity codes here and again in GetOfflineData.
            ActCodeRepository expcodeRepository = new ActCodeRepository();
            List<Contracts.ActivityCode> expCodeList;
            try
            {
				// This method's audit entries are tagged GetActivityCodes, not GetActCodes.
				auditLog.Info("GetActivityCodes:-->Begins", request);
                // Validation runs before any repository access, so a rejected caller causes no
                // data read.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    // Written once validation has passed; the status value appended here is always
                    // 0.
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                     // The activity-code list for the validated user is returned unchanged.
                     expCodeList = (await expcodeRepository.GetActCodes(request, loginUser));
					auditLog.Info("Activity codes are received successfully", request);
				}
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // The placeholder is an ActivityCode whose only populated member is ErrorData.
                    Contracts.ActivityCode taskCodes = new Contracts.ActivityCode
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    // A rejected call returns a one-item list that holds that placeholder.
                    expCodeList = new List<Contracts.ActivityCode> { taskCodes };
                }

            }
            catch (Exception ex)
            {
                // Same logging format as the other catch blocks in this class.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" +
                  request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                // The client sees only the inner exception's text, or null when there is none.
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Tag matches the Begins entry above.
            auditLog.Info("GetActivityCodes:-->Ends", request);
            return expCodeList;
        }

        /// <summary>
        /// Get Billings
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<List<Billing>> GetBillings(DJangoRequest request)
        {
            // Same repository type as SaveBillingEntries, here used for reading entries.
            BillingRepository billingRepository = new BillingRepository();
            List<Billing> billingList;
            try
            {
				// Begins entry for the read of billing entries.
				auditLog.Info("GetBillings:-->Begins", request);
                // Only a status of 0 leads to the repository call below.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    // The status value appended here is always 0.
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // GetEntityBillings, not a method named GetBillings, supplies the list for the
                    // validated user.
                    billingList = (await billingRepository.GetEntityBillings(request, loginUser));
					auditLog.Info("Billing details are received successfully", request);
				}
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // Placeholder Billing holding only the InvalidUserToken error.
                    Billing billing = new Billing
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    // A rejected call returns a one-item list that holds that placeholder.
                    billingList = new List<Billing> { billing };
                }

            }
            catch (Exception ex)
            {
                // The error log gets the outer message together with the inner exception's text.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" +
                   request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Not written when a fault is thrown.
            auditLog.Info("GetBillings:-->Ends", request);
            return billingList;
        }

        /// <summary>
        /// WCF Rest Service Login
        /// </summary>
        /// <param name="request"></param>
        /// <returns>User details</returns>
        public async Task<User> Login(DJangoRequest request)
        {
            // Stays null until validation returns; it is only read inside the lambda below.
            User loginuser = null;
            // A fresh User that is filled either with selected fields of the validated user or
            // with ErrorData, so fields not copied below keep their defaults.
            User trimmedUser = new User();

            try
            {
				// Begins entry for the login flow.
				auditLog.Info("Login:-->Begins", request);

                // Validation runs on the calling thread; only the status mapping and field copying
                // below run inside Task.Run.
                loginuser = TokenManager.IsValidateUserToken(request);
                // The branch logic is synchronous; Task.Run moves it to the thread pool and the
                // await keeps the method's Task signature, and an exception thrown inside it
                // surfaces at this await and reaches the catch block.
                await Task.Run(() =>
                {
                    // Login maps each validation status to its own result: 0 success, 1
                    // InvalidPasswordToken, 2 InvalidUserToken, 3 UserTokenExpired; any other
                    // value matches no branch and leaves the User with neither copied fields nor
                    // ErrorData.
                    if (loginuser.isValidUser == 0)
                    {
                        // Success entry, written before the fields are copied.
                        auditLog.Info("Successfully generated token: " + loginuser.isValidUser, request);
                        // Both flags are set to true on every successful login, whatever the
                        // stored user holds.
                        trimmedUser.IsLoginEnabled = true;
                        trimmedUser.IsMobilityEnabled = true;
                        // ServiceIdentifier and Email are taken from the request header, not from
                        // the validated user.
                        trimmedUser.ServiceIdentifier = request.Header.RegisteredUrl;
                        trimmedUser.Email = request.Header.Email;
                        // The identity fields and the feature and permission flags below are
                        // copied one by one from the validated user; a new User field is left out
                        // of the response unless it is added here.
                        trimmedUser.UserId = loginuser.UserId;
						trimmedUser.UserSysID = loginuser.UserSysID;
						trimmedUser.UserName = loginuser.UserName;
                        // The code-enablement flags tell the client which of the task, activity,
                        // time and expense code fields to use.
                        trimmedUser.IsTaskCodeEnabled = loginuser.IsTaskCodeEnabled;
                        trimmedUser.IsActivityCodeEnabled = loginuser.IsActivityCodeEnabled;
                        trimmedUser.IsTimeCode1Enabled = loginuser.IsTimeCode1Enabled;
                        trimmedUser.IsTimeCode2Enabled = loginuser.IsTimeCode2Enabled;
                        trimmedUser.IsTimeCode3Enabled = loginuser.IsTimeCode3Enabled;
                        trimmedUser.IsExpenseCode1Enabled = loginuser.IsExpenseCode1Enabled;
                        trimmedUser.IsExpenseCode2Enabled = loginuser.IsExpenseCode2Enabled;
                        trimmedUser.IsExpenseCode3Enabled = loginuser.IsExpenseCode3Enabled;
                        // Incurred-by settings: one says whether the field is used, the other
                        // whether it is required.
                        trimmedUser.UseIncurredBy = loginuser.UseIncurredBy;
                        trimmedUser.RequireIncurredBy = loginuser.RequireIncurredBy;
						// Permissions to send expense and time entries, copied as they stand.
						trimmedUser.HasPermSendExpenseToAlrodor = loginuser.HasPermSendExpenseToAlrodor;
						trimmedUser.HasPermSendTimeToAlrodor = loginuser.HasPermSendTimeToAlrodor;
						// Version information is fetched only on successful login; error results
						// leave VersionInfo unset.
						trimmedUser.VersionInfo = TokenManager.GetVersionInfo(request);
						// Logged once all fields have been copied.
						auditLog.Info("Login data are received successfully", request);
					}
                    else if (loginuser.isValidUser == 1)
                    {
                        // Status 1 gives InvalidPasswordToken, the one case where Login reports a
                        // problem with the password token rather than the user token.
                        trimmedUser.ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidPasswordToken,
                            ErrorMessage = "Invalid password token"
                        };
						// Written after ErrorData has been set.
						auditLog.Info("Invalid password token", request);
					}
                    else if (loginuser.isValidUser == 2)
                    {
                        // Status 2 gives the same InvalidUserToken code that the data operations
                        // return for every non-zero status.
                        trimmedUser.ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"
                        };
						// Written after ErrorData has been set.
						auditLog.Info("Invalid user token", request);
					}
                    else if (loginuser.isValidUser == 3)
                    {
                        // Status 3 sets the UserTokenExpired code but keeps the message "Invalid
                        // User Token", so clients must read the code to tell expiry apart; this
                        // branch writes no audit entry.
                        trimmedUser.ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.UserTokenExpired,
                            ErrorMessage = "Invalid User Token"
                        };
                    }
                });
            }
            catch (Exception ex)
            {
                // Same logging format as the other operations; the FirmID label here has a
                // trailing space.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
                   request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                // Login failures reach the client as faults, whereas validation statuses come back
                // as ErrorData on the User.
                throw new FaultException(ex.InnerException?.ToString());
            }
			// Written only when no exception was thrown.
			auditLog.Info("Login:-->Ends", request);
			// For example, a validation status of 3 returns a User whose ErrorCode is
			// UserTokenExpired and whose other fields are defaults.
			return trimmedUser;
        }

        //Changes for forgot password
        public async Task<User> ForgotPwdLoginCheck(DJangoRequest request)
        {
            // Filled by the forgot-password validator and read only inside the lambda.
            User loginuser = null;
            // The returned User starts empty and receives only identity fields or ErrorData.
            User trimmedUser = new User();

            try
            {
                // Begins entry for the forgot-password check.
                auditLog.Info("ForgotPwdLoginCheck:-->Begins", request);
                // Uses the forgot-password variant of the validator; the status codes are then
                // mapped exactly as in Login.
                loginuser = TokenManager.IsValidUserTokenForgotPassword(request);
                // Same Task.Run wrapping as Login; the work inside is synchronous.
                await Task.Run(() =>
                {
                    // Status 0 fills in identity only.
                    if (loginuser.isValidUser == 0)
                    {
                        // Success entry, written before the identity fields are copied.
                        auditLog.Info("Successfully generated token: " + loginuser.isValidUser, request);
                        // Unlike Login, only the enable flags, header URL and email, and the two
                        // user ids are copied; no feature flags or VersionInfo are set.
                        trimmedUser.IsLoginEnabled = true;
                        trimmedUser.IsMobilityEnabled = true;
                        trimmedUser.ServiceIdentifier = request.Header.RegisteredUrl;
                        trimmedUser.Email = request.Header.Email;
                        trimmedUser.UserId = loginuser.UserId;
                        trimmedUser.UserSysID = loginuser.UserSysID;
                        
                    }
                    else if (loginuser.isValidUser == 1)
                    {
                        // Status 1 gives InvalidPasswordToken, as in Login.
                        trimmedUser.ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidPasswordToken,
                            ErrorMessage = "Invalid password token"
                        };
                        auditLog.Info("Invalid password token", request);
                    }
                    else if (loginuser.isValidUser == 2)
                    {
                        // Status 2 gives InvalidUserToken.
                        trimmedUser.ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"
                        };
                        auditLog.Info("Invalid user token", request);
                    }
                    else if (loginuser.isValidUser == 3)
                    {
                        // Status 3 gives UserTokenExpired with the message "Invalid User Token"
                        // and no audit entry, the same as Login; any other status returns an empty
                        // User.
                        trimmedUser.ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.UserTokenExpired,
                            ErrorMessage = "Invalid User Token"
                        };
                    }
                });
            }
            catch (Exception ex)
            {
                // Same error-log format as Login.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
                   request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Written only when the check completes without an exception.
            auditLog.Info("ForgotPwdLoginCheck:-->Ends", request);
            // Either identity fields or ErrorData are populated, depending on the status branch
            // taken.
            return trimmedUser;
        }

        /// <summary>
        /// Update Password
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public DJangoResponse UpdatePassword(DJangoRequest request)
        {
            // Synchronous operation that returns the TokenManager response directly.
            DJangoResponse response;
            try
            {
                // The audit tag here is UpdatePwd.
                auditLog.Info("UpdatePwd:-->Begins", request);
                // No IsValidateUserToken call is made in this method; building the response,
                // including any error, is left entirely to TokenManager.UpdatePassword.
                response = TokenManager.UpdatePassword(request);
            }
            catch (Exception ex)
            {
                // Failures are logged like in the async operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
                   request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                // Rethrown as a fault with the inner exception's text.
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Written only on the non-fault path.
            auditLog.Info("UpdatePwd:-->Ends", request);
            return response;
        }

        /// <summary>
        /// Get Version
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public VersionInfo GetVersion(DJangoRequest request)
        {
            // Synchronous operation that returns version information taken from TokenManager.
            VersionInfo response;
            try
            {
                // Begins entry for the version lookup.
                auditLog.Info("GetVersion:-->Begins", request);
                // There is no token check in this method; the request goes straight to
                // TokenManager.GetVersion, and its result is returned as given.
                response = TokenManager.GetVersion(request);

            }
            catch (Exception ex)
            {
                // The header fields are still logged, even though the request is not validated
                // here.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
                     request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                // Same fault conversion as the other operations.
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the version lookup.
            auditLog.Info("GetVersion:-->Ends", request);
            return response;
        }

        /// <summary>
        /// Get text codes
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<List<Contracts.TextCode>> GetTextCodes(DJangoRequest request)
        {
            // Repository for text codes, reused in GetOfflineData.
            TextCodeRepository txtcodeRepository = new TextCodeRepository();
            List<Contracts.TextCode> txtCodeList;
            try
            {
				// Begins entry for the text-code lookup.
				auditLog.Info("GetTextCodes:-->Begins", request);
                // A non-zero status skips the repository call.
                var loginUser = TokenManager.IsValidateUserToken(request);

                // Status 0 is the only value treated as valid.
                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The repository's list is returned as is.
                    txtCodeList = (await txtcodeRepository.GetTextCodes(request, loginUser));
					auditLog.Info("Textcodes are received successfully", request);
				}
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // Placeholder TextCode that carries only the InvalidUserToken error.
                    Contracts.TextCode textCodes = new Contracts.TextCode
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    // A rejected call returns a one-item list that holds that placeholder.
                    txtCodeList = new List<Contracts.TextCode> { textCodes };
                }

            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
                     request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry, not written on faults.
            auditLog.Info("GetTextCodes:-->Ends", request);
            return txtCodeList;
        }

        /// <summary>
        /// Remove time entry
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> RemoveTimeEntry(DJangoRequest request)
        {
            // BillingRepository also handles deleting time entries.
            BillingRepository billingRepository = new BillingRepository();
            DJangoResponse mobcopResponse;

            try
            {
				// Begins entry, written before the token check, so rejected delete attempts are
				// recorded too.
				auditLog.Info("RemoveTimeEntry:-->Begins", request);
				// The delete goes ahead only when the status is 0.
				var loginUser = TokenManager.IsValidateUserToken(request);
                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // DeleteTimeEntry receives the validated user along with the request, so what
                    // gets removed is decided by the repository.
                    mobcopResponse = await billingRepository.DeleteTimeEntry(request, loginUser);
                    // Logged after the repository returns, even if its response carries ErrorData.
                    auditLog.Info("Time entry removed successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // A rejected delete returns this ErrorData response and the repository is
                    // never called.
                    DJangoResponse invalidTokenResponse = new DJangoResponse
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    mobcopResponse = invalidTokenResponse;
                }
            }
            catch (Exception ex)
            {
                // Failed deletes are logged with the caller's header details and rethrown as a
                // fault.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
                     request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the delete.
            auditLog.Info("RemoveTimeEntry:-->Ends", request);
            return mobcopResponse;
        }

        /// <summary>
        /// Recall Time Entry
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> RecallTimeEntry(DJangoRequest request)
        {
            // BillingRepository is also used for recalling time entries.
            BillingRepository billingRepository = new BillingRepository();
            DJangoResponse mobcopResponse;

            try
            {
				// Begins entry for the recall.
				auditLog.Info("RecallTimeEntry:-->Begins", request);
				// Same validation gate as the other write operations.
				var loginUser = TokenManager.IsValidateUserToken(request);
                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The recall is done by the repository; this layer only passes along the
                    // response it returns.
                    mobcopResponse = await billingRepository.RecallTimeEntry(request, loginUser);
                    // Written once the repository returns, whatever its response holds.
                    auditLog.Info("Time entry recalled successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // A rejected recall gets the standard InvalidUserToken response.
                    DJangoResponse invalidTokenResponse = new DJangoResponse
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    mobcopResponse = invalidTokenResponse;
                }
            }
            catch (Exception ex)
            {
                // Same error handling as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
                     request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the recall.
            auditLog.Info("RecallTimeEntry:-->Ends", request);
            return mobcopResponse;
        }


        /// <summary>
        /// Get Field Access Settings
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<FieldAccess> GetFieldAccessSettings(DJangoRequest request)
        {
            // Field access settings come from BillingRepository, not from a separate repository.
            BillingRepository billingRepository = new BillingRepository();
            FieldAccess fieldAccessResponse;
            try
            {
                // The audit tag here is FieldAccessSettings, without the Get prefix.
                auditLog.Info("FieldAccessSettings:-->Begins", request);
                // A non-zero status returns an error object instead of settings.
                var loginUser = TokenManager.IsValidateUserToken(request);
                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The repository builds the whole FieldAccess result for the validated user.
                    fieldAccessResponse = await billingRepository.GetFieldAccessSettings(request, loginUser);
                    // FAS in this message is the audit shorthand for field access settings.
                    auditLog.Info("FAS are received successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // A single FieldAccess object that carries only ErrorData, since this
                    // operation does not return a list.
                    FieldAccess invalidTokenResponse = new FieldAccess
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    fieldAccessResponse = invalidTokenResponse;
                }
            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " + 
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry, not written on faults.
            auditLog.Info("FieldAccessSettings:-->Ends", request);
            return fieldAccessResponse;
        }

        /// <summary>
        /// Get Matter Billing Aggreement
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Matter details</returns>
        public async Task<Contracts.Matter> GetMatterBillingAgreement(DJangoRequest request)
        {
            // Same repository type as GetMatters, here used for one matter's billing agreement.
            MatterRepository matterRepository = new MatterRepository();
            Contracts.Matter mba;

            try
            {
                // Begins entry for the billing-agreement lookup.
                auditLog.Info("GetMatterBillingAgreement:-->Begins", request);
                // The status from this check decides between the repository call and the error
                // object.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
					auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // Returns a single Matter carrying the billing agreement, not a list.
                    mba = (await matterRepository.GetMatterBillingAgreement(request, loginUser));
                    // MBA in this message is the shorthand for matter billing agreement.
                    auditLog.Info("MBA are received successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // On rejection a Matter holding only ErrorData is returned in place of the
                    // agreement.
                    mba = new Contracts.Matter
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                }

            }
            catch (Exception ex)
            {
                // Same error handling as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the agreement lookup.
            auditLog.Info("GetMatterBillingAgreement:-->Ends", request);
            return mba;
        }

        /// <summary>
        /// Get Calendar Summary
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<CalendarSummary> GetCalendarSummary(DJangoRequest request)
        {
            // Calendar data has its own repository, created per call.
            CalendarRepository calendarRepository = new CalendarRepository();
            CalendarSummary calSum;
            try
            {
				// Begins entry for the calendar summary.
				auditLog.Info("GetCalendarSummary:-->Begins", request);
                // Valid status 0 reaches the repository; anything else gets the error object.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
					// The summary for the validated user is returned without change.
					calSum = await calendarRepository.GetCalendarSummary(request, loginUser);
                    auditLog.Info("Calendar data are received successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
					// A CalendarSummary whose only content is the InvalidUserToken error.
					calSum = new CalendarSummary
					{
						ErrorData = new Error
						{
							ErrorCode = ErrorCodes.InvalidUserToken,
							ErrorMessage = "Invalid User Token"
						}
					};
                }

            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
                    request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the calendar summary.
            auditLog.Info("GetCalendarSummary:-->Ends", request);
            return calSum;
        }

        /// <summary>
        /// Get Expenses
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<List<Expense>> GetExpenses(DJangoRequest request)
        {
            // ExpenseRepository serves every expense operation in this class, and each call
            // creates its own instance.
            ExpenseRepository expenseRepository = new ExpenseRepository();
            List<Expense> expenseList;
            try
            {
                // Begins entry for the expense read.
                auditLog.Info("GetExpenses:-->Begins", request);
                // Same validation gate as the other reads.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // GetExpenseEntries supplies the list; the method name on the contract
                    // differs.
                    expenseList = (await expenseRepository.GetExpenseEntries(request, loginUser));
                    auditLog.Info("Expense details are received successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // Placeholder Expense that carries only ErrorData.
                    Expense expense = new Expense
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    // A rejected call returns a one-item list that holds that placeholder.
                    expenseList = new List<Expense> { expense };
                }

            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" + 
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the expense read.
            auditLog.Info("GetExpenses:-->Ends", request);
            return expenseList;
        }

        /// <summary>
        /// Get Expense Codes
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<List<Contracts.ExpenseCode>> GetExpenseCodes(DJangoRequest request)
        {
            // Expense codes come from ExpenseRepository, not from CodeRepository.
            ExpenseRepository expenseRepository = new ExpenseRepository();
            List<Contracts.ExpenseCode> expenseCodeList;

            try
            {
                // Begins entry for the expense-code lookup.
                auditLog.Info("GetExpenseCodes:-->Begins", request);
                // Note that GetOfflineData fetches these codes only when the user may use
                // expenses; this operation performs no such check itself.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The repository returns the code list, which is passed back unchanged.
                    expenseCodeList = (await expenseRepository.GetExpenseCodes(request, loginUser));
                    auditLog.Info("Expense Codes are received successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // Placeholder ExpenseCode that carries only ErrorData.
                    Contracts.ExpenseCode expCode = new Contracts.ExpenseCode
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    // A rejected call returns a one-item list that holds that placeholder.
                    expenseCodeList = new List<Contracts.ExpenseCode> { expCode };
                }

            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" + 
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the expense-code lookup.
            auditLog.Info("GetExpenseCodes:-->Ends", request);
            return expenseCodeList;
        }

        /// <summary>
        /// Save Expense Entries
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> SaveExpenseEntries(DJangoRequest request)
        {
            // Repository used for saving expense entries.
            ExpenseRepository expenseRepository = new ExpenseRepository();
            DJangoResponse mobcopResponse;

            try
            {
                // Begins entry for the expense save.
                auditLog.Info("SaveExpenseEntries:-->Begins", request);
                // The save runs only after a status of 0.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // Saving and building the response are left to the repository.
                    mobcopResponse = await expenseRepository.SaveExpenseEntries(request, loginUser);
                    // Written once the repository returns, even if its response carries ErrorData.
                    auditLog.Info("Expense details are saved successfully", request);
                }
                else
                {
                    // This failure message does not append the status value, unlike most others.
                    auditLog.Info("Token validation failed: ", request);
                    // The standard rejection response; nothing is saved.
                    DJangoResponse invalidTokenResponse = new DJangoResponse
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    mobcopResponse = invalidTokenResponse;
                }
            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" + 
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the expense save.
            auditLog.Info("SaveExpenseEntries:-->Ends", request);
            return mobcopResponse;
        }

        /// <summary>
        /// Remove Expense Entry
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> RemoveExpenseEntry(DJangoRequest request)
        {
            // Repository used for deleting an expense entry.
            ExpenseRepository expenseRepository = new ExpenseRepository();
            DJangoResponse mobcopResponse;

            try
            {
                // Begins entry for the expense delete.
                auditLog.Info("RemoveExpenseEntry:-->Begins", request);
                // The same token gate guards the delete.
                var loginUser = TokenManager.IsValidateUserToken(request);
                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // DeleteExpenseEntry performs the removal for the validated user.
                    mobcopResponse = await expenseRepository.DeleteExpenseEntry(request, loginUser);
                    auditLog.Info("Expense entry removed successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // A rejected delete returns ErrorData only.
                    DJangoResponse invalidTokenResponse = new DJangoResponse
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    mobcopResponse = invalidTokenResponse;
                }
            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the expense delete.
            auditLog.Info("RemoveExpenseEntry:-->Ends", request);
            return mobcopResponse;
        }

        /// <summary>
        /// Recall Expense Entry
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> RecallExpenseEntry(DJangoRequest request)
        {
            // Repository used for recalling an expense entry.
            ExpenseRepository expenseRepository = new ExpenseRepository();
            DJangoResponse mobcopResponse;

            try
            {
                // Begins entry for the expense recall.
                auditLog.Info("RecallExpenseEntry:-->Begins", request);
                // Only status 0 reaches the recall.
                var loginUser = TokenManager.IsValidateUserToken(request);
                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The recall result comes straight from the repository.
                    mobcopResponse = await expenseRepository.RecallExpenseEntry(request, loginUser);
                    auditLog.Info("Expense entry recalled successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // A rejected recall returns the standard InvalidUserToken response.
                    DJangoResponse invalidTokenResponse = new DJangoResponse
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    mobcopResponse = invalidTokenResponse;
                }
            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
							request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the expense recall.
            auditLog.Info("RecallExpenseEntry:-->Ends", request);
            return mobcopResponse;
        }

        /// <summary>
        /// Get Expense Attachment
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<ExpenseAttachment> GetExpenseAttachment(DJangoRequest request)
        {
            // The attachment is read through the expense repository.
            ExpenseRepository expenseRepository = new ExpenseRepository();
            ExpenseAttachment expenseAttach;
            try
            {
                // Begins entry for the attachment read.
                auditLog.Info("GetExpenseAttachment:-->Begins", request);
                // The token must validate before any attachment data is read.
                var loginUser = TokenManager.IsValidateUserToken(request);
                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The repository returns the attachment object for the validated user.
                    expenseAttach = await expenseRepository.GetExpenseAttachment(request, loginUser);
                    auditLog.Info("Attachment received successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // On rejection the attachment object holds only ErrorData.
                    expenseAttach = new ExpenseAttachment
                     {
                         ErrorData = new Error
                         {
                             ErrorCode = ErrorCodes.InvalidUserToken,
                             ErrorMessage = "Invalid User Token"
                         }
                     };
                }
            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
                    request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
                throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the attachment read.
            auditLog.Info("GetExpenseAttachment:-->Ends", request);
            return expenseAttach;
        }

        /// <summary>
        /// Save ExpenseAttachment
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DJangoResponse> SaveExpenseAttachment(DJangoRequest request)
        {
            // The attachment is saved through the expense repository.
            ExpenseRepository expenseRepository = new ExpenseRepository();
			DJangoResponse mobcopResponse;
			

			try
            {
				// Begins entry for the attachment save, written before validation.
				auditLog.Info("SaveExpenseAttachment:-->Begins", request);
                
                // The save goes ahead only when the status is 0.
                var loginUser = TokenManager.IsValidateUserToken(request);
                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // Storing the attachment and building the response are left to the repository.
                    mobcopResponse = await expenseRepository.SaveExpenseAttachment(request, loginUser);
                    auditLog.Info("Attachment saved successfully", request);
                }
                else
                {
                    // This failure message does not append the status value.
                    auditLog.Info("Token validation failed: ", request);
                    // A rejected save returns the standard InvalidUserToken response.
                    DJangoResponse invalidTokenResponse = new DJangoResponse
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                    mobcopResponse = invalidTokenResponse;
                }
            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" 
					+ request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the attachment save.
            auditLog.Info("SaveExpenseAttachment:-->Ends", request);
            return mobcopResponse;
        }

        /// <summary>
        /// Get User Permission
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<FirmUnitPermission> GetUserPermission(DJangoRequest request)
        {
            // Permissions come from the organizational-unit repository.
            OrganizationalUnitRepository orgUnitRepository = new OrganizationalUnitRepository();
            FirmUnitPermission objPermission;
            try
            {
                // Begins entry for the permission lookup.
                auditLog.Info("GetUserPermission:-->Begins", request);
                // Same validation gate as the other operations.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The FirmUnitPermission returned here is the same kind of object that
                    // GetOfflineData checks to decide whether to load expense codes.
                    objPermission = (await orgUnitRepository.GetUserPermission(request, loginUser));
                    auditLog.Info("Permission settings are received successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // On rejection the permission object holds only ErrorData.
                    objPermission = new FirmUnitPermission
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                }
            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry for the permission lookup.
            auditLog.Info("GetUserPermission:-->Ends", request);
            return objPermission;
        }

        /// <summary>
        /// Get Offline Data
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<OfflineData> GetOfflineData(DJangoRequest request)
        {
            // One container object is filled in piece by piece below and returned on both the
            // valid and the rejected path.
            OfflineData objOfflineData = new OfflineData();
            // One repository instance per data kind, all created up front whether or not
            // validation succeeds.
            ContactRepository contactRepository = new ContactRepository();
            MatterRepository matterRepository = new MatterRepository();
            CodeRepository codeRepository = new CodeRepository();
            ActCodeRepository activityRepository = new ActCodeRepository();
            TextCodeRepository txtCodeRepository = new TextCodeRepository();
            ExpenseRepository expRepository = new ExpenseRepository();
            OrganizationalUnitRepository orgUnitRepository = new OrganizationalUnitRepository();
            try
            {
                // Begins entry for the offline-data load.
                auditLog.Info("GetOfflineData:-->Begins", request);
                // A single validation covers all of the loads below; each repository gets the same
                // validated user.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    // This message omits the status value.
                    auditLog.Info("Successfully generated token: ", request);
                    // Permissions are loaded first because the expense-code decision below reads
                    // them.
                    objOfflineData.UserPermission = (await orgUnitRepository.GetUserPermission(request, loginUser));
                    // The loads run one after another, each awaited before the next starts, so the
                    // total time is the sum of all the repository calls.
                    objOfflineData.ActivityCodes = (await activityRepository.GetActCodes(request, loginUser));
                    objOfflineData.Contacts = (await contactRepository.GetContacts(request, loginUser));
                    // Expense codes are loaded only when the permission result has no ErrorData
                    // and its CanUseExpense is true; otherwise ExpenseCodes is not assigned here.
                    if (objOfflineData.UserPermission.ErrorData == null && objOfflineData.UserPermission.CanUseExpense)
                    {
                        // Same repository method that GetExpenseCodes calls.
                        objOfflineData.ExpenseCodes = (await expRepository.GetExpenseCodes(request, loginUser));
                    }
                    // The remaining lists are loaded regardless of permissions, and their own
                    // ErrorData is not inspected here.
                    objOfflineData.Matters = (await matterRepository.GetMatters(request, loginUser));
                    objOfflineData.TaskCodes = (await codeRepository.GetTaskCodes(request, loginUser));
                    objOfflineData.TextCodes = (await txtCodeRepository.GetTextCodes(request, loginUser));
                    // Written once every load has completed.
                    auditLog.Info("Offline data received successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: ", request);
                    // On rejection only the container's ErrorData is set, and none of its lists
                    // are assigned.
                    objOfflineData.ErrorData = new Error
                    {
                        ErrorCode = ErrorCodes.InvalidUserToken,
                        ErrorMessage = "Invalid User Token"
                    };
                }

            }
            catch (Exception ex)
            {
                // An exception in any one of the loads abandons the whole result; the partly
                // filled container is never returned.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID:" +
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry, written only when every load finished without an exception.
            auditLog.Info("GetOfflineData:-->Ends", request);
            return objOfflineData;
        }


        /// <summary>
        /// GetInquirySummary
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Task<ClientMatterInquiry></returns>
        public async Task<ClientMatterInquiry> GetInquirySummary(DJangoRequest request)
        {
			// Repository for the client/matter inquiry summary.
			InquiryRepository inquiryRepository = new InquiryRepository();
			ClientMatterInquiry clientMatterInquiry;
            try
            {
                // Begins entry for the inquiry summary.
                auditLog.Info("GetInquirySummary:-->Begins", request);
                // Same validation gate as the other operations.
                var loginUser = TokenManager.IsValidateUserToken(request);

                if (loginUser.isValidUser == 0)
                {
                    auditLog.Info("Successfully generated token: " + loginUser.isValidUser, request);
                    // The summary object is built entirely by the repository.
                    clientMatterInquiry = (await inquiryRepository.GetInquirySummary(request, loginUser));
                    auditLog.Info("Client/Matter Inquiry summary received successfully", request);
                }
                else
                {
                    auditLog.Info("Token validation failed: " + loginUser.isValidUser, request);
                    // On rejection the summary holds only ErrorData.
                    clientMatterInquiry = new ClientMatterInquiry
                    {
                        ErrorData = new Error
                        {
                            ErrorCode = ErrorCodes.InvalidUserToken,
                            ErrorMessage = "Invalid User Token"

                        }
                    };
                }

            }
            catch (Exception ex)
            {
                // Same error-log format as the other operations.
                errorLog.Error("OnPremiseError: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " +
					request.Header.FirmID + ", MsgType:" + request.Header.MessageType);
				throw new FaultException(ex.InnerException?.ToString());
            }
            // Ends entry, not written on faults.
            auditLog.Info("GetInquirySummary:-->Ends", request);
            return clientMatterInquiry;
        }

	}
}
