using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.IO;

namespace ZalsaRen.AlrodorGo.Common
{
    /// <summary>
    /// The input for Utility.SendGrid, which has a single recipient, a subject and an HTML body.
    /// </summary>
    public class MessageRequest
    {
        public string MessageFromName { get; set; }
        public string MessageFrom { get; set; }
        public string MessageTo { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

    }

    /// <summary>
    /// Generic Wrapper class for sending SMTP Service Email Requests. The SMTP Host is set through the Host property
    /// after the generic constructor has been called. 
    /// </summary>
    public class SMTPService
    {
        #region class variables
        private string _fromAddress = string.Empty;
        private string _displayName = string.Empty;
        private string _subject = string.Empty;
        /// <summary>
        /// This field is static, so setting Host on any instance changes the host for every
        /// SMTPService instance.
        /// </summary>
        private static string _host = string.Empty;
        private string _smtpPort = string.Empty;
        private List<string> _destinationAddresses;
        private List<string> _destinationCCAddresses;
        private List<string> _destinationBCCAddresses;
        private Stream _attachmentAsStream;
        private string _attachmentName;
        #endregion

        #region Public Properties

        public string FromAddress { get { return _fromAddress; } set { _fromAddress = value; } }

        public string DisplayName { get { return _displayName; } set { _displayName = value; } }
        public string Subject { get { return _subject; } set { _subject = value; } }
        public List<string> DestinationAddresses { get { return _destinationAddresses; } set { _destinationAddresses = value; } }
        public List<string> DestinationCCAddresses { get { return _destinationCCAddresses; } set { _destinationCCAddresses = value; } }
        public List<string> DestinationBCCAddresses { get { return _destinationBCCAddresses; } set { _destinationBCCAddresses = value; } }

        public string Host
        {
            get
            {
                return _host;
            }
            set { _host = value; }
        }
        public Stream AttachmentAsStream { get { return _attachmentAsStream; } set { _attachmentAsStream = value; } }
        public string AttachmentName { get { return _attachmentName; } set { _attachmentName = value; } }
        public string Port
        {
            get
            {
                // Because the field starts as an empty string, this getter returns the default
                // port only after Port has been set to null. The send methods read the field
                // directly and fall back to the SmtpClient default port when it is empty.
                return _smtpPort ?? Constant.LDNDefaultPort;
            }
            set { _smtpPort = value; }
        }

        #endregion
        /// <summary>
        /// Basic Constructor initializes the List objects so that destinations can be added
        /// to the collections. These are enumerated for message delivery.
        /// </summary>
        public SMTPService()
        {
            this.DestinationAddresses = new List<string>();
            this.DestinationCCAddresses = new List<string>();
            this.DestinationBCCAddresses = new List<string>();
        }
        /// <summary>
        /// Sets up the MailMessage object. All destinations that have been added to the collections (List objects)
        /// are bundled into the MailMessage object sent by this method, together with the attachment if one is set.
        /// </summary>
        public void SendMessage()
        {
            try
            {
                MailMessage mailMsg = CreateMail();
                // An attachment is added only when the stream has content; a stream that cannot
                // report Length throws here.
                if (AttachmentAsStream != null && AttachmentAsStream.Length > 0)
                {
                    mailMsg.Attachments.Add(new Attachment(AttachmentAsStream, this.AttachmentName));
                }

                SmtpClient client;
                // A port that is not a number makes Convert.ToInt32 throw FormatException before
                // anything is sent.
                if (_smtpPort != null && !string.IsNullOrEmpty(_smtpPort))
                {
                    client = new SmtpClient(Host, Convert.ToInt32(_smtpPort));
                }
                else
                {
                    client = new SmtpClient(Host);
                }

                client.Send(mailMsg);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets up the MailMessage object with the given body. All destinations that have been added to the
        /// collections (List objects) are bundled into the MailMessage object sent by this method.
        /// </summary>
        public void SendMessage(string emailMessage)
        {
            try
            {
                MailMessage mailMsg = CreateMail();
                mailMsg.Body = emailMessage;

                SmtpClient client;
                if (_smtpPort != null && !string.IsNullOrEmpty(_smtpPort))
                {
                    client = new SmtpClient(Host, Convert.ToInt32(_smtpPort));
                }
                else
                {
                    client = new SmtpClient(Host);
                }

                client.Send(mailMsg);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Overload method: Sets up the MailMessage object with the given body and the attachment if one is set.
        /// All destinations that have been added to the collections (List objects) are bundled into the
        /// MailMessage object sent by this method.
        /// </summary>
        public void SendMessagewithAttachment(string emailMessage)
        {
            try
            {

                MailMessage emailMessageToSend = CreateMail();
                if (AttachmentAsStream != null && AttachmentAsStream.Length > 0)
                {
                    emailMessageToSend.Attachments.Add(new Attachment(AttachmentAsStream, this.AttachmentName));
                }

                emailMessageToSend.Body = emailMessage;

                SmtpClient client;
                if (_smtpPort != null && !string.IsNullOrEmpty(_smtpPort))
                {
                    client = new SmtpClient(Host, Convert.ToInt32(_smtpPort));
                }
                else
                {
                    client = new SmtpClient(Host);
                }

                client.Send(emailMessageToSend);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private MailMessage CreateMail()
        {
            // At least one To, CC or BCC address is required; a badly formed address throws when
            // it is added to the message.
            if (!this.DestinationAddresses.Any() && !this.DestinationCCAddresses.Any() && !this.DestinationBCCAddresses.Any())
            {
                throw new ArgumentException("Cannot send email without at least one valid addressee");
            }

            var mail = new MailMessage
            {
                From = new MailAddress(this.FromAddress, this.DisplayName)
            };

            if (this.DestinationAddresses.Any())
            {
                this.DestinationAddresses.ForEach(x => mail.To.Add(x));
            }

            if (this.DestinationCCAddresses.Any())
            {
                this.DestinationCCAddresses.ForEach(x => mail.CC.Add(x));
            }

            if (this.DestinationBCCAddresses.Any())
            {
                this.DestinationBCCAddresses.ForEach(x => mail.Bcc.Add(x));
            }

            mail.Subject = this.Subject;
            // Every body is sent as HTML, so plain text that contains markup will be rendered.
            mail.IsBodyHtml = true;
            return mail;
        }
    }
}
