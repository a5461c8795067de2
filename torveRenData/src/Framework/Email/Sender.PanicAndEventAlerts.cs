/*
 * Builds the alert e-mails for tracked devices: failed commands, panic button, ignition, leaving
 * an area after hours, seat belt, fuel drop, licence expiry, maintenance, sensor changes and
 * possible signal jamming. Every method follows the same path. It fills a dictionary that maps
 * "<%name%>" placeholders to values, loads a named embedded template through TemplateManager, and
 * passes both, with a headline and a subtitle, to GetGenericTemplate to render the body. The Send*
 * methods set To and hand the message to AddToTheQueue at EmailPriority.Low. The Get* methods take
 * their values from a DeviceEventLog and return the message with only Cc set, leaving the primary
 * recipient and the sending to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common;
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceMessage;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Common.Utilities;
using _torveRen.Setup.Configuration.Sections;
using System.Globalization;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {
        /// <summary>
        /// Reports a failed device command to the configured contact address
        /// (EmailSettings.Contact), not to the user named in the message. The subject carries the
        /// user's e-mail so the report can be traced to the person who issued the command.
        /// </summary>
        public static void CannotSendCommand(Company company, string userId, string email, string deviceName, string commandName,string exception, string stackTrace,string response)
        {
            // Folds the device response into the stack trace so both appear under the single
            // <%stackTrace%> placeholder. With stackTrace "at X" and response "timeout" the result
            // is "at X", a newline, then "timeout". With an empty or null stackTrace it becomes
            // just the response.
            if (!String.IsNullOrEmpty(stackTrace))
                stackTrace = stackTrace + Environment.NewLine + response;
            else
                stackTrace = response;

            // Dictionary.Add throws ArgumentException on a duplicate key, so each placeholder may
            // be added only once per message. This holds for every method below.
            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%userEmail%>", email);
            emailParametersTemplate.Add("<%deviceName%>", deviceName);
            emailParametersTemplate.Add("<%commandName%>", commandName);
            emailParametersTemplate.Add("<%exception%>", exception);
            emailParametersTemplate.Add("<%stackTrace%>", stackTrace);

            // The first argument names the embedded template. It must match a resource under the
            // "_torveRen.Common.Templates" namespace, and the placeholders added above are the
            // ones that template is expected to contain.
            string template = TemplateManager.GetEmbeddedFile("CannotSendCommand", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage
            {
                Subject = "Problema nos comandos (User: " + email + ")",
                Body = GetGenericTemplate(company, "Problema nos comandos", "Algum usuário teve problemas no envio de comandos", template, emailParametersTemplate),
                To = EmailSettings.Contact
            };
            // Queued rather than sent inline, with the same low priority as every other queued
            // message here.
            AddToTheQueue(company, userId, message, EmailPriority.Low);
        }

        /// <summary>
        /// Panic alert built from raw position data, for callers that have no DeviceEventLog at
        /// hand. GetPanicMessage is the event-log counterpart and uses the same "Panic" template.
        /// </summary>
        public static void SendPanicMessage(Company company, string userId, string to, Device device, DateTime dateTime, double latitude, double longitude)
        {
            // Looks up the panic name from the last device message for this device at dateTime. If
            // GetLast finds nothing, or the message has no PanicName, the ?. and ?? leave an empty
            // string, so the template line is blank instead of failing.
            string panicName = deviceMessageNewProxy.GetLast(device.ID_String, dateTime, false, true)?.PanicName ?? string.Empty;
           
            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.Name);
            // The incoming dateTime goes through DateTimeUtil.ToLocal before formatting. The
            // e-mail then shows local day/month/year with 24-hour time, the same format the other
            // methods use.
            emailParametersTemplate.Add("<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm"));
            emailParametersTemplate.Add("<%panicName%>", panicName);
            // The coordinates are formatted with InvariantCulture so the decimal separator is
            // always a period. Under a culture such as pt-BR a comma would appear and be confused
            // with the comma between latitude and longitude. For example, -12.5 and -40.25 give
            // ".../maps/place/-12.5,-40.25". The URL is then wrapped in a styled button using the
            // company's MainColor.
            emailParametersTemplate.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10));

            string template = TemplateManager.GetEmbeddedFile("Panic", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage
            {
                Subject = device.Name + " - Botão de pânico acionado",
                Body = GetGenericTemplate(company, "Botão de pânico acionado", "O condutor do veículo acionou o botão de panico", template, emailParametersTemplate),
                To = to
            };
            AddToTheQueue(company, userId, message, EmailPriority.Low);
        }

       
        /// <summary>
        /// Ignition-on alert built from a timestamp alone, without driver data.
        /// </summary>
        public static void SendIgnitionOnMessage(Company company,string userId, string to, Device device, DateTime dateTime)
        {
            // Formatted once and reused in both the <%time%> placeholder and the subtitle text, so
            // the two always show the same time.
            var messageDate = DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm");

            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.Name);
            emailParametersTemplate.Add("<%time%>", messageDate);

            string template = TemplateManager.GetEmbeddedFile("IgnitionOn", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage
            {
                Subject = device.Name + " - Veículo em movimento",
                Body = GetGenericTemplate(company, device.Name + " em movimento", "O veículo " + device.Name + " foi ligado em " + messageDate, template, emailParametersTemplate),
                To = to
            };
            AddToTheQueue(company, userId, message, EmailPriority.Low);
        }

        /// <summary>
        /// Alert for a vehicle found outside its area after the working period. It takes position
        /// and time directly and includes a map button like the panic alert.
        /// </summary>
        public static void SendAreaOutsideAllowedPeriodMessage(Company company, string userId, string to, string deviceName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", deviceName);
            emailParametersTemplate.Add("<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm"));
            emailParametersTemplate.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10));

            string template = TemplateManager.GetEmbeddedFile("AreaOutsideAllowedPeriod", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage
            {
                Subject = deviceName + " - Fora de Área após o fim da Jornada de Trabalho",
                Body = GetGenericTemplate(company, "Fora de Área após o fim da Jornada de Trabalho", "Veículo fora de área após o fim da jornada de trabalho", template, emailParametersTemplate),
                To = to
            };
            AddToTheQueue(company, userId, message, EmailPriority.Low);
        }

        /// <summary>
        /// Event-log version of the panic alert. The panic name and time come from eventLog, and
        /// the driver shown is chosen from the log as below. The message has no To, so the caller
        /// must add the recipient.
        /// </summary>
        public static EmailMessage GetPanicMessage(Company company, User user, Device device, Driver driver, DeviceEventLog eventLog, List<string> cc)
        {
            // Picks the label for the driver. If DriverName is null, ?? turns it into a single
            // space, which counts as whitespace and leads into the fallback. If DriverName is
            // empty or whitespace, DriverCodeFormatted is used when it has content. With
            // DriverName null and DriverCodeFormatted "0042" the result is "0042". With both
            // missing it stays " " (or the original blank name).
            var driverOrCode = eventLog?.DriverName ?? " ";
            if (String.IsNullOrWhiteSpace(driverOrCode))
            {
                if (!String.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                    driverOrCode = eventLog.DriverCodeFormatted;
            }

            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            emailParametersTemplate.Add("<%driverName%>", driverOrCode);
            emailParametersTemplate.Add("<%panicName%>", eventLog.PanicName);
            // LocalCreationTime is used as is, with no ToLocal call, unlike the Send* methods that
            // convert a raw DateTime.
            emailParametersTemplate.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));

            string template = TemplateManager.GetEmbeddedFile("Panic", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Botão de pânico acionado",
                Body = GetGenericTemplate(company, "Botão de pânico acionado", "O condutor do veículo acionou o botão de panico", template, emailParametersTemplate),
                Cc = cc
            };
            return emailMessage;
        }

        /// <summary>
        /// Event-log ignition alert that adds the driver label. The &lt;%deviceName%&gt;
        /// placeholder uses device.NameFormatted, while the subject, headline and subtitle use
        /// device.Name.
        /// </summary>
        public static EmailMessage GetIgnitionOnMessage(Company company, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // Computed before the driver lookup because it feeds both the <%time%> placeholder and
            // the subtitle text.
            var messageDate = eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm");

            var driverOrCode = eventLog?.DriverName ?? " ";
            if (String.IsNullOrWhiteSpace(driverOrCode))
            {
                if (!String.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                    driverOrCode = eventLog.DriverCodeFormatted;
            }

            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            emailParametersTemplate.Add("<%driverName%>", driverOrCode);
            emailParametersTemplate.Add("<%time%>", messageDate);

            string template = TemplateManager.GetEmbeddedFile("IgnitionOn", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.Name + " - Veículo em movimento",
                Body = GetGenericTemplate(company, device.Name + " em movimento", "O veículo " + device.Name + " foi ligado em " + messageDate, template, emailParametersTemplate),
                Cc = cc
            };

            return emailMessage;
        }

        /// <summary>
        /// Event-log version of the after-hours out-of-area alert. It has no map or driver
        /// placeholder, only device name and time.
        /// </summary>
        public static EmailMessage GetAreaOutsideAllowedPeriodMessage(Company company, User user, Device device, Driver driver, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            emailParametersTemplate.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));

            string template = TemplateManager.GetEmbeddedFile("AreaOutsideAllowedPeriod", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Fora de Área após o fim da Jornada de Trabalho",
                Body = GetGenericTemplate(company, "Fora de Área após o fim da Jornada de Trabalho", "Veículo fora de área após o fim da jornada de trabalho", template, emailParametersTemplate),
                Cc = cc
            };

            return emailMessage;
        }

        /// <summary>
        /// Seat-belt alert built from the event log, with the same driver-label fallback as the
        /// panic message.
        /// </summary>
        public static EmailMessage GetNoSeatBeltMessage(Company company, User user, Device device, Driver driver, DeviceEventLog eventLog, List<string> cc)
        {
            var driverOrCode = eventLog?.DriverName ?? " ";
            if (String.IsNullOrWhiteSpace(driverOrCode))
            {
                if (!String.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                    driverOrCode = eventLog.DriverCodeFormatted;
            }

            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            emailParametersTemplate.Add("<%driverName%>", driverOrCode);
            emailParametersTemplate.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));

            string template = TemplateManager.GetEmbeddedFile("NoSeatBelt", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Dirigindo sem o cinto de segurança",
                Body = GetGenericTemplate(company, "Dirigindo sem o cinto de segurança", "O condutor do veículo está dirigindo sem o cinto de segurança", template, emailParametersTemplate),
                Cc = cc
            };

            return emailMessage;
        }

        /// <summary>
        /// Alert for a vehicle switched off during the working period, with device, driver label
        /// and event time.
        /// </summary>
        public static EmailMessage GetOffDuringWorkingPeriodMessage(Company company, User user, Device device, Driver driver, DeviceEventLog eventLog, List<string> cc)
        {
            var driverOrCode = eventLog?.DriverName ?? " ";
            if (String.IsNullOrWhiteSpace(driverOrCode))
            {
                if (!String.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                    driverOrCode = eventLog.DriverCodeFormatted;
            }

            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            emailParametersTemplate.Add("<%driverName%>", driverOrCode);
            emailParametersTemplate.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));

            string template = TemplateManager.GetEmbeddedFile("OffDuringWorkingPeriod", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Desligado dentro do período de trabalho",
                Body = GetGenericTemplate(company, "Desligado dentro do período de trabalho", "O veículo está desligado dentro do período de trabalho", template, emailParametersTemplate),
                Cc = cc
            };

            return emailMessage;
        }

        /// <summary>
        /// Driver licence expiry alert. Its subject names the driver instead of the device.
        /// </summary>
        public static EmailMessage GetDriverLicenseExpired(Company company, User user, Device device, Driver driver, DeviceEventLog eventLog, List<string> cc)
        {            
            var driverOrCode = eventLog?.DriverName ?? " ";
            if (String.IsNullOrWhiteSpace(driverOrCode))
            {
                if (!String.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                    driverOrCode = eventLog.DriverCodeFormatted;
            }

            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%driverName%>", driverOrCode);
            // The expiry date is formatted as a date without a time. When
            // LocalDocumentIdExpiration is null, ?. yields null and the placeholder is added with
            // a null value.
            emailParametersTemplate.Add("<%CNHDate%>", driver.LocalDocumentIdExpiration?.ToString("dd/MM/yyyy"));
            emailParametersTemplate.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));

            string template = TemplateManager.GetEmbeddedFile("DriverLicenseExpired", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = driverOrCode + " está com a CNH vencida",
                Body = GetGenericTemplate(company, "CNH vencida", "O condutor está com a CNH vencida", template, emailParametersTemplate),
                Cc = cc
            };

            return emailMessage;
        }

        /// <summary>
        /// Low fuel level alert, with device, driver label and event time.
        /// </summary>
        public static EmailMessage GetFuelLevelDropMessage(Company company, User user, Device device, Driver driver, DeviceEventLog eventLog, List<string> cc)
        {
            var driverOrCode = eventLog?.DriverName ?? " ";
            if (String.IsNullOrWhiteSpace(driverOrCode))
            {
                if (!String.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                    driverOrCode = eventLog.DriverCodeFormatted;
            }

            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            emailParametersTemplate.Add("<%driverName%>", driverOrCode);
            emailParametersTemplate.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));

            string template = TemplateManager.GetEmbeddedFile("FuelLevelDrop", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Nível do tanque baixo",
                Body = GetGenericTemplate(company, "Nível do tanque baixo", "O veículo está com nível do tanque baixo", template, emailParametersTemplate),
                Cc = cc
            };

            return emailMessage;
        }

        /// <summary>
        /// Alert for a device that stayed in a control area longer than allowed. Unlike the others
        /// it also sets ReplyTo from the user's addresses.
        /// </summary>
        public static EmailMessage GetAreaMaxTimeExceedMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            emailParametersTemplate.Add("<%areaName%>", eventLog.AreaName);
            // The duration text falls back to an empty string when TotalTimeInTimeSpan is null.
            emailParametersTemplate.Add("<%minutes%>", eventLog.TotalTimeInTimeSpan ?? "");
            // Entry time prefers the device GPS timestamp and uses it when DeviceGpsCreationTime
            // has a value. Otherwise it falls back to the log's creation time. Both are formatted
            // the same way.
            emailParametersTemplate.Add("<%timeIn%>", eventLog.DeviceGpsCreationTime.HasValue ? eventLog.LocalDeviceGpsCreationTime.ToString("dd/MM/yyyy HH:mm") : eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            // Null or empty messages both become an empty string, so the placeholder is never
            // filled with null.
            emailParametersTemplate.Add("<%message%>", !string.IsNullOrEmpty(eventLog.Message) ? eventLog.Message : string.Empty);

            string template = TemplateManager.GetEmbeddedFile("AreaMaxTimeExceed", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            // Replies are directed to the user's carbon-copy list when it has at least one entry,
            // otherwise to the user's own address. An empty non-null list takes the fallback
            // branch like a null one.
            List<string> replyTo = new List<string>();

            if (user.EmailsCarbonCopy != null && user.EmailsCarbonCopy.Count > 0)
                replyTo.AddRange(user.EmailsCarbonCopy);
            else
                replyTo.Add(user.Email);


            EmailMessage emailMessage = new EmailMessage
            {
                Subject = eventLog.AreaName + " - tempo máximo dentro da área de controle excedida",
                Body = GetGenericTemplate(company, eventLog.AreaName, "Tempo máximo dentro da área de controle excedida", template, emailParametersTemplate),
                Cc = cc,
                ReplyTo = replyTo
            };

            return emailMessage;
        }

        /// <summary>
        /// Scheduled maintenance notice. Template, subject and headline are chosen in Portuguese or
        /// English from user.IsInBrazil, and the wording changes depending on whether the
        /// maintenance value has been reached (IsCriticalValue).
        /// </summary>
        public static EmailMessage GetMaintenanceStartMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            Dictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            // The article and noun switch to "a máquina" for agricultural companies and "o
            // veículo" otherwise, so the template can refer to the right kind of device.
            emailParametersTemplate.Add("<%deviceType%>", company.AgriculturalMarket ? "a máquina" : "o veículo");
            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            emailParametersTemplate.Add("<%deviceGroup%>", eventLog.DeviceGroupName);
            emailParametersTemplate.Add("<%deviceChassi%>", device.Chassi);
            emailParametersTemplate.Add("<%deviceSerialNumber%>", device.SerialNumber);
            emailParametersTemplate.Add("<%message%>", eventLog.Message);

            // Selects the Portuguese "Maintenance" template for users in Brazil and
            // "MaintenanceEN" for everyone else.
            string template = user.IsInBrazil ? TemplateManager.GetEmbeddedFile("Maintenance", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates") : TemplateManager.GetEmbeddedFile("MaintenanceEN", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            string toCC = cc.FirstOrDefault();

            // When the value is not yet critical, the subject gets a "close to reaching" phrase in
            // the user's language. When it is critical, nothing is appended. For a Brazilian user,
            // a non-critical event gives "<name> - Manutenção Programada próxima de atingir o
            // valor estipulado", and a critical one gives "<name> - Manutenção Programada".
            var closeTo = !eventLog.IsCriticalValue ? user.IsInBrazil ? " próxima de atingir o valor estipulado" : " close to reaching the stipulated value" : "";
            string _subject = user.IsInBrazil ? device.NameFormatted + " - Manutenção Programada" + closeTo : device.NameFormatted + " - Scheduled Maintenance" + closeTo;

            // The reminder word goes before the headline in Portuguese (" Lembrete da Manutenção
            // Programada") and after it in English ("Scheduled Maintenance Reminder"). Critical
            // events get the plain headline in either language.
            var title = !eventLog.IsCriticalValue ? user.IsInBrazil ? " Lembrete da " : " Reminder" : "";
            string _title = user.IsInBrazil ? title + "Manutenção Programada" : "Scheduled Maintenance" + title;

            EmailMessage emailMessage = new EmailMessage
            {
                 Subject = _subject,
                Body = GetGenericTemplate(company, _title, string.Empty, template, emailParametersTemplate, false),
                 Cc = cc
            };

            return emailMessage;
        }

        /// <summary>
        /// Alert for a device stopped outside every control area beyond the allowed time. It
        /// includes duration, time, map button and optional message.
        /// </summary>
        public static EmailMessage GetMaxTimeStoppedOutOfAreaExceedMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            // A null TotalTime yields a null placeholder value. Unlike the in-area alert, there is
            // no fallback to an empty string here.
            emailParametersTemplate.Add("<%minutes%>", eventLog.TotalTime?.ToString());
            emailParametersTemplate.Add("<%timeIn%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            // Latitude and Longitude are nullable here. A null coordinate turns into null, and
            // string concatenation treats that as empty, so that side of the comma in the URL is
            // blank.
            emailParametersTemplate.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10));
            emailParametersTemplate.Add("<%message%>", !string.IsNullOrEmpty(eventLog.Message) ? eventLog.Message : string.Empty);

            string template = TemplateManager.GetEmbeddedFile("AreaMaxTimeExceedStoppedOutside", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - tempo máximo parado fora de uma área de controle excedido",
                Body = GetGenericTemplate(company, string.Empty, "Tempo máximo parado fora de uma área de controle excedido", template, emailParametersTemplate),
                Cc = cc
            };

            return emailMessage;
        }

        /// <summary>
        /// Queues a sensor (EDN) state-change alert from raw values. The sensor name and status
        /// text are passed in and combined into both the subject and the subtitle.
        /// </summary>
        public static void SendEdnMessage(Company company, string userId, string to, string deviceName, string ednName, string ednStatusName, DateTime dateTime, double latitude, double longitude, string address)
        {
            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", deviceName);
            emailParametersTemplate.Add("<%ednName%>", ednName);
            emailParametersTemplate.Add("<%ednStatusName%>", ednStatusName);
            emailParametersTemplate.Add("<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm"));
            emailParametersTemplate.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10));
            // The address is inserted exactly as supplied, next to the map button built from the
            // same position.
            emailParametersTemplate.Add("<%address%>", address);

            string template = TemplateManager.GetEmbeddedFile("Edn", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage
            {
                Subject = "Sensor '" + ednName + "' " + ednStatusName,
                Body = GetGenericTemplate(company, ednName, ("Sensor '" + ednName + "' " + ednStatusName), template, emailParametersTemplate),
                To = to
            };
            AddToTheQueue(company, userId, message, EmailPriority.Low);
        }

        /// <summary>
        /// Event-log version of the sensor alert. It uses the same "Edn" template but fills a
        /// different set of placeholders (&lt;%sensor%&gt; and &lt;%area%&gt;) than SendEdnMessage.
        /// </summary>
        public static EmailMessage GetEdnMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();

            emailParametersTemplate.Add("<%deviceName%>", device.NameFormatted);
            // eventLog.Message is the only source of the sensor description. It fills the
            // placeholder, the subject suffix and the subtitle.
            emailParametersTemplate.Add("<%sensor%>", eventLog.Message);
            emailParametersTemplate.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            emailParametersTemplate.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10));
            // The control-area line appears only when the event has an area name. Otherwise the
            // placeholder becomes an empty string, so the template shows nothing there.
            emailParametersTemplate.Add("<%area%>", !string.IsNullOrEmpty(eventLog.AreaName) ? "Área de Controle '" + eventLog.AreaName + "'" : string.Empty);

            string template = TemplateManager.GetEmbeddedFile("Edn", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - " + eventLog.Message,
                Body = GetGenericTemplate(company, string.Empty, eventLog.Message, template, emailParametersTemplate),
                Cc = cc
            };

            return emailMessage;
        }

        /// <summary>
        /// Queues an alert for a sudden loss of tracker signal, shown as a possible jammer, with
        /// the local time and a map button for the last position passed in.
        /// </summary>
        public static void SendJammerMessage(Company company, string userId, string to, string deviceName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> emailParametersTemplate = new Dictionary<string, string>();
            emailParametersTemplate.Add("<%deviceName%>", deviceName);
            emailParametersTemplate.Add("<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm"));
            emailParametersTemplate.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10));

            string template = TemplateManager.GetEmbeddedFile("Jammer", TemplateManager.EnumAssemblyFileType.Embedded, "_torveRen.Common.Templates");

            EmailMessage message = new EmailMessage
            {
                Subject = deviceName + " - Possível Jammer/Queda brusca de sinal",
                Body = GetGenericTemplate(company, "Possível Jammer/Queda brusca de sinal", "Foi detectado uma queda brusca no sinal do rastreador",  template, emailParametersTemplate),
                To = to
            };
            AddToTheQueue(company, userId, message, EmailPriority.Low);
        }
    }
}
