/*
 * Builds and dispatches notification emails: maintenance completion, plain messages, service
 * up/down alerts, firmware checks, signed contract terms, finished service orders, RFID lists and
 * periodic reports. Most methods fill a dictionary of "<%name%>" placeholder values, load an
 * embedded HTML template through TemplateManager, and pass both to GetGenericTemplate to produce
 * the body. The resulting EmailMessage is handed to AddToTheQueue at high priority. The service
 * alerts and the generic sends instead build a System.Net.Mail.MailMessage and pass it to SendNow.
 * The report methods either attach PDF/CSV bytes, optionally zipped by CreateReportZipFile, or
 * embed download buttons built from links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text;
using _torveRen.Common;
using System.Web;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Extension;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Setup.Configuration.Sections;
using System.Net.Http;
using System.IO.Compression;
using static _torveRen.Common.Domain.OutgoingEmail;
using MongoDB.Bson;
using _torveRen.Common.Pdf;
using ServiceOrder = _torveRen.Common.Domain.ServiceOrder;
using System.IO;
using Contract = _torveRen.Common.Domain.Contract;

namespace _torveRen.Data.Framework.Email
{
	public static partial class Sender
	{
		/// <summary>
		/// Sends the "maintenance finished" notice in Portuguese or English depending on
		/// user.IsInBrazil, with the comment history embedded in the body.
		/// </summary>
		public static void SendMaintenanceEnd(Company company, User user, string deviceName, string deviceGroup, string deviceChassi,
		string serialNumber, List<string> recipients, string maintenance, EnumMaintenancePreventiveType type, string starValue, string endValue, string mechanical, string userUpdate,
		List<MaintenanceCommentData> comments)
		{
			string text;
			// Picks the localized label for the <%type%> placeholder. For example, DATE with a
			// user outside Brazil gives "Maintenance date". Any enum value not listed throws, so
			// adding a new maintenance type requires a new case here.
			switch (type)
			{
				case EnumMaintenancePreventiveType.KM:
					text = user.IsInBrazil ? "Km para manutenção" : "Km for maintenance";
					break;
				case EnumMaintenancePreventiveType.DATE:
					text = user.IsInBrazil ? "Data para manutenção" : "Maintenance date";
					break;
				case EnumMaintenancePreventiveType.HOURMETER_ENGINE:
					text = user.IsInBrazil ? "Hora motor para manutenção" : "Engine time for maintenance";
					break;
				case EnumMaintenancePreventiveType.HOURMETER_INDUSTRIAL:
					text = user.IsInBrazil ? "Hora industrial/elevador para manutenção" : "Industrial time / maintenance lift";
					break;
				default:
					throw new Exception($"EnumMaintenanceType not found '{type}'");
			}
			// The history starts with a line break and lists comments newest first, sorted by
			// DateTime but printed with LocalDateTime. User names and comment text are
			// HTML-encoded because they are inserted into the HTML body verbatim.
			var commentHistory = new StringBuilder("<br />");
			comments.OrderByDescending(x => x.DateTime).ForEach(comment =>
			{
				commentHistory.AppendLine($"<br /><b>[{comment.LocalDateTime:dd/MM/yyyy HH:mm}] {HttpUtility.HtmlEncode(comment.UserName)}:</b> {HttpUtility.HtmlEncode(comment.Comment)}<br />");
			});
			// <%deviceType%> depends on company.AgriculturalMarket, not on the user's language, so
			// it is always Portuguese.
			var dictionary = new Dictionary<string, string>
			{
				{ "<%deviceType%>", company.AgriculturalMarket ? "a máquina" : "o veículo" },
				{ "<%deviceName%>", deviceName },
				{ "<%deviceGroup%>", deviceGroup },
				{ "<%deviceChassi%>", deviceChassi },
				{ "<%deviceSerialNumber%>", serialNumber },
				{ "<%maintenance%>", maintenance },
				{ "<%type%>", text },
				{ "<%startValue%>", starValue },
				{ "<%endValue%>", endValue },
				{ "<%mechanical%>", mechanical },
				{ "<%user%>", userUpdate },
				{ "<%commentHistory%>", commentHistory.ToString() }
			};
			// The English template is the same name with an "EN" suffix; both must exist as
			// embedded templates.
			var body = user.IsInBrazil
								   ? TemplateManager.GetEmbeddedFile("MaintenanceEnd", TemplateManager.EnumAssemblyFileType.Template)
								   : TemplateManager.GetEmbeddedFile("MaintenanceEndEN", TemplateManager.EnumAssemblyFileType.Template);

			// The first recipient becomes To and the whole list, including that first address, is
			// also set as Cc. An empty list leaves To null.
			var to = recipients.FirstOrDefault();
			var subject = user.IsInBrazil ? deviceName + " - Manutenção Programada Finalizada" : deviceName + " - Scheduled Maintenance Finished";
			var title = user.IsInBrazil ? "Manutenção Programada" : "Scheduled Maintenance Finished";
			var message = new EmailMessage
			{
				Subject = subject,
				Body = GetGenericTemplate(company, title, string.Empty, body, dictionary, false),
				To = to,
				Cc = recipients,
			};
			AddToTheQueue(company, user.ID_String, message, EmailPriority.High);
		}

		/// <summary>
		/// Wraps a caller-supplied message in the generic template with no placeholder values and
		/// queues it for one recipient; the subject doubles as the template title.
		/// </summary>
		public static void SendBasicMessage(Company company, string userId, string to, string message, string subject)
		{
			var objMessage = new EmailMessage
			{
				Subject = subject,
				Body = GetGenericTemplate(company, subject, string.Empty, message, new Dictionary<string, string>(), true),
				To = to
			};
			AddToTheQueue(company, userId, objMessage, EmailPriority.High);
		}

		/// <summary>
		/// Same as SendBasicMessage, with an additional Cc list passed through unchanged.
		/// </summary>
		public static void SendBasicMessageWithCc(Company company, string userId, string to, List<string> cc, string message, string subject)
		{
			var objMessage = new EmailMessage
			{
				Subject = subject,
				Body = GetGenericTemplate(company, subject, string.Empty, message, new Dictionary<string, string>(), true),
				To = to,
				Cc = cc
			};
			AddToTheQueue(company, userId, objMessage, EmailPriority.High);
		}

		public static void SendServiceIsDown(Company company, string serverName, string serviceName)
		{
			// The ServiceDown template gets no placeholder values; the details are carried only by
			// the subject.
			IDictionary<string, string> dictionary = new Dictionary<string, string>();
			var templateServiceDown = TemplateManager.GetEmbeddedFile("ServiceDown", TemplateManager.EnumAssemblyFileType.Template);
			// Sent from EmailSettings.Contact to EmailSettings.Dev through SendNow rather than the
			// queue. The subject reads "serviceName (serverName) - Alive is down (timestamp)",
			// with format argument 0 being the current time from DateTimeUtil.Now.
			var msg = new MailMessage(new MailAddress(EmailSettings.Contact), new MailAddress(EmailSettings.Dev))
			{
				Subject = string.Format("{2} ({1}) - Alive is down ({0:dd/MM/yyyy HH:mm:ss})", DateTimeUtil.Now, serverName, serviceName),
				IsBodyHtml = true,
				Body = GetGenericTemplate(company, "Alive is down", "Mensagem URGENTE!!!", templateServiceDown, dictionary)
			};
			SendNow(company, msg);
		}

		public static void SendServiceIsUp(Company company, string serverName, string serviceName)
		{
			IDictionary<string, string> dictionary = new Dictionary<string, string>();
			var templateServiceDown = TemplateManager.GetEmbeddedFile("ServiceUp", TemplateManager.EnumAssemblyFileType.Template);
			// Mirror of SendServiceIsDown using the ServiceUp template, the "Alive is up" title
			// and an empty subtitle.
			var msg = new MailMessage(new MailAddress(EmailSettings.Contact), new MailAddress(EmailSettings.Dev))
			{
				Subject = string.Format("{2} ({1}) - Alive is up ({0:dd/MM/yyyy HH:mm:ss})", DateTimeUtil.Now, serverName, serviceName),
				IsBodyHtml = true,
				Body = GetGenericTemplate(company, "Alive is up", string.Empty, templateServiceDown, dictionary)
			};
			SendNow(company, msg);
		}

		/// <summary>
		/// Notifies about a possible firmware update, showing the device's old and new
		/// configuration values in the template.
		/// </summary>
		public static void SenderDeviceCheckFirmwareUpdate(Company company, Device device, string oldCfg, string newCfg)
		{
			var dictionary = new Dictionary<string, string>
				{
					{ "<%deviceName%>", device.NameFormatted },
					{ "<%imei%>", device.SerialNumber },
					{ "<%old_cgf%>", oldCfg },
					{ "<%new_cgf%>", newCfg }
				};

			var body = TemplateManager.GetEmbeddedFile("DeviceCheckFirmwareUpdate", TemplateManager.EnumAssemblyFileType.Template);

			var message = new EmailMessage
			{
				Subject = "- Atualização de Firmware IMEI: " + device.SerialNumber,
				Body = GetGenericTemplate(company, "IMEI: " + device.SerialNumber, "Verifique se há a necessidade de atualização de firmware", body, dictionary),
				To = device.IsTracer ? "contact@tracer-vendor.example" : "licenses@device-vendor.example",
			};
			message.Cc.Add(company.Email);
			// Queued with a null user id, since this notice is not tied to a user.
			AddToTheQueue(company, null, message, EmailPriority.High);
		}

		#region GENERIC 
		/// <summary>
		/// Sends an already-built HTML body as is, with no template, directly through SendNow; no
		/// From address is set here.
		/// </summary>
		public static void SendGeneric(Company company, string to, string title, string body)
		{
			var message = new MailMessage
			{
				Subject = title,
				IsBodyHtml = true,
				Body = body
			};
			message.To.Add(to);
			SendNow(company, message);
		}

		/// <summary>
		/// Wraps the body in the generic template under a fixed "new contact" title and sends it
		/// from EmailSettings.Contact to the given address immediately.
		/// </summary>
		public static void SendGeneric3Sat(Company company, string to, string title, string body)
		{
			var dictionary = new Dictionary<string, string>();
			var msg = new MailMessage(new MailAddress(EmailSettings.Contact), new MailAddress(to))
			{
				Subject = title,
				IsBodyHtml = true,
				Body = GetGenericTemplate(company, "Novo contato", "contato de possível novo cliente", body, dictionary)
			};
			SendNow(company, msg);
		}
		#endregion

		/// <summary>
		/// Announces a newly signed contract term and attaches the term PDF. The message sets no
		/// To; it goes only to the finance, administrator and scheduling Cc addresses from
		/// EmailSettings.
		/// </summary>
		public static void SendNewTermAccepted(Company company, string userId, User client, UserAddress clientAddress, Branch branch, Contract contract, ContractTerm term)
		{
			IDictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add(new KeyValuePair<string, string>("<%userName%>", client.Name));
			dictionary.Add(new KeyValuePair<string, string>("<%document%>", client.DocumentFormatted));
			// The term number is shown as "contractNumber/termNumber (contract type)", using the
			// formatted contract values.
			dictionary.Add(new KeyValuePair<string, string>("<%termNumber%>", $"{contract.NumberFormatted}/{term.Number} ({contract.TypeFormatted})"));
			var templateServiceDown = TemplateManager.GetEmbeddedFile("TermAccepted", TemplateManager.EnumAssemblyFileType.Template);
			var objEmail = new EmailMessage
			{
				Subject = $"Novo termo assinado - {client.Name} ({client.DocumentFormatted})",
				Body = GetGenericTemplate(company, "Novo Termo Assinado", string.Empty, templateServiceDown, dictionary)
			};
			objEmail.Cc.Add(EmailSettings.Finance);
			objEmail.Cc.Add(EmailSettings.Administrator);
			objEmail.Cc.Add(EmailSettings.Scheduling);
			// The attachment name runs the client name through Text.CleanupMapNames and then
			// appends the contract and term numbers, for example "Name-Number-3.pdf". The PDF is
			// rendered on the spot by TermV3.
			objEmail.Attachments.Add(new EmailMessage.EmailAttachment
			{
				Name = $"{Text.CleanupMapNames(client.Name)}-{contract.NumberFormatted}-{term.Number}.pdf",
				Content = _torveRen.Common.Pdf.Contract.TermV3(company, contract, term, branch, client, clientAddress).ToArray()
			});
			AddToTheQueue(company, userId, objEmail, EmailPriority.High);
		}

		/// <summary>
		/// Reports a finished service order; the caller's cc list is the only recipient list set on
		/// the message.
		/// </summary>
		public static void SendServiceOrderFinished(Company company, User user, ServiceOrder serviceOrder, List<string> cc)
		{
			IDictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("<%userId%>", serviceOrder.UserId.ToString());
			dictionary.Add("<%userName%>", serviceOrder.UserName);
			dictionary.Add("<%deviceId%>", serviceOrder.DeviceId.ToString());
			dictionary.Add("<%deviceName%>", serviceOrder.DeviceName);
			dictionary.Add("<%typeFormatted%>", serviceOrder.TypeFormatted);
			// A null EndTime puts a null value into the dictionary for <%endTime%>.
			dictionary.Add("<%endTime%>", serviceOrder.EndTime?.ToString("dd/MM/yyyy HH:mm"));
			// Orders without a contract show "----" instead of a contract type.
			dictionary.Add("<%contract%>", serviceOrder.Contract != null ? serviceOrder.Contract.TypeFormatted : "----");

			var templateServiceDown = TemplateManager.GetEmbeddedFile("ServiceOrder", TemplateManager.EnumAssemblyFileType.Template);

			var message = new EmailMessage
			{
				Subject = $"Ordem de Serviço nº {serviceOrder.NumberFormatted} Finalizada",
				Body = GetGenericTemplate(company, $"Ordem de Serviço nº {serviceOrder.NumberFormatted} Finalizada", "", templateServiceDown, dictionary),
				Cc = cc
			};
			AddToTheQueue(company, user.ID.ToString(), message, EmailPriority.High);
		}

		/// <summary>
		/// Sends one periodic report PDF to the user's own address, with the report bytes taken
		/// from the given stream.
		/// </summary>
		public static void SendAutomaticReport(Company company, User user, System.IO.MemoryStream stream, EnumReportPeriodicity periodicity)
		{
			string periodicityText;
			// Maps the periodicity to the Portuguese word used in the subject, title and file
			// name. Values other than daily, weekly or monthly throw.
			switch (periodicity)
			{
				case EnumReportPeriodicity.DAILY:
					periodicityText = "Diário";
					break;
				case EnumReportPeriodicity.WEEKLY:
					periodicityText = "Semanal";
					break;
				case EnumReportPeriodicity.MONTHLY:
					periodicityText = "Mensal";
					break;
				default:
					throw new Exception($"EnumReportType {periodicity} not found.");
			}

			IDictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("<%company%>", company.Name);
			dictionary.Add("<%userName%>", user.Name);
			// The placeholder gets the lowercase form, e.g. "Mensal" becomes "mensal", while the
			// subject keeps the capitalized word.
			dictionary.Add("<%periodicity%>", periodicityText.ToLower());
			dictionary.Add("<%datetime%>", DateTimeUtil.Now.ToString("dd/MM/yyyy HH:mm"));

			var template = TemplateManager.GetEmbeddedFile("AutomaticReport", TemplateManager.EnumAssemblyFileType.Template);

			var message = new EmailMessage
			{
				Subject = "Relatório Automático " + periodicityText,
				Body = GetGenericTemplate(company, "Relatório Automático " + periodicityText, "", template, dictionary),
				To = user.Email
			};

			// MemoryStream.ToArray copies the whole buffer regardless of the stream's current
			// position, so the caller does not need to rewind it.
			message.Attachments.Add(new EmailMessage.EmailAttachment
			{
				Name = $"[{company.Name}] Relatório Automático {periodicityText}.pdf",
				Content = stream.ToArray()
			});
			AddToTheQueue(company, user.ID.ToString(), message, EmailPriority.High);
		}

		/// <summary>
		/// Queues a text file of RFID codes for the given user. The body is plain text, not
		/// templated, and the only recipients set are the two fixed Cc addresses.
		/// </summary>
		public static void SendRfidCodesList(Company company, User user, MemoryStream content)
		{
			var objMessage = new EmailMessage
			{
				Subject = "Segue anexo arquivo de rfids para " + user.Name,
				Body = "Segue anexo arquivo de rfids para " + user.Name,
				Cc = new List<string> {"dev@company.example", "support@company.example", }
			};
			objMessage.Attachments.Add(new EmailMessage.EmailAttachment
			{
				Name = $"rfid-list-{user.ID}.txt",
				Content = content.ToArray()
			});
			AddToTheQueue(company, user.ID.ToString(), objMessage, EmailPriority.High);
		}

		/// <summary>
		/// Like SendAutomaticReport, but instead of attaching a file it embeds one download button
		/// per link. Only each pair's Value (the URL) is used; the Key is ignored.
		/// </summary>
		public static void SendAutomaticReportWithLink(Company company, User user, EnumReportPeriodicity periodicity, List<KeyValuePair<string, string>> resourceLinks = null)
		{
			var periodicityText = EnumNames.GetPeriodicityName(periodicity);
			StringBuilder strAttachmentsList = new StringBuilder();
			// A null link list is treated as empty, which leaves <%attachments%> as an empty
			// string.
			foreach (var item in resourceLinks ?? new List<KeyValuePair<string, string>>())
			{
				strAttachmentsList.AppendLine($@"
                    <div style=""text-align:center;"">
                        <a href=""{item.Value}"" 
                           style=""display:inline-block;padding:10px 20px;font-size:14px;color:#fff;background-color:#e74c3c;text-decoration:none;border-radius:5px;margin-bottom:10px;"">
                           Fazer download
                        </a>
                    </div><br/>");
			}
			IDictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("<%company%>", company.Name);
			dictionary.Add("<%userName%>", user.Name);
			dictionary.Add("<%periodicity%>", periodicityText.ToLower());
			dictionary.Add("<%datetime%>", DateTimeUtil.Now.ToString("dd/MM/yyyy HH:mm"));
			dictionary.Add("<%attachments%>", strAttachmentsList.ToString());

			var template = TemplateManager.GetEmbeddedFile("AutomaticReport", TemplateManager.EnumAssemblyFileType.Template);

			var message = new EmailMessage
			{
				Subject = "Relatório Automático " + periodicityText,
				Body = GetGenericTemplate(company, "Relatório Automático " + periodicityText, "", template, dictionary),
				To = user.Email
			};

			AddToTheQueue(company, user.ID.ToString(), message, EmailPriority.High);
		}

		/// <summary>
		/// Packs each named PDF stream into a single in-memory zip. Entries are named "[company
		/// name] key.pdf", or "[] key.pdf" when company is null. The returned stream is positioned
		/// at the start.
		/// </summary>
		public static MemoryStream CreateReportZipFile(Company? company, List<KeyValuePair<string, MemoryStream>> streams)
		{
			MemoryStream zipFile = new MemoryStream();
			// leaveOpen is true so that disposing the archive, which writes the zip's central
			// directory, does not also close zipFile.
			using (ZipArchive archive = new ZipArchive(zipFile, ZipArchiveMode.Create, true))
			{
				foreach (var stream in streams)
				{
					using (var entryStream = archive.CreateEntry($"[{company?.Name}] {stream.Key}.pdf").Open())
					{
						// Each source is rewound first because a previous read may have left it at
						// the end, which would otherwise produce an empty entry. This also means
						// the same list can be zipped again for the next recipient.
						stream.Value.Seek(0, SeekOrigin.Begin);
						stream.Value.CopyTo(entryStream);
					}
				}
			}
			// Rewinds only after the using block, since the archive is complete only once it has
			// been disposed.
			zipFile.Seek(0, SeekOrigin.Begin);
			return zipFile;
		}

		/// <summary>
		/// Sends a configured automatic report as a separate message to each address in
		/// automaticReport.Emails. PDFs are attached individually or as one zip depending on
		/// zipPdfs, and CSV byte arrays are appended when provided. Every message is queued with a
		/// null user id.
		/// </summary>
		public static void SendAutomaticReportDynamicEmail(Company company, List<KeyValuePair<string, MemoryStream>> listStreamsPdf, AutomaticReport automaticReport, EnumReportPeriodicity periodicity, List<KeyValuePair<string, byte[]>>? listStreamsCsv = null, bool zipPdfs = false)
		{
			var periodicityText = EnumNames.GetPeriodicityName(periodicity);
			foreach (var email in automaticReport.Emails)
			{
				IDictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add("<%company%>", company.Name);
				// EmailBody is HTML-decoded before insertion so that stored entity-encoded markup
				// renders as HTML. A null body becomes empty.
				dictionary.Add("<%emailBody%>", HttpUtility.HtmlDecode(automaticReport.EmailBody ?? ""));
				dictionary.Add("<%datetime%>", DateTimeUtil.Now.ToString("dd/MM/yyyy HH:mm"));
				// Attachments are real files in this variant, so the link placeholder is blanked.
				dictionary.Add("<%attachments%>", string.Empty);
				var template = TemplateManager.GetEmbeddedFile("AutomaticReportDynamic", TemplateManager.EnumAssemblyFileType.Template);

				var message = new EmailMessage
				{
					Subject = "Relatório Automático " + periodicityText,
					Body = GetGenericTemplate(company, "Relatório Automático " + periodicityText, "", template, dictionary),
					To = email
				};

				// The zip is rebuilt for every recipient from the same PDF streams. Its name ends
				// in a yyMMddHHmmss timestamp taken from DateTime.Now at the moment each message
				// is built.
				if (zipPdfs)
				{
					var zipStream = CreateReportZipFile(company, listStreamsPdf);
					message.Attachments.Add(new EmailMessage.EmailAttachment
					{
						Name = $"[{company.Name}] Relatório Automático {periodicityText}-{DateTime.Now:yyMMddHHmmss}.zip",
						Content = zipStream.ToArray()
					});
				}
				else
				{
					// Without zipping, each PDF is attached as "[company] Relatório key
					// periodicity.pdf"; ToArray takes the full content whatever the stream
					// position is.
					foreach (var item in listStreamsPdf)
					{
						message.Attachments.Add(new EmailMessage.EmailAttachment
						{
							Name = $"[{company.Name}] Relatório {item.Key} {periodicityText}.pdf",
							Content = item.Value.ToArray()
						});
					}
				}
				// CSV content is already a byte array and is attached unchanged.
				if (listStreamsCsv != null)
				{
					foreach (var item in listStreamsCsv)
					{
						message.Attachments.Add(new EmailMessage.EmailAttachment
						{
							Name = $"[{company.Name}] Relatório {item.Key} {periodicityText}.csv",
							Content = item.Value
						});
					}
				}
				AddToTheQueue(company, null, message, EmailPriority.High);
			}
		}

		/// <summary>
		/// Link-based counterpart of SendAutomaticReportDynamicEmail. The button HTML is built once
		/// and shared by every recipient's message, and no files are attached.
		/// </summary>
		public static void SendAutomaticReportDynamicEmailWithLink(Company company, AutomaticReport automaticReport, EnumReportPeriodicity periodicity, List<KeyValuePair<string, string>> resourceLinks = null)
		{
			var periodicityText = EnumNames.GetPeriodicityName(periodicity);
			StringBuilder strAttachmentsList = new StringBuilder();
			foreach (var item in resourceLinks ?? new List<KeyValuePair<string, string>>())
			{
				strAttachmentsList.AppendLine($@"
                    <div style=""text-align:center;"">
                        <a href=""{item.Value}"" 
                           style=""display:inline-block;padding:10px 20px;font-size:14px;color:#fff;background-color:#e74c3c;text-decoration:none;border-radius:5px;margin-bottom:10px;"">
                           Fazer download
                        </a>
                    </div><br/>");
			}
			// One message per configured address, each queued separately with a null user id. An
			// empty Emails list sends nothing.
			foreach (var email in automaticReport.Emails)
			{
				IDictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add("<%company%>", company.Name);
				dictionary.Add("<%emailBody%>", HttpUtility.HtmlDecode(automaticReport.EmailBody ?? ""));
				dictionary.Add("<%datetime%>", DateTimeUtil.Now.ToString("dd/MM/yyyy HH:mm"));
				dictionary.Add("<%attachments%>", strAttachmentsList.ToString());
				var template = TemplateManager.GetEmbeddedFile("AutomaticReportDynamic", TemplateManager.EnumAssemblyFileType.Template);

				var message = new EmailMessage
				{
					Subject = "Relatório Automático " + periodicityText,
					Body = GetGenericTemplate(company, "Relatório Automático " + periodicityText, "", template, dictionary),
					To = email
				};

				AddToTheQueue(company, null, message, EmailPriority.High);
			}
		}
	}
}
