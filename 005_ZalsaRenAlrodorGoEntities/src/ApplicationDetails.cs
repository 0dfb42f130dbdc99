/*
 * Holds application installation and licensing details as mutable string properties with no
 * validation or logic, so every value stays null until a caller assigns it.
 */
using System;

namespace ZalsaRen.AlrodorGo.Entities
{
    public class ApplicationDetails
    {
        public string Prefix { get; set; }

        public string ServerName { get; set; }

        public string DatabaseName { get; set; }

        public string Version { get; set; }

        public string LicenseCode { get; set; }

        public string NodeGroup { get; set; }

        public string CustomerNo { get; set; }

        public string CustomerName { get; set; }

        /// <summary>
        /// The four license key parts are separate, independent properties, and nothing here
        /// combines or checks them.
        /// </summary>
        public string LicenseKey1 { get; set; }

        public string LicenseKey2 { get; set; }

        public string LicenseKey3 { get; set; }

        public string LicenseKey4 { get; set; }

        public string AppPath { get; set; }

        public string ActServer { get; set; }

        public string SerialNo { get; set; }
    }
}
