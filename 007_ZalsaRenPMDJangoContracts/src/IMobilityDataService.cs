/*
 * Declares the WCF service contract for mobility data: matters, contacts, billing and expense
 * entries, code lists, login and password handling, permissions, calendar and offline data. Every
 * operation takes a single DJangoRequest and carries two attributes, OperationContract with its
 * own action and reply-action strings and WebGet with a UriTemplate. The same method can therefore
 * be reached by message action or by an HTTP GET on that path, answering with a JSON body. With
 * Bare body style, the JSON reply is the serialized return value itself, not an object wrapping
 * it. Most operations return a Task so an implementation can complete them asynchronously.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Threading.Tasks;
namespace ZalsaRen.PM.DJango.Contracts
{
    /// <summary>
    /// This Service Contract defines all mobility data access methods.
    /// </summary>
    [ServiceContract(Namespace = "sb://mobility.example/mobility/nettcp")]
    public interface IMobilityDataService
    {
        /// <summary>
        /// Web Get [wg-GetMatters-20120841] WebGet annotations are used to annotate service 
        /// operations that should be exposed using HTTP GET requests.
        /// </summary>
        [WebGet(UriTemplate = "getMatters", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getMatters", ReplyAction = "getMattersResponse")]
        [return: MessageParameter(Name = "matters")]
        Task<List<Matter>> GetMatters(DJangoRequest request);

        /// <summary>
        /// Web Get [wg-GetContacts-20120841] WebGet annotations are used to annotate service 
        /// operations that should be exposed using HTTP GET requests.
        /// </summary>
        [WebGet(UriTemplate = "getContacts", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getContacts", ReplyAction = "getContactsResponse")]
        [return: MessageParameter(Name = "contacts")]
        Task<List<Contact>> GetContacts(DJangoRequest request);

        /// <summary>
        /// Web Get [wg-GetBillings-20120841] WebGet annotations are used to annotate service 
        /// operations that should be exposed using HTTP GET requests.
        /// </summary>
        [WebGet(UriTemplate = "getBillings", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getBillings", ReplyAction = "getBillingsResponse")]
        [return: MessageParameter(Name = "billings")]
        Task<List<Billing>> GetBillings(DJangoRequest request);
        /// <summary>
        /// Web Get [wg-SaveBillingEntries-20120841]
        /// WebGet annotations are used to annotate service operations 
        /// that should be exposed using HTTP GET requests.
        /// </summary>
        [WebGet(UriTemplate = "SaveBillingEntries", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "SaveBillingEntries", ReplyAction = "SaveBillingEntries")]
        [return: MessageParameter(Name = "billingDetails")]
        Task<DJangoResponse> SaveBillingEntries(DJangoRequest request);

        /// <summary>
        /// HTTP clients reach this operation at getBillingCodes, and the reply is named
        /// billingCodes even though it carries TaskCode items. The route comes from the
        /// UriTemplate, not the method name, so renaming the method leaves the URL unchanged, while
        /// editing the template breaks existing callers.
        /// </summary>
        [WebGet(UriTemplate = "getBillingCodes", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getBillingCodes", ReplyAction = "getBillingCodesResponse")]
        [return: MessageParameter(Name = "billingCodes")]
        Task<List<TaskCode>> GetTaskCodes(DJangoRequest request);

        /// <summary>
        /// Served at getTaskCodes and returns ActivityCode items, so the route and the method name
        /// GetActCodes differ. Client code that calls getTaskCodes depends on this template string,
        /// not on the operation above, whose method is named GetTaskCodes.
        /// </summary>
        [WebGet(UriTemplate = "getTaskCodes", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getTaskCodes", ReplyAction = "getTaskCodesResponse")]
        [return: MessageParameter(Name = "taskCodes")]
        Task<List<ActivityCode>> GetActCodes(DJangoRequest request);

        /// <summary>
        /// Sign-in is a GET like every other operation; whatever identifies the user travels inside
        /// the DJangoRequest. The answer is a full User object rather than a DJangoResponse status.
        /// </summary>
        [WebGet(UriTemplate = "getlogin", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getlogin", ReplyAction = "getloginResponse")]
        [return: MessageParameter(Name = "login")]
        Task<User> Login(DJangoRequest request);

        /// <summary>
        /// Also answers with a User. Its reply action is forgotPwdloginResponse, which is not the
        /// action string with Response appended, so anything matching replies by action must use
        /// this exact value.
        /// </summary>
        [WebGet(UriTemplate = "forgotPwdloginCheck", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "forgotPwdloginCheck", ReplyAction = "forgotPwdloginResponse")]
        [return: MessageParameter(Name = "forgotPwdlogin")]
        Task<User> ForgotPwdLoginCheck(DJangoRequest request);

        /// <summary>
        /// One of only two synchronous operations in the contract: the implementation returns the
        /// DJangoResponse directly instead of a Task, so the dispatching thread waits until the
        /// method finishes.
        /// </summary>
        [WebGet(UriTemplate = "updatePassword", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "updatePassword", ReplyAction = "updatePasswordResponse")]
        [return: MessageParameter(Name = "updatePwd")]
        DJangoResponse UpdatePassword(DJangoRequest request);

        /// <summary>
        /// The other synchronous operation; VersionInfo is returned as is rather than wrapped in a
        /// Task.
        /// </summary>
        [WebGet(UriTemplate = "getVersion", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getVersion", ReplyAction = "getVersionResponse")]
        [return: MessageParameter(Name = "getVersion")]
        VersionInfo GetVersion(DJangoRequest request);

        /// <summary>
        /// Returns the full list of text codes for the request; an empty list is a valid JSON array
        /// reply.
        /// </summary>
        [WebGet(UriTemplate = "getTextCodes", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getTextCodes", ReplyAction = "getTextCodesResponse")]
        [return: MessageParameter(Name = "textCodes")]
        Task<List<TextCode>> GetTextCodes(DJangoRequest request);
        /// <summary>
        /// Deletes a time entry chosen by the request contents and reports the outcome in a
        /// DJangoResponse, not by returning the entry.
        /// </summary>
        [WebGet(UriTemplate = "removeTimeEntry", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "removeTimeEntry", ReplyAction = "removeTimeEntryResponse")]
        [return: MessageParameter(Name = "removeTimeEntry")]
        Task<DJangoResponse> RemoveTimeEntry(DJangoRequest request);
        /// <summary>
        /// The counterpart of removeTimeEntry, with the same request and response shape; the
        /// request decides which entry is recalled.
        /// </summary>
        [WebGet(UriTemplate = "recallTimeEntry", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "recallTimeEntry", ReplyAction = "recallTimeEntryResponse")]
        [return: MessageParameter(Name = "recallTimeEntry")]
        Task<DJangoResponse> RecallTimeEntry(DJangoRequest request);

        /// <summary>
        /// Returns one FieldAccess object describing field settings, not a list, so the JSON reply
        /// is a single object.
        /// </summary>
        [WebGet(UriTemplate = "fieldAccessSettings", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "fieldAccessSettings", ReplyAction = "fieldAccessSettingsResponse")]
        [return: MessageParameter(Name = "fieldAccessSettings")]
        Task<FieldAccess> GetFieldAccessSettings(DJangoRequest request);

        /// <summary>
        /// Returns a single Matter carrying its billing agreement. Its reply action is the short
        /// form mbaResponse, which differs from the pattern used by the other operations.
        /// </summary>
        [WebGet(UriTemplate = "matterBillingAgreement", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "matterBillingAgreement", ReplyAction = "mbaResponse")]
        [return: MessageParameter(Name = "matterBillingAgreement")]
        Task<Matter> GetMatterBillingAgreement(DJangoRequest request);

        /// <summary>
        /// Returns one CalendarSummary aggregate rather than individual entries.
        /// </summary>
        [WebGet(UriTemplate = "calendarSummary", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "calendarSummary", ReplyAction = "calendarSummaryResponse")]
        [return: MessageParameter(Name = "calendarSummary")]
        Task<CalendarSummary> GetCalendarSummary(DJangoRequest request);

        #region "Expenses"

        /// <summary>
        /// Expense operations follow the same pattern as the time-entry ones: list, codes, save,
        /// remove and recall, each taking a DJangoRequest.
        /// </summary>
        [WebGet(UriTemplate = "getExpenses", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getExpenses", ReplyAction = "getExpensesResponse")]
        [return: MessageParameter(Name = "expenses")]
        Task<List<Expense>> GetExpenses(DJangoRequest request);

        /// <summary>
        /// Lookup list of expense codes, the expense-side match for the billing and task code
        /// lists.
        /// </summary>
        [WebGet(UriTemplate = "getExpenseCodes", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "getExpenseCodes", ReplyAction = "getExpenseCodesResponse")]
        [return: MessageParameter(Name = "expenseCodes")]
        Task<List<ExpenseCode>> GetExpenseCodes(DJangoRequest request);

        /// <summary>
        /// Saving goes through a GET route as well; the entries to store must ride inside the
        /// DJangoRequest. Action and reply action are the same string.
        /// </summary>
        [WebGet(UriTemplate = "SaveExpenseEntries", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "SaveExpenseEntries", ReplyAction = "SaveExpenseEntries")]
        [return: MessageParameter(Name = "expenseDetails")]
        Task<DJangoResponse> SaveExpenseEntries(DJangoRequest request);

        /// <summary>
        /// Removes one expense entry identified by the request and returns only a DJangoResponse
        /// status.
        /// </summary>
        [WebGet(UriTemplate = "removeExpenseEntry", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "removeExpenseEntry", ReplyAction = "removeExpenseEntryResponse")]
        [return: MessageParameter(Name = "removeExpenseEntry")]
        Task<DJangoResponse> RemoveExpenseEntry(DJangoRequest request);
        /// <summary>
        /// Recall counterpart of removeExpenseEntry, with the same request and response types.
        /// </summary>
        [WebGet(UriTemplate = "recallExpenseEntry", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "recallExpenseEntry", ReplyAction = "recallExpenseEntryResponse")]
        [return: MessageParameter(Name = "recallExpenseEntry")]
        Task<DJangoResponse> RecallExpenseEntry(DJangoRequest request);
        /// <summary>
        /// Fetches a single ExpenseAttachment for the request; the attachment content is part of
        /// the JSON reply.
        /// </summary>
        [WebGet(UriTemplate = "expenseAttachment", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "expenseAttachment", ReplyAction = "expenseAttachmentResponse")]
        [return: MessageParameter(Name = "expenseAttachment")]
        Task<ExpenseAttachment> GetExpenseAttachment(DJangoRequest request);

        /// <summary>
        /// Stores an attachment carried in the request. The reply is named
        /// addExpenseAttachmentResponse, a name the action strings do not share.
        /// </summary>
        [WebGet(UriTemplate = "SaveExpenseAttachment", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "SaveExpenseAttachment", ReplyAction = "SaveExpenseAttachment")]
        [return: MessageParameter(Name = "addExpenseAttachmentResponse")]
        Task<DJangoResponse> SaveExpenseAttachment(DJangoRequest request);




        #endregion "Expenses"

  
        /// <summary>
        /// Returns a FirmUnitPermission object for the user described by the request.
        /// </summary>
        [WebGet(UriTemplate = "userPermission", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "userPermission", ReplyAction = "userPermissionResponse")]
        [return: MessageParameter(Name = "userPermission")]
        Task<FirmUnitPermission> GetUserPermission(DJangoRequest request);
        /// <summary>
        /// Returns one OfflineData object, so a client can take the data it needs for offline use
        /// in a single call instead of many.
        /// </summary>
        [WebGet(UriTemplate = "offlineData", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "offlineData", ReplyAction = "offlineDataResponse")]
        [return: MessageParameter(Name = "offlineData")]
        Task<OfflineData> GetOfflineData(DJangoRequest request);

        /// <summary>
        /// Exposed at clientMatterInquiry although the method is named GetInquirySummary; callers
        /// use the route, and the reply is one ClientMatterInquiry object.
        /// </summary>
        [WebGet(UriTemplate = "clientMatterInquiry", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
        [OperationContract(Action = "clientMatterInquiry", ReplyAction = "clientMatterInquiryResponse")]
        [return: MessageParameter(Name = "clientMatterInquiry")]
        Task<ClientMatterInquiry> GetInquirySummary(DJangoRequest request);


    }
}
