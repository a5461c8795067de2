/*
 * Builds alert emails about a device or event log (high RPM or speed in neutral, PTO and door
 * triggers, unwanted movement, running outside an allowed period, a document near its due date,
 * carsharing bookings), plus a payment notice and a maintenance notice. Every method fills a
 * dictionary of <%name%> placeholders, loads an HTML template embedded in
 * _torveRen.Common.Templates by name, and passes both with heading text to GetGenericTemplate to
 * produce an EmailMessage body. The Send methods take loose values, set To and hand the message to
 * AddToTheQueue. The Get methods take a Company, User, Device, DeviceEventLog and cc list, set Cc
 * but not To, and return the message to the caller unsent.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Common.Utilities;
using _torveRen.Setup.Configuration.Sections;

namespace _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {
        #region RPM

        /// <summary>
        /// Queues the high-RPM-in-neutral alert from loose values; to is the single recipient and
        /// userId is passed straight on to AddToTheQueue. The rpm and coordinates are only
        /// formatted, never checked, so zero or out-of-range values still yield a body and a map
        /// link.
        /// </summary>
        public static void SendRpmStoppedExceedMessage(Company company,
                                                      string userId,
                                                      string to,
                                                      string deviceName,
                                                      int rpm,
                                                      System.DateTime dateTime,
                                                      double latitude,
                                                      double longitude)
        {
            // Coordinates use the invariant culture so the decimal separator is a dot; under a
            // culture such as pt-BR a comma would merge with the comma between latitude and
            // longitude, e.g. -23.5 and -46.6 give -23.5,-46.6 instead of -23,5,-46,6. The time
            // goes through DateTimeUtil.ToLocal first; in the format pattern the slashes and colon
            // are the current culture's date and time separators, not literal characters.
            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", deviceName },
                { "<%rpm%>", rpm.ToString() },
                { "<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
                            };

            // The template name must match an embedded HTML resource in
            // _torveRen.Common.Templates. The Send and Get variants share it, so their
            // placeholders must stay the same.
            var template = TemplateManager.GetEmbeddedFile("RpmStoppedExceeded",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            // The subject is the device name, a dash and a fixed phrase, e.g. "Truck 7 - Alta
            // rotação em ponto neutro"; GetGenericTemplate gets the same phrase as heading, an
            // empty second text, and the template with its substitutions.
            var emailToSend = new EmailMessage
            {
                Subject = deviceName + " - Alta rotação em ponto neutro",
                Body = GetGenericTemplate(company, "Alta rotação em ponto neutro", string.Empty, template, substitutions),
                To = to,
            };

            // Nothing is sent here; the message only goes to AddToTheQueue, without the priority
            // argument that SendPaymentSucceed passes.
            AddToTheQueue(company, userId, emailToSend);
        }

        /// <summary>
        /// Builds the same RPM alert from a stored event log and returns it with Cc from cc and no
        /// To, so delivery and any primary recipient are left to the caller. device and eventLog
        /// are read without null checks, so both must be non-null.
        /// </summary>
        public static EmailMessage GetRpmStoppedExceedMessage(Company company,
                                                              User user,
                                                              Device device,
                                                              DeviceEventLog eventLog,
                                                              List<string> cc)
        {
            // Unlike the Send variant, the time is eventLog.LocalCreationTime formatted directly
            // with no ToLocal call, and Latitude and Longitude are read through ?. so a null one
            // becomes null, which string concatenation treats as empty; the link then holds only
            // the other coordinate, or just a comma.
            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%rpm%>", eventLog.Rpm.ToString() },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
            };


            var template = TemplateManager.GetEmbeddedFile("RpmStoppedExceeded",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            // The subject uses NameFormatted, the same value placed in <%deviceName%>, so subject
            // and body show the device identically.
            var emailToSend = new EmailMessage
            {
                Subject = device.NameFormatted + " - Alta rotação em ponto neutro",
                Body = GetGenericTemplate(company, "Alta rotação em ponto neutro", string.Empty, template, substitutions),
                Cc = cc
            };

            return emailToSend;
        }

        #endregion

        #region Events

        /// <summary>
        /// Builds a notice that a document is close to its due date, naming the driver, the vehicle
        /// or both. Unlike the other Get methods beside it, it accepts a null device: the device is
        /// read only inside a null check and the subject is fixed text.
        /// </summary>
        public static EmailMessage GetDocumentNearingDueDateMessage(Company company,
                                                                    User user,
                                                                    Device device,
                                                                    DeviceEventLog eventLog,
                                                                    List<string> cc)
        {
            var substitutions = new Dictionary<string, string>();

            // Collects the <%entities%> phrase from whichever of driver and vehicle are present;
            // the <b> tags go into the value as HTML, so the names show in bold.
            StringBuilder stringBuilder = new();

            // A driver counts as present only when DriverId has a value and differs from
            // ObjectId.Empty; otherwise DriverName is never read.
            if (eventLog.DriverId != null && eventLog.DriverId != MongoDB.Bson.ObjectId.Empty)
            {
                stringBuilder.Append($"motorista <b>{eventLog.DriverName}</b>");
            }

            if (device != null)
            {
                // The " e " joiner is added only after a driver phrase, e.g. "motorista
                // <b>Driver1</b> e veículo <b>Truck 7</b>"; with no driver the phrase is just
                // "veículo <b>Truck 7</b>".
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(" e ");
                }
                stringBuilder.Append($"veículo <b>{device.NameFormatted}</b>");
            }

            // With neither driver nor device the builder is empty, so the value given for
            // <%entities%> is an empty string.
            substitutions.Add("<%entities%>", stringBuilder.ToString());
            // EndTime is converted with DateTimeUtil.ToLocal and shown as a date without time;
            // when EndTime has no value the placeholder gets a single dash.
            substitutions.Add("<%dueDate%>", eventLog.EndTime.HasValue ? DateTimeUtil.ToLocal(eventLog.EndTime.Value).ToString("dd/MM/yyyy") : "-");
            // The document name is eventLog.Message, the same text the heading below interpolates.
            substitutions.Add("<%documentName%>", eventLog.Message);

            var template = TemplateManager.GetEmbeddedFile("DocumentNearingDueDate",
                                                          TemplateManager.EnumAssemblyFileType.html,
                                                          "_torveRen.Common.Templates");

            // The second text reads eventLog.TotalTime as a count of days, e.g. TotalTime 5 gives
            // "Atenção: Faltam 5 dias para o vencimento"; the subject names neither the document
            // nor the device.
            var emailToSend = new EmailMessage
            {
                Subject = "Documento está próximo de vencimento",
                Body = GetGenericTemplate(company, $"O documento {eventLog.Message} está próximo de vencimento", $"Atenção: Faltam {eventLog.TotalTime} dias para o vencimento", template, substitutions),
                Cc = cc
            };

            return emailToSend;
        }

        #endregion

        #region Speed + Rpm

        /// <summary>
        /// Queues the speed-in-neutral alert on the same path as SendRpmStoppedExceedMessage,
        /// adding a &lt;%speed%&gt; placeholder; speed and rpm are ints formatted with plain
        /// ToString.
        /// </summary>
        public static void SendSpeedRpmExceedMessage(Company company,
                                                     string userId,
                                                     string to,
                                                     string deviceName,
                                                     int speed,
                                                     int rpm,
                                                     System.DateTime dateTime,
                                                     double latitude,
                                                     double longitude)
        {
            // Five placeholders are filled; coordinates again use the invariant culture and the
            // time passes through ToLocal before formatting.
            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", deviceName },
                { "<%speed%>", speed.ToString() },
                { "<%rpm%>", rpm.ToString() },
                { "<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
            };

            // The SpeedRpmExceeded template is also loaded by GetSpeedRpmExceedMessage, which
            // supplies the same five keys.
            var template = TemplateManager.GetEmbeddedFile("SpeedRpmExceeded",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            // This subject has no dash between device name and phrase, e.g. "Truck 7 Detectado
            // velocidade em ponto neutro(banguela)".
            var emailToSend = new EmailMessage
            {
                Subject = deviceName + " Detectado velocidade em ponto neutro(banguela)",
                Body = GetGenericTemplate(company, "Detectado velocidade em ponto neutro(banguela)", string.Empty, template, substitutions),
                To = to,
            };

            AddToTheQueue(company, userId, emailToSend);
        }

        /// <summary>
        /// Builds the PTO template alert for an event in a non-permitted area and returns it with
        /// only Cc set; device and eventLog must be non-null.
        /// </summary>
        public static EmailMessage GetPTOTriggeredMessage(Company company,
                                                          User user,
                                                          Device device,
                                                          DeviceEventLog eventLog,
                                                          List<string> cc)
        {
            // The time comes from LocalDeviceGpsCreationTime, not the LocalCreationTime used by
            // the RPM, speed, movement and allowed-period Get methods.
            var time = eventLog.LocalDeviceGpsCreationTime.ToString("dd/MM/yyyy HH:mm");

            // Only three placeholders, with no rpm or speed; a null Latitude or Longitude leaves
            // its part of the map link empty, as in the RPM variant.
            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%time%>", time },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
            };

            var template = TemplateManager.GetEmbeddedFile("PTO",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            // The subject ends with the device name rather than starting with it, e.g. "... em
            // área não permitida no veículo Truck 7", while the heading leaves the device out.
            var emailToSend = new EmailMessage
            {
                Subject = "Acionamento de tomada de força em área não permitida no veículo " + device.NameFormatted,
                Body = GetGenericTemplate(company, "Acionamento de tomada de força em área não permitida", string.Empty, template, substitutions),
                Cc = cc
            };

            return emailToSend;
        }

        /// <summary>
        /// Wraps a free-text carsharing message: eventLog.Message fills the single
        /// &lt;%message%&gt; placeholder of the GenericMessage template, so every detail of the
        /// booking must already be in that text.
        /// </summary>
        public static EmailMessage GetCarsharingReservedMessage(Company company,
                                                                  User user,
                                                                  Device device,
                                                                  DeviceEventLog eventLog,
                                                                  List<string> cc)
        {
            var substitutions = new Dictionary<string, string>
            {
                { "<%message%>", eventLog.Message }
            };

            // GenericMessage is loaded by all three carsharing methods, each supplying only the
            // <%message%> key.
            var template = TemplateManager.GetEmbeddedFile("GenericMessage",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            // Subject and heading are the same text naming the device; they are what tells this
            // message apart from the two passenger variants.
            var emailToSend = new EmailMessage
            {
                Subject = "Reserva do veículo " + device.NameFormatted,
                Body = GetGenericTemplate(company, "Reserva do veículo " + device.NameFormatted, string.Empty, template, substitutions),
                Cc = cc
            };

            return emailToSend;
        }

        /// <summary>
        /// Same flow as GetCarsharingReservedMessage, with a passenger-booking subject that the
        /// heading repeats word for word.
        /// </summary>
        public static EmailMessage GetCarsharingPassengerReservedMessage(Company company,
                                                                         User user,
                                                                         Device device,
                                                                         DeviceEventLog eventLog,
                                                                         List<string> cc)
        {
            var substitutions = new Dictionary<string, string>
            {
                { "<%message%>", eventLog.Message }
            };

            var template = TemplateManager.GetEmbeddedFile("GenericMessage",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            var emailToSend = new EmailMessage
            {
                Subject = "Carona reservada para veículo " + device.NameFormatted,
                Body = GetGenericTemplate(company, "Carona reservada para veículo " + device.NameFormatted, string.Empty, template, substitutions),
                Cc = cc
            };

            return emailToSend;
        }

        /// <summary>
        /// Same flow again; one subject covers both a cancelled and a finished ride, so only the
        /// event message tells the two apart.
        /// </summary>
        public static EmailMessage GetCarsharingPassengerFinishedMessage(Company company,
                                                                         User user,
                                                                         Device device,
                                                                         DeviceEventLog eventLog,
                                                                         List<string> cc)
        {
            var substitutions = new Dictionary<string, string>
            {
                { "<%message%>", eventLog.Message }
            };

            var template = TemplateManager.GetEmbeddedFile("GenericMessage",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            var emailToSend = new EmailMessage
            {
                Subject = "Carona cancelada/finalizada para veículo " + device.NameFormatted,
                Body = GetGenericTemplate(company, "Carona cancelada/finalizada para veículo " + device.NameFormatted, string.Empty, template, substitutions),
                Cc = cc
            };

            return emailToSend;
        }

        /// <summary>
        /// Builds the Door template alert; it matches GetPTOTriggeredMessage in placeholders,
        /// GPS-based time and a subject ending with the device name, differing only in template and
        /// wording.
        /// </summary>
        public static EmailMessage GetDoorTriggeredMessage(Company company,
                                                           User user,
                                                           Device device,
                                                           DeviceEventLog eventLog,
                                                           List<string> cc)
        {
            var time = eventLog.LocalDeviceGpsCreationTime.ToString("dd/MM/yyyy HH:mm");

            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%time%>", time },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
            };

            var template = TemplateManager.GetEmbeddedFile("Door",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            var emailToSend = new EmailMessage
            {
                Subject = "Trava de baú acionada em área não permitida no veículo " + device.NameFormatted,
                Body = GetGenericTemplate(company, "Trava de baú acionada em área não permitida", string.Empty, template, substitutions),
                Cc = cc
            };

            return emailToSend;
        }

        /// <summary>
        /// Get counterpart of SendSpeedRpmExceedMessage, reading speed, rpm, time and position from
        /// the event log and returning the message with only Cc set.
        /// </summary>
        public static EmailMessage GetSpeedRpmExceedMessage(Company company,
                                                            User user,
                                                            Device device,
                                                            DeviceEventLog eventLog,
                                                            List<string> cc)
        {
            // Speed is formatted with the invariant culture so any fractional part is written with
            // a dot, while Rpm uses plain ToString; the time is LocalCreationTime with no ToLocal
            // call.
            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%speed%>", eventLog.Speed.ToString(CultureInfo.InvariantCulture) },
                { "<%rpm%>", eventLog.Rpm.ToString() },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
            };

            var template = TemplateManager.GetEmbeddedFile("SpeedRpmExceeded",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            // The subject keeps the Send variant's form, with no dash after the device name.
            var emailToSend = new EmailMessage
            {
                Subject = device.NameFormatted + " Detectado velocidade em ponto neutro(banguela)",
                Body = GetGenericTemplate(company, "Detectado velocidade em ponto neutro(banguela)", string.Empty, template, substitutions),
                Cc = cc
            };

            return emailToSend;
        }

        #endregion

        #region Moviment

        /// <summary>
        /// Queues the unexpected-movement alert from loose values; unlike the RPM and speed alerts
        /// it gives GetGenericTemplate a non-empty second text as well as the heading.
        /// </summary>
        public static void SendMovimentMessage(Company company,
                                               string userId,
                                               string to,
                                               string deviceName,
                                               System.DateTime dateTime,
                                               double latitude,
                                               double longitude)
        {
            // Three placeholders: the device name, the time converted with ToLocal, and a map link
            // with invariant-culture coordinates.
            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", deviceName },
                { "<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
            };

            var template = TemplateManager.GetEmbeddedFile("Moviment",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            // Heading and second text are fixed strings; only the subject carries the device name,
            // e.g. "Truck 7 - Movimento indevido detectado".
            var emailToSend = new EmailMessage
            {
                Subject = deviceName + " - Movimento indevido detectado",
                Body = GetGenericTemplate(company, "Movimento indevido detectado", "Veículo se movimentou de forma indevida", template, substitutions),
                To = to,
            };

            AddToTheQueue(company, userId, emailToSend);
        }

        /// <summary>
        /// Get counterpart of SendMovimentMessage: same Moviment template and three keys, with the
        /// name from NameFormatted and the time from LocalCreationTime.
        /// </summary>
        public static EmailMessage GetMovimentMessage(Company company,
                                                      User user,
                                                      Device device,
                                                      DeviceEventLog eventLog,
                                                      List<string> cc)
        {
            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
            };

            var template = TemplateManager.GetEmbeddedFile("Moviment",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            // Heading and second text match SendMovimentMessage, so both paths render the same
            // body apart from the values.
            var emailToSend = new EmailMessage
            {
                Subject = device.NameFormatted + " - Movimento indevido detectado",
                Body = GetGenericTemplate(company, "Movimento indevido detectado", "Veículo se movimentou de forma indevida", template, substitutions),
                Cc = cc
            };
            return emailToSend;
        }

        #endregion

        #region AllowedPeriodOfMovement

        /// <summary>
        /// Queues the alert that a device is running outside its allowed period; no period is
        /// tested here, the method only formats the values it gets. The flow matches
        /// SendMovimentMessage, with the short heading "Período permitido" and the detail in the
        /// subject suffix.
        /// </summary>
        public static void SendAllowedPeriodOfMovement(Company company,
                                               string userId,
                                               string to,
                                               string deviceName,
                                               System.DateTime dateTime,
                                               double latitude,
                                               double longitude)
        {
            // Same three keys as the movement alert: name, ToLocal-converted time and a map link
            // with invariant-culture coordinates.
            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", deviceName },
                { "<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
            };

            var template = TemplateManager.GetEmbeddedFile("AllowedPeriodOfMovement",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            var emailToSend = new EmailMessage
            {
                Subject = deviceName + " está ligado fora do período permitido",
                Body = GetGenericTemplate(company, "Período permitido", "O veículo está ligado fora do período permitido", template, substitutions),
                To = to,
            };

            AddToTheQueue(company, userId, emailToSend);
        }

        /// <summary>
        /// Get counterpart of SendAllowedPeriodOfMovement with the same template, keys, heading and
        /// second text; NameFormatted and LocalCreationTime stand in for the loose name and the
        /// converted time.
        /// </summary>
        public static EmailMessage GetAllowedPeriodOfMovement(Company company,
                                                      User user,
                                                      Device device,
                                                      DeviceEventLog eventLog,
                                                      List<string> cc)
        {
            var substitutions = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor,
                                    "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture),
                                    "Visualizar no Google Maps") }
            };

            var template = TemplateManager.GetEmbeddedFile("AllowedPeriodOfMovement",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            var emailToSend = new EmailMessage
            {
                Subject = device.NameFormatted + " está ligado fora do período permitido",
                Body = GetGenericTemplate(company, "Período permitido", "O veículo está ligado fora do período permitido", template, substitutions),
                Cc = cc
            };
            return emailToSend;
        }

        #endregion

        #region Finance

        /// <summary>
        /// Queues a payment notice addressed to EmailSettings.Finance instead of a recipient chosen
        /// by the caller; email, tId and value go into the template verbatim, so value must already
        /// read as it should appear.
        /// </summary>
        public static void SendPaymentSucceed(Company company,
                                              string email,
                                              string tId,
                                              string value)
        {
            var substitutions = new Dictionary<string, string>
            {
                { "<%email%>", email },
                { "<%tid%>", tId },
                { "<%value%>", value }
            };

            var template = TemplateManager.GetEmbeddedFile("PaymentSucceed",
                                                           TemplateManager.EnumAssemblyFileType.html,
                                                           "_torveRen.Common.Templates");

            // To is read from EmailSettings.Finance when the message is built; the second text
            // passed to GetGenericTemplate is an empty string.
            var emailToSend = new EmailMessage
            {
                Subject = "Novo pagamento efetuado",
                Body = GetGenericTemplate(company, "Novo pagamento efetuado", "", template, substitutions),
                To = EmailSettings.Finance,
            };

            // The user id is null and the priority is EmailPriority.High; the other queueing
            // methods here pass no priority.
            AddToTheQueue(company, null, emailToSend, EmailPriority.High);
        }
        #endregion

        #region Maintenance
        /// <summary>
        /// Queues a scheduled-maintenance email for a device, chosen between Portuguese and English
        /// text by user.IsInBrazil, either as the notice itself or, when isNotification is true, as
        /// a reminder that the stipulated value is near. user.ID_String is the id given to
        /// AddToTheQueue.
        /// </summary>
        public static void SendMaintenanceStart(_torveRen.Common.Domain.Company company, _torveRen.Common.Domain.User user, string deviceName, string deviceGroup, string deviceChassi, string serialNumber, List<string> recipients, string message, bool isNotification)
        {
            Dictionary<string, string> substitutions = new Dictionary<string, string>();
            
            // AgriculturalMarket is compared with == true, so only a true value selects "a
            // máquina"; any other value gives "o veículo".
            substitutions.Add("<%deviceType%>", company.AgriculturalMarket == true ? "a máquina" : "o veículo" );
            substitutions.Add("<%deviceName%>", deviceName );
            substitutions.Add("<%deviceGroup%>", deviceGroup );
            substitutions.Add("<%deviceChassi%>", deviceChassi );
            // The serial number fills <%deviceSerialNumber%>, and message fills <%message%>
            // verbatim.
            substitutions.Add("<%deviceSerialNumber%>", serialNumber);
            substitutions.Add("<%message%>", message);

            string template;
            // Users in Brazil get the Maintenance template and all others MaintenanceEN; both
            // receive the same six keys.
            if (user.IsInBrazil)
                template = TemplateManager.GetEmbeddedFile("Maintenance", TemplateManager.EnumAssemblyFileType.html, "_torveRen.Common.Templates");
            else
                template = TemplateManager.GetEmbeddedFile("MaintenanceEN", TemplateManager.EnumAssemblyFileType.html, "_torveRen.Common.Templates");

            // The first address becomes To and the whole list, that first address included,
            // becomes Cc; an empty list leaves To null, and a null list makes FirstOrDefault throw
            // ArgumentNullException.
            string recipient = recipients.FirstOrDefault();
            // The subject suffix appears only for reminders: device "Truck 7" in Brazil gives
            // "Truck 7 - Manutenção Programada próxima de atingir o valor estipulado", elsewhere
            // "Truck 7 - Scheduled Maintenance close to reaching the stipulated value"; without
            // isNotification the subject is just "Truck 7 - Manutenção Programada" or "Truck 7 -
            // Scheduled Maintenance".
            string subjectNotification = isNotification == true ? user.IsInBrazil == true ? " próxima de atingir o valor estipulado" : " close to reaching the stipulated value" : "";

            string subject = user.IsInBrazil == true ? deviceName + " - Manutenção Programada" + subjectNotification : deviceName + " - Scheduled Maintenance" + subjectNotification;

            // The reminder word goes before the phrase in Portuguese and after it in English, so
            // the two branches below join in opposite order: Brazil gives " Lembrete da Manutenção
            // Programada" with its leading space, elsewhere "Scheduled Maintenance Reminder";
            // non-reminders get just "Manutenção Programada" or "Scheduled Maintenance".
            string subjectNotificationRow = isNotification == true ? user.IsInBrazil == true ? " Lembrete da " : " Reminder" : "";

            string subjectNotificationRowFinal = user.IsInBrazil == true ? subjectNotificationRow + "Manutenção Programada" : "Scheduled Maintenance" + subjectNotificationRow;

            // This is the only call here that passes allowReply: false to GetGenericTemplate; the
            // second text is empty and the heading is the reminder-aware row built above.
            var emailToSend = new EmailMessage
            {
                Subject = subject,
                Body = GetGenericTemplate(company, subjectNotificationRowFinal, string.Empty, template, substitutions, allowReply: false),
                To = recipient,
                Cc = recipients
            };

            AddToTheQueue(company, user.ID_String, emailToSend);
        }

        #endregion
    }
}
