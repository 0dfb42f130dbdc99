using ZalsaRen.AlrodorGo.Entities;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// A registered Alrodor company: the installation details that ZalsaRen.AlrodorGo.Common's
    /// registry helper reads (server, database, licence code, customer name, ...).
    /// </summary>
    public class ApplicationKeyDetails : ApplicationDetails
    {
    }
}
