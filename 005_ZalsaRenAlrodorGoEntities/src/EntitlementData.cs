/*
 * Holds entitlement values, and the non-nullable expiration date defaults to DateTime.MinValue
 * when unassigned.
 */
using System;

namespace ZalsaRen.AlrodorGo.Entities
{
    public class EntitlementData
    {
        public string GoLicenseCount { get; set; }
        public DateTime GoExpirationDate { get; set; }
        public string ProductVersion { get; set; }
        public bool HasSendToAlrodorPerm { get; set; }
    }
}
