/*
 * One time entry as exchanged in JSON. The task code, activity code, matter and contact each
 * appear as an id plus display text, alongside the rate, duration, amount, dates, codes and
 * status. ErrorData is marked JsonIgnore, so Newtonsoft skips it both when writing and when
 * reading, and errors cannot travel in this object's JSON.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class Billing
    {
        public string BillingID { get; set; }

        public string BillableFlag { get; set; }

        public string TaskCodeId { get; set; }

        public string TaskCodeDesc { get; set; }

        public string TaskDesc { get; set; }

        public string ActivityCodeId { get; set; }

        public string ActivityCodeDesc { get; set; }

        public string ActivityDesc { get; set; }

        public string MatterID { get; set; }

        public string MatterCode { get; set; }

        public string MatterName { get; set; }

        public string MatterBillingAgreement { get; set; }

        public string ContactID { get; set; }

        public string ContactCode { get; set; }

        public string ContactName { get; set; }

        /// <summary>
        /// Rate is text, while Duration and Amount are decimals, so nothing here links them: Amount
        /// is a stored value, not one computed from the other two.
        /// </summary>
        public string Rate { get; set; }

        public decimal Duration { get; set; }

        public decimal Amount { get; set; }

        public DateTime EntryDate { get; set; }

        public DateTime StartTime { get; set; }

        public string TxtCodeID { get; set; }

        public string Explanation { get; set; }

        public string BudgetPhase { get; set; }

        public string Code1 { get; set; }

        public string Code2 { get; set; }

        public string Code3 { get; set; }

        /// <summary>
        /// EntryStatus is an int, the same type as the values in BillingRequest.Status that filter
        /// entries.
        /// </summary>
        public int EntryStatus { get; set; }

        public string SecUserId { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
