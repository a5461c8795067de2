/*
 * Builds the alert emails sent for tracker device events: jamming or sudden signal loss, shutdown,
 * magnet connected or disconnected, battery disconnected, fuel charging, low battery, GPS antenna,
 * fence crossing and area entry or exit. Every method fills a placeholder dictionary with the
 * device name, a formatted time and a Google Maps button for the event position, then loads a
 * named embedded text template. It passes the template, the dictionary, a title and a subtitle to
 * GetGenericTemplate, which produces the body. The Get*Message methods read a DeviceEventLog and
 * return the message with Cc set, leaving delivery to the caller. The Send*Message methods take
 * plain values, convert the time with DateTimeUtil.ToLocal and hand the message to AddToTheQueue
 * at high priority instead of returning it.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Common.Utilities;


namespace _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {
        #region JAMMER

        /// <summary>
        /// Returns the jammer alert without sending or queuing it. Unlike most other Get methods
        /// here, it passes a non-empty subtitle describing the sudden signal drop.
        /// </summary>
        public static EmailMessage GetJammerMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // The keys use the "<%name%>" form and go to GetGenericTemplate together with the
            // template text. Dictionary.Add throws on a duplicate key, so each placeholder may be
            // added only once per message.
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            // No format provider is given, so the "/" in "dd/MM/yyyy" becomes the current
            // culture's date separator. The result is day, month, four-digit year and a 24-hour
            // clock. LocalCreationTime is used as it is, with no time zone conversion, unlike the
            // Send methods.
            keyValues.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            // Invariant culture keeps a dot as the decimal mark, so the comma between the
            // coordinates stays the only comma. For example, latitude -23.5 and longitude -46.6
            // give ".../maps/place/-23.5,-46.6". A null coordinate makes ?. yield null, which
            // concatenates as nothing, so two nulls leave a URL ending in "place/,".
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("Jammer", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            // Only Cc is filled. To is never set here, so the caller must supply the main
            // recipient before sending.
            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Possível Jammer/Queda brusca de sinal",
                Body = GetGenericTemplate(company, "Possível Jammer/Queda brusca de sinal", "Foi detectado uma queda brusca no sinal do rastreador", emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            return emailMessage;
        }
        #endregion

        #region SHUTDOWN
        /// <summary>
        /// Works the same way as the jammer builder but uses the "Shutdown" template and passes
        /// string.Empty as the subtitle.
        /// </summary>
        public static EmailMessage GetShutdownMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            keyValues.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("Shutdown", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            // The subject is the formatted device name followed by the shutdown text, so the
            // device appears first in an inbox listing.
            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Rastreador desligado",
                Body = GetGenericTemplate(company, "Rastreador desligado", string.Empty, emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            return emailMessage;
        }
        #endregion

        #region MAGNET CONNECTED
        /// <summary>
        /// Uses the "MagnetConnected" template with an empty subtitle. Everything else follows the
        /// shared Get pattern and returns a Cc-only message.
        /// </summary>
        public static EmailMessage GetMagnetConnectedMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            keyValues.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("MagnetConnected", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Imã magnético conectado",
                Body = GetGenericTemplate(company, "Imã magnético conectado", string.Empty, emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            return emailMessage;
        }
        #endregion

        #region MAGNET DISCONNECTED
        /// <summary>
        /// Uses the "MagnetDisconnected" template. The subject and the title passed to
        /// GetGenericTemplate are separate literals, so a change to one does not change the other.
        /// </summary>
        public static EmailMessage GetMagnetDisconnectedMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            keyValues.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("MagnetDisconnected", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Imã magnético deconectado",
                Body = GetGenericTemplate(company, "Imã magnético desconectado", string.Empty, emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            return emailMessage;
        }
        #endregion

        #region BATTERY DISCONNECTED
        /// <summary>
        /// Queues a battery-disconnected alert for a single To address from plain values instead of
        /// a DeviceEventLog. It uses the same "Battery" template, subject and titles as
        /// GetBatteryMessage, so wording changes should be made in both to keep the two paths
        /// alike.
        /// </summary>
        public static void SendBatteryMessage(Company company, string userId, string to, string deviceName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", deviceName);
            // The given DateTime goes through DateTimeUtil.ToLocal with
            // E_SOUTH_AMERICA_STANDARD_TIME before formatting. The Get methods skip this step
            // because they read LocalCreationTime.
            keyValues.Add("<%time%>", DateTimeUtil.ToLocal(dateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy HH:mm"));
            // The coordinates here are non-nullable doubles, so there is no ?. and the URL always
            // carries both numbers in invariant culture.
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("Battery", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            // Envia o email
            EmailMessage emailMessage = new EmailMessage
            {
                Subject = deviceName + " - Bateria desconectada",
                Body = GetGenericTemplate(company, "Bateria Desconectada", "Favor verificar se alguém desconectou a bateria", emailBodyTemplate, keyValues, true),
                To = to
            };

            // Nothing is sent here. The message is passed to AddToTheQueue with
            // EmailPriority.High, together with the company and userId, and the method returns
            // nothing.
            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }

        /// <summary>
        /// Event-log counterpart of SendBatteryMessage. It returns the message with Cc from the
        /// caller instead of queuing it with a To address.
        /// </summary>
        public static EmailMessage GetBatteryMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            keyValues.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("Battery", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Bateria desconectada",
                Body = GetGenericTemplate(company, "Bateria Desconectada", "Favor verificar se alguém desconectou a bateria", emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            return emailMessage;
        }
        #endregion

        #region BATTERY FUEL CHARGING
        /// <summary>
        /// Queues the fuel-charging alert. Its subject and title say the battery is off, and its
        /// subtitle names fuel charging. It uses a template of its own, "BatteryFuelCharging",
        /// instead of the "Battery" one.
        /// </summary>
        public static void SendBatteryFuelChargingMessage(Company company, string userId, string to, string deviceName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", deviceName);
            keyValues.Add("<%time%>", DateTimeUtil.ToLocal(dateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("BatteryFuelCharging", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            // Envia o email
            EmailMessage emailMessage = new EmailMessage
            {
                Subject = deviceName + " - Bateria Desligada",
                Body = GetGenericTemplate(company, "Bateria Desligada", "Carregamento de combustível", emailBodyTemplate, keyValues, true),
                To = to
            };

            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }

        /// <summary>
        /// Event-log counterpart of SendBatteryFuelChargingMessage, with the same template,
        /// subject, title and subtitle. It returns a Cc-only message.
        /// </summary>
        public static EmailMessage GetBatteryFuelChargingMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            keyValues.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("BatteryFuelCharging", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Bateria Desligada",
                Body = GetGenericTemplate(company, "Bateria Desligada", "Carregamento de combustível", emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            return emailMessage;
        }
        #endregion

        #region LOW BATTERY
        /// <summary>
        /// Unlike the other Send methods, this one takes a list of addresses and sets Cc instead of
        /// To. The queued message therefore has no To value from this method.
        /// </summary>
        public static void SendLowBatteryMessage(Company company, string userId, List<string> cc, string deviceName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", deviceName);
            keyValues.Add("<%time%>", DateTimeUtil.ToLocal(dateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("LowBattery", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            // Envia o email
            EmailMessage emailMessage = new EmailMessage
            {
                Subject = deviceName + " - Bateria baixa",
                Body = GetGenericTemplate(company, "Bateria baixa", "Favor providenciar a troca da bateria", emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            // Queued at high priority like every other Send method here, even though low battery
            // is a warning rather than a disconnection.
            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }

        /// <summary>
        /// Event-log counterpart of SendLowBatteryMessage, with the same "LowBattery" template and
        /// wording. It returns the message for the caller to deliver.
        /// </summary>
        public static EmailMessage GetLowBatteryMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            keyValues.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("LowBattery", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Bateria baixa",
                Body = GetGenericTemplate(company, "Bateria baixa", "Favor providenciar a troca da bateria", emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            return emailMessage;
        }
        #endregion

        #region GPS ANTENNA
        /// <summary>
        /// The method name and the template key are both spelled "GpsAnntena". The key is the
        /// lookup name given to GetEmbeddedFile, so changing that string here alone changes which
        /// template is loaded.
        /// </summary>
        public static void SendGpsAnntenaMessage(Company company, string userId, string to, string deviceName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", deviceName);
            keyValues.Add("<%time%>", DateTimeUtil.ToLocal(dateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("GpsAnntena", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            // Envia o email
            EmailMessage emailMessage = new EmailMessage
            {
                Subject = deviceName + " - Antena gps desconectada",
                Body = GetGenericTemplate(company, "Antena gps desconectada", "Parece que a antena GPS foi desconectada", emailBodyTemplate, keyValues, true),
                To = to
            };

            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }

        /// <summary>
        /// Event-log counterpart of SendGpsAnntenaMessage. It shares the same template, subject and
        /// subtitle but fills Cc instead of To.
        /// </summary>
        public static EmailMessage GetGpsAnntenaMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            keyValues.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("GpsAnntena", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " - Antena gps desconectada",
                Body = GetGenericTemplate(company, "Antena gps desconectada", "Parece que a antena GPS foi desconectada", emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            return emailMessage;
        }
        #endregion

        #region FENCE ALERT
        /// <summary>
        /// Takes the Device object rather than a name, because both NameFormatted and ID_String are
        /// needed. The type parameter picks between the entry and exit variants of the fence alert,
        /// and the message is addressed to one To address plus a Bcc list.
        /// </summary>
        public static void SendFenceAlertMessage(Company company, string userId, string to, List<string> bcc, Device device, string areaName, DateTime dateTime, double latitude, double longitude, int type)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            // Only the fence and area methods add the "<%areaName%>" placeholder, so only their
            // templates can use it.
            keyValues.Add("<%areaName%>", areaName);
            keyValues.Add("<%time%>", DateTimeUtil.ToLocal(dateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            string emailBodyTemplate = String.Empty;
            string deviceMessage = String.Empty;
            // The type value selects both the template and the phrase used in the subject and
            // subtitle. For example, type 1 loads "FenceOutside", and a device named X gets the
            // subject "X saiu da Revenda" with the subtitle "Máquina saiu da Revenda".
            switch (type) {
                case 0:
                    emailBodyTemplate = TemplateManager.GetEmbeddedFile("FenceInside", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");
                    deviceMessage = " entrou na Revenda";
                    break;
                case 1:
                    emailBodyTemplate = TemplateManager.GetEmbeddedFile("FenceOutside", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");
                    deviceMessage = " saiu da Revenda";
                    break;
                default:
                    // Any type other than 0 or 1 ends the method here. Nothing is queued, and the
                    // placeholders and map button already built are thrown away without any error
                    // being raised.
                    return;
            }

            // This is the only message in this file that sets IsFenceAlert and FenceAlertDeviceId.
            // It also carries both To and Bcc, and the title is fixed to the Revenda area type
            // whatever areaName holds.
            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + deviceMessage,
                Body = GetGenericTemplate(company, "Área de controle do tipo: Revenda", "Máquina" + deviceMessage, emailBodyTemplate, keyValues, true),
                To = to,
                Bcc = bcc,
                IsFenceAlert = true,
                FenceAlertDeviceId = device.ID_String
            };

            // Enqueued at high priority like the other Send alerts. This happens only after the
            // switch has chosen a template.
            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }
        #endregion

        #region AREA INSIDE
        /// <summary>
        /// Queues an area-entry alert from plain values. It uses the same "AreaInside" template and
        /// wording as GetAreaInsideMessage, but sets To instead of Cc.
        /// </summary>
        public static void SendAreaInsideMessage(Company company, string userId, string to, string deviceName, string areaName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", deviceName);
            keyValues.Add("<%areaName%>", areaName);
            keyValues.Add("<%time%>", DateTimeUtil.ToLocal(dateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("AreaInside", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            // Envia o email
            EmailMessage emailMessage = new EmailMessage
            {
                Subject = deviceName + " está dentro da área de controle",
                Body = GetGenericTemplate(company, "Área de Controle", "Veículo dentro da área de controle", emailBodyTemplate, keyValues, true),
                To = to
            };

            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }

        /// <summary>
        /// Takes the area name from eventLog.AreaName, where the Send variant receives it as a
        /// parameter. The result is a Cc-only message that is returned, not queued.
        /// </summary>
        public static EmailMessage GetAreaInsideMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", device.NameFormatted);
            keyValues.Add("<%areaName%>", eventLog.AreaName);
            keyValues.Add("<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("AreaInside", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            EmailMessage emailMessage = new EmailMessage
            {
                Subject = device.NameFormatted + " está dentro da área de controle",
                Body = GetGenericTemplate(company, "Área de Controle", "Veículo dentro da área de controle", emailBodyTemplate, keyValues, true),
                Cc = cc
            };

            return emailMessage;
        }
        #endregion

        #region AREA OUTSIDE
        /// <summary>
        /// Queues an area-exit alert using the "AreaOutside" template. It mirrors
        /// SendAreaInsideMessage apart from the template, the subject and the subtitle.
        /// </summary>
        public static void SendAreaOutsideMessage(Company company, string userId, string to, string deviceName, string areaName, DateTime dateTime, double latitude, double longitude)
        {
            IDictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("<%deviceName%>", deviceName);
            keyValues.Add("<%areaName%>", areaName);
            keyValues.Add("<%time%>", DateTimeUtil.ToLocal(dateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy HH:mm"));
            keyValues.Add("<%map%>", Button(company.MainColor, "http://www.google.com/maps/place/" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture), "Visualizar no Google Maps", 13, 8, 20, 10, 0));

            // Conteúdo do corpo do email
            string emailBodyTemplate = TemplateManager.GetEmbeddedFile("AreaOutside", TemplateManager.EnumAssemblyFileType.Txt, "_torveRen.Common.Templates");

            // Envia o email
            EmailMessage emailMessage = new EmailMessage
            {
                Subject = deviceName + " está fora da área de controle",
                Body = GetGenericTemplate(company, "Área de Controle", "Veículo fora da área de controle", emailBodyTemplate, keyValues, true),
                To = to,
            };

            // Like the other Send methods, it ends by enqueuing at high priority. The caller gets
            // no message object back to inspect.
            AddToTheQueue(company, userId, emailMessage, EmailPriority.High);
        }
        #endregion
    }
}
