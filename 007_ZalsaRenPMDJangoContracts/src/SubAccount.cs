/*
 * A sub-account the user can act under, with its firm name and a default marker.
 */
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class SubAccount
    {
        public Boolean DefaultUser { get; set; }

        public String SubAccountID { get; set; }

        public String FirmName { get; set; }
    }
}
