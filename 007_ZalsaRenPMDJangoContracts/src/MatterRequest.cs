/*
 * Matter query whose ContactID and MatterID are int public fields, not properties, unlike the
 * string ids used elsewhere.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class MatterRequest : RequestBase
    {        
        public int ContactID;
        public int MatterID;
    }
}
