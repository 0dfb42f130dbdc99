/*
 * Code lookup query that adds nothing to RequestBase's paging, search, filter and type fields.
 */
namespace ZalsaRen.PM.DJango.Contracts
{
    public class CodeRequest : RequestBase
    {
    }
}
