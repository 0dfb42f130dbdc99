/*
 * Keeps the program's fixed strings as compile-time constants in one class with nested groups:
 * user-facing message text, error code and message pairs, configuration key names, grid column
 * names, database connection parts and mail settings. Other code reads them by qualified name, as
 * ConnectionHelper does with Constant.Connection, RegistryHelper with Constant.Message and
 * SMTPService with LDNDefaultPort. Each member is const, so its value is copied into every calling
 * assembly when that assembly compiles. After a value changes, every project that uses it must be
 * rebuilt, or it keeps the old text.
 */
using System;

namespace ZalsaRen.AlrodorGo.Common
{
    /// <summary>
    /// Holds only constants and nested classes, so no instance is ever needed; members are reached
    /// as Constant.Name or Constant.Group.Name.
    /// </summary>
    public class Constant
    {
        #region Constant
        /// <summary>
        /// The value is the constant's own name rather than an address, the same pattern the API,
        /// LDN and Connection key constants follow below.
        /// </summary>
        public const string AlrodorGoHelpURL = "AlrodorGoHelpURL";

        public const string LicenseOrder = "(555) 010-0175";
        public const string ProductName = "Alrodor";

        public const string CustomerConstantKey = "<CUSTOMER_KEY>";

        /// <summary>
        /// Grid column constants mostly come in pairs: the plain member holds text such as "Go
        /// User", and the member ending in Property holds a name such as IsMobilityUser. In some
        /// pairs the two values differ, and in others they are equal, as with Email.
        /// </summary>
        public const string gridColHdrID = "ID";

        public const string gridColHdrChkUser = "Go User";
        public const string gridColHdrChkUserProperty = "IsMobilityUser";

        public const string gridColHdrChkSendInvite = "Send Invite";
        public const string gridColHdrChkSendInviteProperty = "SendInvite";

        public const string gridColHdrTextUser = "User ID/ Name";
        public const string gridColHdrTextUserProperty = "User";

        public const string gridColHdrTextEmail = "Email";
        public const string gridColHdrTextEmailProperty = "Email";

        public const string gridColHdrTextEmailChk = "Email_chk";
        public const string gridColHdrTextEmailChkProperty = "Email_chk";

        /// <summary>
        /// Its Property counterpart, gridColHdrMobileEnabledProperty, is declared further down with
        /// the same value.
        /// </summary>
        public const string gridColHdrMobileEnabled = "MobileEnabled";

        public const string gridColHdrChangePassword = "Password";
        public const string gridColHdrChangePasswordProperty = "Password";

        public const string gridColHdrPasswordCheck = "PasswordCheck";
        public const string gridColHdrPasswordCheckProperty = "PasswordCheck";

        public const string gridColHdrPasswordOrg = "PasswordOrg";
        public const string gridColHdrPasswordOrgProperty = "PasswordOrg";

        public const string griColHdrChangeLawyerNickName = "Nick Name";
        public const string griColHdrChangeLawyerNickNameProperty = "LawyerNickName";

        public const string gridColHdrTextLawyerID = "LawyerID";
        public const string gridColHdrTextLawyerIDProperty = "LawyerID";

        public const string gridColHdrUserID = "UserID";
        public const string gridColHdrUserIDProperty = "UserID";

        public const string gridColHdrMobileEnabledProperty = "MobileEnabled";

        public const string gridColHdrChangePasswordEnabled = "ChangePassword";
        public const string gridColHdrChangePasswordEnabledProperty = "ChangePassword";

        /// <summary>
        /// DefaultUser, DefaultUser1 and EnableDefaultUser have no Property counterpart; each value
        /// is the member's own name.
        /// </summary>
        public const string gridColHdrDefaultUser = "DefaultUser";
        public const string gridColHdrDefaultUser1 = "DefaultUser1";

        public const string gridColHdrEnableDefaultUser = "EnableDefaultUser";

        public const string gridColHdrTextOldEmail = "OldEmail";
        public const string gridColHdrTextOldEmailProperty = "OldEmail";

