using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;


namespace ZalsaRen.AlrodorGo.Mobility
{
    public static class EmailManager
    {
        static ILog errorLog = LogManager.GetLogger("ErrorLog");

        const string Mailto = "mailto:";
        const string Subject = "subject=";
        const string Body = "body=";
        const string CC = "cc=";
        const string BCC = "bcc=";
        private const string SubjectText = "Welcome to Alrodor® Go!";
        const string concatString = "&";

        /// <summary>
        /// Returns 0 once the mailto URI is handed to the shell, and 1 after logging any failure,
        /// including a missing template.
        /// </summary>
        public static int ComposeMail(string sendInviteToEmails)
        {

            string toAddress = string.Empty;
            const string ccAddress = "";

            // Invitees go as blind copies, so none of them sees the others' addresses.
            string bccAddress = sendInviteToEmails;
            string bodyContent = string.Empty;
            StringBuilder emailData = new StringBuilder();
            
            try
            {
                emailData.Append(Mailto);
                emailData.Append(toAddress);
                emailData.Append("?");

                // The body is read before launching, so if the template cannot be read, no mail
                // client opens.
                bodyContent = createEmailBody();

                if (SubjectText != string.Empty)
                {
                    emailData.Append(Subject + SubjectText + concatString);
                }

                if (ccAddress != string.Empty)
                {
                    emailData.Append(CC + ccAddress + concatString);
                }

                if (sendInviteToEmails != string.Empty)
                {
                    emailData.Append(BCC + bccAddress + concatString);
                }

                if (bodyContent != string.Empty)
                {
                    emailData.Append(Body + bodyContent + concatString);
                }


                // Starting a mailto: URI opens whichever client is registered as the default mail
                // handler. Mono on Linux stops short of its opener, so there xdg-open is started with it.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", "\"" + emailData + "\"");
                else
                    Process.Start(emailData.ToString());
                return 0;
            }
            // If an error occured log the error in the error log file.
            catch (Exception ex)
            {
                errorLog.Error("Alrodor Go Exception: " + ex.Message + ex.InnerException);
                return 1;
            }
        }

        /// <summary>
        /// Method to create the body part as per the defined HTML
        /// </summary>
        private static string createEmailBody()
        {
            string emailBody = string.Empty;
            // The path is relative to the current working directory, not the executable's folder.
            using (StreamReader streamEmail = new StreamReader(Environment.CurrentDirectory + @"\Template\AlrodorGoTemp.html"))
            {
                emailBody = streamEmail.ReadToEnd();
            }
            return emailBody;
        }
        
    }
}
