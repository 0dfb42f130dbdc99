/*
 * Defines three enums that classify outcomes: ErrorModule names the area a failure belongs to,
 * ErrorCodes gives numeric failure codes, and OnPremiseCodes lists four states from
 * LoginSuccessful to UserNotFound. ErrorModule and OnPremiseCodes number their members from zero
 * in declared order, while ErrorCodes sets each value explicitly. Alias members reuse existing
 * values, so they compare equal to the member they point to.
 */
namespace ZalsaRen.PM.DJango.Common
{
    /// <summary>
    /// Members take 0 to 15 by position, so Empty is 0 and is what an unset field holds; inserting
    /// a member before Response shifts every later number.
    /// </summary>
    public enum ErrorModule
    {
        Empty,
        Date,
        Client,
        Matter,
        TaskCode,
        ActivityCode,
        ExpenseCode,
        IncurredBy,
        Permission,
        AccountingPeriod,
        Time,
        Dev,
        Billing,
        BillingTime,
        Default,
        Response,

        /// <summary>
        /// Other names the service uses for the modules above; each keeps the value of its like.
        /// </summary>
        Task = TaskCode,
        /// <summary>
        /// Because aliases share values, ToString on such a value may return either name, while
        /// parsing accepts both.
        /// </summary>
        Activity = ActivityCode,
        Account = AccountingPeriod
    };

    /// <summary>
    /// PasswordMismatch is 0, so an unset ErrorCode reads as it; the other codes run 1001 to 1042
    /// without gaps.
    /// </summary>
    public enum ErrorCodes
    {
        PasswordMismatch = 0,
        MissingHeader = 1001,
        InvalidEmail = 1002,
        InvalidMessageHashLength = 1003,
        InvalidBodyHashLength = 1004,
        InvalidUser = 1005,
        UserNotFound = 1006,
        InvalidToken = 1007,
        NoRecordsFound = 1008,
        InvalidTextLength = 1009,
        IsRequiredField = 1010,
        Failed = 1011,
        LicenceExpired = 1012,
        MultipleRequests = 1013,
        InvalidRequestBody = 1014,
        IsEmptyToken = 1015,
        IsEmptyTimestamp = 1016,
        IncorrectPwdAccountLocked = 1017,
		OnPremiseServerDown = 1018,
        InvalidDurationFormat = 1019,
        InvalidJsonInputs = 1020,
        GenericOnPremiseException = 1021,
        DuplicateEmail = 1022,
        EmptyEmail = 1023,
        SystemError = 1024,

        TimeStampExpired = 1025,

        SameMBAWithBill = 1026,
        DiffMBAWithBill = 1027,
        NoMatterFound = 1028,
        InvalidSubaccount = 1029,
        ClientMatterMismatch = 1030,
        InvalidData = 1031,
        NoClientFound = 1032,
        ValidationFailed = 1033,
        PermissionDenied = 1034,
        InvalidCustomer = 1035,
        InvalidPasswordToken = 1036,
        UserTokenExpired = 1037,
        OnPremise_Empty_ContactId_and_MatterId = 1038,
        BillingConflict = 1039,
        WarningPopUp = 1040,
        Error = 1041,
        NoActivePeriods = 1042,

        /// <summary>
        /// Other names the service uses for the codes above; each keeps the value of its like.
        /// </summary>
        InvalidUserToken = InvalidToken,
        /// <summary>
        /// NoRecordsFound (1008) has four aliases, so a check against any of them matches the same
        /// code.
        /// </summary>
        ObjectNotFound = NoRecordsFound,
        NotFound = NoRecordsFound,
        RecordsNotFound = NoRecordsFound,
        SecurityUserNotExists = NoRecordsFound,
        OnPremise_Invalid_MatterId = NoMatterFound,
        OnPremise_Invalid_ContactID = NoClientFound,
        Validation = ValidationFailed,
        DifferentMBA = DiffMBAWithBill,
        SameMBA = SameMBAWithBill,
        ClientOrMatterMismatch = ClientMatterMismatch,
        NoPermission = PermissionDenied,
        EmptyInput = IsRequiredField
    }

    /// <summary>
    /// LoginSuccessful is 0 through UserNotFound at 3; this PasswordMismatch is separate from
    /// ErrorCodes.PasswordMismatch.
    /// </summary>
    public enum OnPremiseCodes
    {
        LoginSuccessful,
        PasswordMismatch,
        BodyHashMismatch,
        UserNotFound
    }
}
