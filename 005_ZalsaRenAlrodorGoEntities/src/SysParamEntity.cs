/*
 * Pairs a name with an int value and a string value.
 */
namespace ZalsaRen.AlrodorGo.Entities
{
    public class SysParamEntity
    {
        public string SpName { get; set; }

        public int SpNbrValue { get; set; }

        public string SpTxtValue { get; set; }
    }
}
