/*
 * A named system parameter row with a numeric value, a text value and a binary timestamp.
 */
namespace ZalsaRen.AlrodorGo.DataAccess
{
    public class SysParam
    {
        public string SpName { get; set; }
        public int SpNbrValue { get; set; }
        public string SpTxtValue { get; set; }
        public byte[] SpTimeStamp { get; set; }
    }
}
