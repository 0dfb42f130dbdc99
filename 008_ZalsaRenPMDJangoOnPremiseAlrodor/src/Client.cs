/*
 * Holds one client's record as plain settable properties: identification and contact text, an
 * opening date, billing, interest, discount and tax settings, twenty free-form billing fields and
 * several optional integer references. The constructor starts both collection properties as empty
 * sets, so favorites or recent entries can be added to a new instance at once, while the Employee
 * reference starts null. No property checks its value, so any format or range rule has to be
 * enforced by the code that sets them.
 */
using System;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class Client
    {
        /// <summary>
        /// Neither ClientFavorite nor ClientMostRecent overrides Equals, so these HashSets compare
        /// by reference: adding the same object twice stores it once, but two separate objects with
        /// identical values are both kept.
        /// </summary>
        public Client()
        {
            // The collection properties have public setters, so callers can replace these sets
            // after construction, including with null.
            this.ClientFavorites = new HashSet<ClientFavorite>();
            this.ClientMostRecents = new HashSet<ClientMostRecent>();
        }
    
        public int CliSysNbr { get; set; }
        public string CliCode { get; set; }
        public string CliNickName { get; set; }
        public string CliReportingName { get; set; }
        public string CliSourceOfBusiness { get; set; }
        public string CliPhoneNbr { get; set; }
        public string CliFaxNbr { get; set; }
        public string CliContactName { get; set; }
        /// <summary>
        /// DateTime is a value type, so a new Client holds DateTime.MinValue here until it is
        /// assigned.
        /// </summary>
        public System.DateTime CliDateOpened { get; set; }
        public string CliOfficeCode { get; set; }
        /// <summary>
        /// Nullable ints such as this start as null, which keeps "not set" distinct from an
        /// explicit 0.
        /// </summary>
        public Nullable<int> CliBillingAtty { get; set; }
        public string CliPracticeClass { get; set; }
        public string CliFeeSch { get; set; }
        public string CliTaskCodeXref { get; set; }
        public string CliExpSch { get; set; }
        public string CliExpCodeXref { get; set; }
        public string CliBillFormat { get; set; }
        public string CliBillAgreeCode { get; set; }
        public string CliFlatFeeIncExp { get; set; }
        public string CliRetainerType { get; set; }
        public string CliExpFreqCode { get; set; }
        public string CliFeeFreqCode { get; set; }
        /// <summary>
        /// The short fields accept -32768 to 32767 with no further check.
        /// </summary>
        public short CliBillMonth { get; set; }
        public short CliBillCycle { get; set; }
        public decimal CliExpThreshold { get; set; }
        public decimal CliFeeThreshold { get; set; }
        public decimal CliInterestPcnt { get; set; }
        public short CliInterestDays { get; set; }
        public string CliDiscountOption { get; set; }
        public decimal CliDiscountPcnt { get; set; }
        public string CliSurchargeOption { get; set; }
        public decimal CliSurchargePcnt { get; set; }
        public string CliTax1Exempt { get; set; }
        public string CliTax2Exempt { get; set; }
        public string CliTax3Exempt { get; set; }
        public string CliBudgetOption { get; set; }
        public string CliReqPhaseOnTrans { get; set; }
        public string CliReqTaskCdOnTime { get; set; }
        public string CliReqActyCdOnTime { get; set; }
        public string CliReqTaskCdOnExp { get; set; }
        public Nullable<int> CliPrimaryAddr { get; set; }
        public Nullable<int> CliType { get; set; }
        public string CliNickNameUCase { get; set; }
        public string CliEditFormat { get; set; }
        public int CliThresholdOption { get; set; }
        /// <summary>
        /// The array is stored by reference, so changes made later to the array passed in also show
        /// up here.
        /// </summary>
        public byte[] CliTimeStamp { get; set; }
        public Nullable<int> CliRespAtty { get; set; }
        public string CliBillingField01 { get; set; }
        public string CliBillingField02 { get; set; }
        public string CliBillingField03 { get; set; }
        public string CliBillingField04 { get; set; }
        public string CliBillingField05 { get; set; }
        public string CliBillingField06 { get; set; }
        public string CliBillingField07 { get; set; }
        public string CliBillingField08 { get; set; }
        public string CliBillingField09 { get; set; }
        public string CliBillingField10 { get; set; }
        public string CliBillingField11 { get; set; }
        public string CliBillingField12 { get; set; }
        public string CliBillingField13 { get; set; }
        public string CliBillingField14 { get; set; }
        public string CliBillingField15 { get; set; }
        public string CliBillingField16 { get; set; }
        public string CliBillingField17 { get; set; }
        public string CliBillingField18 { get; set; }
        public string CliBillingField19 { get; set; }
        public string CliBillingField20 { get; set; }
        public Nullable<int> CliCTerms { get; set; }
        public Nullable<int> CliCStatus { get; set; }
        public string CliCStatus2 { get; set; }
    
        /// <summary>
        /// Starts null and, being virtual, can be overridden by a subclass.
        /// </summary>
        public virtual Employee Employee { get; set; }
        public virtual ICollection<ClientFavorite> ClientFavorites { get; set; }
        public virtual ICollection<ClientMostRecent> ClientMostRecents { get; set; }
    }
}