        public const string UserID = "<USER_ID>";
        public const string Password = "<PASSWORD>";
        public const string EncKey = "<ENCRYPTION_KEY>";

        public const string AdvSecuritySettingFileName = "Alrodor.txt";
        /// <summary>
        /// Ends with an equals sign, the form of a key=value prefix, so a setting's value follows
        /// it directly with no separator.
        /// </summary>
        public const string AdvSecuritySetting = "AdvancedSecurity=";

        /// <summary>
        /// The three LDN members hold their own names as values, like AlrodorGoHelpURL.
        /// </summary>
        public const string LDNIsActive = "LDNIsActive";
        public const string LDNFrequency = "LDNFrequency";
        public const string LDNLastRunTime = "LDNLastRunTime";
        /// <summary>
        /// Kept as a string, not a number. SMTPService.Port returns it when its port field is null,
        /// and 25 is the standard SMTP port.
        /// </summary>
        public const string LDNDefaultPort = "25";
        public const string NonOutlookMailBody = "";

        #endregion Constant

        #region Other Constants
        /// <summary>
        /// User-facing texts. AMPErrorMessage and LicenseOrderMessage each embed a phone number
        /// inside the string, so a number change has to be made in the text itself as well as in
        /// LicenseOrder.
        /// </summary>
        public class Message
        {
            /// <summary>
            /// The \n escape splits the message into two lines wherever it is shown.
            /// </summary>
            public const string AMPErrorMessage = "There was a problem with the Alrodor® Go or Alrodor Suite license  or the Annual Maintenance Plan.\nFor assistance, contact your system administrator or call (555) 010-0175 for help with licensing.";
            public const string MessageHeader = "Manage Alrodor® Go Users";
            public const string LicenseOrderMessage = "A license could not be assigned to the user selected because all licensed are already assigned. Either unassign a license or order more license by calling (555) 010-0158.";
            public const string AlrodorNotDetectedMessage = "Alrodor® was not detected on this computer. This utility must be run on a computer with Alrodor® installed.";
            public const string EnterEmail = "Email addressed are required for Alrodor Go users. Please enter a valid email address for the highlighted user.";

            public const string DuplicateEmail = "The user was unable to be added because the email address specified is already associated with a different Alrodor® user. To continue, assign the user a different email address.";

            public const string OverrideEmail = "The email address entered for this user form will overwrite the user email address already configured in Alrodor. Do you want to continue?";

            public const string CustomerDetailsError = "Unable to fetch Alrodor® Customer Details";

            /// <summary>
            /// Begins with a backslash, so concatenating it onto a folder path gives a full file
            /// path without adding a separator.
            /// </summary>
            public const string MailTemplatePath = "\\Template\\AlrodorGoTemp.html";

            public const string MailTo = "";

            public const string MailSubject = "Welcome to Alrodor® Go!";
            /// <summary>
            /// AMPExpireSoonMessage ends with a space, and AMPDays and AMPDay start with one, so
            /// the parts join around a count without extra spacing. For example, prefix + 5 +
            /// AMPDays reads "...will expire in 5 days", and prefix + 1 + AMPDay reads "...will
            /// expire in 1 day".
            /// </summary>
            public const string AMPExpireSoonMessage = "Your Annual Maintenance Plan (AMP) will expire in ";
            public const string AMPDays = " days";
            public const string AMPDay = " day";

            public const string SuccessMessage = "User credentials were successfully updated. If newly activated, user can immediately begin using Alrodor Go.";

