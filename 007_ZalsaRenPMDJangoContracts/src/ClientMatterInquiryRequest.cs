/*
 * Names the contact and matter to inquire about, both given as strings.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class ClientMatterInquiryRequest
    {
        public string ContactID { get; set; }

        public string MatterID { get; set; }
    }
}
