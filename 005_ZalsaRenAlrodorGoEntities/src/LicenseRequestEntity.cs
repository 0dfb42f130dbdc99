/*
 * Bundles the values of a license request into settable properties, and the Serializable attribute
 * lets runtime serializers persist or transfer the whole object, including the backing field of
 * each auto-property.
 */
using System;

namespace ZalsaRen.AlrodorGo.Entities
{
    [Serializable]
    public class LicenseRequestEntity
    {
        public string Version { get; set; }

        public int RegisteredVersion { get; set; }

        public string RegisteredName { get; set; }

        public string DataBaseKey { get; set; }

        public string CustomerID { get; set; }

        public string SiteNo { get; set; }

        public int Edition { get; set; }

        public int Series { get; set; }

        public int LexisVersion { get; set; }

        public string StrVersion { get; set; }

        public int RegOptions { get; set; }

        public string Options { get; set; }

        public string CheckSum { get; set; }

        /// <summary>
        /// MaxDate and MaxUsers are plain ints, so an unassigned value reads as zero.
        /// </summary>
        public int MaxDate { get; set; }

        public int MaxUsers { get; set; }
    }
}
