/*
 * Writes audit lines through the log4net logger "OPALog". The overload that takes a request
 * appends the caller's email, firm ID and message type, but only when the EnableDetailedLog app
 * setting is true; that setting is read once, when the instance is built.
 */
using System;
using log4net;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class OnPremiseLog
    {
        ILog auditLog = log4net.LogManager.GetLogger("OPALog");

        private readonly bool _enableOnPremiseLog;

        string userRequestInfo = string.Empty;

        public OnPremiseLog()
        {
            _enableOnPremiseLog = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["EnableDetailedLog"].ToString());
        }

        public void Info(string logText)
        {
            auditLog.Info(logText);
        }

        public void Info(string logText, DJangoRequest request)
        {
            // When detailed logging is off the suffix is empty, so the logged line is just
            // logText.
            userRequestInfo = _enableOnPremiseLog ? ", Email:" + request.Header.Email + ", FirmID: " + request.Header.FirmID + ", MsgType:" + request.Header.MessageType : string.Empty;

            auditLog.Info(logText + userRequestInfo);
        }
    }
}
