/*
 * Builds the alert emails sent when a tracked vehicle reports a driving or driver-behaviour event,
 * such as harsh acceleration or braking, fatigue, phone or cigarette use, lane and collision
 * warnings, or RPM exceeded inside an area. Each method loads a named embedded text template and
 * fills a dictionary of placeholder tokens from the device, the event log and the company colour.
 * It passes both to GetGenericTemplate with a Portuguese label and description, then wraps the
 * returned body with a subject and the caller's CC list in a new EmailMessage. The methods share
 * no state, so they can be called in any order.
 */
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Setup;

namespace  _torveRen.Data.Framework.Email
{
    public static partial class Sender
    {

        /// <summary>
        /// Builds the harsh-acceleration alert. company, device and eventLog must be non-null,
        /// because their members are read directly with no null checks.
        /// </summary>
        public static EmailMessage GetAccelerationMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // The template is found by its embedded resource name, so the string here must match
            // that resource exactly; each event type passes its own name.
            var file = TemplateManager.GetEmbeddedFile("Acceleration", TemplateManager.EnumAssemblyFileType.Text);
            // Keys keep the <%name%> form so the template text can mark where each value belongs.
            // The time is written day first with a 24-hour clock. Coordinates use the invariant
            // culture so a latitude of -23.5 stays -23.5 rather than -23,5, which would clash with
            // the comma between latitude and longitude. A null coordinate adds nothing and leaves
            // that side of the comma empty.
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0 ) },
            };

            // The short label and the description sentence go to GetGenericTemplate with the
            // template text and the filled dictionary, and the returned string becomes the body
            // unchanged.
            string body = GetGenericTemplate(company, "Aceleração", "Veículo excedeu o limite de aceleração", file, dic);

            // The subject starts with the device's formatted name so the vehicle is identifiable
            // from the inbox, and the caller's cc list is set on the message as given.
            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de aceleração",
                Body = body,
                Cc = cc
            };
        }



        /// <summary>
        /// Builds the alert for RPM exceeded inside an area, the only message here that also fills
        /// driver, current RPM, RPM limit and area name. MaxRpmBySystem must hold a value, since
        /// reading Value on an empty nullable throws InvalidOperationException.
        /// </summary>
        public static EmailMessage GetRpmExceedInsideAreaMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // A null driver name becomes a single space, which the whitespace check below treats
            // the same as a blank name.
            var driverName = eventLog?.DriverName ?? " ";
            // A name that is empty or only whitespace triggers the fallback to the driver code.
            if (string.IsNullOrWhiteSpace(driverName)) {
                // The code is used only when it is non-empty; otherwise the blank name stays and
                // the template shows just spaces.
                if (!string.IsNullOrEmpty(eventLog?.DriverCodeFormatted)) {
                    // For example, a null name with a formatted code of 0042 makes driverName
                    // "0042".
                    driverName = eventLog.DriverCodeFormatted;
                }
            }
            // Uses the RpmExceeded template, which must contain the extra driver, RPM and area
            // tokens filled below.
            var file = TemplateManager.GetEmbeddedFile("RpmExceeded", TemplateManager.EnumAssemblyFileType.Text);
            // The driver value gets a space on each side, so a blank driver leaves three spaces in
            // the text. The RPM figures are inserted through string interpolation, and a null area
            // name becomes an empty string.
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},
                {"<%driverName%>", " " + driverName + " "},
                { "<%currentRpm%>",  $"{eventLog.Rpm}" },
                { "<%maxRpm%>",  $"{eventLog.MaxRpmBySystem.Value}" },
                { "<%areaName%>",  $"{eventLog?.AreaName}" },

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The subject names only the vehicle; the RPM reading and area go into the body title
            // instead.
            string subject = $"RPM máxima de área excedida por veículo {device.NameFormatted}";
            // With Rpm 3200, area Pátio and device Truck 7, the title reads "RPM excedida em
            // 3200Rpm na área Pátio por veículo Truck 7". A null area name leaves an empty gap
            // between "área" and "por".
            string body = GetGenericTemplate(company, $"RPM excedida em {eventLog.Rpm}Rpm na área {eventLog.AreaName} por veículo {device.NameFormatted}", "RPM foi excedida dentro de área", file, dic);

            // Same message shape as the other alerts, so callers handle all of them alike.
            return new EmailMessage()
            {
                Subject = subject,
                Body = body,
                Cc = cc
            };
        }




        /// <summary>
        /// Builds the light-fatigue alert. Like most messages here, it fills only the device name,
        /// event time and map button.
        /// </summary>
        public static EmailMessage GetFatigueMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // Light fatigue has its own LightFatigue template, separate from the deep-fatigue one
            // below.
            var file = TemplateManager.GetEmbeddedFile("LightFatigue", TemplateManager.EnumAssemblyFileType.Text);
            // Same three placeholders as the acceleration message; only the template, label,
            // description and subject differ.
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},
                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The label is the generic "Fadiga", and the description and subject state that the
            // fatigue is light.
            string body = GetGenericTemplate(company, "Fadiga", "Motorista apresentou sinais de fadiga leve", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de fadiga leve",
                Body = body,
                Cc = cc
            };
        }



        /// <summary>
        /// Builds the deep-fatigue alert, the heavier counterpart of the light-fatigue message,
        /// with its own template and subject.
        /// </summary>
        public static EmailMessage GetDeepFatigueMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var file = TemplateManager.GetEmbeddedFile("DeepFatigue", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},
                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // "Fadiga pesada" in the label separates this body from the light-fatigue one, whose
            // label is plain "Fadiga".
            string body = GetGenericTemplate(company, "Fadiga pesada", "Motorista apresentou sinais de fadiga pesada", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de fadiga pesada",
                Body = body,
                Cc = cc
            };
        }



        /// <summary>
        /// Builds the alert for cigarette use while driving, using only the device name, event time
        /// and map button.
        /// </summary>
        public static EmailMessage GetCigarreteMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {

            // The template name is spelled Cigarrete, and it has to keep matching the embedded
            // resource name or the lookup will not find it.
            var file = TemplateManager.GetEmbeddedFile("Cigarrete", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The label is "Cigarro", and the description says the driver smoked while driving.
            string body = GetGenericTemplate(company, "Cigarro", "Motorista usou cigarro enquanto estava em condução", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de uso de cigarro",
                Body = body,
                Cc = cc
            };
        }



        /// <summary>
        /// Builds the alert for mobile phone use while driving, with the same three placeholders as
        /// the other camera events.
        /// </summary>
        public static EmailMessage GetCellphoneMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var file = TemplateManager.GetEmbeddedFile("Cellphone", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The label is "Celular", and the description says the driver used the phone while
            // driving.
            string body = GetGenericTemplate(company, "Celular", "Motorista usou o celular enquanto estava em condução", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de uso de celular",
                Body = body,
                Cc = cc
            };
        }



        /// <summary>
        /// Builds the alert for a driver the camera did not recognise. The wording speaks of an
        /// unrecognised driver, while the template is named FaceDeviation.
        /// </summary>
        public static EmailMessage GetFaceDeviationMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var file = TemplateManager.GetEmbeddedFile("FaceDeviation", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // Label, description and subject all say the driver was not recognised, so editing
            // this text leaves the template name untouched.
            string body = GetGenericTemplate(company, "Motorista não reconhecido", "Motorista não foi reconhecido pela câmera", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de motorista não reconhecido",
                Body = body,
                Cc = cc
            };
        }



        /// <summary>
        /// Builds the forward-collision alert from the ForwardCollision template, with the same
        /// placeholders as the other event messages.
        /// </summary>
        public static EmailMessage GetForwardCollisionMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {

            var file = TemplateManager.GetEmbeddedFile("ForwardCollision", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The label "Colisão frontal" also appears, lower-cased, at the end of the subject.
            string body = GetGenericTemplate(company, "Colisão frontal", "Veículo colidiu frontalmente", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de colisão frontal",
                Body = body,
                Cc = cc
            };
        }



        /// <summary>
        /// Builds the alert for frequent lane changes. It differs from the lane-departure message
        /// only in template and wording.
        /// </summary>
        public static EmailMessage GetFrequentLaneChangeMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
          
            var file = TemplateManager.GetEmbeddedFile("FrequentLaneChange", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The description says the vehicle changed lanes frequently, and the subject repeats
            // the label.
            string body = GetGenericTemplate(company, "Mudança frequente de pista", "Veículo mudou de pista frequentemente", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de mudança frequente de pista",
                Body = body,
                Cc = cc
            };
        }




        /// <summary>
        /// Builds the lane-departure alert from the LaneDeparture template.
        /// </summary>
        public static EmailMessage GetLaneDepartureMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var file = TemplateManager.GetEmbeddedFile("LaneDeparture", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The label "Saída de pista" and its description report that the vehicle left its
            // lane.
            string body = GetGenericTemplate(company, "Saída de pista", "Veículo saiu da pista", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de saída de pista",
                Body = body,
                Cc = cc
            };
        }




        /// <summary>
        /// Builds the alert for a driver not looking ahead. The template keeps the
        /// NotLookingForward name, while the email text calls the event distraction.
        /// </summary>
        public static EmailMessage GetNotLookingForwardMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var file = TemplateManager.GetEmbeddedFile("NotLookingForward", TemplateManager.EnumAssemblyFileType.Text);

            // Same placeholder set as the other camera events, so the template may use only
            // deviceName, time and map.
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The label "Distração" and the subject describe the event as distraction, not as
            // looking away.
            string body = GetGenericTemplate(company, "Distração", "Motorista se distraiu enquanto estava em condução", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de distração",
                Body = body,
                Cc = cc
            };
        }




        /// <summary>
        /// Builds the alert for following the vehicle ahead too closely, from the VehicleTooClose
        /// template.
        /// </summary>
        public static EmailMessage GetVehicleTooCloseMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var file = TemplateManager.GetEmbeddedFile("VehicleTooClose", TemplateManager.EnumAssemblyFileType.Text);
          
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The description says the vehicle got too close to the vehicle in front.
            string body = GetGenericTemplate(company, "Veículo muito próximo", "Veículo ficou muito próximo do veículo da frente", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de veículo muito próximo",
                Body = body,
                Cc = cc
            };
        }




        /// <summary>
        /// Builds the pedestrian-collision alert from the PedestrianCollision template.
        /// </summary>
        public static EmailMessage GetPedestrianCollisionMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var file = TemplateManager.GetEmbeddedFile("PedestrianCollision", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},

                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The label "Colisão com pedestre" and its description report a collision with a
            // pedestrian.
            string body = GetGenericTemplate(company, "Colisão com pedestre", "Veículo colidiu com pedestre", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de colisão com pedestre",
                Body = body,
                Cc = cc
            };
        }




        /// <summary>
        /// Builds the harsh-braking alert from the Deceleration template.
        /// </summary>
        public static EmailMessage GetDecelerationMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            var file = TemplateManager.GetEmbeddedFile("Deceleration", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},
                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // The label "Freada brusca" is shared with the critical-braking message below; only
            // the description names the harsh-braking limit.
            string body = GetGenericTemplate(company, "Freada brusca", "Veículo excedeu o limite de freada brusca", file, dic);

            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de freada brusca",
                Body = body,
                Cc = cc
            };
        }


        /// <summary>
        /// Builds the critical-braking alert. It differs from the harsh-braking message only in the
        /// description sentence and the subject.
        /// </summary>
        public static EmailMessage GetDecelerationCriticMessage(Company company, User user, Device device, DeviceEventLog eventLog, List<string> cc)
        {
            // Reuses the Deceleration template, so any edit to that embedded file changes both
            // braking emails.
            var file = TemplateManager.GetEmbeddedFile("Deceleration", TemplateManager.EnumAssemblyFileType.Text);
            var dic = new Dictionary<string, string>
            {
                {"<%deviceName%>", device.NameFormatted},
                {"<%time%>", eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss")},
                { "<%map%>",  Button(company.MainColor,"http://www.google.com/maps/place/" + eventLog.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + eventLog.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture),"Visualizar no Google Maps",13 ,8,20,10,0) },
            };

            // Keeps the "Freada brusca" label; only the description says the critical braking
            // limit was exceeded.
            string body = GetGenericTemplate(company, "Freada brusca", "Veículo excedeu o limite de freada crítica", file, dic);

            // The subject says "freada crítica", which is how a reader tells this email from the
            // harsh-braking one.
            return new EmailMessage()
            {
                Subject = device.NameFormatted + " gerou um evento de freada crítica",
                Body = body,
                Cc = cc
            };
        }

    }
}
