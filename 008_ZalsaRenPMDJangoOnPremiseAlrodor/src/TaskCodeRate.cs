/*
 * Holds hours, rate and amount for task code TCRTaskCd under TCRFeeSch; decimal keeps these values
 * exact in base ten.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TaskCodeRate
    {
        public string TCRFeeSch { get; set; }
        public string TCRTaskCd { get; set; }
        public decimal TCRHrs { get; set; }
        public decimal TCRRate { get; set; }
        public decimal TCRAmt { get; set; }
        public byte[] TCRTimeStamp { get; set; }
        public virtual TaskCode TaskCode { get; set; }
    }
}
