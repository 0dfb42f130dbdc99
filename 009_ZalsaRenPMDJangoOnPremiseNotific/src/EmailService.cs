/*
 * Builds and sends an HTML e-mail over SMTP from properties set on the instance beforehand.
 * Callers fill in the sender, subject, recipient lists, host, and optionally a port and an
 * attachment stream, then call one of the send methods. Each send method builds a fresh
 * MailMessage through CreateMail, adds a body or attachment, and hands the message to a new
 * SmtpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    public class EmailService
    {
        public string FromAddress
        {
            get { return _fromAddress; }
            set { _fromAddress = value; }
        }
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }
        public List<string> DestinationAddresses
        {
            get { return _destinationAddresses; }
            set { _destinationAddresses = value; }
        }
        public List<string> DestinationCCAddresses
        {
            get { return _destinationCCAddresses; }
            set { _destinationCCAddresses = value; }
        }
        public List<string> DestinationBCCAddresses
        {
            get { return _destinationBCCAddresses; }
            set { _destinationBCCAddresses = value; }
        }
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
        public Stream AttachmentAsStream
        {
            get { return _attachmentAsStream; }
            set { _attachmentAsStream = value; }
        }
        public string AttachmentName
        {
            get { return _attachmentName; }
            set { _attachmentName = value; }
        }

        /// <summary>
        /// The getter substitutes "25" only when the field is null; because the field starts as
        /// string.Empty, an unset port reads back as empty, not "25".
        /// </summary>
        public string Port
        {
            get
            {
                return this._smtpPort ?? "25";
            }
            set
            {
                this._smtpPort = value;
            }
        }

        private string _fromAddress = string.Empty;
        private string _displayName = string.Empty;
        private string _subject = string.Empty;
        private List<string> _destinationAddresses;
        private List<string> _destinationCCAddresses;
        private List<string> _destinationBCCAddresses;
        /// <summary>
        /// Static, so Host is shared by every EmailService instance: setting it on one changes it
        /// for all.
        /// </summary>
        private static string _host = string.Empty;
        private string _smtpPort = string.Empty;

        private Stream _attachmentAsStream;
        private string _attachmentName;

        public EmailService()
        {
            DestinationAddresses = new List<string>();
            DestinationCCAddresses = new List<string>();
            DestinationBCCAddresses = new List<string>();
        }

        /// <summary>
        /// Sends with no body, only the subject and an attachment if one is supplied.
        /// </summary>
        public void SendMessage()
        {
            var mail = CreateMail();

            // An attachment is added only when a stream is set and holds at least one byte;
            // AttachmentName becomes its file name.
            if (AttachmentAsStream != null && AttachmentAsStream.Length > 0)
            {
                mail.Attachments.Add(new Attachment(AttachmentAsStream, AttachmentName));
            }
            // A non-empty port string is parsed with Convert.ToInt32, which throws FormatException
            // for non-numeric text; an empty or null port leaves SmtpClient on its own default
            // port.
            var smtp = (this._smtpPort != null && !string.IsNullOrEmpty(this._smtpPort)) ? new SmtpClient(Host, Convert.ToInt32(this._smtpPort)) : new SmtpClient(Host);
            smtp.Send(mail);
        }

        public void SendMessage(string emailMessage)
        {

            var mail = CreateMail();
            mail.Body = emailMessage;
            var smtp = (this._smtpPort != null && !string.IsNullOrEmpty(this._smtpPort)) ? new SmtpClient(Host, Convert.ToInt32(this._smtpPort)) : new SmtpClient(Host);
            smtp.Send(mail);

        }
        /// <summary>
        /// Same as the no-argument SendMessage but also sets the body, so the message carries both
        /// text and attachment.
        /// </summary>
        public void SendMessagewithAttachment(string emailMessage)
        {

            var mail = CreateMail();
            if (AttachmentAsStream != null && AttachmentAsStream.Length > 0)
            {
                mail.Attachments.Add(new Attachment(AttachmentAsStream, AttachmentName));
            }
            mail.Body = emailMessage;
            var smtp = (this._smtpPort != null && !string.IsNullOrEmpty(this._smtpPort)) ? new SmtpClient(Host, Convert.ToInt32(this._smtpPort)) : new SmtpClient(Host);
            smtp.Send(mail);

        }

        /// <summary>
        /// Shared by all send methods; every call returns a new message, so attachments never
        /// accumulate across sends.
        /// </summary>
        private MailMessage CreateMail()
        {
            // At least one of To, CC or BCC must be non-empty, otherwise ArgumentException is
            // raised before anything is built.
            if (!DestinationAddresses.Any() && !DestinationCCAddresses.Any() && !DestinationBCCAddresses.Any())
            {
                throw new ArgumentException("Cannot send email without at least one valid addressee");
            }

            MailMessage mail =
                new MailMessage()
                {
                    From = new MailAddress(FromAddress, DisplayName)
                };

            if (DestinationAddresses.Any())
            {
                // Each entry is parsed by MailAddressCollection.Add, which throws FormatException
                // for a malformed address.
                DestinationAddresses.ForEach((x) => mail.To.Add(x));
            }

            if (DestinationCCAddresses.Any())
            {
                DestinationCCAddresses.ForEach((x) => mail.CC.Add(x));
            }
            if (DestinationBCCAddresses.Any())
            {
                DestinationBCCAddresses.ForEach((x) => mail.Bcc.Add(x));
            }

            mail.Subject = Subject;
            // Bodies are always sent as HTML, so plain text with angle brackets or line breaks is
            // rendered as markup.
            mail.IsBodyHtml = true;

            return mail;
        }
    }
}
