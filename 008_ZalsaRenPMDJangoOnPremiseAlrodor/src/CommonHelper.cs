using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalsaRen.PM.DJango.Contracts;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// Firm settings kept as SysParam rows: code sizes, the registered URL and the draft
    /// notification settings.
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// Size of the matter codes (SysParam MatterCodeSize: SpNbrValue); dataType is its
        /// SpTxtValue, "N" for numeric codes.
        /// </summary>
        public static int GetMatterCodeSize(string firmId, out string dataType)
        {
            return GetCodeSize(firmId, "MatterCodeSize", out dataType);
        }

        public static int GetMatterCodeSize(string firmId)
        {
            return GetMatterCodeSize(firmId, out string dataType);
        }

        /// <summary>
        /// Size of the client codes (SysParam ClientCodeSize), as GetMatterCodeSize.
        /// </summary>
        public static int GetClientCodeSize(string firmId, out string dataType)
        {
            return GetCodeSize(firmId, "ClientCodeSize", out dataType);
        }

        public static int GetClientCodeSize(string firmId)
        {
            return GetClientCodeSize(firmId, out string dataType);
        }

        /// <summary>
        /// The registered URL (SysParam RegURL) of every registered firm that has one, each once.
        /// </summary>
        public static IEnumerable<string> GetAllRegisteredURL()
        {
            var urls = new List<string>();
            foreach (var firm in new RegistryHelper().GetAllAlrodorSecureKey() ?? new List<ApplicationKeyDetails>())
            {
                using (var context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(firm.ServerName, firm.DatabaseName)))
                {
                    string url = context.SysParams.Where(sp => sp.SpName == "RegURL").Select(sp => sp.SpTxtValue).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(url) && !urls.Contains(url))
                    {
                        urls.Add(url);
                    }
                }
            }
            return urls;
        }

        /// <summary>
        /// The draft notification settings (SysParams LDNIsActive, LDNFrequency, LDNLastRunTime) of
        /// every registered firm that has them, in registry order.
        /// </summary>
        public static IEnumerable<DraftNotificationSettings> GetAllNotificationSettings()
        {
            var settings = new List<DraftNotificationSettings>();
            foreach (var firm in new RegistryHelper().GetAllAlrodorSecureKey() ?? new List<ApplicationKeyDetails>())
            {
                using (var context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(firm.ServerName, firm.DatabaseName)))
                {
                    var sysParams = GetSysParams(context, "LDNIsActive", "LDNFrequency", "LDNLastRunTime");
                    if (sysParams.ContainsKey("LDNIsActive"))
                    {
                        DateTime.TryParseExact(GetText(sysParams, "LDNLastRunTime"), "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lastRunTime);
                        settings.Add(new DraftNotificationSettings
                        {
                            AlrodorDBName = firm.DatabaseName,
                            IsActive = string.Equals(GetText(sysParams, "LDNIsActive"), "True", StringComparison.OrdinalIgnoreCase),
                            Frequency = GetText(sysParams, "LDNFrequency"),
                            LastRunTime = lastRunTime
                        });
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// The SysParam rows of these names, by name.
        /// </summary>
        internal static Dictionary<string, SysParam> GetSysParams(AlrodorEntities context, params string[] names)
        {
            return context.SysParams.Where(sp => names.Contains(sp.SpName)).ToList().ToDictionary(sp => sp.SpName);
        }

        /// <summary>
        /// True when the row of this name holds a number other than 0.
        /// </summary>
        internal static bool GetFlag(Dictionary<string, SysParam> sysParams, string name)
        {
            return sysParams.TryGetValue(name, out SysParam sysParam) && sysParam.SpNbrValue != 0;
        }

        internal static string GetText(Dictionary<string, SysParam> sysParams, string name)
        {
            return sysParams.TryGetValue(name, out SysParam sysParam) ? sysParam.SpTxtValue : null;
        }

        private static int GetCodeSize(string firmId, string name, out string dataType)
        {
            using (var context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(firmId)))
            {
                SysParam codeSize = context.SysParams.Single(sp => sp.SpName == name);
                dataType = codeSize.SpTxtValue;
                return codeSize.SpNbrValue;
            }
        }
    }
}
