/*
 * Holds one expense batch header: comment, type, status, who entered, last opened, posted and last
 * used it, with those dates, plus a journal batch number and the set of detail lines. EBRecCount
 * and EBTotExp are stored fields and are not computed from ExpBatchDetails here. The constructor
 * starts that set empty.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    using System;
    using System.Collections.Generic;
    
    public class ExpenseBatch
    {
        public ExpenseBatch()
        {
            this.ExpBatchDetails = new HashSet<ExpBatchDetail>();
        }
    
        public int EBBatchNbr { get; set; }
        public string EBComment { get; set; }
        public string EBBatchType { get; set; }
        public string EBStatus { get; set; }
        public int EBRecCount { get; set; }
        public int EBEnteredBy { get; set; }
        public System.DateTime EBDateEntered { get; set; }
        public int EBLastOpenedBy { get; set; }
        public System.DateTime EBLastOpenedDate { get; set; }
        public int EBPostedBy { get; set; }
        public System.DateTime EBDatePosted { get; set; }
        public int EBLastUsedBy { get; set; }
        /// <summary>
        /// EBJEBatchNbr is the only nullable number here. The DateTime fields always hold a value,
        /// which is DateTime.MinValue on a new object.
        /// </summary>
        public Nullable<int> EBJEBatchNbr { get; set; }
        public decimal EBTotExp { get; set; }
        public byte[] EBTimeStamp { get; set; }
    
        public virtual ICollection<ExpBatchDetail> ExpBatchDetails { get; set; }
    }
}
