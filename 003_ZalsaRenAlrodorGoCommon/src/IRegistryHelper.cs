using ZalsaRen.AlrodorGo.Entities;
using System.Collections.Generic;

namespace ZalsaRen.AlrodorGo.Common
{
    /// <summary>
    /// Used to look up either the default company or all installed Alrodor companies.
    /// </summary>
    public interface IRegistryHelper
    {        
        ApplicationDetails GetAlrodorSecureKey();
        List<ApplicationDetails> GetAllAlrodorSecureKey();                
    }
}
