/*
 * Builds and enqueues transactional emails: bills, invoice notices, pending-payment and block
 * warnings, calendar invites and cancellations, account validation, SIM card cancellation requests
 * and late transit-time alerts. Each of the ten methods fills a dictionary of <%token%>
 * placeholders, loads an embedded template by name, merges both through GetGenericTemplate into an
 * EmailMessage body, sets recipients and attachments, and passes the message to AddToTheQueue with
 * a priority. The methods share no state, so each call builds and enqueues one independent
 * message. The four billing-notice senders also blind-copy EmailSettings.Attendance, and the bill
 * and invoice senders can attach invoice files, a boleto PDF and a semicolon-separated CSV.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Setup.Configuration.Sections;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static _torveRen.Common.Utilities.TemplateManager;

namespace _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {
        /// <summary>
        /// Builds the bill email and queues it at High priority. invoices must be non-null because
        /// Count and the attachment loop read it directly. cc, boletoBancario and billing may be
        /// null; each null one is skipped or replaced with an empty set. The HTML payment block and
        /// the invoice link list are built here before the template merge. The files themselves are
        /// attached separately, so the recipient gets both links and attachments.
        /// </summary>
        public static void SendBill(Common.Domain.Company company, string userId, string billId, long code, string to, HashSet<string> cc, string name, string value, string refferTo, DateTime dueTime, List<UserFile> invoices, EnumBillPaymentType paymentType, byte[] boletoBancario, Dictionary<string, string> billing)
        {
            // Keys must match the <%...%> tokens in the "Bill" template exactly. Dates use the
            // dd/MM/yyyy pattern, the same one as the subject line. refferTo goes through
            // ReplaceBreakLine before it is inserted into HTML.
            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%name%>", name },
                { "<%value%>", value },
                { "<%billId%>", billId },
                { "<%code%>", code.ToString() },
                { "<%refferTo%>", Common.Utilities.Convert.ReplaceBreakLine(refferTo) },
                { "<%dueTime%>", dueTime.ToString("dd/MM/yyyy") }
            };

            // Deposit instructions are the default. They are only replaced below when paymentType
            // is BILLET or CREDIT_CARD, so every other enum value gets the bank account and
            // formatted company document.
            string paymentHtml = $"<span style=\"color: #ed4031\">*****MÉTODO DE PAGAMENTO: DEPÓSITO.</span><div>{company.BankAccountHtml}<br>CNPJ:{company.DocumentFormatted}</div>";

            if (paymentType == EnumBillPaymentType.BILLET)
            {
                paymentHtml = "Para imprimir o boleto bancário " + Button(company.MainColor, "https://www." + company.Domain + $"/boleto/{billId}", "Clique Aqui", 13, 8, 20, 10, 0);
            }
            else if (paymentType == EnumBillPaymentType.CREDIT_CARD)
            {
                paymentHtml = "Para fazer o pagamento " + Button(company.MainColor, "https://www." + company.Domain + $"/tracking/payments/?id={billId}", "Clique Aqui", 13, 8, 20, 10, 0);
            }

            // Added after the branch so that only the final paymentHtml is stored. Adding
            // <%payment%> twice would make Dictionary.Add throw.
            data.Add("<%payment%>", paymentHtml);

            // With no invoices, <%invoices%> is still set, to an empty string, so the template
            // token is replaced by nothing and not left in the body.
            if (invoices.Count > 0)
            {
                var sb = new StringBuilder();
                // {0} is used twice for the plural "s" and {1} picks fiscal or fiscais. With one
                // invoice this gives "a nota fiscal" and with two it gives "as notas fiscais".
                sb.AppendFormat("<div style=\"padding: 10px 0 10px 0; margin: 0\"><b>Segue abaixo a{0} nota{0} {1}:</b></div>", (invoices.Count > 1 ? "s" : string.Empty), (invoices.Count > 1 ? "fiscais" : "fiscal"));

                foreach (var i in invoices)
                {
                    // The lowercased copy is used only for the prefix and extension tests. The
                    // original i.File is what the recipient sees.
                    var fileName = i.File.ToLower();

                    sb.AppendFormat("<div style=\"padding:6px 0 6px 0; margin: 0\">{0}<br>", i.File);

                    // Only names starting with "nfe" or "nf-e" go down the /nfe/ path. Any other
                    // name is treated as /nfse/ and always gets both a Danfe and an Xml button.
                    if (fileName.StartsWith("nfe") || fileName.StartsWith("nf-e"))
                    {
                        // The test is Contains, not EndsWith, so "nfe_12.xml.pdf" also takes this
                        // branch. "nfe_12.xml" gets /nfe/danfe/{ID} plus /nfe/xml/{ID}.
                        if (fileName.Contains(".xml"))
                        {
                            sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfe/danfe/" + i.ID, "Danfe (pdf)", 10, 4, 10, 5, 5));
                            sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfe/xml/" + i.ID, "Xml", 10, 4, 10, 5, 5));
                        }
                        else
                        {
                            // A name such as "nfe_12.pdf" has an nfe prefix but no ".xml", so it
                            // gets a single Danfe button that points at /nfe/servico/{ID}.
                            sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfe/servico/" + i.ID, "Danfe (pdf)", 10, 4, 10, 5, 5));
                        }
                    }
                    else
                    {
                        sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfse/danfe/" + i.ID, "Danfe (pdf)", 10, 4, 10, 5, 5));
                        sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfse/xml/" + i.ID, "Xml", 10, 4, 10, 5, 5));
                    }

                    sb.Append("</div>");
                }

                sb.Append("</div>");
                // Holds the finished HTML with one div per invoice, each showing the file name and
                // its buttons.
                data.Add("<%invoices%>", sb.ToString());
            }
            else
            {
                data.Add("<%invoices%>", string.Empty);
            }

            // Loads the "Bill" embedded resource of type SystemBill. Its placeholders are filled
            // from data inside GetGenericTemplate.
            var content = TemplateManager.GetEmbeddedFile("Bill", EnumAssemblyFileType.SystemBill);

            // The subject repeats the numeric code and the dd/MM/yyyy due date. For code 1234 it
            // reads "Fatura n. 1234 | Vencimento " followed by that date.
            EmailMessage email = new EmailMessage
            {
                Subject = "Fatura n. " + code.ToString() + " | Vencimento " + dueTime.ToString("dd/MM/yyyy"),
                Body = GetGenericTemplate(company, "Fatura número " + code.ToString(), string.Empty, content, data, true)
            };

            // To is assigned only for a non-empty address. Otherwise the message keeps whatever To
            // the EmailMessage constructor left.
            if (!string.IsNullOrEmpty(to))
            {
                email.To = to;
            }

            // Replaces a null cc with an empty set so the copy loop below runs zero times instead
            // of throwing.
            if (cc == null)
            {
                cc = new HashSet<string>();
            }

            foreach (var i in cc)
            {
                email.Cc.Add(i);
            }

            // The attendance mailbox from configuration is blind-copied on every bill, whatever to
            // and cc contain.
            email.Bcc.Add(EmailSettings.Attendance);

            foreach (var i in invoices)
            {
                // When Extension is null or empty, ".pdf" is appended. For example, Name "nota"
                // with no extension becomes "nota.pdf".
                email.Attachments.Add(new EmailMessage.EmailAttachment
                {
                    Name = i.Name + (!string.IsNullOrEmpty(i.Extension) ? i.Extension : ".pdf"),
                    Content = Common.Utilities.Convert.ToArray(i.Content)
                });
            }

            // The boleto is attached under a fixed name only when bytes are supplied. It is
            // independent of paymentType, so a deposit bill can carry one too.
            if (boletoBancario != null)
            {
                email.Attachments.Add(new EmailMessage.EmailAttachment
                {
                    Name = "Boleto Bancario.pdf",
                    Content = boletoBancario
                });
            }

            // Each billing entry becomes one "key;value" CSV line. Dictionary order decides the
            // row order.
            if (billing != null)
            {
                var csv = new StringBuilder();

                foreach (var row in billing)
                {
                    // Lowercasing before Replace removes both "R$" and "r$". "R$ 1.234,56" becomes
                    // " 1.234,56", keeping the leading space, so the line is "key; 1.234,56".
                    csv.AppendLine($"{row.Key};{row.Value.ToLower().Replace("r$", string.Empty)}");
                }

                // The CSV text is encoded with Encoding.ASCII.
                email.Attachments.Add(new EmailMessage.EmailAttachment
                {
                    Name = "Faturamento.csv",
                    Content = Encoding.ASCII.GetBytes(csv.ToString())
                });
            }

            AddToTheQueue(company, userId, email, EmailPriority.High);
        }

        /// <summary>
        /// Sends only the invoice documents for a bill and queues them at High priority. It throws
        /// when invoices is empty, so the caller must check first. The link markup follows the same
        /// nfe/nf-e/nfse rules as SendBill. invoices must also be non-null.
        /// </summary>
        public static void SendInvoice(Common.Domain.Company company, string userId, long code, string to, HashSet<string> cc, string name, List<UserFile> invoices, byte[] boletoBancario, Dictionary<string, string> billing)
        {
            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%name%>", name }
            };

            // Runs after data is built but before any markup or message exists, so a failing call
            // queues nothing.
            if (invoices.Count == 0)
            {
                throw new Exception("Bill without invoice userId '" +  userId + "' code '" + code + "'");
            }

            var sb = new StringBuilder();
            // The heading adds the bill code as {2}. With one invoice and code 77 it ends "a nota
            // fiscal referente à fatura n. 77:".
            sb.AppendFormat("<div style=\"padding: 10px 0 10px 0; margin: 0\"><b>Segue abaixo a{0} nota{0} {1} referente à fatura n. {2}:</b></div>", (invoices.Count > 1 ? "s" : string.Empty), (invoices.Count > 1 ? "fiscais" : "fiscal"), code);

            foreach (var i in invoices)
            {
                var fileName = i.File.ToLower();

                sb.AppendFormat("<div style=\"padding:6px 0 6px 0; margin: 0\">{0}<br>", i.File);

                if (fileName.StartsWith("nfe") || fileName.StartsWith("nf-e"))
                {
                    if (fileName.Contains(".xml"))
                    {
                        sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfe/danfe/" + i.ID, "Danfe (pdf)", 10, 4, 10, 5, 5));
                        sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfe/xml/" + i.ID, "Xml", 10, 4, 10, 5, 5));
                    }
                    else
                    {
                        sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfe/servico/" + i.ID, "Danfe (pdf)", 10, 4, 10, 5, 5));
                    }
                }
                else
                {
                    sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfse/danfe/" + i.ID, "Danfe (pdf)", 10, 4, 10, 5, 5));
                    sb.Append(Button(company.MainColor, "https://www." + company.Domain + "/nfse/xml/" + i.ID, "Xml", 10, 4, 10, 5, 5));
                }

                sb.Append("</div>");
            }

            sb.Append("</div>");

            // This is the only placeholder besides <%name%>. The "Invoice" template receives no
            // value, due date or payment block.
            data.Add("<%invoices%>", sb.ToString());

            var content = TemplateManager.GetEmbeddedFile("Invoice", EnumAssemblyFileType.SystemBill);

            // The subject switches between Nota Fiscal and Notas Fiscais using the same Count > 1
            // test as the heading.
            EmailMessage email = new EmailMessage
            {
                Subject = $"Nota{(invoices.Count > 1 ? "s" : string.Empty)} {(invoices.Count > 1 ? "Fiscais" : "Fiscal")} referente à fatura n. {code}",
                Body = GetGenericTemplate(company, "Fatura número " + code.ToString(), string.Empty, content, data, true)
            };

            if (!string.IsNullOrEmpty(to))
            {
                email.To = to;
            }

            if (cc == null)
            {
                cc = new HashSet<string>();
            }

            foreach (var i in cc)
            {
                email.Cc.Add(i);
            }

            email.Bcc.Add(EmailSettings.Attendance);

            foreach (var i in invoices)
            {
                // The attachment name is Name + Extension with no default. An empty Extension
                // leaves the bare name.
                email.Attachments.Add(new EmailMessage.EmailAttachment
                {
                    Name = i.Name + (i.Extension),
                    Content = Common.Utilities.Convert.ToArray(i.Content)
                });
            }

            if (boletoBancario != null)
            {
                email.Attachments.Add(new EmailMessage.EmailAttachment
                {
                    Name = "Boleto Bancario.pdf",
                    Content = boletoBancario
                });
            }

            if (billing != null)
            {
                // The HTML builder is reused for the CSV. This is possible because the HTML was
                // already copied into data by ToString before it is cleared here.
                sb.Clear();

                foreach (var row in billing)
                {
                    // The same "key;value" line format and "r$" removal as in SendBill, so both
                    // CSV attachments have the same layout.
                    sb.AppendLine($"{row.Key};{row.Value.ToLower().Replace("r$", string.Empty)}");
                }

                email.Attachments.Add(new EmailMessage.EmailAttachment
                {
                    Name = "Faturamento.csv",
                    Content = Encoding.ASCII.GetBytes(sb.ToString())
                });
            }

            // Queued at High priority, the same as the bill itself.
            AddToTheQueue(company, userId, email, EmailPriority.High);
        }

        /// <summary>
        /// Sends a pending-payment notice with code, value and due date, and no attachments. It is
        /// queued at High priority with the attendance mailbox blind-copied.
        /// </summary>
        public static void SendBillPending(Common.Domain.Company company, string userId, string to, HashSet<string> cc, string name, long code, string value, DateTime dueTime)
        {
            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%name%>", name },
                { "<%code%>", code.ToString() },
                { "<%value%>", value },
                { "<%dueTime%>", dueTime.ToString("dd/MM/yyyy") }
            };

            // Uses the "PaymentPending" template. The token keys above must match it.
            var content = TemplateManager.GetEmbeddedFile("PaymentPending", EnumAssemblyFileType.SystemBill);

            EmailMessage email = new EmailMessage
            {
                Subject = "Aviso de pagamento pendente | Vencimento " + dueTime.ToString("dd/MM/yyyy"),
                Body = GetGenericTemplate(company, "Pagamento pendente", string.Empty, content, data, true)
            };

            if (!string.IsNullOrEmpty(to))
            {
                email.To = to;
            }

            if (cc == null)
            {
                cc = new HashSet<string>();
            }

            foreach (var i in cc)
            {
                email.Cc.Add(i);
            }

            // Blind-copies the attendance mailbox, as the other billing notices do.
            email.Bcc.Add(EmailSettings.Attendance);

            AddToTheQueue(company, userId, email, EmailPriority.High);
        }

        /// <summary>
        /// Sends a block warning for an overdue bill. It has the same data keys as the pending
        /// notice, but is queued at Medium priority.
        /// </summary>
        public static void SendBlockWarning(Common.Domain.Company company, string userId, string to, HashSet<string> cc, string name, long code, string value, DateTime dueTime)
        {
            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%name%>", name },
                { "<%code%>", code.ToString() },
                { "<%value%>", value },
                { "<%dueTime%>", dueTime.ToString("dd/MM/yyyy") }
            };

            var content = TemplateManager.GetEmbeddedFile("BlockWarning", EnumAssemblyFileType.SystemBill);

            // The subject date is dueTime plus 15 days, not the due date itself. A due date on day
            // 20 of a 30-day month shows day 5 of the next month.
            EmailMessage email = new EmailMessage
            {
                Subject = "Aviso de bloqueio | " + dueTime.AddDays(15).ToString("dd/MM/yyyy"),
                Body = GetGenericTemplate(company, "Aviso de bloqueio", string.Empty, content, data, true)
            };

            if (!string.IsNullOrEmpty(to))
            {
                email.To = to;
            }

            if (cc == null)
            {
                cc = new HashSet<string>();
            }

            foreach (var i in cc)
            {
                email.Cc.Add(i);
            }

            email.Bcc.Add(EmailSettings.Attendance);

            // Medium priority, unlike the High priority used for the pending-payment notice.
            AddToTheQueue(company, userId, email, EmailPriority.Medium);
        }

        /// <summary>
        /// Wraps a Google Calendar Event in a hand-built iCalendar file attached as event.ics with
        /// MIME type text/calendar. The summary and description also fill the HTML template. The
        /// invite goes only to the single to address.
        /// </summary>
        public static void SendCalendarInvite(Common.Domain.Company company, string userId, string from, string to, Google.Apis.Calendar.v3.Data.Event calendar)
        {
            StringBuilder invite = new StringBuilder();
            invite.AppendLine($"BEGIN:VCALENDAR");
            invite.AppendLine($"VERSION:2.0");
            invite.AppendLine($"PRODID:-//app//ES");
            invite.AppendLine($"METHOD:PUBLISH");
            // calendar.Id fills both X-WR-RELCALID and UID. A later cancellation built from the
            // same event therefore carries the same UID.
            invite.AppendLine($"X-WR-RELCALID:{calendar.Id}");
            invite.AppendLine($"BEGIN:VEVENT");
            // Times are converted to UTC and written in the basic form with a literal T and Z, for
            // example 20:30 UTC becomes ...T203000Z. If Start.DateTime is null, the ?. yields null
            // and the line is just "DTSTART:".
            invite.AppendLine($"DTSTART:{calendar.Start.DateTime?.ToUniversalTime().ToString("yyyyMMdd\\THHmmss\\Z")}");
            invite.AppendLine($"DTEND:{calendar.End.DateTime?.ToUniversalTime().ToString("yyyyMMdd\\THHmmss\\Z")}");
            invite.AppendLine($"LOCATION:{calendar.Location}");
            // Description and summary are written as raw text. No line folding or escaping is
            // applied here.
            invite.AppendLine($"DESCRIPTION;ENCODING=QUOTED-PRINTABLE:{calendar.Description}");
            invite.AppendLine($"UID:{calendar.Id}");
            invite.AppendLine($"ORGANIZER:MAILTO:{from}");
            invite.AppendLine($"SUMMARY:{calendar.Summary}");
            invite.AppendLine($"PRIORITY:3");
            invite.AppendLine($"METHOD:PUBLISH");
            invite.AppendLine($"END:VEVENT");
            invite.AppendLine($"END:VCALENDAR");

            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%summary%>", calendar.Summary },
                { "<%description%>", calendar.Description }
            };

            var content = TemplateManager.GetEmbeddedFile("CalendarInvite", EnumAssemblyFileType.SystemBill);

            EmailMessage email = new EmailMessage
            {
                Subject = calendar.Summary + " (Convite)",
                Body = GetGenericTemplate(company, calendar.Summary, string.Empty, content, data, true),
                To = to,
                Attachments = new List<EmailMessage.EmailAttachment> {
                    new EmailMessage.EmailAttachment
                    {
                        // The iCalendar text is encoded as UTF-8, unlike the ASCII encoding used
                        // for the billing CSV.
                        Content = Encoding.UTF8.GetBytes(invite.ToString()),
                        MimeType = "text/calendar",
                        Name = "event.ics"
                    }
                }
            };

            AddToTheQueue(company, userId, email, EmailPriority.Medium);
        }

        /// <summary>
        /// Builds the cancellation counterpart of SendCalendarInvite from the same event fields and
        /// the same attachment name, and queues it at Medium priority.
        /// </summary>
        public static void SendCalendarInviteCancellation(Common.Domain.Company company, string userId, string from, string to, Google.Apis.Calendar.v3.Data.Event calendar)
        {
            StringBuilder cancellation = new StringBuilder();
            cancellation.AppendLine($"BEGIN:VCALENDAR");
            cancellation.AppendLine($"VERSION:2.0");
            cancellation.AppendLine($"PRODID:-//app//ES");
            // METHOD:CANCEL together with STATUS:CANCELLED below marks this as a cancellation. The
            // UID must equal the one sent in the original invite for the two to match.
            cancellation.AppendLine($"METHOD:CANCEL");
            cancellation.AppendLine($"X-WR-RELCALID:{calendar.Id}");
            cancellation.AppendLine($"BEGIN:VEVENT");
            cancellation.AppendLine($"DTSTART:{calendar.Start.DateTime?.ToUniversalTime().ToString("yyyyMMdd\\THHmmss\\Z")}");
            cancellation.AppendLine($"DTEND:{calendar.End.DateTime?.ToUniversalTime().ToString("yyyyMMdd\\THHmmss\\Z")}");
            cancellation.AppendLine($"LOCATION:{calendar.Location}");
            cancellation.AppendLine($"DESCRIPTION;ENCODING=QUOTED-PRINTABLE:{calendar.Description}");
            cancellation.AppendLine($"UID:{calendar.Id}");
            cancellation.AppendLine($"ORGANIZER:MAILTO:{from}");
            cancellation.AppendLine($"SUMMARY:{calendar.Summary}");
            cancellation.AppendLine($"PRIORITY:3");
            cancellation.AppendLine($"STATUS:CANCELLED");
            cancellation.AppendLine($"END:VEVENT");
            cancellation.AppendLine($"END:VCALENDAR");

            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%summary%>", calendar.Summary },
                { "<%description%>", calendar.Description }
            };

            // Uses the "CalendarInviteCancellation" template, with the same summary and
            // description tokens as the invite.
            var content = TemplateManager.GetEmbeddedFile("CalendarInviteCancellation", EnumAssemblyFileType.SystemBill);

            EmailMessage email = new EmailMessage
            {
                Subject = calendar.Summary + " (Cancelamento)",
                Body = GetGenericTemplate(company, calendar.Summary, string.Empty, content, data, true),
                To = to,
                Attachments = new List<EmailMessage.EmailAttachment> {
                    new EmailMessage.EmailAttachment
                    {
                        Content = Encoding.UTF8.GetBytes(cancellation.ToString()),
                        MimeType = "text/calendar",
                        Name = "event.ics"
                    }
                }
            };

            AddToTheQueue(company, userId, email, EmailPriority.Medium);
        }

        /// <summary>
        /// Sends the account-validation email at High priority. isInBrazil selects Portuguese or
        /// English for the subject, title and subtitle. The template itself is the same for both
        /// languages.
        /// </summary>
        public static void SendRegistration(Common.Domain.Company company, bool isInBrazil, string userId, string to, string name, Guid guid, string password)
        {
            // The guid, the login email and the password are all placed into the message body
            // through these tokens. company.Name fills <%company%>.
            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%name%>", name },
                { "<%guid%>", guid.ToString() },
                { "<%email%>", to },
                { "<%password%>", password },
                { "<%company%>", company.Name },
            };

            var content = TemplateManager.GetEmbeddedFile("RegistrationNorvelix", EnumAssemblyFileType.SystemBill);

            EmailMessage email = new EmailMessage
            {
                Subject = isInBrazil ? "Validação de Conta" : "Account Validation",
                Body = GetGenericTemplate(company, isInBrazil ? "Validação de conta" : "Account validation", isInBrazil ? "Email enviado para verificar se o email existe" : "Email sent to verify the email exists", content, data, true),
                To = to
            };

            AddToTheQueue(company, userId, email, EmailPriority.High);
        }

        /// <summary>
        /// Sends a SIM card cancellation request to the configured support address, with a fixed
        /// support copy and the requesting from address in Cc. The simcards are joined with
        /// &lt;br&gt;, one per line; an empty list yields an empty string.
        /// </summary>
        public static void SendVodafoneSimcardCancellation(Common.Domain.Company company, string userId, string from, List<string> simcards)
        {
            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%simcards%>", string.Join("<br>", simcards) }
            };

            var content = TemplateManager.GetEmbeddedFile("SimcardCancellation", EnumAssemblyFileType.SystemBill);

            // GetGenericTemplate gets false as its last argument here, unlike the customer billing
            // and calendar emails.
            EmailMessage email = new EmailMessage
            {
                Subject = "Cancelamento de Simcards",
                Body = GetGenericTemplate(company, "Cancelamento de Simcards", string.Empty, content, data, false),
                To = EmailSettings.SupportVodafone,
                Cc = new List<string>
                {
                    "suporte@company.example",
                    from
                }
            };

            AddToTheQueue(company, userId, email, EmailPriority.Medium);
        }

        /// <summary>
        /// Same as the previous method, but the To address is fixed in code rather than read from
        /// EmailSettings.
        /// </summary>
        public static void SendEseyeSimcardCancellation(Common.Domain.Company company, string userId, string from, List<string> simcards)
        {
            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%simcards%>", string.Join("<br>", simcards) }
            };

            var content = TemplateManager.GetEmbeddedFile("SimcardCancellation", EnumAssemblyFileType.SystemBill);

            // Shares the "SimcardCancellation" template and the subject with the previous method.
            // Only the recipient differs.
            EmailMessage email = new EmailMessage
            {
                Subject = "Cancelamento de Simcards",
                Body = GetGenericTemplate(company, "Cancelamento de Simcards", string.Empty, content, data, false),
                To = "simcards@carrier.example",
                Cc = new List<string>
                {
                    "suporte@company.example",
                    from
                }
            };

            AddToTheQueue(company, userId, email, EmailPriority.Medium);
        }

        /// <summary>
        /// Alerts that a route lead time has not started. Both times are formatted as dd/MM/yyyy
        /// HH:mm, and the message is queued at Medium priority.
        /// </summary>
        public static void SendTransitTimeNotification(Common.Domain.Company company, string userId, string userName, string to, string cc, string name, DateTime creationTime, DateTime expectedDeparture)
        {
            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "<%userName%>", userName },
                { "<%ttName%>", name },
                { "<%creationTime%>", creationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%expectedDeparture%>", expectedDeparture.ToString("dd/MM/yyyy HH:mm") }
            };

            var content = TemplateManager.GetEmbeddedFile("TransitTimeLate", EnumAssemblyFileType.SystemBill);

            // Cc is set to null when cc is empty, otherwise to a one-element list. To is assigned
            // even when it is empty.
            EmailMessage email = new EmailMessage
            {
                Subject = "LeadTime (Roteirizador) não iniciado",
                Body = GetGenericTemplate(company, "LeadTime (Roteirizador) não iniciado", string.Empty, content, data, false),
                To = to,
                Cc = string.IsNullOrEmpty(cc) ? null : new List<string>
                {
                    cc
                }
            };

            // There is no attendance blind copy, unlike the billing notices.
            AddToTheQueue(company, userId, email, EmailPriority.Medium);
        }
    }
}
