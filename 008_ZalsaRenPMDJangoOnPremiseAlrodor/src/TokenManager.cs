/*
 * Checks signed requests from a mobile client against the firm's Alrodor database, and serves
 * password updates and version data. Each public method opens a context for the firm named in the
 * request header and looks up the employee whose email matches and who is flagged as a valid
 * timekeeper. The two validation methods put a password into the request header, hash the header
 * fields and the body with TokenHelper, and compare the results with MessageHash and BodyHash.
 * They report 0 for success, 1 for a header mismatch, 2 for a body mismatch and 3 when no user is
 * found, and every step goes to a shared audit log.
 */
using System.Collections.Generic;
using System.Linq;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.Security;
using Newtonsoft.Json;
using System;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public static class TokenManager
    {
        /// <summary>
        /// OnPremiseToAlrodor audit log instance
        /// </summary>
        private static OnPremiseLog auditLog = new OnPremiseLog();

        /// <summary>
        /// Determines whether [is valid user token] [the specified request].
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public static User IsValidateUserToken(DJangoRequest request)
        {
            auditLog.Info("IsValidateUserToken:-->Begins", request);
            TokenHelper tokenValidator = new TokenHelper();
            User returnvalue = new User();
            string dbPassword = string.Empty;
            string dbMenuPermissions = string.Empty;
            auditLog.Info("Get the user details from the database using Email: " + request.Header.Email + ", FirmID: " + request.Header.FirmID + ", MsgType: " + request.Header.MessageType);
            
            // Usr only collects the database values; whether its Email gets set is what later
            // decides if a user was found.
            User Usr = new User();
            // The connection string is chosen by FirmID, so the same email can resolve to a
            // different employee, or to none, in each firm's database.
            using (var _dbContext = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
            {
                // Only employees flagged "Y" as valid timekeepers can sign in; FirstOrDefault
                // takes the first match if several share the email and gives null if none does.
                var entityUser = _dbContext.Employees.Where(x => x.EmpEmail == request.Header.Email && x.EmpValidAsTkpr== "Y").FirstOrDefault();
                
                if (entityUser != null)
                {
                    //Get user details from mobile
                    var mobileUser = _dbContext.MobileEmployees.FirstOrDefault(x => x.MEEmpSysNbr == entityUser.EmpSysNbr);
                    // An employee without a mobile record leaves Usr empty, so the request ends
                    // with code 3 exactly as an unknown email would.
                    if (mobileUser != null)
                    {
                        // The stored mobile password is used as it is; it becomes the header
                        // password that the client's MessageHash must have been built with.
                        string securedPassword = mobileUser.MEMobilePassword;
                        dbPassword = securedPassword;
                        Usr.Email = entityUser.EmpEmail;
                        Usr.UserSysID = entityUser.EmpSysNbr;
                        Usr.UserId = entityUser.EmpID;
                        Usr.UserName = entityUser.EmpName;
                        dbMenuPermissions = entityUser.EmpMnuPerm;
                    }
                }
            }

            // An empty Email here means no employee or no mobile record was found, and no hash
            // check is made on that path.
            if (!string.IsNullOrEmpty(Usr.Email))
            {
                returnvalue.Email = Usr.Email;

                returnvalue.Password = dbPassword;
                returnvalue.UserId = Usr.UserId;
                returnvalue.UserSysID = Usr.UserSysID;
                returnvalue.UserName = Usr.UserName;

                //Update request password
                request.Header.LoginPassword = returnvalue.Password;
                // Both header passwords are overwritten before hashing because GenerateHeaders
                // reads Header.Password, so the header token can only match if the client signed
                // with the stored password. The request is changed in place, so the caller sees
                // the stored password in its header afterwards.
                request.Header.Password = returnvalue.Password;

                // The header token covers the client's BodyHash as well, so the body hash is
                // itself protected by this first check.
                var headerToken = tokenValidator.GenerateToken(GenerateHeaders(request.Header, request));
                auditLog.Info("Successfully generated header token " + headerToken, request);
                auditLog.Info("Request header token " + request.Header.MessageHash, request);
                // Ordinal comparison makes the match exact and case-sensitive.
                if (string.Equals(headerToken, request.Header.MessageHash, System.StringComparison.Ordinal))
                {
                    auditLog.Info("Successfully validated header token", request);
                    var bodyToken = tokenValidator.GenerateToken(GenerateBodies(request.Body, request));
                    auditLog.Info("Successfully generated body token " + bodyToken, request);
                    auditLog.Info("Request body token " + request.Header.BodyHash, request);

                    // The body is hashed only once the header matches; a body mismatch gives code
                    // 2, while a header mismatch gives code 1 below.
                    if (string.Equals(bodyToken, request.Header.BodyHash, System.StringComparison.Ordinal))
                    {
                        // Code 0 means both tokens matched; only on this path are the setup
                        // options and permissions filled in.
                        returnvalue.isValidUser = 0;

                        // Get the time setup options from alrodor
                        var juTimeSetup = TransactionOptions.GetTransactionOptions(new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)));

                        returnvalue.IsTaskCodeEnabled = juTimeSetup.UseTaskCode;
                        returnvalue.IsActivityCodeEnabled = juTimeSetup.UseActivityCode;
                        returnvalue.IsTimeCode1Enabled = juTimeSetup.UseTimeCode1;
                        returnvalue.IsTimeCode2Enabled = juTimeSetup.UseTimeCode2;
                        returnvalue.IsTimeCode3Enabled = juTimeSetup.UseTimeCode3;
                        returnvalue.IsExpenseCode1Enabled = juTimeSetup.UseExpenseCode1;
                        returnvalue.IsExpenseCode2Enabled = juTimeSetup.UseExpenseCode2;
                        returnvalue.IsExpenseCode3Enabled = juTimeSetup.UseExpenseCode3;
                        returnvalue.UseIncurredBy = juTimeSetup.UseIncurredBy;
                        returnvalue.RequireIncurredBy = juTimeSetup.RequireIncurredBy;

                        // The four permission flags are set only when the header asks for them;
                        // otherwise they keep whatever values a new User starts with.
                        if(request.Header.HasSendToAlrodorPerm)
                        {
                            // Each flag reads single characters of the employee's menu permission
                            // string through Utility.Mid. A "Y" at position 1 grants all four at
                            // once; otherwise positions 90, 91, 184 and 190 each decide one flag.
                            // For example, "N" at position 1 and "Y" only at position 91 permits
                            // sending expenses and nothing else.
                            returnvalue.HasPermSendTimeToAlrodor = Utility.Mid(dbMenuPermissions, 1, 1) == "Y" || Utility.Mid(dbMenuPermissions, 90, 1) == "Y"; //new menu permission: Permitted to send 'time' to Alrodor
                            returnvalue.HasPermSendExpenseToAlrodor = Utility.Mid(dbMenuPermissions, 1, 1) == "Y" || Utility.Mid(dbMenuPermissions, 91, 1) == "Y"; //new menu permission: Permitted to send 'expense' to Alrodor
                            returnvalue.HasPermSubmitTimePrior = Utility.Mid(dbMenuPermissions, 1, 1) == "Y" || Utility.Mid(dbMenuPermissions, 184, 1) == "Y"; //new menu permission: Permitted to submit 'time' prior to 'incorrued' status
                            returnvalue.HasPermSubmitExpensePrior = Utility.Mid(dbMenuPermissions, 1, 1) == "Y" || Utility.Mid(dbMenuPermissions, 190, 1) == "Y"; //new menu permission: Permitted to submit 'expense' prior to 'incorrued' status
                        }

                        auditLog.Info("TaskCode, ActivityCode, TimeCode1, TimeCode2, TimeCode3:" + returnvalue.IsTaskCodeEnabled.ToString() + " ," + returnvalue.IsActivityCodeEnabled.ToString() + " ," + returnvalue.IsTimeCode1Enabled.ToString() + " ," + returnvalue.IsTimeCode2Enabled.ToString() + " ," + returnvalue.IsTimeCode3Enabled.ToString(), request);
                        auditLog.Info("UseIncurredBy, RequireIncurredBy, ExpCode1, ExpCode2, ExpCode3:" + returnvalue.UseIncurredBy.ToString() + " ," + returnvalue.RequireIncurredBy.ToString() + " ," + returnvalue.IsExpenseCode1Enabled.ToString() + " ," + returnvalue.IsExpenseCode2Enabled.ToString() + " ," + returnvalue.IsExpenseCode3Enabled.ToString(), request);
                        auditLog.Info("Successfully validated body token", request);
                    }
                    else
                    {
                        returnvalue.isValidUser = 2;
                        auditLog.Info("Token validation is failed due to mismatch bodyhash", request);
                    }
                }
                else
                {
                    returnvalue.isValidUser = 1;
                    auditLog.Info("Token validation is failed due to mismatch messagehash", request);
                }
            }
            else
            {
                auditLog.Info("User not found", request);
                returnvalue.isValidUser = 3;
            }
            auditLog.Info("IsValidateUserToken:-->Ends", request);

            // Email, Password, ids and name are already filled whenever a user was found, even if
            // a token check then failed, so callers must read isValidUser before trusting the
            // rest.
            return returnvalue;
        }

        /// <summary>
        /// Determines whether [is valid user token forgot password] [the specified request].
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public static User IsValidUserTokenForgotPassword(DJangoRequest request)
        {
            auditLog.Info("IsValidUserTokenForgotPassword:-->Begins", request);
            TokenHelper tokenValidator = new TokenHelper();
            User returnvalue = new User();
            string dbPassword = string.Empty;
            auditLog.Info("Get the user details from the database using ", request);
            User Usr = new User();
            using (var _dbContext = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
            {
                // Unlike sign-in, no mobile record is needed: any valid timekeeper with a matching
                // email counts as found, and UserName is left unset.
                var entityUser = _dbContext.Employees.Where(x => x.EmpEmail == request.Header.Email && x.EmpValidAsTkpr== "Y").FirstOrDefault();
                if (entityUser != null)
                {
                    // The password used for signing here is the same constant for every employee,
                    // not the employee's stored mobile password.
                    string securedPassword = "<FORGOT_PASSWORD_SECRET>";
                    dbPassword = securedPassword;
                    Usr.Email = entityUser.EmpEmail;
                    Usr.UserSysID = entityUser.EmpSysNbr;
                    Usr.UserId = entityUser.EmpID;
                }
            }

            if (!string.IsNullOrEmpty(Usr.Email))
            {
                returnvalue.Email = Usr.Email;
                returnvalue.Password = dbPassword;
                returnvalue.UserId = Usr.UserId;
                returnvalue.UserSysID = Usr.UserSysID;
                
                request.Header.LoginPassword = returnvalue.Password;
                // Header.Password becomes the token of that constant rather than the constant
                // itself, so on this path the header hash is built from the hashed form while
                // LoginPassword keeps the raw constant.
                request.Header.Password = tokenValidator.GenerateToken(new List<string>()
                                                                        {
                                                                           returnvalue.Password
                                                                        });

                // From here the checks follow the sign-in method, with the same codes, but success
                // loads no setup options or permissions.
                var headerToken = tokenValidator.GenerateToken(GenerateHeaders(request.Header, request));
                auditLog.Info("Successfully generated header token " + headerToken, request);
                auditLog.Info("Request header token " + request.Header.MessageHash, request);
                if (string.Equals(headerToken, request.Header.MessageHash, System.StringComparison.Ordinal))
                {
                    auditLog.Info("Successfully validated header token", request);
                    var bodyToken = tokenValidator.GenerateToken(GenerateBodies(request.Body, request));
                    auditLog.Info("Successfully generated body token " + bodyToken, request);
                    auditLog.Info("Request body token " + request.Header.BodyHash, request);

                    if (string.Equals(bodyToken, request.Header.BodyHash, System.StringComparison.Ordinal))
                    {
                        returnvalue.isValidUser = 0;
                        auditLog.Info("Successfully validated body token", request);
                    }
                    else
                    {
                        returnvalue.isValidUser = 2;
                        auditLog.Info("Token validation is failed due to mismatch bodyhash", request);
                    }
                }
                else
                {
                    returnvalue.isValidUser = 1;
                    auditLog.Info("Token validation is failed due to mismatch messagehash", request);
                }
            }
            else
            {
                auditLog.Info("User not found", request);
                returnvalue.isValidUser = 3;
            }
            auditLog.Info("IsValidUserTokenForgotPassword:-->Ends", request);

            return returnvalue;
        }

        /// <summary>
        /// Decryptions the TM desktop password.
        /// </summary>
        /// <param name="dbPassword">The db password.</param>
        /// <returns></returns>
        private static string DecrptTmDesktopPassword(string dbPassword)
        {
            // Decrypts the given value with Security.Encryption.DecryptString and one fixed key,
            // so the same key applies to every password passed in.
            var decodePassword = Security.Encryption.DecryptString(dbPassword, "<DECRYPTION_KEY>");
            return decodePassword;
        }
        
        /// <summary>
        /// Generates the headers.
        /// </summary>
        /// <param name="tokenHeader">The token header.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        private static List<string> GenerateHeaders(RequestHeader tokenHeader, DJangoRequest request)
        {
          // The header token is built from these six values in this order; Password is whatever
          // the caller placed in the header just before, and BodyHash is the hash the client
          // claims for the body.
          var headerList = new List<string>()
                             {
                                 tokenHeader.MessageType,
                                 tokenHeader.MessageId,
                                 tokenHeader.Timestamp,
                                 tokenHeader.Email,
                                 tokenHeader.Password,
                                 tokenHeader.BodyHash
                             };

            // Only the message ID, timestamp and body hash are logged from the header.
            auditLog.Info("RequestHeader ==> " + tokenHeader.MessageId + ":" + tokenHeader.Timestamp + ":" + tokenHeader.BodyHash, request);

            return headerList;
        }

        /// <summary>
        /// Generates the bodies.
        /// </summary>
        /// <param name="tokenBody">The token body.</param>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        private static List<string> GenerateBodies(RequestBody tokenBody, DJangoRequest request)
        {
            // Only the raw MessageContent takes part in the body token; no other body field is
            // hashed.
            var bodyList = new List<string>()
                             {
                                 tokenBody.MessageContent
                             };

            auditLog.Info("RequestBody ==> " + tokenBody.MessageContent, request);
            return bodyList;
        }

        /// <summary>
        /// Updates the password.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public static DJangoResponse UpdatePassword(DJangoRequest request)
        {
            DJangoResponse response = new DJangoResponse();
            using (var _dbContext = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
            {
                try
                {
                    // Uses the same lookup as sign-in, so only an employee flagged as a valid
                    // timekeeper can have a password changed.
                    var entityUser = _dbContext.Employees.Where(x => x.EmpEmail == request.Header.Email && x.EmpValidAsTkpr == "Y").FirstOrDefault();

                    if (entityUser != null)
                    {
                        //Get user details from mobile
                        var mobileUser = _dbContext.MobileEmployees.Where(data => data.MEEmpSysNbr == entityUser.EmpSysNbr).SingleOrDefault();
                        // SingleOrDefault above throws if the employee has more than one mobile
                        // record; with none, nothing is saved and Sysid stays unset.
                        if (mobileUser != null)
                        {
                            // An empty or missing Header.Password leaves the stored password
                            // unchanged, yet the created date below is still moved to today and
                            // saved.
                            if (!string.IsNullOrEmpty(request.Header.Password))
                                mobileUser.MEMobilePassword = request.Header.Password;

                            //Set password expiry details
                            mobileUser.MEMPasswordCreatedDate = DateTime.Today;

                            _dbContext.SaveChanges();
                            // Sysid becomes "True" only after SaveChanges returns, so any other
                            // value means nothing was written.
                            response.Sysid = "True";
                        }
                    }
                }                
                catch
                {
                    // Errors, including a failed save, are rethrown with their original stack, and
                    // the context is still disposed as they leave the using block.
                    throw;
                }
            }
            return response;
        }

        /// <summary>
        /// Gets the current local versions.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public static VersionInfo GetVersion(DJangoRequest request)
        {
            VersionInfo userversionInfo = new VersionInfo();
            using (var _dbContext = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
            {
                try
                {
                    // Version data is returned only for a known timekeeper; for anyone else an
                    // empty VersionInfo goes back.
                    var entityUser = _dbContext.Employees.Where(x => x.EmpEmail == request.Header.Email && x.EmpValidAsTkpr == "Y").FirstOrDefault();

                    if (entityUser != null)
                    {
                        // GetVersionInfo reads the request body again on its own, so the employee
                        // lookup here serves only as a gate.
                        userversionInfo = GetVersionInfo(request);
                    }
                }
                catch
                {
                    throw;
                }
            }
            return userversionInfo;
        }

        /// <summary>
        /// Gets the version information.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public static VersionInfo GetVersionInfo(DJangoRequest request)
        {
            // The body must be JSON for VersionRequest: a JSON null yields null and the log line
            // is skipped, while invalid JSON makes the deserializer throw.
            VersionRequest webData = JsonConvert.DeserializeObject<VersionRequest>(request.Body.MessageContent);
            if (webData != null)
            {
                auditLog.Info("User Agent ==> " + webData.UserAgent + ", App Version ==> " + webData.AppVersion, request);
            }

            // CurrentVersion comes from the Version app setting, and a missing setting throws at
            // ToString; PreviousVersion is always "0". The client's reported version is logged but
            // never compared here.
            VersionInfo data = new VersionInfo
            {
                CurrentVersion = System.Configuration.ConfigurationManager.AppSettings["Version"].ToString(),
                PreviousVersion = "0"
            };
            return data;
        }
    }
}
