/*
 * Contact lookup query; every field it has comes from RequestBase.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class ContactRequest : RequestBase
    {

    }
}
