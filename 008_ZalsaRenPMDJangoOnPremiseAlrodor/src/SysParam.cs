/*
 * Plain holder for one named parameter with a numeric value, a text value and a byte stamp.
 */
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class SysParam
    {
        public string SpName { get; set; }
        public int SpNbrValue { get; set; }
        public string SpTxtValue { get; set; }
        public byte[] SpTimeStamp { get; set; }
    }
}
