using log4net;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    /// <summary>
    /// On Premise log
    /// </summary>
    public class OnPremiseLog
    {
        /// <summary>
        /// Audit log object
        /// </summary>
        private ILog auditLog = LogManager.GetLogger("LDNLog");

        /// <summary>
        /// user Request Info
        /// </summary>
        private string userRequestInfo = string.Empty;

        /// <summary>
        /// User notification settings
        /// </summary>
        private readonly Dictionary<int, DraftNotificationSettings> _settings;

        /// <summary>
        /// logging enabled/disabled flag
        /// </summary>
        private readonly bool _enableOnPremiseLog;

        /// <summary>
        /// This is parameterless constructor
        /// </summary>
        public OnPremiseLog()
        {
            // The "EnableDetailedLog" setting is read once when the object is built. If the value
            // is not "true" or "false", Convert.ToBoolean throws.
            _enableOnPremiseLog = Convert.ToBoolean(Utility.GetAppSetting("EnableDetailedLog").ToString());
        }

        /// <summary>
        /// This is parameterized constructor
        /// </summary>
        /// <param name="settings">Notification settings</param>
        public OnPremiseLog(Dictionary<int, DraftNotificationSettings> settings)
        {
            // The dictionary is keyed by thread ID. Only this constructor sets it, so the thread
            // overloads need this constructor.
            _settings = settings;
            _enableOnPremiseLog = Convert.ToBoolean(Utility.GetAppSetting("EnableDetailedLog").ToString());
        }

        /// <summary>
        /// Log Info Message
        /// </summary>
        /// <param name="logText">Log text</param>
        public void Info(string logText)
        {
            this.auditLog.Info(logText);
        }

        /// <summary>
        /// Log Info Message
        /// </summary>
        /// <param name="logText">Log text</param>
        /// <param name="threadID">thread identity</param>
        public void Info(string logText, int threadID)
        {
            // When settings has entries, threadID must be one of its keys, or the indexer throws
            // KeyNotFoundException. The database name is looked up even when detailed logging is
            // off.
            string infoData = (_settings.Any() ? ", DBName: " + _settings[threadID].AlrodorDBName : string.Empty);
            // userRequestInfo is a field shared by every caller, so calls from several threads at
            // once can overwrite each other's value.
            userRequestInfo = (_enableOnPremiseLog) ? ", ThreadID:" + threadID + infoData : string.Empty;
            this.auditLog.Info(logText + userRequestInfo);
        }

        /// <summary>
        /// Log Error Message
        /// </summary>
        /// <param name="logText">Log text</param>
        public void Error(string logText)
        {
            this.auditLog.Error(logText);
        }

        /// <summary>
        /// Log Error Message
        /// </summary>
        /// <param name="logText">Log text</param>
        /// <param name="threadID">thread identity</param>
        public void Error(string logText, int threadID)
        {
            // Same lookup as in Info: when settings has entries, a threadID that is not a key
            // throws.
            string infoData = (_settings.Any() ? ", DBName: " + _settings[threadID].AlrodorDBName : string.Empty);
            userRequestInfo = (_enableOnPremiseLog) ? ", ThreadID:" + threadID + infoData : string.Empty;
            this.auditLog.Error(logText + userRequestInfo);
        }
    }
}
