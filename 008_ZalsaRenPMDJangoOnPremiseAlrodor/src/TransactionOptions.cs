/*
 * Loads the firm's time and expense entry options in one step. GetTransactionOptions passes all
 * twelve parameter names to CommonHelper.GetSysParams in a single call. It then fills each
 * property from that one result: ten through GetFlag and two through GetText. The finished object
 * keeps no link to the context, so a later change to the parameters shows only after another call.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// The firm's time and expense entry options, kept as SysParam rows of the same names: the
    /// Use*/Require* flags in SpNbrValue (1 = on), the standard fee and expense schedules in
    /// SpTxtValue.
    /// </summary>
    public class TransactionOptions
    {
        public bool UseTaskCode { get; set; }
        public bool UseActivityCode { get; set; }
        public bool UseTimeCode1 { get; set; }
        public bool UseTimeCode2 { get; set; }
        public bool UseTimeCode3 { get; set; }
        public bool UseExpenseCode1 { get; set; }
        public bool UseExpenseCode2 { get; set; }
        public bool UseExpenseCode3 { get; set; }
        public bool UseIncurredBy { get; set; }
        /// <summary>
        /// Read on its own and not combined with UseIncurredBy here, so the two flags can come back
        /// in any mix.
        /// </summary>
        public bool RequireIncurredBy { get; set; }
        public string StandardRateFee { get; set; }
        public string StandardRateExpense { get; set; }

        public static TransactionOptions GetTransactionOptions(AlrodorEntities context)
        {
            // Only the names in this list are fetched. When an option is added, its name must go
            // both here and in the initializer below.
            var sysParams = CommonHelper.GetSysParams(context, "UseTaskCode", "UseActivityCode", "UseTimeCode1", "UseTimeCode2", "UseTimeCode3",
                "UseExpenseCode1", "UseExpenseCode2", "UseExpenseCode3", "UseIncurredBy", "RequireIncurredBy", "StandardRateFee", "StandardRateExpense");

            return new TransactionOptions
            {
                UseTaskCode = CommonHelper.GetFlag(sysParams, "UseTaskCode"),
                UseActivityCode = CommonHelper.GetFlag(sysParams, "UseActivityCode"),
                UseTimeCode1 = CommonHelper.GetFlag(sysParams, "UseTimeCode1"),
                UseTimeCode2 = CommonHelper.GetFlag(sysParams, "UseTimeCode2"),
                UseTimeCode3 = CommonHelper.GetFlag(sysParams, "UseTimeCode3"),
                UseExpenseCode1 = CommonHelper.GetFlag(sysParams, "UseExpenseCode1"),
                UseExpenseCode2 = CommonHelper.GetFlag(sysParams, "UseExpenseCode2"),
                UseExpenseCode3 = CommonHelper.GetFlag(sysParams, "UseExpenseCode3"),
                UseIncurredBy = CommonHelper.GetFlag(sysParams, "UseIncurredBy"),
                RequireIncurredBy = CommonHelper.GetFlag(sysParams, "RequireIncurredBy"),
                StandardRateFee = CommonHelper.GetText(sysParams, "StandardRateFee"),
                StandardRateExpense = CommonHelper.GetText(sysParams, "StandardRateExpense")
            };
        }
    }
}
