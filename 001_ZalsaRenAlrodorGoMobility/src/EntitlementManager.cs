/*
 * Sorts an expiry date, measured against the current UTC time, into three AmpCodes states:
 * expired, within thirty days of expiry, or valid.
 */
using log4net;
using System;
using ZalsaRen.AlrodorGo.Common;
using ZalsaRen.AlrodorGo.Entities;

namespace ZalsaRen.AlrodorGo.Mobility
{
    public class EntitlementManager
    {
        ILog errorLog = LogManager.GetLogger("ErrorLog");
        ILog auditLog = LogManager.GetLogger("AuditLog");

        #region Public Methods

        public EntitlementManager()
        {

        }

        public AmpCodes GetAMPExpiry(DateTime expiryDate)
        {
            // Fractional days are kept, so an expiry 12 hours ahead gives 0.5 and falls in the
            // 30-day band, while any moment at or before now counts as expired.
            double totalExpiryDays = (expiryDate - DateTime.UtcNow).TotalDays;
            
            if (totalExpiryDays <= 30 && totalExpiryDays > 0)
            {
                return AmpCodes.AMP30DaysToExpire;
            }
            else if (totalExpiryDays <= 0)
            {
                return AmpCodes.AMPExpired;
            }            
            else
            {
                return AmpCodes.AMPValid;
            }

        }

        #endregion
    }
}
