/*
 * Builds Portuguese HTML alert emails for vehicle driving and engine events. Every method follows
 * the same pipeline: it fills a dictionary that maps template placeholders such as
 * "<%deviceName%>" to display values, loads a named embedded template through
 * TemplateManager.GetEmbeddedFile, and hands company, title, subtitle, template and parameters to
 * GetGenericTemplate to render the body. The Get* methods return an EmailMessage with Cc filled
 * and leave delivery to their caller. The Send* methods (acceleration, critical acceleration,
 * deceleration) address a single To recipient and enqueue the message themselves through
 * AddToTheQueue at high priority.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {
        #region ============================== Templates ==============================

        /// <summary>
        /// Produces the alert for a device that left its control area: device name, the area name
        /// from the event log, the event's local time and a map button, rendered with the
        /// "AreaOutside" template.
        /// </summary>
        public static EmailMessage GetAreaOutsideMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);
            parameters.Add("<%areaName%>", eventLog.AreaName);
            // LocalCreationTime is already local, so it is formatted directly with a fixed
            // day/month/year, 24-hour pattern and no seconds.
            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            // Coordinates are written with the invariant culture so the decimal separator is
            // always a dot and cannot clash with the comma between latitude and longitude, e.g.
            // -23.5 and -46.6 give ".../place/-23.5,-46.6"; under a culture such as pt-BR they
            // would become "-23,5" and break the link. If either coordinate is null, the ?. yields
            // null and string concatenation treats it as empty.
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("AreaOutside");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " está fora da área de controle",
                Body = GetGenericTemplate(company, "Área de Controle", "Veículo fora da área de controle", basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Produces the excessive engine idling alert, reporting either the measured idle time or
        /// the device's configured maximum, via the "MaxIdlingTimeExceed" template.
        /// </summary>
        public static EmailMessage GetMaxIdlingMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // Device.MaxIdlingTime is taken as minutes, e.g. 90 becomes a TimeSpan that formats as
            // "01:30:00".
            TimeSpan remainingTime = TimeSpan.FromMinutes(device.MaxIdlingTime);
            
            parameters.Add("<%deviceName%>", device.NameFormatted);
            // The event's own TotalTimeInTimeSpan is shown only when TotalTime is strictly above 0
            // and below 3600; a zero, a value of 3600 or more, or a null TotalTime (the lifted
            // comparisons are then false) falls back to the configured maximum from above.
            parameters.Add("<%idlingTime%>", eventLog?.TotalTime > 0 && eventLog?.TotalTime < 3600 ? eventLog.TotalTimeInTimeSpan : $"{remainingTime}");
            parameters.Add("<%time%>", eventLog?.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("MaxIdlingTimeExceed");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " excedeu tempo máximo com o motor ocioso",
                Body = GetGenericTemplate(company, "Tempo máximo excedido", "Veículo excedeu tempo máximo com o motor ocioso", basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Unlike the Get* methods, this takes raw values instead of a DeviceEventLog, so the
        /// UTC-or-source DateTime is converted with DateTimeUtil.ToLocal before formatting.
        /// Latitude and longitude are non-nullable here, so the map link always carries both
        /// numbers.
        /// </summary>
        public static void SendAccelerationMessage(Company company, string userId, string to, string deviceName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", deviceName);
            parameters.Add("<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("Acceleration");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = deviceName + " gerou um evento de aceleração",
                Body = GetGenericTemplate(company, "Aceleração", "Veículo excedeu o limite de aceleração", basicTemplate, parameters),
                To = to
            };

            // Queued with High priority for the given user; the method returns nothing, so callers
            // have no message object to inspect afterwards.
            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }

        /// <summary>
        /// Same fields and flow as SendAccelerationMessage; only the subject and subtitle wording
        /// mark the event as critical.
        /// </summary>
        public static void SendAccelerationCriticMessage(Company company, string userId, string to, string deviceName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", deviceName);
            parameters.Add("<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            // Reuses the "Acceleration" template, so the body layout is identical to the
            // non-critical acceleration alert.
            string basicTemplate = TemplateManager.GetEmbeddedFile("Acceleration");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = deviceName + " gerou um evento de aceleração crítica",
                Body = GetGenericTemplate(company, "Aceleração", "Veículo excedeu o limite de aceleração crítica", basicTemplate, parameters),
                To = to
            };

            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }

        /// <summary>
        /// Engine temperature alert: device name, local event time and map button only, no
        /// temperature value, rendered with "MaxEngineTemperatureExceed".
        /// </summary>
        public static EmailMessage GetMaxEngineTemperatureExceed(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);

            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("MaxEngineTemperatureExceed");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de temperatura máxima do motor excedida",
                Body = GetGenericTemplate(company, "Temperatura máxima do motor excedida", "Máquia excedeu o limite de temperatura do motor."
                , basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Harsh braking alert built exactly like SendAccelerationMessage (local time conversion,
        /// invariant-culture map link, High-priority queueing) but with the "Deceleration" template
        /// and its own subject.
        /// </summary>
        public static void SendDecelerationMessage(Company company, string userId, string to, string deviceName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", deviceName);
            parameters.Add("<%time%>", DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("Deceleration");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = deviceName + " gerou um evento de freada brusca",
                Body = GetGenericTemplate(company, "Freada brusca", "Veículo excedeu o limite de freada brusca", basicTemplate, parameters),
                To = to
            };

            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }

        /// <summary>
        /// Low fuel level alert; the parameter set is the common trio of device name, local time
        /// and map button, with the "LowFuelLvl" template.
        /// </summary>
        public static EmailMessage GetLowFuelLvlMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);
            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("LowFuelLvl");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de nível de tanque baixo",
                Body = GetGenericTemplate(company, "Nível de tanque baixo", "Veículo está com nível baixo de tanque", basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Low AdBlue (arla) level alert, same three parameters as the fuel alert but with the
        /// "LowAdBlueLvl" template and its own wording.
        /// </summary>
        public static EmailMessage GetLowAdBlueLvlMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);
            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("LowAdBlueLvl");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de nível de tanque arla baixo",
                Body = GetGenericTemplate(company, "Nível de tanque arla baixo", "Veículo está com nível baixo de tanque arla", basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Refuelling alert with the common three parameters and the "Supply" template; it reports
        /// that a refuel happened, not any quantity.
        /// </summary>
        public static EmailMessage GetSupplyMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);
            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("Supply");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de abastecimento",
                Body = GetGenericTemplate(company, "Abastecimento", "Veículo foi abastecido", basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Alert for an engine switched off before the tolerance after stopping; same three
        /// parameters, "EngineOffToleranceAfterStop" template.
        /// </summary>
        public static EmailMessage GetEngineOffToleranceAfterStopMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);
            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("EngineOffToleranceAfterStop");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de motor desligado antes do tempo",
                Body = GetGenericTemplate(company, "Motor desligado antes do tempo", "Veículo foi desligado antes do tempo", basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Kickdown alert with the common three parameters and the "Kickdown" template.
        /// </summary>
        public static EmailMessage GetKickdownMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);
            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("Kickdown");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de kickdown",
                Body = GetGenericTemplate(company, "Kickdown", "Veículo excedeu o tempo com o pedal pressionado", basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Neutral-point alert with the common three parameters and the "NeutralPoint" template;
        /// the same word is passed as the title.
        /// </summary>
        public static EmailMessage GetNeutralPointMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);
            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("NeutralPoint");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de ponto neutro",
                Body = GetGenericTemplate(company, "NeutralPoint", "Veículo excedeu o tempo de ponto neutro", basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Seat belt alert with the common three parameters and the "SeatBelt" template.
        /// </summary>
        public static EmailMessage GetNoSeatBeltMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);
            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("SeatBelt");

            return new EmailMessage
            {
                Subject = device.NameFormatted + " gerou um evento de dirigindo sem cinto de seguança",
                Body = GetGenericTemplate(company, "Cinto de Segurança", "O condutor do veículo estava dirigindo sem o cinto de segurança", basicTemplate, parameters),
                Cc = cc
            };
        }

        /// <summary>
        /// Speed alert, the richest template here: it derives rain, area, limit, wording and driver
        /// text from the event log before filling nine placeholders for "SpeedExceeded".
        /// </summary>
        public static EmailMessage GetSpeedExceedMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // IsRaining is compared with == true, so both false and null count as not raining and
            // yield an empty suffix.
            var inRainingText = eventLog.IsRaining == true ? "(na chuva)" : "";
            // A null or empty AreaName means the event was outside any control area; otherwise the
            // area's name is embedded in the "inside" text.
            var isInsideArea = string.IsNullOrEmpty(eventLog.AreaName) ? "(fora da área de controle)" :
                "(dentro da área de controle: " + eventLog?.AreaName + ")";
            // Raining selects the device's MaxSpeedSpecial limit, otherwise MaxSpeed; this value
            // is only used below when the event carries no MaxSpeedBySystem.
            var maxSpeed = (eventLog.IsRaining == true ? device.MaxSpeedSpecial : device.MaxSpeed);
            // The wording compares the event speed with device.MaxSpeed, strictly greater meaning
            // "excedeu": with MaxSpeed 80, a speed of 81 gives "excedeu" and 80 or less gives
            // "atingiu".
            var typeText = eventLog.Speed > device.MaxSpeed ? "excedeu" : "atingiu";

            // A null DriverName becomes a single space rather than empty, which the whitespace
            // check below still catches.
            var driverName = eventLog?.DriverName ?? " ";

            // A missing or blank name is replaced by DriverCodeFormatted when that code is
            // non-empty; otherwise the name stays as it was (" " or "").
            if (string.IsNullOrWhiteSpace(driverName))
                if (!string.IsNullOrEmpty(eventLog?.DriverCodeFormatted))
                    driverName = eventLog.DriverCodeFormatted;

            // The unnamed sentence is chosen only when driverName is exactly empty, i.e.
            // DriverName was "" and there was no driver code; a null DriverName without a code
            // keeps " " and takes the second branch, giving "<b> </b>".
            var driverData = string.IsNullOrEmpty(driverName) ?
                            $"O condutor {typeText} o limite de velocidade {inRainingText}" :
                            $"O condutor, <b>{driverName}</b>, {typeText} o limite de velocidade {inRainingText}";

            IDictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("<%deviceName%>", device.NameFormatted);
            // The driver name and the verb are stored with a space on each side, unlike the other
            // values.
            parameters.Add("<%driverName%>", $" {driverName} ");
            parameters.Add("<%textType%>", $" {typeText} ");
            parameters.Add("<%currentSpeed%>", eventLog.Speed.ToString(CultureInfo.InvariantCulture));
            // A limit recorded by the system on the event takes precedence; only when
            // MaxSpeedBySystem is null does the rain-dependent device limit appear, e.g. system 60
            // shows 60 even if the device MaxSpeed is 80.
            parameters.Add("<%maxSpeed%>", eventLog.MaxSpeedBySystem.HasValue ? eventLog.MaxSpeedBySystem.Value.ToString(CultureInfo.InvariantCulture) : maxSpeed.ToString(CultureInfo.InvariantCulture));
            // Calling ToString with a culture on a string returns the string itself, so these two
            // values pass through unchanged.
            parameters.Add("<%areaName%>", isInsideArea.ToString(CultureInfo.InvariantCulture));
            parameters.Add("<%inRaining%>", inRainingText.ToString(CultureInfo.InvariantCulture));
            // This is the only template here whose time includes seconds.
            parameters.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss"));
            parameters.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps"));

            string basicTemplate = TemplateManager.GetEmbeddedFile("SpeedExceeded");

            // The title repeats the same strict comparison against device.MaxSpeed, so title
            // ("excedida"/"atingida"), subject verb and body sentence always agree; the driver
            // sentence built above becomes the subtitle.
            return new EmailMessage
            {
                Subject = device.NameFormatted + " " + typeText + " o limite de velocidade",
                Body = GetGenericTemplate(company, "Velocidade máxima " + ((eventLog.Speed > device.MaxSpeed) ? "excedida" : "atingida")
                , driverData, basicTemplate, parameters),
                Cc = cc
            };
        }

        #endregion ============================== Templates ==============================
    }
}
