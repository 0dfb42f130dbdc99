/*
 * Financial snapshot of a client or matter. It holds unbilled work, the balance due split into
 * ageing buckets, prepaid and trust balances, and the last bill and receipt dates.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class ClientMatterInquiry
    {
        public decimal UnBilledTotal { get; set; }

        public decimal BalanceDue { get; set; }

        public decimal DueCurrent { get; set; }

        public decimal Due_31_60_Days { get; set; }

        public decimal Due_61_90_Days { get; set; }

        public decimal Due_91_120_Days { get; set; }

        public decimal Due_121_PlusDays { get; set; }

        public decimal PrepaidBalance { get; set; }

        public decimal PrepaidCashBalance { get; set; }

        public decimal TrustAccountBalance { get; set; }

        /// <summary>
        /// These dates are non-nullable, so an unset date stays at DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime LastBillDate { get; set; }

        public DateTime LastReceiptDate { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
