using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace ZalsaRen.AlrodorGo.Common
{
    public static class Utility
    {
        /// <summary>
        /// GetTimestamp : Used to generate a timestamp.
        /// </summary>
        /// <returns>timestamp.</returns>     
        public static string GetTimestamp()
        {
            // Seconds since the Unix epoch in UTC, cut down to an int; for example, 2000-01-01
            // 00:00:00 UTC gives 946684800. The int overflows after the year 2038.
            var TimeSpan = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            return TimeSpan.ToString();
        }

        /// <summary>
        /// Fetch App key from application config file.
        /// </summary>        
        /// <param name="keyname"></param>
        /// <returns>key value.</returns>     
        public static string GetAppSetting(string keyname)
        {
            // Returns null when the key is missing from the config.
            return ConfigurationManager.AppSettings[keyname];
        }



        /// <summary>
        /// Sends email via Sendgrid
        /// </summary>        
        /// <param name="msgRequest"></param>
        /// <returns>true once the send request has completed.</returns>     
        public static async Task<bool> SendGrid(MessageRequest msgRequest)
        {
            var MessageFrom = msgRequest.MessageFrom;
            var MessageFromName = msgRequest.MessageFromName;
            var MessageTo = msgRequest.MessageTo;
            var subject = msgRequest.Subject;
            var body = msgRequest.Body;
            //Generate apiKey for sendgrid in https://app.sendgrid.com/settings/api_keys
            string emailAPiKey = GetAppSetting(Constant.EmailConstants.SendGrid);
            var client = new global::SendGrid.SendGridClient(emailAPiKey);

            var msg = new global::SendGrid.Helpers.Mail.SendGridMessage();

            msg.SetFrom(new global::SendGrid.Helpers.Mail.EmailAddress(MessageFrom, MessageFromName));
            var tos = new List<global::SendGrid.Helpers.Mail.EmailAddress>
            {
                new global::SendGrid.Helpers.Mail.EmailAddress(MessageTo)
            };

            msg.AddTos(tos);
            msg.SetSubject(subject);
            msg.AddContent(global::SendGrid.MimeType.Html, body);
            // The response is not checked, so the method returns true even if the service rejects
            // the message; only exceptions show a failure.
            var response = await client.SendEmailAsync(msg);

            return true;

        }


    }
}
