/*
 * Mobile access settings for one employee: password and its creation date, email, login flags and
 * a failed-login count. MEEmpSysNbr is an int like Employee.EmpSysNbr.
 */
using System;

namespace ZalsaRen.AlrodorGo.DataAccess
{
    public class MobileEmployee
    {
        public int MobileEmployeeID { get; set; }
        public int MEEmpSysNbr { get; set; }
        public string MEMobilityEnabledAtUserLvl { get; set; }
        public string MEMobilePassword { get; set; }
        public DateTime MEMPasswordCreatedDate { get; set; }
        public string MEMobileEmail { get; set; }
        public string MEChangePasswordOnLogin { get; set; }
        public byte[] METimestamp { get; set; }
        public int MEFailedLogins { get; set; }
        /// <summary>
        /// Nullable, unlike MEMPasswordCreatedDate, so a row can exist before any successful login.
        /// </summary>
        public DateTime? MELastSuccessfulLogin { get; set; }
    }
}
