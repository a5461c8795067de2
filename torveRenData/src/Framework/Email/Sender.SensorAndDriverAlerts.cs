/*
 * Builds alert emails for vehicle, sensor and driver events. Every method fills a dictionary of
 * template placeholders from a device, an event log or plain arguments, loads an embedded template
 * by name through TemplateManager, and passes both to GetGenericTemplate with a title and subtitle
 * to render the body. Methods starting with Get return the EmailMessage with Cc set, leaving
 * delivery to the caller. Methods starting with Send set To, Cc or attachments and enqueue the
 * message themselves through AddToTheQueue. Most methods add a map button that links to a Google
 * Maps place URL built from latitude and longitude in invariant culture, so the decimal separator
 * is always a dot.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {
        /// <summary>
        /// The time is formatted with seconds, unlike most other alerts here, which stop at
        /// minutes. The coordinates are nullable and use ?., so a missing latitude or longitude
        /// leaves its side of the comma in the map URL empty instead of throwing.
        /// </summary>
        public static EmailMessage GetCurveMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var moreReplacements = new Dictionary<string, string>()
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }

            };

            // The same "Curve" template also backs GetCurveCriticMessage, so changing its
            // placeholders affects both messages.
            var bodyCurve = TemplateManager.GetEmbeddedFile("Curve");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de curva brusca",
                Body = GetGenericTemplate(company, "Curva brusca", "Veículo excedeu o limite de curva brusca", bodyCurve, moreReplacements),
                Cc = cc
            };
        }

        /// <summary>
        /// This method differs from GetCurveMessage only in its subject and subtitle text. The
        /// title passed to GetGenericTemplate is the same "Curva brusca" string in both methods.
        /// </summary>
        public static EmailMessage GetCurveCriticMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var moreReplacements = new Dictionary<string, string>()
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }

            };

            var bodyCurve = TemplateManager.GetEmbeddedFile("Curve");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de curva crítica",
                Body = GetGenericTemplate(company, "Curva brusca", "Veículo excedeu o limite de curva crítica", bodyCurve, moreReplacements),
                Cc = cc
            };
        }

        /// <summary>
        /// Aggregate without a seed throws InvalidOperationException on an empty sequence, so
        /// devices must contain at least one entry. The list keeps the input order: devices named A
        /// and B produce "&lt;li&gt;A&lt;/li&gt;&lt;li&gt;B&lt;/li&gt;".
        /// </summary>
        public static void SendCanFailAlerts(Company company, Interval interval, List<Device> devices, List<EmailMessage.EmailAttachment> attachments, List<string> cc)
        {
            var moreReplacements = new Dictionary<string, string>()
            {
                { "<%devices%>", devices.Select(d => d.NameFormatted).Select(s => "<li>" + s + "</li>").Aggregate((s1, s2) => s1 + s2) },
                { "<%period%>", interval.ToLocalAsString() }
            };

            var body = TemplateManager.GetEmbeddedFile("CanFailAlerts");

            var email = new EmailMessage
            {
                Subject = "Alertas do Tipo Falha Recebidos",
                Body = GetGenericTemplate(company, "Alertas do Tipo Falha Identificados na Rede CAN", "Houveram alertas do tipo falha, gerados na rede CAN", body, moreReplacements),
                Cc = cc,
                Attachments = attachments
            };

            // The message is queued with a null user id because the alert covers a list of devices
            // rather than a single user.
            AddToTheQueue(company, null, email);
        }

        /// <summary>
        /// The when value is formatted exactly as received, with no local-time conversion.
        /// SendTemperatureMessage and SendRpmMovingExceedMessage convert their time through
        /// DateTimeUtil.ToLocal before formatting.
        /// </summary>
        public static void SendGeoFenceDistributionAreaWithoutDevicesNearest(Company company, User user, GeoFence geoFence, int rayInKm, DateTime when, List<string> cc)
        {
            var moreReplacements = new Dictionary<string, string>()
            {
                { "<%geoFenceName%>", geoFence.Name },
                { "<%time%>", when.ToString("dd/MM/yyyy HH:mm") },
                { "<%rayInKm%>", rayInKm.ToString() }
            };
            
            var bodyCurve = TemplateManager.GetEmbeddedFile("GeoFenceDistributionAreaWithoutDevicesNearest");

            var email = new EmailMessage
            {
                Subject = geoFence.Name + " gerou um evento de alerta",
                Body = GetGenericTemplate(company, "Alerta Cerca Eletrônica de Área Distribuição", "Cerca Eletrônica de Área Distribuição gerou um alerta", bodyCurve, moreReplacements),
                Cc = cc,
            };

            // The user's ID_String is read for the queue call, so user must be non-null here even
            // though the body never uses it.
            AddToTheQueue(company, user.ID_String, email);
        }

        /// <summary>
        /// The coordinates are non-nullable doubles, so the map URL always contains both values.
        /// The caller supplies the recipient directly as To, and there is no Cc.
        /// </summary>
        public static void SendTemperatureMessage(Company company, string userId, string to, string deviceName, DateTime dateTime, double latitude, double longitude, string sensorPosition, string statusMessage)
        {
            var moreReplacements = new Dictionary<string, string>
            {
                { "<%deviceName%>", deviceName },
                { "<%sensorPosition%>", sensorPosition },
                { "<%status%>", statusMessage },
                { "<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }

            };

            var body = TemplateManager.GetEmbeddedFile("Temperature");

            var email = new EmailMessage
            {
                Subject = deviceName + " - Sensor de Temperatura (" + sensorPosition + ")",
                Body = GetGenericTemplate(company, "Temperatura", string.Empty, body, moreReplacements),
                To = to
            };

            AddToTheQueue(company, userId, email);
        }

        /// <summary>
        /// This method uses the same "Temperature" template as SendTemperatureMessage but fills a
        /// different placeholder set. It supplies &lt;%sensor%&gt; from the event message, while
        /// the other method supplies &lt;%sensorPosition%&gt; and &lt;%status%&gt;.
        /// </summary>
        public static EmailMessage GetTemperatureMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var moreReplacements = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%sensor%>", eventLog.Message },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }
            };

            var body = TemplateManager.GetEmbeddedFile("Temperature");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " - " + eventLog.Message,
                Body = GetGenericTemplate(company, "Temperatura", string.Empty, body, moreReplacements),
                Cc = cc
            };
        }
        
        /// <summary>
        /// TrimStart('0') removes leading zeros, so a code of "000123" is shown as "123" in both
        /// the body and the subject. A code made only of zeros becomes an empty string. DriverCode
        /// must be non-null, because TrimStart is called on it directly.
        /// </summary>
        public static EmailMessage GetDriverNotIdentifiedMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var moreReplacements = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%driverCode%>", eventLog.DriverCode.TrimStart('0') },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }
            };

            var body = TemplateManager.GetEmbeddedFile("DriverNotIdentified");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " motorista não cadastrado, código nº " + eventLog.DriverCode.TrimStart('0'),
                Body = GetGenericTemplate(company, "Motorista não cadastrado", null, body, moreReplacements),
                Cc = cc
            };
        }

        /// <summary>
        /// This alert has no driver code or name, only the device, the time and the map location.
        /// </summary>
        public static EmailMessage GetDriverNotAuthenticatedMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var moreReplacements = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }

            };

            var body = TemplateManager.GetEmbeddedFile("DriverNotAuthenticated");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " motorista não identificado",
                Body = GetGenericTemplate(company, "Motorista não identificado", null, body, moreReplacements),
                Cc = cc
            };
        }

        /// <summary>
        /// Only the device name and driver name are filled in; there is no time or map placeholder.
        /// A null driver name becomes an empty string, and the subject is fixed text that does not
        /// include the device.
        /// </summary>
        public static EmailMessage GetLeadTimeOutOfOrderMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var moreReplacements = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%driverName%>", eventLog.DriverName ?? string.Empty },
            };

            var body = TemplateManager.GetEmbeddedFile("LeadTimeOutOfOrder");

            return new EmailMessage
            {
                Subject = "Entregas realizadas fora de ordem",
                Body = GetGenericTemplate(company, "Entregas realizadas fora de ordem", null, body, moreReplacements),
                Cc = cc
            };
        }

        public static EmailMessage GetMaxTimeInUninterruptedDrivingMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // The default is a single space rather than an empty string. IsNullOrWhiteSpace then
            // treats it as missing, which lets the driver code take its place.
            string driverName = eventLog?.DriverName ?? " ";
            // MaxTimeInUninterruptedDriving is read as minutes, and a null value becomes a
            // zero-length span. The resulting text is used only inside the subtitle sentence.
            string timeInMinute = DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(device.MaxTimeInUninterruptedDriving ?? 0), false, false, false, false, false);
            if (string.IsNullOrWhiteSpace(driverName))
            {
                // The fallback to DriverCodeFormatted happens only when there is no usable name.
                // If the code is also empty, driverName keeps the single space.
                if (!string.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                {
                    driverName = eventLog.DriverCodeFormatted;
                }
            }
            // A whitespace-only name selects the sentence without a bold driver name, so the
            // subtitle never shows an empty <b></b>.
            var driverMessage = string.IsNullOrWhiteSpace(driverName) ? $"O condutor excedeu o tempo máximo de direção direta configurado ({timeInMinute})" : $"O condutor, <b>{driverName}</b>, excedeu o tempo máximo de direção direta configurado ({timeInMinute})";
            
            var moreReplacements = new Dictionary<string, string>()
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%driverName%>", " "+driverName + " " },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }
            };

            var body = TemplateManager.GetEmbeddedFile("MaxTimeInUninterruptedDirection");

            return new EmailMessage
            {
                Subject = $"{device.NameFormatted} excedeu o tempo máximo de direção direta",
                Body = GetGenericTemplate(company, "Tempo máximo de direção direta excedido", driverMessage, body, moreReplacements),
                Cc = cc
            };
        }

        public static EmailMessage GetSignalAlert(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // The time shown is the device GPS creation time, not the event creation time that
            // other alerts use.
            var lastCommunication = eventLog.LocalDeviceGpsCreationTime.ToString("dd/MM/yyyy HH:mm");
            int totalTime = eventLog.TotalTime > 0 ? (int)eventLog.TotalTime : (device.MaxTimeWithoutSignal ?? 0) * 60;
            var moreReplacements = new Dictionary<string, string>
            {
                { "<%userName%>", user.Name},
                { "<%deviceName%>", device.NameFormatted},
                { "<%creationTime%>", lastCommunication},
                { "<%message%>", eventLog.Message },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture)!, "Visualizar no Google Maps") }
            };
            // Only WITHOUT_SIGNAL counts as lost signal. Every other event type is worded as the
            // signal having returned.
            var hasLostSignal = eventLog.Type == EnumEventLogType.WITHOUT_SIGNAL;

            var body = TemplateManager.GetEmbeddedFile("SignalAlert");
            var actionMessage = hasLostSignal ? $"está sem sinal há pelo menos {DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(totalTime), false, false, false, false, false)}" : "voltou a ter sinal";

            return new EmailMessage
            {
                Subject = $"O veículo {device.NameFormatted} {actionMessage}",
                Body = GetGenericTemplate(company, hasLostSignal? $"perdeu o sinal em {lastCommunication}" : $"voltou a ter sinal em {lastCommunication}", string.Empty , body, moreReplacements, false),
                Cc = cc
            };
        }
        
        public static EmailMessage GetSpeedExceedDebounceMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc, int timeDebounce)
        {
            // A null or empty AreaName produces the "outside the control area" text. Any other
            // value is embedded in the "inside the control area" text.
            var areaName = string.IsNullOrEmpty(eventLog.AreaName) ? "(fora da área de controle)" : "(dentro da área de controle: " + eventLog?.AreaName + ")";
            // Despite its name, this variable holds a full sentence that is used as the subtitle.
            // It always states the debounce seconds and includes the driver name only when one is
            // present.
            var driverName = string.IsNullOrEmpty(eventLog.DriverName) ? "O condutor permaneceu " + timeDebounce.ToString(CultureInfo.InvariantCulture) + " segundos acima do limite de velocidade " : "O condutor: " + eventLog?.DriverName + " permaneceu " + timeDebounce.ToString(CultureInfo.InvariantCulture) + " segundos acima do limite de velocidade ";

            var moreReplacements = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%currentSpeed%>", eventLog.Speed.ToString(CultureInfo.InvariantCulture) },
                { "<%maxSpeed%>", eventLog.MaxSpeedBySystem?.ToString(CultureInfo.InvariantCulture) ?? device.MaxSpeed.ToString(CultureInfo.InvariantCulture)},
                { "<%areaName%>", areaName.ToString(CultureInfo.InvariantCulture) },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }
            };

            var body = TemplateManager.GetEmbeddedFile("SpeedExceededDebounce");

            return new EmailMessage
            {
                Subject = $"{device.NameFormatted} permaneceu {timeDebounce.ToString(CultureInfo.InvariantCulture)} segundos acima do limite de velocidade",
                Body = GetGenericTemplate(company, $"Velocidade máxima excedida por {timeDebounce.ToString(CultureInfo.InvariantCulture)} segundos", driverName, body, moreReplacements),
                Cc = cc
            };
        }
        
        /// <summary>
        /// This method matches GetRpmMovingExceedMessage but takes plain values instead of device
        /// and event objects. It converts the time to local and sends to a direct recipient through
        /// the queue.
        /// </summary>
        public static void SendRpmMovingExceedMessage(Company company, string userId, string to, string deviceName, int rpm, DateTime dateTime, double latitude, double longitude)
        {
            var moreReplacements = new Dictionary<string, string>
            {
                { "<%deviceName%>", deviceName },
                { "<%rpm%>", rpm.ToString() },
                { "<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }
            };

            var body = TemplateManager.GetEmbeddedFile("RpmMovingExceeded");

            var email = new EmailMessage
            {
                Subject = deviceName + " - Alta rotação em movimento",
                Body = GetGenericTemplate(company, "Alta rotação em movimento", string.Empty, body, moreReplacements),
                To = to
            };

            AddToTheQueue(company, userId, email);
        }

        /// <summary>
        /// This method uses the same "RpmMovingExceeded" template and subject wording as
        /// SendRpmMovingExceedMessage. It reads the rpm and nullable coordinates from the event log
        /// and returns the message with Cc instead of queuing it.
        /// </summary>
        public static EmailMessage GetRpmMovingExceedMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var moreReplacements = new Dictionary<string, string>
            {
                { "<%deviceName%>", device.NameFormatted },
                { "<%rpm%>", eventLog.Rpm.ToString() },
                { "<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm") },
                { "<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps") }
            };

            var body = TemplateManager.GetEmbeddedFile("RpmMovingExceeded");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " - Alta rotação em movimento",
                Body = GetGenericTemplate(company, "Alta rotação em movimento", string.Empty, body, moreReplacements),
                Cc = cc
            };
        }
    }
}
