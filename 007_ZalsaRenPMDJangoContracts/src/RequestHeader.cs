/*
 * Per-message header. It holds the message type, id and timestamp, credentials, message and body
 * hashes, firm and sub-account selection, tenant and user ids, expiry figures, and send and draft
 * flags.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class RequestHeader
    {
        public string MessageType { get; set; }

        public string MessageId { get; set; }

        public string Timestamp { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string MessageHash { get; set; }

        public string FirmID { get; set; }

        public string FirmName { get; set; }

        public string SubAccountID { get; set; }

        /// <summary>
        /// SubAccountID holds a single id, while SubAccount lists several sub-accounts as strings.
        /// </summary>
        public IEnumerable<String> SubAccount { get; set; }

        public String RegisteredUrl { get; set; }

        public String BodyHash { get; set; }

        public String LoginUserId { get; set; }

        public String LoginPassword { get; set; }

        public String ServiceIdentifier { get; set; }

        public String UserID { get; set; }

        public String TenantID { get; set; }

        /// <summary>
        /// ExpDate, DaysToExpire and GraceDays are strings, while ShowExpiryWarning is a bool. User
        /// carries matching figures as DaysToExpire and GraceDaysToExpire.
        /// </summary>
        public string ExpDate { get; set; }

        public string DaysToExpire { get; set; }

        public bool ShowExpiryWarning { get; set; }

        public string GraceDays { get; set; }

        public bool HasSendToAlrodorPerm { get; set; }

        public bool IsSendToAlrodor { get; set; }

        public bool IsLocalDraftEntry { get; set; }
    }
}
