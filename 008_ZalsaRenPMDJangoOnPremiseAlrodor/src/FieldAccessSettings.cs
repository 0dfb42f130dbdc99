using System;
using System.Linq;
using ZalsaRen.PM.DJango.Contracts;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    /// <summary>
    /// How the app shows the user's fields: the FieldAccess.* settings of the user's
    /// organizational units.
    /// </summary>
    public class FieldAccessSettings
    {
        /// <summary>
        /// "Enabled", "Disabled" or "Hidden" (setting FieldAccess.BillableTime); Enabled when none
        /// of the user's units has it.
        /// </summary>
        public string BillableTime { get; set; }

        public FieldAccessSettings(User user, string firmId)
        {
            var billableTime = new CalendarRepository().GetSettingObject(firmId, user).FirstOrDefault(s => s.SettingResourceKey == "FieldAccess.BillableTime");
            BillableTime = billableTime != null ? Convert.ToString(billableTime.Value) : "Enabled";
        }
    }
}
