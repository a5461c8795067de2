/*
 * Builds the notification emails for reports, licences, device alerts and platform membership,
 * then hands each one on for delivery. Every method fills a dictionary of <%name%> placeholders,
 * loads an embedded template from the "_torveRen.Common.Templates" namespace through
 * TemplateManager, and wraps it with GetGenericTemplate together with a company and a title. The
 * two report methods build a MailMessage from the Attendance address and pass it to
 * SendReportMailNow, once per recipient. GetDriverGeneratedMaintenanceMessage only returns its
 * message. Every other method builds an EmailMessage and queues it with AddToTheQueue. The methods
 * keep no state between calls, so they can be called in any order.
 */
using _torveRen.Common;
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Setup;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;

namespace _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {
        /// <summary>
        /// Sends one email per recipient for an on-demand report. The period and device list go
        /// into the body, and an optional download button is added when a link is given. zipStream
        /// is passed through unchanged to every SendReportMailNow call, so the same stream object
        /// is reused for each recipient.
        /// </summary>
        public static void SendReportOnDemand(Company company, List<Device> devices, ReportOnDemand report, List<User> users = null, MemoryStream zipStream = null, string link = null)
        {
            // Both period bounds are converted with the zero value of EnumTimeZone, not with a
            // zone taken from the company or the user. They are then formatted as day/month/year
            // plus 24-hour time with seconds.
            string startDateFormatted = report.PeriodStartDate.ToLocal(default(EnumTimeZone)).ToString("dd/MM/yyyy HH:mm:ss");
            string endDateFormatted = report.PeriodEndDate.ToLocal(default(EnumTimeZone)).ToString("dd/MM/yyyy HH:mm:ss");

            List<string> emailDestinataries;
            // When HasDynamicEmail is false, the recipients are the given users, so users must be
            // non-null in that case or the Select throws. When it is true, the users argument is
            // ignored and report.Emails is used instead.
            if (!report.HasDynamicEmail)
            {
                emailDestinataries = users.Select(x => x.Email).ToList();
            }
            else
            {
                emailDestinataries = report.Emails.ToList();
            }

            var sbAnchor = new StringBuilder();

            // The anchor HTML is built once, outside the loop, and shared by every recipient. When
            // link is null or empty, sbAnchor stays empty, so the <%attachments%> placeholder
            // becomes an empty string.
            if (!string.IsNullOrEmpty(link))
            {
                sbAnchor.AppendLine($@"
                <div style=""text-align:center;"">
                    <a href=""{link}"" 
                       style=""display:inline-block;padding:10px 20px;font-size:14px;color:#fff;background-color:#e74c3c;text-decoration:none;border-radius:5px;margin-bottom:10px;"">
                       Fazer download
                    </a>
                </div><br/>");
            }

            // Each recipient gets a separate MailMessage and a separate SendReportMailNow call. No
            // recipient appears in another recipient's headers.
            foreach (var email in emailDestinataries)
            {
                IDictionary<string, string> templatePlaceholders = new Dictionary<string, string>();
                templatePlaceholders.Add("<%company%>", company.Name);
                templatePlaceholders.Add("<%periodStartDate%>", startDateFormatted);
                templatePlaceholders.Add("<%periodEndDate%>", endDateFormatted);
                templatePlaceholders.Add("<%type%>", report.Type.GetDescription());
                // Device names are joined with <br>, so devices "A" and "B" produce "A<br>B". An
                // empty list produces an empty string rather than an error.
                templatePlaceholders.Add("<%devices%>", string.Join("<br>", devices.Select(x => x.NameFormatted).ToList()));

                templatePlaceholders.Add("<%attachments%>", sbAnchor.ToString());

                // The template text is loaded again on every iteration. Placeholder substitution
                // happens later, inside GetGenericTemplate, with this iteration's dictionary.
                string content = TemplateManager.GetEmbeddedFile("ReportOnDemand", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

                MailMessage mailMessage = new MailMessage()
                {
                    Subject = "Relatório de " + report.Type.GetDescription(),
                    IsBodyHtml = true,
                    Body = GetGenericTemplate(company, "Relatório de " + report.Type.GetDescription(), "", content, templatePlaceholders),
                    From = new System.Net.Mail.MailAddress(Setup.Configuration.Sections.EmailSettings.Attendance)
                };
                // Report emails go through SendReportMailNow with the report's TypeFormatted and
                // the company name, not through AddToTheQueue. Only zipStream is passed; no CSV
                // list is given here.
                SendReportMailNow(company, mailMessage, report.TypeFormatted, company.Name, email, zipStream: zipStream);
            }
        }

        /// <summary>
        /// Sends the daily report to each address in destinataries. The same listCsv attachment
        /// pairs go to each recipient. Only the date part of interval.Start appears in the
        /// description text, formatted dd/MM/yyyy.
        /// </summary>
        public static void SendDafCargaOnlineReport(Company company, Interval interval, List<string> destinataries, List<KeyValuePair<string, byte[]>> listCsv)
        {
            foreach (var email in destinataries)
            {
                IDictionary<string, string> templatePlaceholders = new Dictionary<string, string>();
                // The description is plain Portuguese text with the date appended. It is the only
                // placeholder this template receives.
                templatePlaceholders.Add("<%description%>", "Segue anexo do relatório diário de veículos da DAF do dia " + interval.Start.Date.ToString("dd/MM/yyyy"));

                string content = TemplateManager.GetEmbeddedFile("ReportDaf", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

                MailMessage mailMessage = new MailMessage()
                {
                    Subject = "Relatório Diário",
                    IsBodyHtml = true,
                    Body = GetGenericTemplate(company, "Relatório Diário", string.Empty, content, templatePlaceholders),
                    From = new System.Net.Mail.MailAddress(Setup.Configuration.Sections.EmailSettings.Attendance)
                };
                SendReportMailNow(company, mailMessage, "Relatório Diário", company.Name, email, listCsv);
            }
        }

        /// <summary>
        /// Queues one high-priority message per address in destinataries, using masterId as the
        /// queue identifier. User and device names are HTML-encoded for the body. The subject and
        /// title carry the raw deviceName.
        /// </summary>
        public static void SendNewVehicleCreatedMessage(string masterId, Company company, User user, string deviceName, DateTime dateCreated, List<string> destinataries, string ipAddress)
        {
            foreach (string email in destinataries)
            {
                IDictionary<string, string> templatePlaceholders = new Dictionary<string, string>();
                templatePlaceholders.Add("<%username%>", System.Net.WebUtility.HtmlEncode(user.Name));
                templatePlaceholders.Add("<%email%>", user.Email);
                templatePlaceholders.Add("<%ip%>", ipAddress);
                templatePlaceholders.Add("<%vehicle%>", System.Net.WebUtility.HtmlEncode(deviceName));
                // dateCreated is formatted exactly as received, with no time-zone conversion, as
                // day/month/year hours:minutes.
                templatePlaceholders.Add("<%date%>", dateCreated.ToString("dd/MM/yyyy HH:mm"));

                string content = TemplateManager.GetEmbeddedFile("NewVehicleCreated", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

                EmailMessage message = new EmailMessage()
                {
                    Subject = "Novo plano de veículo SaaS (" + deviceName + ")",
                    Body = GetGenericTemplate(company, "Novo plano de veículo SaaS (" + deviceName + ")", string.Empty, content, templatePlaceholders),
                    To = email
                };

                AddToTheQueue(company, masterId, message, EmailPriority.High);
            }
        }

        /// <summary>
        /// Queues a single message to toEmail, with the given cc and bcc lists. Template and
        /// subject are chosen by user.IsInBrazil: true selects the Portuguese template and subject,
        /// false selects the "EN" template and the English subject.
        /// </summary>
        public static void SendLicenseExpirationChanged(Company company, User user, Device device, string toName, string toEmail, List<string> cc, List<string> bcc, string validity)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
                { "<%recipient%>", System.Net.WebUtility.HtmlEncode(toName) },
                { "<%device%>", device.InternalName + " " + device.SerialNumber },
                { "<%client%>", System.Net.WebUtility.HtmlEncode(user.Name) },
                { "<%chassi%>", device.Chassi },
                { "<%company%>", company.Name ?? "" },
                { "<%imei%>", device.SerialNumber },
                { "<%validity%>", validity }
            };

            string file = user.IsInBrazil ? TemplateManager.GetEmbeddedFile("LicenseExpirationChanged", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates")
                                          : TemplateManager.GetEmbeddedFile("LicenseExpirationChangedEN", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            string subject = user.IsInBrazil ? "Licença de utilização ativada" : "User license activated";

            EmailMessage message = new EmailMessage()
            {
                Subject = subject,
                Body = GetGenericTemplate(company, subject, string.Empty, file, keys),
                To = toEmail,
                Cc = cc,
                Bcc = bcc
            };
            // No priority argument is given, so the message is queued with whatever default
            // AddToTheQueue uses, under the user's ID.
            AddToTheQueue(company, user.ID.ToString(), message);
        }

        /// <summary>
        /// Queues a licence-expiration warning. It requires the company to have a telephone of type
        /// TelemetryLicenseExpiration whose number has at least ten characters. Otherwise First or
        /// Substring throws before anything is queued.
        /// </summary>
        public static void SendLicenseExpirationCommunication(Company company, User user, Device device, string name, string to, List<string> cc, List<string> bcc, string expirationDate)
        {
            // First throws InvalidOperationException when no telephone of that type exists. If
            // several exist, only the first one in list order is used.
            string globalPhone = company.Telephones.First(x => x.Type == EnumTelephoneType.TelemetryLicenseExpiration).Number.ToString();
            // Splits the number as 2 + 4 + 4 characters. For example, "1133334444" becomes "(11)
            // 3333-4444". Any characters after the tenth are dropped.
            string formattedPhone = $"(" + globalPhone.Substring(0, 2) + ") " + globalPhone.Substring(2, 4) + "-" + globalPhone.Substring(6, 4) + "";

            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
                { "<%email%>", company.Email },
                { "<%name%>", company.Name },
                { "<%telephone%>", company.TelephoneDefault },
                { "<%recipient%>", System.Net.WebUtility.HtmlEncode(name) },
                { "<%imei%>", device.SerialNumber },
                { "<%deviceName%>", device.Name },
                { "<%chassi%>", device.Chassi },
                { "<%expiration%>", expirationDate },
                { "<%companyOperationalEmail%>", company.OperationalEmails?.FirstOrDefault() ?? "" },
                { "<%companyOperationalPhone%>", formattedPhone }
            };

            string file = TemplateManager.GetEmbeddedFile("LicenseExpirationCommunication", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = "Aviso de expiração de licença",
                Body = GetGenericTemplate(company, "Aviso de expiração de licença", string.Empty, file, keys),
                To = to,
                Cc = cc,
                Bcc = bcc
            };
            AddToTheQueue(company, user.ID.ToString(), message);
        }

        /// <summary>
        /// Queues a warning for a licence that has been expired for more than 40 days. It carries
        /// no bcc, and an empty string is used as the queue identifier instead of a user ID.
        /// </summary>
        public static void SendLicenseExpiredOver40Days(Company company, Device device, string to, List<string> cc, string expirationDate)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
                { "<%imei%>", device.SerialNumber },
                { "<%company%>", company.Name },
                { "<%chassi%>", device.Chassi },
                { "<%expiration%>", expirationDate }
            };

            string file = TemplateManager.GetEmbeddedFile("LicenseExpiredOver40Days", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = "Aviso de licença expirada há mais de 40 dias",
                Body = GetGenericTemplate(company, "Aviso de licença expirada há mais de 40 dias", string.Empty, file, keys),
                To = to,
                Cc = cc
            };
            AddToTheQueue(company, "", message);
        }

        /// <summary>
        /// Emails a generated licence key. license.IsRenovation selects the renewal or the
        /// activation template. companyTemplate is the company handed to GetGenericTemplate and the
        /// queue, while companyOwnerName only fills the &lt;%company%&gt; placeholder.
        /// </summary>
        public static void SendDeviceLicensingHash(TcuLicensing license, Company companyTemplate, string companyOwnerName, string to, List<string> cc, List<string> bcc)
        {
            bool isRenovation = license.IsRenovation;

            string duration = "";
            // Only 12, 24 and 36 months map to years. 1 gives "1 mês", and any other value, such
            // as 6, gives "6 meses". This includes multiples like 48, which gives "48 meses", and
            // 0, which gives "0 meses".
            if (license.Duration == 12)
            {
                duration = "1 ano";
            }
            else if (license.Duration == 24)
            {
                duration = "2 anos";
            }
            else if (license.Duration == 36)
            {
                duration = "3 anos";
            }
            else if (license.Duration == 1)
            {
                duration = license.Duration.ToString() + " mês";
            }
            else
            {
                duration = license.Duration.ToString() + " meses";
            }

            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
                { "<%hash%>", license.KeyNumber },
                { "<%imei%>", license.Imei.ToString() },
                { "<%creationDate%>", license.CreationDateTime.ToString("dd/MM/yyyy") },
                { "<%company%>", companyOwnerName },
                { "<%licenseDuration%>", duration }
            };

            string file = string.Empty;
            if (isRenovation)
            {
                file = TemplateManager.GetEmbeddedFile("DeviceLicensingRenovationHashCommunication", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");
            }
            else
            {
                file = TemplateManager.GetEmbeddedFile("DeviceLicensingActivationHashCommunication", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");
            }

            EmailMessage message = new EmailMessage()
            {
                Subject = "Aviso de geração código hash",
                Body = GetGenericTemplate(companyTemplate, "Aviso de geração código hash", string.Empty, file, keys),
                To = to,
                Bcc = bcc,
                Cc = cc
            };
            // A null identifier is passed to the queue because no user is involved in this
            // message.
            AddToTheQueue(companyTemplate, null, message);
        }

        /// <summary>
        /// Emails a licence activation request or reactivation request. isRenovation decides both
        /// the licence-type word in the body and the subject. The body always comes from the single
        /// LicenseActivationRequest template.
        /// </summary>
        public static void SendTcuLicenseRequest(TcuManagement tcu, Company companyTemplate, string companyOwnerName, string requesterName, bool isRenovation, string to, List<string> cc, List<string> bcc)
        {
            var LicenseRequestType = isRenovation ? "reativação" : "ativação";

            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
                { "<%serialNumber%>", tcu.Imei.ToString() },
                { "<%imei%>", tcu.Imei.ToString() },
                { "<%requestDate%>", DateTime.Now.ToShortDateString() },
                { "<%company%>", System.Net.WebUtility.HtmlEncode(companyOwnerName) },
                { "<%licenseType%>", LicenseRequestType },
                { "<%requesterName%>", System.Net.WebUtility.HtmlEncode(requesterName) },
             
            };

            string file = TemplateManager.GetEmbeddedFile("LicenseActivationRequest", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");
            string subjectContext = isRenovation ? "Solicitação de Reativação de Licença" : "Solicitação de Ativação";

            EmailMessage message = new EmailMessage()
            {
                Subject = subjectContext,
                Body = GetGenericTemplate(companyTemplate, subjectContext, string.Empty, file, keys),
                To = to,
                Bcc = bcc,
                Cc = cc
            };
            AddToTheQueue(companyTemplate, null, message);
        }

        /// <summary>
        /// Emails a request to cancel an activation. The free-text reason and the requester name
        /// are HTML-encoded. requestDate is inserted exactly as the caller formatted it.
        /// </summary>
        public static void SendTcuCancelRequest(TcuManagement tcu, Company companyTemplate, string reason, string requesterName, string requestDate, string to, List<string> cc, List<string> bcc)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
                { "<%imei%>", tcu.Imei.ToString() },
                { "<%reason%>", System.Net.WebUtility.HtmlEncode(reason) },
                { "<%requestDate%>", requestDate },
                { "<%requesterName%>", System.Net.WebUtility.HtmlEncode(requesterName) }
            };

            string file = TemplateManager.GetEmbeddedFile("CancelActivationRequest", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");
            string subjectContext = "Solicitação de cancelamento de ativação";

            EmailMessage message = new EmailMessage()
            {
                Subject = subjectContext,
                Body = GetGenericTemplate(companyTemplate, subjectContext, string.Empty, file, keys),
                To = to,
                Bcc = bcc,
                Cc = cc
            };
            AddToTheQueue(companyTemplate, null, message);
        }

        /// <summary>
        /// Builds but does not queue the message, and sets no To address. The caller must add a
        /// recipient and send it.
        /// </summary>
        public static EmailMessage GetDriverGeneratedMaintenanceMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
                { "<%driverName%>", System.Net.WebUtility.HtmlEncode(eventLog.DriverName) },
                { "<%deviceName%>", device.NameFormatted },
                { "<%message%>", System.Net.WebUtility.HtmlEncode(eventLog.Message)?.Replace("\n", "<br />") }
            };

