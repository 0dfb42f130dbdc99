using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public interface IRegistryHelper
    {
        /// <summary>
        /// Gets the Alrodor secure key details.
        /// </summary>
        /// <returns></returns>
        ApplicationKeyDetails GetAlrodorSecureKey();

        /// <summary>
        /// Gets all Alrodor secure key details.
        /// </summary>
        /// <returns></returns>
        List<ApplicationKeyDetails> GetAllAlrodorSecureKey();
    }
}
