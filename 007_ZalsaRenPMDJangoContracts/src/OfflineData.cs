/*
 * Bundle of data for offline use. It holds the user's time and expense permissions plus lists of
 * contacts, matters and task, activity, text and expense codes. Any list is null when it has not
 * been set, and ErrorData stays out of JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalsaRen.PM.DJango.Common;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class OfflineData
    {
        public FirmUnitPermission UserPermission { get; set; }

        public List<Contact> Contacts { get; set; }
        public List<Matter> Matters { get; set; }
        public List<TaskCode> TaskCodes { get; set; }
        public List<ActivityCode> ActivityCodes { get; set; }
        public List<TextCode> TextCodes { get; set; }
        public List<ExpenseCode> ExpenseCodes { get; set; }
        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
