/*
 * Builds Portuguese-language notification emails for a company and either queues them or returns
 * them unsent. Covered cases are authentication failures, devices without signal, route lead-time
 * alerts, contact requests, password recovery, inconsistent fuel expenses, help-desk tickets and
 * leads. Most methods follow the same path: fill a dictionary that maps each <%token%> to a value,
 * and load a named embedded text template from "_torveRen.Common.Templates". They pass both to
 * GetGenericTemplate to get the body. The Get… methods return the EmailMessage with only Cc set,
 * leaving the recipient and sending to the caller; the others call AddToTheQueue with a priority.
 * The methods keep no shared state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using System.Linq;

namespace _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {
        #region Sender

        /// <summary>
        /// The cc string becomes a one-element Cc list only when it is non-empty; null or empty
        /// gives a null Cc. The trailing false passed to GetGenericTemplate is also used by the
        /// signal and lead-time builders, while the contact, password, fuel, help-desk, ticket and
        /// lead builders leave that argument out.
        /// </summary>
        public static void SendAuthenticationFailure(Company company, string userId, string userName, string to, string cc, string message)
        {
            var data = new Dictionary<string, string>
            {
                {"<%userName%>", userName},
                {"<%message%>", message}
            };

            var file = TemplateManager.GetEmbeddedFile("AuthenticationFailure", TemplateManager.EnumAssemblyFileType.txt,
                "_torveRen.Common.Templates");

            var email = new EmailMessage
            {
                Subject = "Falha na autentificação da integração",
                Body = GetGenericTemplate(company, "Falha na autentificação da integração", string.Empty, file, data, false),
                To = to,
                Cc = string.IsNullOrEmpty(cc) ? null : [cc]
            };

            AddToTheQueue(company, userId, email, EmailPriority.High);
        }

        /// <summary>
        /// Unlike the other senders, this one has no To address and no template. The body is one
        /// fixed sentence, the real data travels as a CSV attachment, and AddToTheQueue gets a null
        /// userId.
        /// </summary>
        public static void SendDevicesWithoutSignalToSupport(Company company, List<string> cc, string content)
        {
            var email = new EmailMessage
            {
                Subject = $"Veículos sem sinal em {DateTimeUtil.Now:dd-MM-yyyy}",
                Body = $"Segue anexo lista de veículos sem sinal.",
                Cc = cc,
                From = "suporte@empresa.example",
            };

            // The file name comes from the current DateTimeUtil.Now date in dd-MM-yyyy form,
            // passed through Text.GetTag before ".csv" is appended. ASCII encoding turns every
            // non-ASCII character in content, such as an accented letter, into '?'.
            email.Attachments.Add(new EmailMessage.EmailAttachment
            {
                Name = $"{Text.GetTag($"Veículos sem sinal {DateTimeUtil.Now:dd-MM-yyyy}")}.csv",
                Content = Encoding.ASCII.GetBytes(content)
            });

            AddToTheQueue(company, null, email, EmailPriority.High);
        }

        public static void SendDevicesWithoutSignal(Company company, string userId, string userName, string to, List<string> cc, string message, string content,
            EnumReportPeriodicity periodicity = EnumReportPeriodicity.DAILY)
        {
            // The <%map%> token is set to an empty string, so no map content is inserted into this
            // alert.
            var data = new Dictionary<string, string>
            {
                {"<%userName%>", userName},
                {"<%map%>", ""},
                {"<%message%>", message}
            };

            var file = TemplateManager.GetEmbeddedFile("SignalAlert", TemplateManager.EnumAssemblyFileType.txt,
                "_torveRen.Common.Templates");

            // The body title includes the periodicity description, so with the default DAILY the
            // title reads "E-mail " plus DAILY's description plus the fixed suffix.
            var email = new EmailMessage
            {
                Subject = "Veículos sem sinal",
                Body = GetGenericTemplate(company, "E-mail " + periodicity.GetDescription() + " de veículos sem sinal", string.Empty, file, data,
                    false),
                To = to,
                Cc = cc,
                From = "suporte@empresa.example"
            };

            // The attachment is built in the same way as in the support variant: a date-stamped
            // CSV name and ASCII-encoded content.
            email.Attachments.Add(new EmailMessage.EmailAttachment
            {
                Name = $"{Text.GetTag($"Veículos sem sinal {DateTimeUtil.Now:dd-MM-yyyy}")}.csv",
                Content = Encoding.ASCII.GetBytes(content)
            });

            AddToTheQueue(company, userId, email, EmailPriority.High);
        }

        /// <summary>
        /// Returns an unsent message with only Subject, Body and Cc set; the caller must supply To
        /// and queue it.
        /// </summary>
        public static EmailMessage GetLeadTimeOutsideRouteMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // The driver label starts from DriverName. When that is null, or eventLog is null, it
            // starts as " ", so the whitespace check below falls back to DriverCodeFormatted when
            // one exists.
            var driver = eventLog?.DriverName ?? " ";
            if (string.IsNullOrWhiteSpace(driver))
            {
                if (!string.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                {
                    driver = eventLog.DriverCodeFormatted;
                }
            }

            // A label shorter than three characters, including the " " default, becomes a single
            // space, giving "O veículo X saiu da rota A". A code such as "D0123" instead inserts "
            // do condutor, D0123, " between the vehicle name and "saiu".
            var derivername = string.IsNullOrEmpty(driver) || driver.Length < 3 ?
                " " : $" do condutor, {driver}, ";

            // A null eventLog leaves <%creationTime%> as "" and <%message%> as null.
            var data = new Dictionary<string, string>
            {
                {"<%userName%>", user.Name},
                {"<%deviceName%>", device.NameFormatted},
                {"<%creationTime%>", eventLog?.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") ?? ""},
                {"<%message%>", eventLog?.Message},
                {"<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + 
                    eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + 
                    eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10)}
            };

            var file = TemplateManager.GetEmbeddedFile("LeadTimeOutsideRouteMessage", TemplateManager.EnumAssemblyFileType.txt,
                "_torveRen.Common.Templates");

            // The subject ends with the event's AreaName, the route the vehicle left.
            return new EmailMessage
            {
                Subject = $"O veículo {device.NameFormatted}{derivername}saiu da rota {eventLog.AreaName}",
                Body = GetGenericTemplate(company, "LeadTime saiu da rota", string.Empty, file, data, false),
                Cc = cc
            };
        }

        /// <summary>
        /// Same steps as the outside-route builder, including the driver-label rule and the map
        /// link, but with the LeadTimeInsideRouteMessage template and "voltou a rota" (returned to
        /// the route) in the subject and title.
        /// </summary>
        public static EmailMessage GetLeadTimeInsideRouteMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var driver = eventLog?.DriverName ?? " ";
            if (string.IsNullOrWhiteSpace(driver))
            {
                if (!string.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                {
                    driver = eventLog.DriverCodeFormatted;
                }
            }

            var derivername = string.IsNullOrEmpty(driver) || driver.Length < 3 ?
                " " : $" do condutor, {driver}, ";

            var data = new Dictionary<string, string>
            {
                {"<%userName%>", user.Name},
                {"<%deviceName%>", device.NameFormatted},
                {"<%creationTime%>", eventLog?.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") ?? ""},
                {"<%message%>", eventLog?.Message},
                {"<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + 
                    eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," +
                    eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), 
                    "Visualizar no Google Maps", 13, 8, 20, 10)}
            };

            var file = TemplateManager.GetEmbeddedFile("LeadTimeInsideRouteMessage", TemplateManager.EnumAssemblyFileType.txt,
                "_torveRen.Common.Templates");

            return new EmailMessage
            {
                Subject = $"O veículo {device.NameFormatted}{derivername}voltou a rota {eventLog.AreaName}",
                Body = GetGenericTemplate(company, "LeadTime voltou a rota", string.Empty, file, data, false),
                Cc = cc
            };
        }

        /// <summary>
        /// The &lt;%companyTelephone%&gt; token is a fixed literal, not a value read from company;
        /// name and email do come from company. Queued at Medium priority.
        /// </summary>
        public static void SendRequestContact(Company company, string userId, string to, string name)
        {
            var data = new Dictionary<string, string>
            {
                {"<%name%>", name},
                {"<%companyName%>", company.Name},
                {"<%companyTelephone%>", "(00) 0000-0000"},
                {"<%companyEmail%>", company.Email}
            };

            var file = TemplateManager.GetEmbeddedFile("RequestContact", TemplateManager.EnumAssemblyFileType.txt,
                "_torveRen.Common.Templates");

            var email = new EmailMessage
            {
                Subject = "Aviso - Urgente",
                Body = GetGenericTemplate(company, "Aviso - Urgente", string.Empty, file, data),
                To = to
            };

            AddToTheQueue(company, userId, email, EmailPriority.Medium);
        }

        /// <summary>
        /// The password goes into the template as &lt;%password%&gt;. This is the only builder here
        /// that passes a non-empty subtitle as the third GetGenericTemplate argument. The message
        /// is queued with a null userId at Medium priority.
        /// </summary>
        public static void SendRecoveryPassword(Company company, string to, string name, string password)
        {
            var data = new Dictionary<string, string>
            {
                {"<%name%>", name},
                {"<%password%>", password}
            };

            var file = TemplateManager.GetEmbeddedFile("RecoveryPassword", TemplateManager.EnumAssemblyFileType.txt,
                "_torveRen.Common.Templates");

            var email = new EmailMessage
            {
                Subject = "Recuperar Senha",
                Body = GetGenericTemplate(company, "Recuperar Senha", "Segue abaixo sua solicitação", file, data),
                To = to
            };

            AddToTheQueue(company, null, email, EmailPriority.Medium);
        }

        public static EmailMessage GetInconsistentFuelExpenseMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // Coordinates are formatted in the current culture and then every comma is replaced
            // with '.', so a culture writing -23,5 still yields -23.5. A null start time or
            // coordinate leaves its token null.
            var data = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%dateTime%>", eventLog.LocalStartTime?.ToString("dd/MM/yyyy HH:mm") },
                { "<%driverName%>", eventLog.DriverName },
                { "<%deviceLocal%>", eventLog.Address },
                { "<%deviceLat%>", eventLog.Latitude?.ToString().Replace(",", ".") },
                { "<%deviceLng%>", eventLog.Longitude?.ToString().Replace(",", ".") },
                { "<%supplyInformation%>", eventLog.Message }
            };

            var file = TemplateManager.GetEmbeddedFile("InconsistentFuelExpense", TemplateManager.EnumAssemblyFileType.txt,
                "_torveRen.Common.Templates");

            // Only Cc is set here; the caller supplies the recipient.
            return new EmailMessage
            {
                Subject = "Abastecimento incoerente - " + device.NameFormatted,
                Body = GetGenericTemplate(company, "Abastecimento incoerente", string.Empty, file, data),
                Cc = cc
            };
        }

        public static void HelpDesk(Company company, string userId, string ticketId, string to, string cc, string type, string subject, string protocol,
            string createdBy, string updatedBy, DateTime creationTime, DateTime updateTime, List<TicketCommentData> comments,
            string elapsedTime, bool userReplied)
        {
            var history = new StringBuilder();

            // Comments are rendered in list order, each as a header line, a body and a horizontal
            // rule.
            foreach (var comment in comments)
            {
                // The hour pattern HH:00 drops the minutes, so a comment at 14:37 shows "14:00".
                // IsOpenned picks the "(Aberto)" or "(fechado)" suffix.
                history.Append("<div><b>" + comment.UserName + "</b> " +
                               comment.LocalDateTime.ToString("dd/MM/yyyy HH:00") + (comment.IsOpenned ? " (Aberto)" : " (fechado)") + "</div>");
                // The stored comment is HTML-decoded and its newlines become <br>. The
                // null-conditional stops a null comment from throwing, and that comment renders as
                // an empty div.
                history.Append("<div>" + HttpUtility.HtmlDecode(comment.Comment)?.Replace("\n", "<br>") + "</div>");
                history.Append("<div><hr/></div>");
            }

            // <%area%> is "tracking/helpdesk" when the user replied and "erp" otherwise. An empty
            // elapsedTime shows as "00:00".
            var data = new Dictionary<string, string>
            {
                { "<%ticketId%>", ticketId },
                { "<%type%>", type },
                { "<%subject%>", subject },
                { "<%protocol%>", protocol },
                { "<%createdBy%>", createdBy },
                { "<%updatedBy%>", updatedBy },
                { "<%creationTime%>", creationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%updateTime%>", updateTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%history%>", history.ToString() },
                { "<%elapsedTime%>", string.IsNullOrEmpty(elapsedTime) ? "00:00" : elapsedTime },
                { "<%area%>", userReplied ? "tracking/helpdesk" : "erp" },
            };

            var file = TemplateManager.GetEmbeddedFile("HelpDesk", TemplateManager.EnumAssemblyFileType.txt, "_torveRen.Common.Templates");

            var email = new EmailMessage
            {
                Subject = $"{type}({subject}) - Nº Protocolo {protocol}",
                Body = GetGenericTemplate(company, "Atendimento ao Cliente", string.Empty, file, data),
                To = to
            };

            // Cc is not assigned in the initializer; this single cc string is appended to the list
            // the message already holds.
            email.Cc.Add(cc);

            AddToTheQueue(company, userId, email, EmailPriority.High);
        }

        public static void Ticket(Company company, string userId, string ticketId, string to, HashSet<string> cc, string clientId, 
            string clientName, string type, string subject, string protocol,
            string createdBy, string updatedBy, DateTime creationTime,
            DateTime updateTime, List<TicketCommentData> comments, string elapsedTime,
            DateTime? reminder, string deviceName, string branchName, string subjectComplement)
        {
            // This mutates the caller's set, dropping any entry equal to To so the main recipient
            // is not also copied. The comparison is exact and case-sensitive.
            cc.RemoveWhere(x => x == to);

            var history = new StringBuilder();

            foreach (var comment in comments)
            {
                history.Append("<div><b>" + comment.UserName + "</b> " +
                               comment.LocalDateTime.ToString("dd/MM/yyyy HH:00") + (comment.IsOpenned ? " (Aberto)" : " (fechado)") + 
                               "</div>");
                // Unlike HelpDesk, newlines in the decoded comment are not turned into <br>.
                history.Append($"<div>{HttpUtility.HtmlDecode(comment.Comment)}</div>");
                history.Append("<div><hr/></div>");
            }

            // A non-empty complement is appended with " - ", so subject "Troca" and complement
            // "Urgente" become "Troca - Urgente". This happens before the token dictionary and the
            // email subject are built, so both use the longer form.
            if (!string.IsNullOrEmpty(subjectComplement))
            {
                subject = $"{subject} - {subjectComplement}";
            }

            // The device, branch and reminder tokens are HTML snippets with a 7px spacer, or an
            // empty string when the value is missing. <%area%> is fixed to "erp".
            var data = new Dictionary<string, string>
            {
                { "<%ticketId%>", ticketId },
                { "<%type%>", type },
                { "<%subject%>", subject },
                { "<%protocol%>", protocol },
                { "<%createdBy%>", createdBy },
                { "<%updatedBy%>", updatedBy },
                { "<%creationTime%>", creationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%updateTime%>", updateTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%history%>", history.ToString() },
                { "<%device%>", !string.IsNullOrEmpty(deviceName) ? $"<div style='height: 7px'></div><span>Rastreador <b>{deviceName}</b></span>" : string.Empty},
                { "<%branch%>", !string.IsNullOrEmpty(branchName) ? $"<div style='height: 7px'></div><span>Empresa <b>{branchName}</b></span>" : string.Empty},
                { "<%reminder%>", reminder.HasValue ? $"<div style='height: 7px'></div><span>Lembrete <b>{reminder.Value:dd/MM/yyyy HH:mm}</b></span>" : string.Empty},
                { "<%elapsedTime%>", string.IsNullOrEmpty(elapsedTime) ? "00:00" : elapsedTime},
                { "<%area%>", "erp" },
            };

            var file = TemplateManager.GetEmbeddedFile("Ticket", TemplateManager.EnumAssemblyFileType.txt,
                "_torveRen.Common.Templates");

            // A null company is replaced by a new Company here, so the company.Domain lookup in
            // the title link and the queue call below receive an object. The replacement comes
            // after the template load, which does not use company.
            company ??= new Company();

            // No reminder marks the ticket closed: "(TICKET FECHADO) …" versus "(TICKET) …". The
            // body title is a white link to the client's edit page under the company domain.
            var email = new EmailMessage
            {
                Subject =$"(TICKET{( !reminder.HasValue? " FECHADO": string.Empty)}) {clientName} - {type}({subject}) - Nº Protocolo {protocol}",
                Body = GetGenericTemplate(company, $"<a style='color:#ffffff' href='http://www.{ company.Domain}/erp/users/edit/{clientId}'>{clientName}</a>", 
                    string.Empty, file, data),
                To = to
            };

            // The remaining cc entries, already without To, are copied one by one into the
            // message's Cc list.
            foreach (var replyTo in cc)
            {
                email.Cc.Add(replyTo);
            }

            AddToTheQueue(company, userId, email, EmailPriority.High);
        }

        public static void Lead(Company company, string userId, string leadtId, string to, List<string> cc, string leadName,
            string document, List<LeadHistory> history, string elapsedTime, DateTime? reminder)
        {
            var sb = new StringBuilder();

            // Each history entry has the same layout as in the ticket builders, except that
            // StatusString is appended directly after the hour instead of an open/closed label.
            foreach (var comment in history)
            {
                sb.Append("<div><b>" + comment.UserName + "</b> " +
                               comment.LocalDateTime.ToString("dd/MM/yyyy HH:00") + comment.StatusString + "</div>");
                sb.Append("<div>" + comment.Comment.Replace("\n", "<br>") + "</div>");
                sb.Append("<div><hr/></div>");
            }

            // The reminder snippet follows the ticket format, and an empty elapsedTime shows as
            // "00:00".
            var data = new Dictionary<string, string>
            {
                {"<%leadtId%>", leadtId},
                {"<%leadName%>", leadName},
                {"<%document%>", document},
                {"<%history%>", sb.ToString()},
                {"<%reminder%>", reminder.HasValue ? "<div style='height: 7px'></div><span>Lembrete <b>" + reminder.Value.ToString("dd/MM/yyyy HH:mm") + "</b></span>" : string.Empty},
                {"<%elapsedTime%>", string.IsNullOrEmpty(elapsedTime) ? "00:00": elapsedTime}
            };

            var file = TemplateManager.GetEmbeddedFile("Lead", TemplateManager.EnumAssemblyFileType.txt,
                "_torveRen.Common.Templates");

            // As with tickets, a missing reminder marks the lead closed in the subject: "(LEAD
            // FECHADO) name" versus "(LEAD) name". The lead name doubles as the body title.
            var email = new EmailMessage
            {
                Subject = $"(LEAD{(!reminder.HasValue ? " FECHADO" : string.Empty)}) {leadName}",
                Body = GetGenericTemplate(company, leadName, string.Empty, file, data),
                To = to
            };

            // The cc entries are copied into Cc as given; unlike Ticket, the To address is not
            // removed from them.
            foreach (var replyTo in cc)
            {
                email.Cc.Add(replyTo);
            }

            AddToTheQueue(company, userId, email, EmailPriority.High);
        }

        #endregion
    }
}
