/*
 * Holds one rate for one employee under one fee schedule, with the linked Employee object.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class TkprRate
    {
        public string TKRFeeSch { get; set; }
        public int TKREmp { get; set; }
        public decimal TKRRate { get; set; }
        public byte[] TKRTimeStamp { get; set; }

        public virtual Employee Employee { get; set; }
    }
}