            public const string SystemDBError = "A database error has occurred. Please make sure DB Revisions is updated and Alrodor Suite is installed.";
            public const string ValidEmail = "Please enter a valid email address";
            public const string PasswordMatch = "Passwords must match. Please enter and confirm matching passwords.";
            public const string ValidPassword = "The password is missing or is not strong. Please enter a strong password and it should match with 8-16 characters long with at least one numeric character, one upper and lower case character and one special character.";
            public const string ImplicitSave = "The login credentials for this user have changed but are not saved. Click OK to save them or Cancel to discard your changes.";
            public const string DataNotSaved = "Your changes are not saved, click OK to save the record or click Cancel to close the record without saving.";
            public const string EmailPwdRequired = "Valid emails and strong passwords are required. Please enter an email and password for the selected user and click Save.";
            public const string AlrodorDefaultCompany = "Alrodor default company not set.Please cancel the setup and use Alrodor License Manager to set the default company and try installing again";
            /// <summary>
            /// TrialExpiryWarning and SubscriptionExpiryWarning end with a space for the same kind
            /// of joining. SubscriptionAmpDays starts with a space and closes the sentence.
            /// </summary>
            public const string TrialExpiryWarning = "Your trial will expire in ";
            public const string SubscriptionExpiryWarning = "Your subscription has expired. Please renew within ";
            public const string SubscriptionAmpDays = " to retain access to Alrodor Go.";

            /// <summary>
            /// Each expiry notice is split into a title, a main text and a statement. The
            /// subscription statement ends in a colon and is followed by the two product lines
            /// below it.
            /// </summary>
            public const string TrialTitle = "Trial Expiration";
            public const string TrialMainText = "Your Alrodor Go trial has expired.";
            public const string TrialStatement = "You no longer have access to the Alrodor Go mobile app.";

            public const string SubscriptionTitle = "Subscription Expiration";
            public const string SubscriptionMainText = "Your Alrodor Go subscription has expired.";
            public const string SubscriptionStatement = "You no longer have access to the following :";
            public const string SubscriptionProduct1 = "- Alrodor Go Mobile App";
            public const string SubscriptionProduct2 = "- New software releases and updates";

            public const string DefaultLoginUncheck = "User cannot uncheck the 'Set as default login' for current company. To change the 'Set as default login' please check the same user in other company";

            #region Local Draft Notification
            /// <summary>
            /// Validation and result texts for the local draft notification settings and send.
            /// </summary>
            public const string InvalidFromEmail = "Please enter a valid From Email Address";
            public const string InvalidToEmail = "Please enter a valid To Email Address(es)";
            public const string SMTPHost = "SMTP Host required to send notifications!";
            public const string EmailNoRecords = "No local drafts found!";
            public const string LDNEmailSuccess = "Notification has been sent successfully.";
            public const string LDNEmailFailure = "An error occurred while sending notification.";
            public const string LocalDraftNotifications = "Local Draft Notifications";
            #endregion

        }

        /// <summary>
        /// Each code is a string of digits paired with a member of the same name plus Message. The
        /// nine codes here are all distinct but not in numeric order, so check the whole list for
        /// reuse before adding one.
        /// </summary>
        public class ErrorCode
        {
            public const string TokenEmpty = "1015";
            public const string TokenEmptyMessage = "Token should not be empty or null";

            public const string TimeStampEmpty = "1016";
            public const string TimeStampEmptyMessage = "Timestamp should not be empty or null";

            public const string InvalidUserToken = "1007";
            public const string InvalidUserTokenMessage = "Invalid User Token";


            public const string BodyEmpty = "1014";
            public const string BodyEmptyMessage = "Request body should not be empty or null";

            public const string EmailEmpty = "1023";
            public const string EmailEmptyMessage = "Email Id should not be empty or null";

            public const string DuplicateEmail = "1022";
            public const string DuplicateEmailMessage = "The user was unable to be added because the email address specified is already associated with an different Alrodor® user. To continue, assign the user a different email address.";

            public const string JSONFormat = "1020";
            public const string JSONFormatMessage = "Invalid json format, please try using valid json";


            /// <summary>
            /// The message ends with a space, so detail appended after it stays separated.
            /// </summary>
            public const string SystemException = "1024";
            public const string SystemExceptionMessage = "Internal System Exception ";

            public const string EmailInValid = "1002";
            public const string EmailInValidMessage = "Email Id is Invalid";
        }

