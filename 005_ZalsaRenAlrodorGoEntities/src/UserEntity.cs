/*
 * Holds a user's account and profile values as settable properties with no validation or behavior.
 */
using System;

namespace ZalsaRen.AlrodorGo.Entities
{
    public class UserEntity
    {
        public int User_ID { get; set; }

        public string User_name { get; set; }

        public string User_Description { get; set; }

        public string MobileEmailAddr { get; set; }

        /// <summary>
        /// MobileEnabled and ChangePassword are Int16 rather than bool, so nothing here limits
        /// their range, and both default to zero.
        /// </summary>
        public Int16 MobileEnabled { get; set; }

        public Int16 ChangePassword { get; set; }

        public string Last_Name { get; set; }

        public string First_Name { get; set; }

        public string Middle_Init { get; set; }

        public string Password { get; set; }
    }
}
