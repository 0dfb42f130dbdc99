/*
 * Finds installed companies under HKLM and turns them into ApplicationDetails. It tries the native
 * key first and falls back to the WOW6432Node key. Each company is a subkey holding code,
 * ServerPath and Name values. The server name comes from the Server entry of an ini file in the
 * ServerPath folder, read through the Win32 GetPrivateProfileString call. The database name is a
 * literal prefix followed by the code. GetAlrodorSecureKey returns only a company whose subkey
 * default value is "0", while GetAllAlrodorSecureKey returns every company, and both return null
 * when neither registry key exists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using ZalsaRen.AlrodorGo.Entities;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace ZalsaRen.AlrodorGo.Common
{
    /// <summary>
    /// Reads the Alrodor companies from HKLM, checking the native key first and then the WOW6432Node
    /// key for 32-bit installs.
    /// </summary>
    public class RegistryHelper : IRegistryHelper
    {
        #region declarations
        /// <summary>
        /// Serves both as the ini section name passed to GetPrivateProfileString and as the Prefix
        /// and NodeGroup of every result.
        /// </summary>
        private const string AlrodorKeyName1 = "Alrodor";
        private const string AlrodorKeyName = @"Software\Alrodor\Alrodor";
        /// <summary>
        /// On 64-bit Windows, HKLM\Software keys written by 32-bit installers land under
        /// WOW6432Node. This path is opened only when the native one is missing.
        /// </summary>
        private const string AlrodorWowKeyName = @"Software\WOW6432Node\Alrodor\Alrodor";
        /// <summary>
        /// Set when a subkey with default value "0" is found; the throw at the end of
        /// GetAlrodorSecureKey depends on it.
        /// </summary>
        private bool defaultAlrodorSet = false;
        #endregion

        /// <summary>
        /// With CharSet.Unicode the wide-character Win32 function is called. It writes the value
        /// into RetVal and returns the number of characters copied.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        //Gets the default Alrodor database info from the registry table
        public ApplicationDetails GetAlrodorSecureKey()
        {
            // Collects every company marked "0", but only the first entry is used afterwards.
            var appDetailsList = new List<ApplicationDetails>();
            ApplicationDetails appDetails = null;
            try
            {
                var alrodorKey = Registry.LocalMachine.OpenSubKey(AlrodorKeyName);

                if (alrodorKey == null)
                {
                    alrodorKey = Registry.LocalMachine.OpenSubKey(AlrodorWowKeyName);
                }

                if (alrodorKey == null)
                {
                    // Returns null rather than throwing when neither key exists, so callers must
                    // handle both a null result and the exception raised further down.
                    return null;
                }

                var companyKeyNames = alrodorKey.GetSubKeyNames();
                foreach (var companyKeyName in companyKeyNames)
                {
                    var details = new ApplicationDetails();
                    var companyKey = alrodorKey.OpenSubKey(companyKeyName);
                    // GetValue(null) reads the subkey's unnamed default value. If that value is
                    // absent, ToString throws, and the catch rethrows it, so a single such subkey
                    // aborts the whole lookup.
                    var defaultKeyName = companyKey.GetValue(null).ToString();

                    if (defaultKeyName == "0")
                    {
                        defaultAlrodorSet = true;
                        // Convert.ToString turns a missing value into an empty string. LicenseCode
                        // and CustomerNo both receive the same code.
                        details.LicenseCode = details.CustomerNo = Convert.ToString(companyKey.GetValue("code"));
                        details.AppPath = Convert.ToString(companyKey.GetValue("ServerPath"));
                        details.CustomerName = Convert.ToString(companyKey.GetValue("Name"));

                        appDetailsList.Add(details);
                    }
                }

                if (defaultAlrodorSet)
                {
                    //Get Alrodor Hostname from Alrodor.ini file.
                    string sValue = string.Empty;
                    // When several subkeys are marked "0", the first one in GetSubKeyNames order
                    // is used.
                    string strFilePath = appDetailsList[0].AppPath + "\\Alrodor.ini";
                    if (System.IO.File.Exists(string.Format("{0}\\Alrodor.ini", appDetailsList[0].AppPath)))
                    {
                        StringBuilder s = new StringBuilder(255);
                        // Reads Server from the [Alrodor] section of Alrodor.ini. A buffer of 255
                        // characters cuts off longer values, and if the file or key is missing the
                        // server name stays empty.
                        GetPrivateProfileString(AlrodorKeyName1, "Server", "", s, 255, strFilePath);
                        sValue = s.ToString();
                    }
                    appDetails = new ApplicationDetails
                    {
                        Prefix = AlrodorKeyName1,
                        NodeGroup = AlrodorKeyName1,
                        ServerName = sValue,
                        LicenseCode = appDetailsList[0].LicenseCode,
                        DatabaseName = string.Format("Alrodor{0}", appDetailsList[0].LicenseCode),
                        CustomerNo = appDetailsList[0].CustomerNo,
                        CustomerName = appDetailsList[0].CustomerName
                    };
                }
                else
                {
                    // Reached when the application key exists but no company subkey has default
                    // value "0", including when there are no subkeys at all.
                    throw new Exception(Constant.Message.AlrodorDefaultCompany);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return appDetails;
        }

        //Gets the database info of all Alrodor companies from the registry table
        public List<ApplicationDetails> GetAllAlrodorSecureKey()
        {
            var appDetailsList = new List<ApplicationDetails>();
            try
            {
                var alrodorKey = Registry.LocalMachine.OpenSubKey(AlrodorKeyName);
                if (alrodorKey == null)
                {
                    alrodorKey = Registry.LocalMachine.OpenSubKey(AlrodorWowKeyName);
                }

                if (alrodorKey == null)
                {
                    // Same null result as GetAlrodorSecureKey when no key exists. With a key but
                    // no subkeys, an empty list is returned instead.
                    return null;
                }

                var companyKeyNames = alrodorKey.GetSubKeyNames();
                // Every subkey is included whatever its default value, so this loop reads no
                // default value and cannot fail on a missing one.
                foreach (var companyKeyName in companyKeyNames)
                {
                    var details = new ApplicationDetails();
                    var companyKey = alrodorKey.OpenSubKey(companyKeyName);
                    details.Prefix = AlrodorKeyName1;
                    details.NodeGroup = AlrodorKeyName1;
                    details.LicenseCode = details.CustomerNo = Convert.ToString(companyKey.GetValue("code"));
                    details.AppPath = Convert.ToString(companyKey.GetValue("ServerPath"));
                    details.CustomerName = Convert.ToString(companyKey.GetValue("Name"));

                    //Get Alrodor Hostname from Alrodor.ini file.
                    string sValue = string.Empty;
                    string strFilePath = details.AppPath + "\\Alrodor.ini";
                    // If the ini file is missing, ServerName stays empty and the company is still
                    // added.
                    if (System.IO.File.Exists(String.Format("{0}\\Alrodor.ini", details.AppPath)))
                    {
                        StringBuilder s = new StringBuilder(255);
                        GetPrivateProfileString(AlrodorKeyName1, "Server", "", s, 255, strFilePath);
                        sValue = s.ToString();
                    }
                    details.ServerName = sValue;
                    details.DatabaseName = string.Format("Alrodor{0}", details.LicenseCode);

                    appDetailsList.Add(details);

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return appDetailsList;
        }

        //Gets the subkey by key name
        private static string GetSubKeyByKeyName(RegistryKey registryKey, string keyName)
        {
            // Returns the subkey name that matches keyName exactly, or null when none does.
            return registryKey.GetSubKeyNames().ToList().Find(a => a.Equals(keyName));
        }

    }
}
