/*
 * Holds one user's record as plain settable properties, covering identifiers, email, device, lock
 * and activation state and timestamps, with no validation between them.
 */
using System;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    [Serializable]
    public class MobilityUser
    {
        public int UserId { get; set; }

        public int TenantId { get; set; }

        public string Email { get; set; }        

        public string CurrentDeviceId { get; set; }


        /// <summary>
        /// Null here stays distinct from false, so callers must treat an unset flag separately.
        /// </summary>
        public bool? ActiveUser { get; set; }

        public DateTime? CreatedUtc { get; set; }

        public DateTime? ModifiedUtc { get; set; }

        public DateTime? LockedDate { get; set; }

        public bool? Locked { get; set; }

        public short? LoginAttempts { get; set; }

        public string NewEmail { get; set; }  

        public string SubAccountId { get; set; }

        public bool? DefaultUser { get; set; }
    }        
}
