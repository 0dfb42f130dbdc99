namespace ZalsaRen.PM.DJango.Common
{
    /// <summary>
    /// Sizes and codes shared by the service and its hosts.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Largest message, buffer and object graph the hosts accept, and the limit of every reader
        /// quota: the largest int, since they feed int and long properties alike.
        /// </summary>
        public const int MAX_MESSAGE_SIZE = int.MaxValue;
        public const int MAX_STRING_CONTENT_LENGTH = int.MaxValue;

        /// <summary>
        /// Instance: the firm has its own database and its codes are shown as stored. Tenant: the
        /// codes are cut to the firm's code sizes.
        /// </summary>
        public enum SubscriptionType
        {
            Instance,
            Tenant
        }

        /// <summary>
        /// The inquiry figures, each read through its own pair of procedures (by matter, by client).
        /// </summary>
        public enum DataInquiryType
        {
            GetClientMatterTimeBalance,
            GetClientMatterExpBalance,
            GetClientMatterArBalance,
            GetClientMatterBalanceSum,
            GetClientMatterLastRecptDate,
            GetTrustAccountBalanceSum
        }

        /// <summary>
        /// DTDocClass of the document tree rows: the same numbers as the document tree's
        /// TimeEntries (4900) and ExpenseEntries (5000) classes. A time batch and a recorded time
        /// entry share the time entries' class and root folder.
        /// </summary>
        public enum DocumentTreeDocClass
        {
            TimeBatch = 4900,
            RecordTime = 4900,
            ExpenseEntry = 5000
        }

        /// <summary>
        /// EntryState of a time entry saved from the app.
        /// </summary>
        public enum EntryStateFlag
        {
            EntrySave = 0
        }

        /// <summary>
        /// ApplicationSysNbr of an entry made from the app (time entries write the same 4).
        /// </summary>
        public enum Applications
        {
            AlrodorGo = 4
        }

        /// <summary>
        /// Regular: the state of an expense entry saved from the app; AlrodorGo: the status of an
        /// entry moved into Alrodor from the app (6, recorded).
        /// </summary>
        public enum ExpenseEntryState
        {
            Regular = 0,
            AlrodorGo = 6
        }

        /// <summary>
        /// AttachmentType of an expense receipt.
        /// </summary>
        public enum AttachmentType
        {
            Expense = 1
        }

        /// <summary>
        /// PrdState of an accounting period that takes no entries.
        /// </summary>
        public enum ActngPrdState
        {
            Locked = 1
        }
    }
}
