// The Sender's helpers that its builders call and no file declared, written from their callers:
// messages go into the outgoing e-mail queue (OutgoingEmail through OutgoingEmailProxy), which the
// mailer outside this library sends; there is no SMTP code here, so SendNow and SendReportMailNow
// queue too, at high priority.
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Interfaces.General;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.General;
using MongoDB.Bson;
using System.Net.Mail;
using System.Text.RegularExpressions;
using static _torveRen.Common.Domain.OutgoingEmail;

namespace _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {
        private static readonly IOutgoingEmail outgoingEmailProxy = new OutgoingEmailProxy();
        private static readonly IDeviceMessageNew deviceMessageNewProxy = new DeviceMessageNewProxy(false);

        private static void AddToTheQueue(Company company, string userId, EmailMessage email, EmailPriority priority = EmailPriority.Medium)
        {
            email.From ??= company.NoReplyEmail;
            // A template shared by several builders holds the placeholders of all of them; the ones
            // this builder left unfilled are dropped.
            if (email.Body != null)
                email.Body = Regex.Replace(email.Body, "<%[^%]*%>", string.Empty);
            ObjectId.TryParse(userId, out var id);
            var now = DateTimeUtil.UtcNow;

            outgoingEmailProxy.Insert(new List<OutgoingEmail>
            {
                new OutgoingEmail
                {
                    Mail = email,
                    Priority = priority,
                    Status = EmailStatus.ToBeSent,
                    Attempts = 0,
                    Visitors = new List<EmailVisitor>(),
                    NextTryTime = now,
                    CreationTime = now,
                    UpdateTime = now,
                    UserId = id
                }
            });
        }

        private static void AddToTheQueue(Company company, string userId, MailMessage mail, EmailPriority priority)
        {
            static byte[] Read(Stream stream)
            {
                using var copy = new MemoryStream();
                stream.CopyTo(copy);
                return copy.ToArray();
            }

            AddToTheQueue(company, userId, new EmailMessage
            {
                From = mail.From?.Address,
                To = string.Join(",", mail.To.Select(x => x.Address)),
                Cc = mail.CC.Select(x => x.Address).ToList(),
                Bcc = mail.Bcc.Select(x => x.Address).ToList(),
                ReplyTo = mail.ReplyToList.Select(x => x.Address).ToList(),
                Subject = mail.Subject,
                Body = mail.Body,
                Attachments = mail.Attachments.Select(x => new EmailMessage.EmailAttachment { Name = x.Name, MimeType = x.ContentType.MediaType, Content = Read(x.ContentStream) }).ToList()
            }, priority);
        }

        private static void SendNow(Company company, MailMessage mail)
        {
            AddToTheQueue(company, null, mail, EmailPriority.High);
        }

        private static void SendReportMailNow(Company company, MailMessage mail, string title, string name, string to, List<KeyValuePair<string, byte[]>> csv = null, MemoryStream zipStream = null)
        {
            mail.To.Add(to);

            foreach (var file in csv ?? new List<KeyValuePair<string, byte[]>>())
            {
                mail.Attachments.Add(new Attachment(new MemoryStream(file.Value), Path.ChangeExtension(file.Key, "csv"), "text/csv"));
            }

            if (zipStream != null)
            {
                mail.Attachments.Add(new Attachment(new MemoryStream(zipStream.ToArray()), $"[{name}] {title}.zip", "application/zip"));
            }

            AddToTheQueue(company, null, mail, EmailPriority.High);
        }

        /// <summary>
        /// Fills the template's &lt;%key%&gt; placeholders and wraps it in the company's page: its
        /// name on its main colour, the title and subtitle, and a footer that says whether a reply
        /// is read.
        /// </summary>
        private static string GetGenericTemplate(Company company, string title, string subtitle, string content, IDictionary<string, string> data, bool allowReply = true)
        {
            foreach (var item in data)
            {
                content = content.Replace(item.Key, item.Value);
            }

            return $"<html><body style=\"font-family:Arial,sans-serif\"><div style=\"background-color:{company.MainColor};color:#ffffff;padding:16px\"><b>{company.Name}</b></div>"
                   + $"<h2>{title}</h2>" + (string.IsNullOrEmpty(subtitle) ? string.Empty : $"<h4>{subtitle}</h4>")
                   + $"<div>{content}</div><hr><small>{(allowReply ? "Dúvidas? Responda este e-mail." : "Mensagem automática, não responda este e-mail.")} "
                   + $"<a href=\"https://www.{company.Domain}\">{company.Domain}</a></small></body></html>";
        }

        private static string Button(string color, string url, string text, int fontSize = 13, int paddingVertical = 8, int paddingHorizontal = 20, int borderRadius = 10, int margin = 0)
        {
            return $"<a href=\"{url}\" style=\"display:inline-block;background-color:{color};color:#ffffff;font-size:{fontSize}px;padding:{paddingVertical}px {paddingHorizontal}px;border-radius:{borderRadius}px;margin:{margin}px;text-decoration:none\">{text}</a>";
        }
    }
}
