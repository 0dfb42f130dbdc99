/*
 * Message envelope types. A request pairs a header with a body, and a response carries errors,
 * returned ids and a few settings.
 */
using System;
using System.Collections.Generic;
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class DJangoRequest
    {
        public RequestHeader Header { get; set; }

        public RequestBody Body { get; set; }
    }

    public class DJangoResponse
    {
        /// <summary>
        /// ErrorMessages starts as an empty list, so callers can add errors without a null check
        /// unless the property is later set to null.
        /// </summary>
        public DJangoResponse()
        {
            ErrorMessages = new List<Error>();
        }

        public Error ErrorData { get; set; }

        public List<Error> ErrorMessages { get; set; }

        public string Sysid { get; set; }

        public string MatterBillingAgreement { get; set; }

        public string BillableTime { get; set; }

        public Int32 AttachmentID { get; set; }

        public Int32 ExpenseID { get; set; }
    }
}
