using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using ZalsaRen.AlrodorGo.Entities;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// The Alrodor companies as ZalsaRen.AlrodorGo.Common.RegistryHelper reads them from the
    /// registry and each company's Alrodor.ini.
    /// </summary>
    public class RegistryHelper : IRegistryHelper
    {
        private const string AlrodorKeyName = @"Software\Alrodor\Alrodor\";
        private const string AlrodorWowKeyName = @"Software\WOW6432Node\Alrodor\Alrodor\";

        public ApplicationKeyDetails GetAlrodorSecureKey()
        {
            return ToKeyDetails(new ZalsaRen.AlrodorGo.Common.RegistryHelper().GetAlrodorSecureKey());
        }

        public List<ApplicationKeyDetails> GetAllAlrodorSecureKey()
        {
            return new ZalsaRen.AlrodorGo.Common.RegistryHelper().GetAllAlrodorSecureKey()?.Select(ToKeyDetails).ToList();
        }

        /// <summary>
        /// The company whose key under Software\Alrodor\Alrodor is named firmId (a request's
        /// FirmID), found among all companies by its code; null when there is none.
        /// </summary>
        public ApplicationKeyDetails GetAlrodorSecureKey(string firmId)
        {
            var companyKey = string.IsNullOrEmpty(firmId) ? null : Registry.LocalMachine.OpenSubKey(AlrodorKeyName + firmId) ?? Registry.LocalMachine.OpenSubKey(AlrodorWowKeyName + firmId);
            if (companyKey == null)
            {
                return null;
            }

            string code = Convert.ToString(companyKey.GetValue("code"));
            return GetAllAlrodorSecureKey().FirstOrDefault(a => a.LicenseCode == code);
        }

        private static ApplicationKeyDetails ToKeyDetails(ApplicationDetails details)
        {
            if (details == null)
            {
                return null;
            }

            var keyDetails = new ApplicationKeyDetails();
            foreach (var property in typeof(ApplicationDetails).GetProperties())
            {
                property.SetValue(keyDetails, property.GetValue(details));
            }
            return keyDetails;
        }
    }
}
