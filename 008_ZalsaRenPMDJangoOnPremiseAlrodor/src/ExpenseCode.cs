/*
 * Holds one expense code with its description, type, three tax-exemption values, text and active
 * value, plus the five sets of records that reference it: batch details, favorites, most-recent
 * entries, expense entries and schedule rates. The constructor starts each set empty. The code is
 * a string, and ExpenseCodeFavorite.Code, ExpenseCodeMostRecent.Code and ExpenseEntry.ExpenseCode
 * are strings as well.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    using System.Collections.Generic;
    
    public class ExpenseCode
    {
        public ExpenseCode()
        {
            this.ExpBatchDetails = new HashSet<ExpBatchDetail>();
            this.ExpenseCodeFavorites = new HashSet<ExpenseCodeFavorite>();
            this.ExpenseCodeMostRecents = new HashSet<ExpenseCodeMostRecent>();
            this.ExpenseEntries = new HashSet<ExpenseEntry>();
            this.ExpSchRates = new HashSet<ExpSchRate>();
        }
    
        public string ExpCdCode { get; set; }
        public string ExpCdDesc { get; set; }
        public string ExpCdExpType { get; set; }
        public string ExpCdTax1Exempt { get; set; }
        public string ExpCdTax2Exempt { get; set; }
        public string ExpCdTax3Exempt { get; set; }
        public string ExpCdText { get; set; }
        public byte[] ExpCdTimeStamp { get; set; }
        public string ExpActive { get; set; }
    
        public virtual ICollection<ExpBatchDetail> ExpBatchDetails { get; set; }
        public virtual ICollection<ExpenseCodeFavorite> ExpenseCodeFavorites { get; set; }
        public virtual ICollection<ExpenseCodeMostRecent> ExpenseCodeMostRecents { get; set; }
        public virtual ICollection<ExpenseEntry> ExpenseEntries { get; set; }
        public virtual ICollection<ExpSchRate> ExpSchRates { get; set; }
    }
}
