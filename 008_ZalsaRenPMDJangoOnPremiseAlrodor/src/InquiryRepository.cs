/*
 * Builds a client or matter financial inquiry summary from a JSON request. GetInquirySummary
 * parses the client and matter numbers and checks that the record exists in the firm's database.
 * It then calls ExecuteInquiryReader once per figure, and that helper picks a stored procedure by
 * whether a matter was given and by inquiry type, running it on the context's own connection. Rows
 * from each reader are folded into the ClientMatterInquiry: unbilled time and expense, aged
 * receivables, balance due, prepaid and trust balances, and last bill and receipt dates.
 * Validation failures come back in ErrorData, and other exceptions reach the caller.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using log4net;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using Newtonsoft.Json;
using DJangoErrors = ZalsaRen.PM.DJango.Common.Error;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class InquiryRepository
    {
        /// <summary>
        /// log4net logger named ServiceErrorLog, created with each repository instance together
        /// with an OnPremiseLog.
        /// </summary>
        ILog errorLog = LogManager.GetLogger("ServiceErrorLog");
        OnPremiseLog auditLog = new OnPremiseLog();
        #region Constructor

        public InquiryRepository()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs all database work inside one Task.Run and returns the summary object that the
        /// lambda fills in, so the result is complete only after the await. When the IDs fail the
        /// checks, or the matter or client is not found, the summary comes back with ErrorData set
        /// and no amounts filled in.
        /// </summary>
        public async System.Threading.Tasks.Task<ClientMatterInquiry> GetInquirySummary(DJangoRequest request, User loginUser)
        {
            ClientMatterInquiry inquirySummary = new ClientMatterInquiry();
            try
            {
                // MessageContent is JSON for a ClientMatterInquiryRequest. ContactID and MatterID
                // arrive as strings and are converted to numbers only below.
                var inquiryRequest = JsonConvert.DeserializeObject<ClientMatterInquiryRequest>(request.Body.MessageContent);

                // Passes when at least one ID is not blank and the two are not both "0". For
                // example, ContactID "12" with MatterID "" passes, while "0" with "0" fails and
                // falls to the empty-ID error.
                if ((!string.IsNullOrWhiteSpace(inquiryRequest.ContactID) || !string.IsNullOrWhiteSpace(inquiryRequest.MatterID)) 
                    && (inquiryRequest.ContactID != "0" || inquiryRequest.MatterID != "0"))
                {
                    int daysOld = 0;
                    int sysNumber = 0;
                    bool requestHasMatter = false;
                    // A non-blank MatterID takes precedence: the matter number drives every query,
                    // and ContactID is used only to check the matter's client. Convert.ToInt32
                    // throws FormatException on non-numeric text, and that exception leaves
                    // through the catch.
                    if (!string.IsNullOrWhiteSpace(inquiryRequest.MatterID))
                    {
                        sysNumber = Convert.ToInt32(inquiryRequest.MatterID);
                        requestHasMatter = true;
                    }
                    else
                    {
                        sysNumber = Convert.ToInt32(inquiryRequest.ContactID);
                        requestHasMatter = false;
                    }

                    // Blocking Entity Framework and ADO.NET calls run on a thread-pool thread. The
                    // lambda writes directly into inquirySummary, which it captures from the
                    // enclosing method.
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        // Disposing the context at the end of this block also releases the
                        // connection that ExecuteInquiryReader opened on it.
                        using (var db = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                        {
                            if (requestHasMatter)
                            {
                                // ContactID must also be numeric here: an empty or whitespace
                                // string makes Convert.ToInt32 throw, while null converts to 0.
                                int contactID = Convert.ToInt32(inquiryRequest.ContactID);
                                // Both the matter number and its client number must match, so a
                                // matter filed under a different client is reported as missing.
                                // SingleOrDefault returns null when no row matches and throws when
                                // more than one does.
                                var matter = db.Matters.Where(p => p.MatSysNbr == sysNumber && p.MatCliNbr == contactID).SingleOrDefault();
                                if (matter == null)
                                {
                                    inquirySummary.ErrorData = new DJangoErrors()
                                    {
                                        ErrorCode = DJango.Common.ErrorCodes.OnPremise_Invalid_MatterId,
                                        ErrorMessage = @"The matter does not exist in the database"
                                    };
                                }
                            }
                            else
                            {
                                // Looks up the client by system number alone; the same null and
                                // duplicate rules as the matter check apply.
                                var clientRec = db.Clients.Where(p => p.CliSysNbr == sysNumber).SingleOrDefault();
                                if (clientRec == null)
                                {
                                    inquirySummary.ErrorData = new DJangoErrors()
                                    {
                                        ErrorCode = DJango.Common.ErrorCodes.OnPremise_Invalid_ContactID,
                                        ErrorMessage = @"The client does not exist in the database"
                                    };
                                }
                            }
                            // The financial procedures run only if the existence check left no
                            // error.
                            if (inquirySummary.ErrorData == null)
                            {
                                // Each row adds column 1 to UnBilledTotal, adding zero when column
                                // 0 is DBNull, and the total is rounded to two places after every
                                // addition. Example: rows of 100.50 and 20.25 give 120.75.
                                DbDataReader reader = ExecuteInquiryReader(db, requestHasMatter, sysNumber, Constants.DataInquiryType.GetClientMatterTimeBalance);
                                while (reader.Read())
                                {
                                    inquirySummary.UnBilledTotal = DJango.Common.Utility.Round(inquirySummary.UnBilledTotal + (reader[0] != System.DBNull.Value ? reader.GetFieldValue<decimal>(1) : 0), 2);
                                }

                                // Expense rows are added to the same UnBilledTotal, so it ends as
                                // unbilled time plus unbilled expense.
                                reader = ExecuteInquiryReader(db, requestHasMatter, sysNumber, Constants.DataInquiryType.GetClientMatterExpBalance);
                                while (reader.Read())
                                {
                                    inquirySummary.UnBilledTotal = DJango.Common.Utility.Round(inquirySummary.UnBilledTotal + (reader[0] != System.DBNull.Value ? reader.GetFieldValue<decimal>(1) : 0), 2);
                                }

                                // Aged receivables: column 0 is a date and column 3 an amount. The
                                // whole days from that date to today pick a bucket: up to 30 is
                                // current (future dates give negative days and land here too),
                                // then 31–60, 61–90, 91–120, and anything over 120. Example: a
                                // date 45 days ago adds its amount to Due_31_60_Days.
                                reader = ExecuteInquiryReader(db, requestHasMatter, sysNumber, Constants.DataInquiryType.GetClientMatterArBalance);
                                while (reader.Read())
                                {
                                    daysOld = (System.DateTime.Now.Date - reader.GetFieldValue<System.DateTime>(0)).Days;
                                    if (daysOld <= 30)
                                    {
                                        inquirySummary.DueCurrent = DJango.Common.Utility.Round(inquirySummary.DueCurrent + reader.GetFieldValue<decimal>(3), 2);
                                    }
                                    else if (daysOld > 30 && daysOld <= 60)
                                    {
                                        inquirySummary.Due_31_60_Days = DJango.Common.Utility.Round(inquirySummary.Due_31_60_Days + reader.GetFieldValue<decimal>(3), 2);
                                    }
                                    else if (daysOld > 60 && daysOld <= 90)
                                    {
                                        inquirySummary.Due_61_90_Days = DJango.Common.Utility.Round(inquirySummary.Due_61_90_Days + reader.GetFieldValue<decimal>(3), 2);
                                    }
                                    else if (daysOld > 90 && daysOld <= 120)
                                    {
                                        inquirySummary.Due_91_120_Days = DJango.Common.Utility.Round(inquirySummary.Due_91_120_Days + reader.GetFieldValue<decimal>(3), 2);
                                    }
                                    else
                                    {
                                        inquirySummary.Due_121_PlusDays = DJango.Common.Utility.Round(inquirySummary.Due_121_PlusDays + reader.GetFieldValue<decimal>(3), 2);
                                    }
                                }
                                // BalanceDue is the sum of the five aging buckets, so it covers
                                // only the receivables rows and not the unbilled amounts.
                                inquirySummary.BalanceDue = DJango.Common.Utility.Round((inquirySummary.DueCurrent + inquirySummary.Due_31_60_Days + inquirySummary.Due_61_90_Days + inquirySummary.Due_91_120_Days + inquirySummary.Due_121_PlusDays), 2);

                                // Only the first row is read. Column 0 is the prepaid balance
                                // (DBNull gives zero), and columns 1 and 2 are the last bill and
                                // last receipt dates.
                                reader = ExecuteInquiryReader(db, requestHasMatter, sysNumber, Constants.DataInquiryType.GetClientMatterBalanceSum);
                                if (reader.Read())
                                {
                                    inquirySummary.PrepaidBalance = DJango.Common.Utility.Round((reader[0] != System.DBNull.Value ? reader.GetFieldValue<decimal>(0) : 0), 2);
                                    inquirySummary.LastBillDate = reader.GetFieldValue<System.DateTime>(1);
                                    inquirySummary.LastReceiptDate = reader.GetFieldValue<System.DateTime>(2);
                                }

                                // Takes the first column of the first row from the trust balance
                                // procedure, using zero when it is DBNull.
                                reader = ExecuteInquiryReader(db, requestHasMatter, sysNumber, Constants.DataInquiryType.GetTrustAccountBalanceSum);
                                if (reader.Read())
                                {
                                    inquirySummary.PrepaidCashBalance = DJango.Common.Utility.Round((reader[0] != System.DBNull.Value ? reader.GetFieldValue<decimal>(0) : 0), 2);
                                }


                                // Runs the same inquiry type as the step above and stores its
                                // first column in TrustAccountBalance.
                                reader = ExecuteInquiryReader(db, requestHasMatter, sysNumber, Constants.DataInquiryType.GetTrustAccountBalanceSum);
                                if (reader.Read())
                                {
                                    inquirySummary.TrustAccountBalance = DJango.Common.Utility.Round((reader[0] != System.DBNull.Value ? reader.GetFieldValue<decimal>(0) : 0), 2);
                                }
                            }
                        }
                    });

                }
                else
                {
                    // Reached when both IDs are blank or both are "0"; no database work is done.
                    inquirySummary.ErrorData = new DJangoErrors()
                    {
                        ErrorCode = DJango.Common.ErrorCodes.OnPremise_Empty_ContactId_and_MatterId,
                        ErrorMessage = @"Client or Matter should not be empty or null and should be valid data"
                    };
                }

            }
            catch (Exception inquiryException)
            {
                // Any failure, including parse, conversion and database errors, propagates to the
                // caller, so no partial summary is returned.
                throw inquiryException;
            }
            return inquirySummary;
        }

        private DbDataReader ExecuteInquiryReader(AlrodorEntities db, bool hasMatter, int systemNumber, Constants.DataInquiryType dataInquiryType)
        {
            var cmd = db.Database.Connection.CreateCommand();
            DbParameter param = new SqlParameter()
            {
                Value = systemNumber
            };
            if (hasMatter)
            {
                param.ParameterName = "@pMatter";
                param.DbType = System.Data.DbType.Int32;
                switch (dataInquiryType)
                {
                    case Constants.DataInquiryType.GetClientMatterTimeBalance:
                        cmd.CommandText = "qsUnbilledTimeDateAmountByMatter";
                        break;
                    case Constants.DataInquiryType.GetClientMatterExpBalance:
                        cmd.CommandText = "qsUnbilledExpenseDateAmountByMatter";
                        break;
                    case Constants.DataInquiryType.GetClientMatterArBalance:
                        cmd.CommandText = "qsARMatBldMinusRcvdByMatter";
                        break;
                    case Constants.DataInquiryType.GetClientMatterBalanceSum:
                        cmd.CommandText = "qsMatterInfoForInquiryByMatter";
                        break;
                    case Constants.DataInquiryType.GetClientMatterLastRecptDate:
                        cmd.CommandText = "qsMatterInfoForInquiryBByMatter";
                        break;
                    case Constants.DataInquiryType.GetTrustAccountBalanceSum:
                        cmd.CommandText = "qsTrustAccountBalanceSumByMatter";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                param.ParameterName = "@pClient";
                param.DbType = System.Data.DbType.Int32;
                switch (dataInquiryType)
                {
                    case Constants.DataInquiryType.GetClientMatterTimeBalance:
                        cmd.CommandText = "qsUnbilledTimeDateAmountByClient";
                        break;
                    case Constants.DataInquiryType.GetClientMatterExpBalance:
                        cmd.CommandText = "qsUnbilledExpenseDateAmountByClient";
                        break;
                    case Constants.DataInquiryType.GetClientMatterArBalance:
                        cmd.CommandText = "qsARMatBldMinusRcvdByClient";
                        break;
                    case Constants.DataInquiryType.GetClientMatterBalanceSum:
                        cmd.CommandText = "qsMatterInfoForInquiryByClient";
                        break;
                    case Constants.DataInquiryType.GetClientMatterLastRecptDate:
                        cmd.CommandText = "qsMatterInfoForInquiryBByClient";
                        break;
                    case Constants.DataInquiryType.GetTrustAccountBalanceSum:
                        cmd.CommandText = "qsTrustAccountBalanceSumByClient";
                        break;
                    default:
                        break;
                }
            }

            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.Parameters.Add(param);
            // Opens the connection only on first use; after that it stays open for later calls
            // until the context is disposed.
            if (db.Database.Connection.State == System.Data.ConnectionState.Closed)
            {
                db.Database.Connection.Open();
            }

            DbDataReader reader = cmd.ExecuteReader();
            return reader;
        }
        #endregion
    }
}
