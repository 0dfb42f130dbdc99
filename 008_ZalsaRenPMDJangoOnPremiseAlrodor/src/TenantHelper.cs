using System.Linq;
using ZalsaRen.PM.DJango.Common;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public static class TenantHelper
    {
        /// <summary>
        /// The firm's subscription type: SysParam SubscriptionType (SpNbrValue), Instance when the
        /// firm has none.
        /// </summary>
        public static Constants.SubscriptionType GetFirmSubscriptionType(string firmId)
        {
            using (var context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(firmId)))
            {
                return (Constants.SubscriptionType)context.SysParams.Where(sp => sp.SpName == "SubscriptionType").Select(sp => sp.SpNbrValue).FirstOrDefault();
            }
        }
    }
}
