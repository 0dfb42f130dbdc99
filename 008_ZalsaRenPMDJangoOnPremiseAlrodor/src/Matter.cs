/*
 * Entity for a matter record, reached through AlrodorEntities.Matters. InquiryRepository finds a
 * matter by MatSysNbr together with MatCliNbr, the owning client's number. Scalar properties hold
 * billing, fee, expense, tax and status settings plus last-activity dates and balances. The
 * virtual collections link the matter to time and expense batches and entries and to employees'
 * favorite and most-recent lists, and the constructor starts each one empty.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    using System;
    using System.Collections.Generic;
    
    public class Matter
    {
        /// <summary>
        /// Starting every navigation collection as an empty HashSet lets a new Matter take children
        /// through Add without a null check.
        /// </summary>
        public Matter()
        {
            this.TimeBatchDetails = new HashSet<TimeBatchDetail>();
            this.TimeEntries = new HashSet<TimeEntry>();
            this.MatterFavorites = new HashSet<MatterFavorite>();
            this.MatterMostRecents = new HashSet<MatterMostRecent>();
            this.ExpBatchDetails = new HashSet<ExpBatchDetail>();
            this.ExpenseEntries = new HashSet<ExpenseEntry>();
        }
    
        /// <summary>
        /// System number that InquiryRepository matches against the request's MatterID.
        /// </summary>
        public int MatSysNbr { get; set; }
        /// <summary>
        /// Client number that must equal the request's ContactID for the matter to be found.
        /// </summary>
        public int MatCliNbr { get; set; }
        public int MatBillTo { get; set; }
        public string MatCode { get; set; }
        public string MatNickName { get; set; }
        public string MatReportingName { get; set; }
        public string MatDescription { get; set; }
        public string MatRemarks { get; set; }
        public string MatPhoneNbr { get; set; }
        public string MatFaxNbr { get; set; }
        public string MatContactName { get; set; }
        /// <summary>
        /// Opened, closed and last-activity dates are non-nullable DateTime, so each always holds a
        /// value in memory. Besides the strings and the byte array, the only nullable scalars are
        /// MatVisionAddr, MatThresholdOption, MatType, MatCTerms and MatCStatus.
        /// </summary>
        public System.DateTime MatDateOpened { get; set; }
        public string MatStatusFlag { get; set; }
        public string MatLockFlag { get; set; }
        public System.DateTime MatDateClosed { get; set; }
        public string MatOfficeCode { get; set; }
        public string MatPracticeClass { get; set; }
        public string MatFeeSch { get; set; }
        public string MatTaskCodeXref { get; set; }
        public string MatExpSch { get; set; }
        public string MatExpCodeXref { get; set; }
        public string MatQuickAction { get; set; }
        public string MatBillAgreeCode { get; set; }
        public string MatFlatFeeIncExp { get; set; }
        public string MatRetainerType { get; set; }
        /// <summary>
        /// Money and percentage values use decimal, which keeps base-ten amounts exact.
        /// </summary>
        public decimal MatFltFeeOrRetainer { get; set; }
        public string MatExpFreqCode { get; set; }
        public string MatFeeFreqCode { get; set; }
        public short MatBillMonth { get; set; }
        public short MatBillCycle { get; set; }
        public decimal MatExpThreshold { get; set; }
        public decimal MatFeeThreshold { get; set; }
        public decimal MatInterestPcnt { get; set; }
        public short MatInterestDays { get; set; }
        public string MatDiscountOption { get; set; }
        public decimal MatDiscountPcnt { get; set; }
        public string MatSurchargeOption { get; set; }
        public decimal MatSurchargePcnt { get; set; }
        public string MatSplitMethod { get; set; }
        public decimal MatSplitThreshold { get; set; }
        public decimal MatSplitPriorAmtBld { get; set; }
        public string MatBudgetOption { get; set; }
        public short MatBudgetPhase { get; set; }
        public string MatReqPhaseOnTrans { get; set; }
        public string MatReqTaskCdOnTime { get; set; }
        public string MatReqActyCdOnTime { get; set; }
        public string MatReqTaskCdOnExp { get; set; }
        public string MatTax1Exempt { get; set; }
        public string MatTax2Exempt { get; set; }
        public string MatTax3Exempt { get; set; }
        public System.DateTime MatDateLastWork { get; set; }
        public System.DateTime MatDateLastExp { get; set; }
        public System.DateTime MatDateLastBill { get; set; }
        public System.DateTime MatDateLastStmt { get; set; }
        public System.DateTime MatDateLastPaymt { get; set; }
        public decimal MatLastPaymtAmt { get; set; }
        public decimal MatARLastBill { get; set; }
        public decimal MatPaySinceLastBill { get; set; }
        public decimal MatAdjSinceLastBill { get; set; }
        public decimal MatPPDBalance { get; set; }
        public Nullable<int> MatVisionAddr { get; set; }
        public Nullable<int> MatThresholdOption { get; set; }
        public Nullable<int> MatType { get; set; }
        public string MatNickNameUCase { get; set; }
        public byte[] MatTimeStamp { get; set; }
        /// <summary>
        /// Twenty free-text billing fields, numbered 01 to 20, all of them strings.
        /// </summary>
        public string MatBillingField01 { get; set; }
        public string MatBillingField02 { get; set; }
        public string MatBillingField03 { get; set; }
        public string MatBillingField04 { get; set; }
        public string MatBillingField05 { get; set; }
        public string MatBillingField06 { get; set; }
        public string MatBillingField07 { get; set; }
        public string MatBillingField08 { get; set; }
        public string MatBillingField09 { get; set; }
        public string MatBillingField10 { get; set; }
        public string MatBillingField11 { get; set; }
        public string MatBillingField12 { get; set; }
        public string MatBillingField13 { get; set; }
        public string MatBillingField14 { get; set; }
        public string MatBillingField15 { get; set; }
        public string MatBillingField16 { get; set; }
        public string MatBillingField17 { get; set; }
        public string MatBillingField18 { get; set; }
        public string MatBillingField19 { get; set; }
        public string MatBillingField20 { get; set; }
        public Nullable<int> MatCTerms { get; set; }
        public Nullable<int> MatCStatus { get; set; }
        public string MatCStatus2 { get; set; }
    
        /// <summary>
        /// The navigation collections are virtual so that Entity Framework can override them in
        /// proxies, which lazy loading relies on when it is enabled.
        /// </summary>
        public virtual ICollection<TimeBatchDetail> TimeBatchDetails { get; set; }
        public virtual ICollection<TimeEntry> TimeEntries { get; set; }
        public virtual ICollection<MatterFavorite> MatterFavorites { get; set; }
        public virtual ICollection<MatterMostRecent> MatterMostRecents { get; set; }
        public virtual ICollection<ExpBatchDetail> ExpBatchDetails { get; set; }
        public virtual ICollection<ExpenseEntry> ExpenseEntries { get; set; }
    }
}
