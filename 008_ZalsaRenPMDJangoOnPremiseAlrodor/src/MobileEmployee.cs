/*
 * Holds one employee's mobile access record: the mobility flag, mobile password and email, the
 * change-on-login flag, a row timestamp and login tracking.
 */
using System;
using System.Data.Entity.Spatial;
using ZalsaRen.PM.DJango.Contracts;
using System.ComponentModel.DataAnnotations;
namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class MobileEmployee
    {
        public int MobileEmployeeID { get; set; }
        public int  MEEmpSysNbr  { get; set; }
        public string  MEMobilityEnabledAtUserLvl  { get; set; }
        public string  MEMobilePassword  { get; set; }
        public DateTime MEMPasswordCreatedDate { get; set; }
        public string  MEMobileEmail  { get; set; }
        public string  MEChangePasswordOnLogin  { get; set; }
        public byte[] METimestamp { get; set; }
        public int  MEFailedLogins  { get; set; }
        /// <summary>
        /// Nullable, unlike the password date, so an employee who has never logged in successfully
        /// has no date here.
        /// </summary>
        public DateTime? MELastSuccessfulLogin { get; set; }
    }
}
