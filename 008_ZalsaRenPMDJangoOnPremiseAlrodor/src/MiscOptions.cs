namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// The firm's batch options, kept as SysParam rows of the same names (SpNbrValue).
    /// </summary>
    public class MiscOptions
    {
        /// <summary>
        /// The folders under a document class root that batches go into: none, the accounting
        /// period then the user's ID, or the user's ID then the accounting period.
        /// </summary>
        public enum TransactionFolders
        {
            None,
            ByAccountingPeriodUserID,
            ByUserIDAccountingPeriod
        }

        public TransactionFolders TransactionFolder { get; set; }
        public bool DisallowTransInLockedPeriods { get; set; }

        public static MiscOptions GetMiscOptions(AlrodorEntities context)
        {
            var sysParams = CommonHelper.GetSysParams(context, "TransactionFolder", "DisallowTransInLockedPeriods");

            return new MiscOptions
            {
                TransactionFolder = sysParams.TryGetValue("TransactionFolder", out SysParam folder) ? (TransactionFolders)folder.SpNbrValue : TransactionFolders.None,
                DisallowTransInLockedPeriods = CommonHelper.GetFlag(sysParams, "DisallowTransInLockedPeriods")
            };
        }
    }
}