            string file = TemplateManager.GetEmbeddedFile("MaintenanceCreatedApi", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = "Manutenção gerada por motorista",
                Body = GetGenericTemplate(company, "Manutenção gerada por motorista", string.Empty, file, keys),
                Cc = cc
            };
            return message;
        }

        /// <summary>
        /// Queues a high-priority alert under the user's ID, addressed to toEmail with the given cc
        /// list.
        /// </summary>
        public static void SendDeviceWithoutCommunicationAlert(Company company, User user, string toName, string toEmail, List<string> cc)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
                { "<%recipient%>", System.Net.WebUtility.HtmlEncode(toName) },
                { "<%user%>", System.Net.WebUtility.HtmlEncode(user.Name) }
            };

            string file = TemplateManager.GetEmbeddedFile("DeviceWithoutCommunication", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = "Aviso equipamento sem comunicação",
                Body = GetGenericTemplate(company, "Aviso equipamento sem comunicação", "", file, keys),
                To = toEmail,
                Cc = cc
            };
            AddToTheQueue(company, user.ID.ToString(), message, EmailPriority.High);
        }

        /// <summary>
        /// Queues a high-priority alert with no To address. Only the cc list receives it. The whole
        /// flow log object is serialized as indented JSON into the &lt;%log%&gt; placeholder.
        /// </summary>
        public static void SendTracerOverflowIndex(Company company, Device device, BelbeVikFlowLog flow, List<string> cc)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
                { "<%imei%>", device.SerialNumber },
                { "<%device_id%>", device.ID_String },
                { "<%log%>", JsonConvert.SerializeObject(flow, Formatting.Indented) },
            };

            string file = TemplateManager.GetEmbeddedFile("TracerIndexOverflow", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = "Aviso Tracer Reiniciou Índice",
                Body = GetGenericTemplate(company, "Aviso Tracer Reiniciou Índice", "", file, keys),
                Cc = cc
            };

            AddToTheQueue(company, null, message, EmailPriority.High);
        }

        /// <summary>
        /// Sends the service terms to the client, with the user in Cc and the company email in Bcc.
        /// ShareDeviceData picks the template: true loads "UserPlatformMembershipRegistreM2", while
        /// false or null loads "...M1". The dictionary is empty, so the template gets no
        /// substitutions.
        /// </summary>
        public static void SendUserPlatformMembershipRegistreToClient(User user, Company company, UserPlatformMembershipInfo info, IEnumerable<EmailMessage.EmailAttachment> attachments) 
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
            {
            };

            string file = TemplateManager.GetEmbeddedFile($"UserPlatformMembershipRegistreM{(info.ShareDeviceData.GetValueOrDefault() ? "2" : "1")}", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = "Telemetria – Termo Prestação de Serviços",
                Body = GetGenericTemplate(company, "Termo Prestação de Serviços", string.Empty, file, keys),
                Cc = new List<string>() { user.Email },
                Attachments = attachments.ToList()
            };

            // Bcc is not set in the initializer, so this Add depends on EmailMessage already
            // providing a non-null Bcc list.
            message.Bcc.Add(company.Email);

            AddToTheQueue(company, user.ID.ToString(), message);
        }

        /// <summary>
        /// Sends the admin copy of a membership registration to company.Email, with the same
        /// attachments as the client message and the user's name in the body and subject.
        /// </summary>
        public static void SendUserPlatformMembershipRegistreToAdm(User user,Company company, UserPlatformMembershipInfo info, IEnumerable<EmailMessage.EmailAttachment> attachments)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
             {
                 { "<%user_name%>", System.Net.WebUtility.HtmlEncode(user.Name) }
             };

            string file = TemplateManager.GetEmbeddedFile("UserPlatformMembershipRegistreAdm", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = $"TELEMETRIA – {user.Name} – Conta autenticada",
                Body = GetGenericTemplate(company, $"Conta autenticada por {user.Name}", string.Empty, file, keys),
                To = company.Email,
                Attachments = attachments.ToList()
            };

            AddToTheQueue(company, user.ID.ToString(), message);
        }

        /// <summary>
        /// Sends the registration request to the company email, plus all operational emails when
        /// any exist.
        /// </summary>
        public static void SendUserPlatformMembershipRegistreNotification(User user, Company company, UserPlatformMembershipInfo info)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
             {
                 { "<%registre_properties%>", info.GetProperties().Select(pair => $"<li><strong>{System.Net.WebUtility.HtmlEncode($"{pair.Key}")}:</strong> {System.Net.WebUtility.HtmlEncode($"{pair.Value}")}</li>").Aggregate((s, s1) => s + s1) }
             };

            string file = TemplateManager.GetEmbeddedFile("UserPlatformMembershipRegistreNotification", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = "TELEMETRIA – Pedido de cadastro de novo cliente",
                Body = GetGenericTemplate(company, "Pedido de cadastro de novo cliente", string.Empty, file, keys),
                Cc = new List<string>() { company.Email }
            };

            // A null OperationalEmails list makes the comparison false, so the block is skipped.
            // When it runs, its addresses are added after the company email.
            if (company.OperationalEmails?.Count > 0)
            {
                message.Cc.AddRange(company.OperationalEmails);
            }

            AddToTheQueue(company, user.ID.ToString(), message);
        }

        /// <summary>
        /// Tells the client that manufacturer access to a device's telemetry data was granted or
        /// revoked. allow true shows "Autorizado", and false shows "Revogado". The chassis number
        /// is placed in brackets at the start of the subject.
        /// </summary>
        public static void SendUserPlatformMembershipReconfigDeviceShareDataToClient(User user, Company company, Device device, UserPlatformMembershipAttachment attachment, bool allow, IEnumerable<EmailMessage.EmailAttachment> attachments)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
             {
                { "<%user_name%>", System.Net.WebUtility.HtmlEncode(user.Name) },
                { "<%chassi%>", device.Chassi },
                { "<%status%>", allow ? "Autorizado" : "Revogado" }
             };

            string file = TemplateManager.GetEmbeddedFile("UserPlatformMembershipReconfigDeviceShareData", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = $"[{device.Chassi}] - Alteração no status da permissão ao fabricante para acessar dados de telemetria",
                Body = GetGenericTemplate(company, "Alteração no status da permissão ao fabricante para acessar dados de telemetria", string.Empty, file, keys),
                Cc = new List<string>() { user.Email },
                Bcc = new List<string>() { company.Email },
                Attachments = attachments.ToList()
            };

            AddToTheQueue(company, user.ID.ToString(), message);
        }

        /// <summary>
        /// Admin version of the share-data change. It adds the device IMEI to the body and sends
        /// only to company.Email in Cc, with the given attachments.
        /// </summary>
        public static void SendUserPlatformMembershipReconfigDeviceShareDataToAdm(User user, Company company, Device device, UserPlatformMembershipAttachment attachment, bool allow, IEnumerable<EmailMessage.EmailAttachment> attachments)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
             {
                 { "<%user_name%>", System.Net.WebUtility.HtmlEncode(user.Name) },
                 { "<%chassi%>", device.Chassi },
                 { "<%imei%>", device.IMEI },
                 { "<%status%>", allow ? "Autorizado" : "Revogado" }
             };

            string file = TemplateManager.GetEmbeddedFile("UserPlatformMembershipReconfigDeviceShareDataAdm", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = $"{device.Chassi} - Alteração no status da permissão para acessar dados de telemetria",
                Body = GetGenericTemplate(company, "Alteração no status da permissão ao fabricante para acessar dados de telemetria", string.Empty, file, keys),
                Cc = new List<string>() { company.Email },
                Attachments = attachments.ToList()
            };

            AddToTheQueue(company, user.ID.ToString(), message);
        }

        /// <summary>
        /// Tells the client which machines need licence renewal. The user is in Cc and the company
        /// in Bcc. devices must hold at least one element because of the Aggregate.
        /// </summary>
        public static void SendUserDeviceLicenseRequireRenewToClient(User user, Company company, List<Device> devices)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
              {
                  { "<%machines%>",
                     devices.Select(d => d.NameFormatted)
                     .Select(s => $"<li>{s}</li>")
                     .Aggregate((s1, s2) => s1 + s2)
                  }
              };

            string file = TemplateManager.GetEmbeddedFile("UserDeviceLicenseRequireRenewToClient", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = "Telemetria – Solicitação de Renovação",
                Body = GetGenericTemplate(company, "Solicitação de Renovação", string.Empty, file, keys),
                Cc = new List<string>() { user.Email },
                Bcc = new List<string>() { company.Email }
            };

            AddToTheQueue(company, user.ID.ToString(), message);
        }

        /// <summary>
        /// Admin version of the renewal request. Each machine line adds chassis and IMEI, and the
        /// requester's registration properties are listed. Both devices and requester's properties
        /// must be non-empty, or the seedless Aggregate calls throw.
        /// </summary>
        public static void SendUserDeviceLicenseRequireRenewToAdm(User user, Company company, List<Device> devices, UserPlatformMembershipInfo requester)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>()
              {
                  { "<%user_name%>", System.Net.WebUtility.HtmlEncode(user.Name) },
                  { "<%machines%>", devices.Select(d => $"<li>{d.NameFormatted} ({d.Chassi} / {d.IMEI})</li>").Aggregate((s1, s2) => s1 + s2) },
                  { "<%registre_properties%>", requester.GetProperties().Select(pair => $"<li><strong>{System.Net.WebUtility.HtmlEncode($"{pair.Key}")}:</strong> {System.Net.WebUtility.HtmlEncode($"{pair.Value}")}</li>").Aggregate((s, s1) => s + s1) }
              };

            string file = TemplateManager.GetEmbeddedFile("UserDeviceLicenseRequireRenewToAdm", TemplateManager.EnumAssemblyFileType.EmailTemplate, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage()
            {
                Subject = $"TELEMETRIA – {user.Name} – Solicitação de Renovação",
                Body = GetGenericTemplate(company, "Solicitação de Renovação", string.Empty, file, keys),
                Cc = new List<string>() { company.Email }
            };

            // Queued under the user's ID with default priority. The only recipient is the company
            // email in Cc.
            AddToTheQueue(company, user.ID.ToString(), message);
        }
    } // end of class
} // end of namespace
