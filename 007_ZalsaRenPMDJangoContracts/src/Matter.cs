/*
 * Matter lookup item with its code, name and billing agreement, the related contact, and flags for
 * whether the matter takes time entries or expense entries.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using ZalsaRen.PM.DJango.Common;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class Matter
    {
        /// <summary>
        /// Only this property and the next three carry DataMember names and order; the remaining
        /// properties have none.
        /// </summary>
        [DataMember(Name = "matterId", Order = 1)]
        public string MatterId { get; set; }

        [DataMember(Name = "mattername", Order = 2)]        
        public string MatterName
        {
            get;
            set;
        }

        [DataMember(Name = "code", Order = 3)]
        public string MatterCode { get; set; }

        [DataMember(Name = "billingAgreement", Order = 4)]
        public string MatterBillingAgreement { get; set; }

        public string RelatedContactID { get; set; }

        public string RelatedContactCode { get; set; }

        public string RelatedContactName { get; set; }

        public bool IsTimeMatter { get; set; }

        public bool IsExpenseMatter { get; set; }

        /// <summary>
        /// Matter does not derive from LookupBase, so it declares its own IsMostRecent and has no
        /// IsFavorite.
        /// </summary>
        public bool IsMostRecent { get; set; }

        /// <summary>
        /// "1" when the user may enter against the matter.
        /// </summary>
        public string AccessCode { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
