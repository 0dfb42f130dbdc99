/*
 * Groups a lawyer's name, nickname and identifier as plain string properties.
 */
namespace ZalsaRen.AlrodorGo.Entities
{
    public class LawyerEntity
    {
        public string LawyerName { get; set; }

        public string LawyerNickName { get; set; }

        public string LawyerID { get; set; }
    }
}
