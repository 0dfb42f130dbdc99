/*
 * Profile of a signed-in user. It holds firm and user identity, login and mobility flags,
 * expiry-warning figures, which time and expense code fields are enabled, incurred-by rules, send
 * and prior-submit permissions, the active sub-account and version details. UserId, Password and
 * ErrorData are marked JsonIgnore, so Newtonsoft skips them in both directions. Every other public
 * property, including UserDbPassword, is written to JSON.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class User
    {

        public int UserSysID { get; set; }

        public string FirmID { get; set; }

        public string FirmName { get; set; }

        [JsonIgnore]
        public string UserId { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        [JsonIgnore]
        public string Password { get; set; }

        public bool IsMobilityEnabled { get; set; }

        public bool IsLoginEnabled { get; set; }

        public bool ShowExpiryWarning { get; set; }

        public string DaysToExpire { get; set; }

        public string GraceDaysToExpire { get; set; }

        public int TokenStatus { get; set; }

        public String ServiceIdentifier { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }

        public string UserDbPassword { get; set; }

        public int isValidUser { get; set; }

        public bool IsTaskCodeEnabled { get; set; }

        public bool IsActivityCodeEnabled { get; set; }

        public bool IsTimeCode1Enabled { get; set; }

        public bool IsTimeCode2Enabled { get; set; }

        public bool IsTimeCode3Enabled { get; set; }

        public bool IsExpenseCode1Enabled { get; set; }

        public bool IsExpenseCode2Enabled { get; set; }

        public bool IsExpenseCode3Enabled { get; set; }

        /// <summary>
        /// HasMultipleSubAccount is a separate flag from SubAccount, which holds only one
        /// sub-account.
        /// </summary>
        public bool HasMultipleSubAccount { get; set; }

        /// <summary>
        /// UseIncurredBy and RequireIncurredBy are independent bools. Expense.UseIncurredBy records
        /// the choice for each individual entry.
        /// </summary>
        public bool UseIncurredBy { get; set; }

        public bool RequireIncurredBy { get; set; }

        public bool HasSendToAlrodorPerm { get; set; }

        public bool HasPermSendTimeToAlrodor { get; set; }

        public bool HasPermSendExpenseToAlrodor { get; set; }

        public bool HasPermSubmitTimePrior { get; set; }

        public bool HasPermSubmitExpensePrior { get; set; }

        public SubAccount SubAccount { get; set; }


        public VersionInfo VersionInfo { get; set; }
    }
}