        /// <summary>
        /// Names for the JSON web API. ContentType is the standard media type for JSON bodies, and
        /// the other values equal their own names.
        /// </summary>
        public class API
        {
            public const string ContentType = "application/json";
            public const string AlrodorGoAPIURL = "AlrodorGoAPIURL";
            public const string Token = "Token";
            public const string Timestamp = "Timestamp";

            public const string AlrodorGoRequestURI = "AlrodorGoRequestURI";
            public const string AlrodorGoRequestUsers = "AlrodorGoRequestUsers";
            public const string AlrodorGoRequestTenant = "AlrodorGoRequestTenant";
            public const string AlrodorGoSaveTenant = "AlrodorGoSaveTenant";
            public const string AlrodorGoSaveUserAccount = "AlrodorGoSaveUserAccount";

            public const string AlrodorGoLDNRequestURI = "AlrodorGoLDNRequestURI";
            public const string AlrodorGoSaveLDNSettings = "AlrodorGoSaveLDNSettings";
            public const string AlrodorGoLocalDraftURI = "AlrodorGoLocalDraftURI";
        }


        public class AlrodorUtility
        {
            public const string AlrodorGoKey = "<CUSTOMER_KEY>";
            public const string AlrodorEntitlementIdentifier = "<ENTITLEMENT_IDENTIFIER>";
            public const string ErrorLog = "ErrorLog";
            /// <summary>
            /// Ends with a colon and a space, so appended detail reads as "label: detail".
            /// </summary>
            public const string Exception = "Alrodor Go Exception: ";
            public const string AuditLog = "AuditLog";
            public const string Environnment = "Environnment";
            public const string Version = "Version";
        }

        /// <summary>
        /// Parts of the SQL Server connection that ConnectionHelper assembles.
        /// </summary>
        public class Connection
        {
            /// <summary>
            /// UserID and Password are hex text. ConnectionHelper.GetConStrAPI passes both to
            /// Encryption.DecryptFromHex with EncKey on every call, so a replacement value must be
            /// produced with that same key.
            /// </summary>
            public const string UserID = "<ENCRYPTED_DB_USER_ID>";
            public const string Password = "<ENCRYPTED_DB_PASSWORD>";
            /// <summary>
            /// Invariant name of the SQL Server ADO.NET provider, which GetConStrSQL sets as the
            /// provider of the Entity Framework connection string.
            /// </summary>
            public const string Provider = "System.Data.SqlClient";
            public const string Metadata = @"res://*/AlrodorUtilityEntities.csdl|res://*/AlrodorUtilityEntities.ssdl|res://*/AlrodorUtilityEntities.msl";
            /// <summary>
            /// ServerName and DatabaseName hold their own names as values.
            /// </summary>
            public const string ServerName = "ServerName";
            public const string DatabaseName = "DatabaseName";
            public const string EncKey = "<ENCRYPTION_KEY>";
        }
        public class LDNEmail
        {
            /// <summary>
            /// Subject and sender display name for the local draft notification mail.
            /// </summary>
            public const string Subject = "Users that have Local Draft Entries within AlrodorGo";
            public const string DisplayName = "Local Draft Notification";
        }
        public class EmailConstants
        {
            public const string MessageFrom = "notifications@vendor.example";
            public const string MessageFromName = "ZalsaRen AlrodorGo";
            public const string MessageTo = "support-team@vendor.example";
            /// <summary>
            /// Name of the appSettings key from which Utility.SendGrid reads its API key, not the
            /// key itself.
            /// </summary>
            public const string SendGrid = "SendGrid";
            public const string Subject = "Alrodor Go Entitlement Service - Exception";
            public const string DisplayName = "Alrodor Go Sync";
            public const string BodyContent = "<p>Hello,</p> <p>An error occurred on the Alrodor Go Entitlement service. Please check the error details below, </p> <p>";
            /// <summary>
            /// Host and port are both strings, and this port equals LDNDefaultPort.
            /// </summary>
            public const string SMTPHost = "203.0.113.45";
            public const string SMTPPort = "25";
        }
        #endregion
    }

}
