namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public partial class ExpenseRepository
    {
        /// <summary>
        /// The JSON an approval's attachment holds when the expense was rejected: the reason.
        /// </summary>
        public class RejectAttachment
        {
            public string EAAcceptRejectReason { get; set; }
        }
    }
}
