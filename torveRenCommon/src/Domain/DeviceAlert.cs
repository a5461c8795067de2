/*
 * Describes a stored alert rule: the owner, the devices it watches, who is notified, weekly time
 * windows and the event types that trigger it. It also has read-only properties that the storage
 * mapping skips and that only format data for display. SelectedAlerts turns Events into a
 * comma-separated list of labels, SelectedDaysHtml and RecipientsString render Periods and
 * Recipients, NumberOfDevices counts Devices, and LocalCreationTime converts the UTC creation
 * time. Period holds one day's window in whole hours; InvertHour swaps start and end for display
 * and turns the duration into its complement within 24 hours. Recipient pairs a recipient kind
 * with the text shown for it.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using AlertDevices = _torveRen.Resources.Tracking.Alerts.Devices;

namespace _torveRen.Common.Domain
{
    public class DeviceAlert
    {
        [BsonId, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }
        /// <summary>
        /// UserIdAsStr exposes this id as text for display.
        /// </summary>
        [BsonRequired, JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        /// <summary>
        /// Left out of the stored document when null, unlike the required fields around it.
        /// </summary>
        [BsonIgnoreIfNull]
        public string Description { get; set; }
        /// <summary>
        /// NumberOfDevices reads Count directly, so a null list makes that property throw.
        /// </summary>
        [BsonRequired]
        public List<string> Devices { get; set; }
        /// <summary>
        /// RecipientsString joins only the Value of each entry, and a null list makes it throw.
        /// </summary>
        [BsonRequired]
        public List<Recipient> Recipients { get; set; }
        /// <summary>
        /// SelectedDaysHtml walks this list without a null check, so it must be set before that
        /// property is read.
        /// </summary>
        [BsonRequired]
        public List<Period> Periods { get; set; }
        /// <summary>
        /// Each event type is stored by its integer value. When the list is null the field is
        /// omitted and SelectedAlerts returns an empty string.
        /// </summary>
        [BsonIgnoreIfNull, BsonRepresentation(BsonType.Int32)]
        public List<EnumEventLogType> Events { get; set; }
        [BsonRequired]
        public bool Enabled { get; set; }
        /// <summary>
        /// Read back with UTC kind so LocalCreationTime can convert it to the local zone.
        /// </summary>
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        #region Obsolete alert properties
        /// <summary>
        /// Per-alert flags kept on stored documents. No member in this file reads them;
        /// SelectedAlerts derives the chosen alerts from Events instead.
        /// </summary>
        [BsonIgnoreIfNull, Obsolete]
        public bool Panic { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool Jammer { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool GpsAnntena { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool GeoFence { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool PointOfInterest { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool MaxTimeInsidePointOfInterest { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool Edn2 { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool Edn3 { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool Edn4 { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool MaxIdlingTime { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool Speed { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool RpmMoving { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool RpmStopped { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool SpeedRpm { get; set; }
        [BsonRequired, Obsolete]
        public bool Movement { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool ControlArea { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool MaxTimeInsideArea { get; set; }
        [BsonRequired, Obsolete]
        public bool Battery { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool PeriodOfMovement { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool Acceleration { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool Deceleration { get; set; }
        [BsonIgnoreIfNull, Obsolete]
        public bool Temperature { get; set; }
        #endregion

        /// <summary>
        /// ObjectId.ToString gives the 24-character hexadecimal form of the owner id.
        /// </summary>
        [BsonIgnore]
        public string UserIdAsStr { get { return UserId.ToString(); } }

        /// <summary>
        /// Collects one label per selected event type into a set, so a type listed twice in Events,
        /// or several types sharing a label, still produce that label once. The labels are then
        /// joined with ", ". Each check is a Contains scan over Events, so the order of Events does
        /// not affect which labels appear.
        /// </summary>
        [BsonIgnore]
        public string SelectedAlerts
        {
            get
            {
                HashSet<string> alerts = new HashSet<string>();
                // A null list ends here with an empty string. An empty list fails every check and
                // also yields an empty string from the join.
                if (Events == null) return string.Empty;
                if (this.Events.Contains(EnumEventLogType.MOVEMENT))
                    alerts.Add(AlertDevices.Movement);
                if (this.Events.Contains(EnumEventLogType.JAMMER))
                    alerts.Add(AlertDevices.Jammer);
                if (this.Events.Contains(EnumEventLogType.BATTERY_DISCONNECTED))
                    alerts.Add(AlertDevices.Battery);
                if (this.Events.Contains(EnumEventLogType.LOW_BATTERY))
                    alerts.Add(AlertDevices.LowBattery);
                if (this.Events.Contains(EnumEventLogType.SHUTDOWN))
                    alerts.Add(AlertDevices.Shutdown);
                if (this.Events.Contains(EnumEventLogType.MAGNET_CONNECTED))
                    alerts.Add(AlertDevices.MagnetConnected);
                if (this.Events.Contains(EnumEventLogType.MAGNET_DISCONNECTED))
                    alerts.Add(AlertDevices.MagnetDisconnected);
                if (this.Events.Contains(EnumEventLogType.AREA_IN))
                    alerts.Add(AlertDevices.AreaIn);
                if (this.Events.Contains(EnumEventLogType.AREA_OUT))
                    alerts.Add(AlertDevices.AreaOut);
                // The area time-limit event reuses the point-of-interest time-limit label.
                if (this.Events.Contains(EnumEventLogType.MAX_TIME_INSIDE_AREA_EXCEED))
                    alerts.Add(AlertDevices.MaxTimeInsidePointOfInterest);
                if (this.Events.Contains(EnumEventLogType.IDLING_TIME))
                    alerts.Add(AlertDevices.MaxIdlingTime);
                if (this.Events.Contains(EnumEventLogType.SPEED_EXCEED))
                    alerts.Add(AlertDevices.SpeedExceed);
                // From here on several labels are fixed literals instead of resource lookups, so
                // they stay the same whatever culture the resource class resolves.
                if (this.Events.Contains(EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED))
                    alerts.Add("Tempo máximo em direção excedido");
                if (this.Events.Contains(EnumEventLogType.ROUTE_IN))
                    alerts.Add(AlertDevices.RouteIn);
                if (this.Events.Contains(EnumEventLogType.ROUTE_OUT))
                    alerts.Add(AlertDevices.RouteOut);
                if (this.Events.Contains(EnumEventLogType.SPEED_RPM_EXCEED))
                    alerts.Add(AlertDevices.SpeedRpmExceed);
                if (this.Events.Contains(EnumEventLogType.RPM_MOVING_EXCEED))
                    alerts.Add(AlertDevices.RpmMoving);
                if (this.Events.Contains(EnumEventLogType.RPM_STOPPED_EXCEED))
                    alerts.Add(AlertDevices.RpmStopped);
                if (this.Events.Contains(EnumEventLogType.MOVING_OUTSIDE_ALLOWED_PERIOD))
                    alerts.Add(AlertDevices.PeriodOfMovement);
                if (this.Events.Contains(EnumEventLogType.INPUT))
                    alerts.Add(AlertDevices.Input);
                if (this.Events.Contains(EnumEventLogType.ACCELERATION_EXCEED))
                    alerts.Add(AlertDevices.Acceleration);
                if (this.Events.Contains(EnumEventLogType.DECELERATION_EXCEED))
                    alerts.Add(AlertDevices.Deceleration);
                // Any of the three temperature events adds the same single temperature label. With
                // both MAX_TEMPERATURE_EXCEED and MIN_TEMPERATURE_EXCEED selected, the output
                // still shows it once.
                if (this.Events.Contains(EnumEventLogType.TEMPERATURE_NORMALIZED) ||
                    this.Events.Contains(EnumEventLogType.MAX_TEMPERATURE_EXCEED) ||
                    this.Events.Contains(EnumEventLogType.MIN_TEMPERATURE_EXCEED))
                    alerts.Add(AlertDevices.Temperature);
                if (this.Events.Contains(EnumEventLogType.ENG_UP_TIME))
                    alerts.Add(AlertDevices.EngUpTime);
                if (this.Events.Contains(EnumEventLogType.RPM_NORMAL))
                    alerts.Add(AlertDevices.RpmNormal);
                if (this.Events.Contains(EnumEventLogType.ENG_MAX_TEMPERATURE_EXCEED))
                    alerts.Add(AlertDevices.EngMaxTemperatureExceed);
                if (this.Events.Contains(EnumEventLogType.ENG_MAX_TEMPERATURE_NORMAL))
                    alerts.Add(AlertDevices.EngMaxTemperatureNormal);
                if (this.Events.Contains(EnumEventLogType.CAN_FAIL_ALERT))
                    alerts.Add(AlertDevices.CanAlert);
                if (this.Events.Contains(EnumEventLogType.GEOFENCE_DISTRIBUTION_AREA))
                    alerts.Add(AlertDevices.GeoFenceDistributionArea);
                if (this.Events.Contains(EnumEventLogType.NO_SEAT_BELT))
                    alerts.Add("Dirigindo sem o cinto de segurança");
                if (this.Events.Contains(EnumEventLogType.PANIC))
                    alerts.Add("Botão de pânico acionado");
                if (this.Events.Contains(EnumEventLogType.IGNITION_ON))
                    alerts.Add("Veículo em movimento (Ignição ligada)");
                if (this.Events.Contains(EnumEventLogType.OFF_DURING_WORKING_PERIOD))
                    alerts.Add("Desligado dentro do período de trabalho");
                if (this.Events.Contains(EnumEventLogType.FUEL_LEVEL_DROP))
                    alerts.Add("Nível do tanque baixo");
                if (this.Events.Contains(EnumEventLogType.DRIVERS_LICENSE_EXPIRED))
                    alerts.Add("CNH vencida");
                if (this.Events.Contains(EnumEventLogType.ROAD_SPEED_EXCEED))
                    alerts.Add("Velocidade da via excedida");
                if (this.Events.Contains(EnumEventLogType.CRITIC_ACCELERATION_EXCEED))
                    alerts.Add("Aceleração critica");
                if (this.Events.Contains(EnumEventLogType.CRITIC_CURVE_EXCEED))
                    alerts.Add("Curva critica");
                if (this.Events.Contains(EnumEventLogType.CRITIC_DECELERATION_EXCEED))
                    alerts.Add("Freada critica");
                if (this.Events.Contains(EnumEventLogType.BATTERY_INTERNAL_LOW))
                    alerts.Add("Bateria interna baixa");
                if (this.Events.Contains(EnumEventLogType.AREA_OUTSIDE_ALLOWED_PERIOD))
                    alerts.Add("Fora da Área após o fim da jornada de trabalho");

                #region CHECK IN ALERTS
                // Events grouped under the check-in region; like most checks below, their labels
                // are literals.
                if (this.Events.Contains(EnumEventLogType.SOMNOLENCE_LIGHT))
                    alerts.Add("Fadiga leve");
                if (this.Events.Contains(EnumEventLogType.NOT_LOOKING_FORWARD))
                    alerts.Add("Distração");
                if (this.Events.Contains(EnumEventLogType.SOMNOLENCE_DEEP))
                    alerts.Add("Fadiga pesada");
                if (this.Events.Contains(EnumEventLogType.FACE_DEVIATION))
                    alerts.Add("Falha de reconhecimento");
                if (this.Events.Contains(EnumEventLogType.CIGARETTE))
                    alerts.Add("Uso de cigarro");
                if (this.Events.Contains(EnumEventLogType.CELLPHONE))
                    alerts.Add("Uso de celular");
                if (this.Events.Contains(EnumEventLogType.FORWARD_COLLISION))
                    alerts.Add("Colisão frontal");
                if (this.Events.Contains(EnumEventLogType.VEHICLE_TOO_CLOSE))
                    alerts.Add("Veículo da frente muito próximo");
                if (this.Events.Contains(EnumEventLogType.FREQUENT_LANE_CHANGE))
                    alerts.Add("Troca de pista frequente");
                if (this.Events.Contains(EnumEventLogType.PEDESTRIAN_COLLISION))
                    alerts.Add("Colisão com pedestre");
                if (this.Events.Contains(EnumEventLogType.LANE_DEPARTURE))
                    alerts.Add("Saiu da pista");
                #endregion
                if (this.Events.Contains(EnumEventLogType.PTO_SENSOR_TRIGGERED))
                    alerts.Add("Tomada de força acionada");
                if (this.Events.Contains(EnumEventLogType.DOOR_SENSOR_TRIGGERED))
                    alerts.Add("Trava de baú acionada");
                if (this.Events.Contains(EnumEventLogType.DOCUMENT_NEARING_DUE_DATE))
                    alerts.Add("Documento próximo de vencimento");

                #region CARSHARING - COMPARTILHAMENTO DE CARRO
                if (this.Events.Contains(EnumEventLogType.CARSHARING_DRIVER_RESERVED))
                    alerts.Add("Reserva de veículo por motorista");
                if (this.Events.Contains(EnumEventLogType.CARSHARING_PASSENGER_RESERVED))
                    alerts.Add("Reserva de carona de veículo por passageiro");
                #endregion

                #region DELIVERY
                if(this.Events.Contains(EnumEventLogType.LEADTIME_OUT_OF_ORDER))
                    alerts.Add("Entregas realizadas fora de ordem");
                #endregion
                // For Events containing JAMMER and SPEED_EXCEED, the result is the Jammer and
                // SpeedExceed resource texts separated by ", ".
                return string.Join(", ", alerts);
            }
        }

        /// <summary>
        /// Renders each period, in list order, as the bold day name followed by its hours and
        /// enabled state, and joins the periods with ", ". Day names here come from the alert
        /// resources, while Period.DayName uses the generic site resources.
        /// </summary>
        [BsonIgnore]
        public string SelectedDaysHtml
        {
            get
            {
                List<string> days = new List<string>();
                foreach (var p in Periods)
                {
                    string day;
                    switch (p.DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            day = AlertDevices.Sunday;
                            break;
                        case DayOfWeek.Monday:
                            day = AlertDevices.Monday;
                            break;
                        case DayOfWeek.Tuesday:
                            day = AlertDevices.Tuesday;
                            break;
                        case DayOfWeek.Wednesday:
                            day = AlertDevices.Wednesday;
                            break;
                        case DayOfWeek.Thursday:
                            day = AlertDevices.Thursday;
                            break;
                        case DayOfWeek.Friday:
                            day = AlertDevices.Friday;
                            break;
                        case DayOfWeek.Saturday:
                            day = AlertDevices.Saturday;
                            break;
                        // Reached only for a DayOfWeek value cast from an integer outside 0 to 6;
                        // the whole property then throws.
                        default:
                            throw new Exception("Day of week not found: " + p.DayOfWeek);
                    }

                    // Uses the visualization hours, so inverted periods show End first. A Monday
                    // period with Start 8, End 18 and InvertHour true renders as "<b>Monday</b>:
                    // 18-8(Enabled)", with the resource texts in place of the words.
                    days.Add($"<b>{day}</b>: {p.StartForVisualizationOnly}-{p.EndForVisualizationOnly}({(p.Enabled ? AlertDevices.Enabled : AlertDevices.Disabled)})");
                }
                return string.Join(", ", days);
            }
        }

        [BsonIgnore]
        public string RecipientsString
        {
            get
            {
                // A null Value inside the list becomes an empty item in the joined text, and the
                // recipient Type is not shown.
                return string.Join(", ", Recipients.Select(x => x.Value));
            }
        }

        [BsonIgnore]
        public int NumberOfDevices { get { return Devices.Count; } }

        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            // Converts with a fixed zone value rather than a per-user setting, so every caller
            // gets the same local time.
            get { return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }
    }

    /// <summary>
    /// One notification target: Type is stored as its integer value, and Value is the text
    /// RecipientsString displays.
    /// </summary>
    public class Recipient
    {
        [BsonRepresentation(BsonType.Int32)]
        public EnumRecipient Type { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// One weekday window of an alert. Start and End are whole hours; StartMinutes and EndMinutes
    /// are also stored, but no member of this class reads them.
    /// </summary>
    public class Period
    {
        public DayOfWeek DayOfWeek { get; set; }
        [BsonIgnore]
        public string DayName
        {
            // Returns the day label from the generic site resources. The default branch is reached
            // only for an out-of-range cast value and throws.
            get
            {
                string day;
                switch (DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        day = Resources.Generic.Site.Monday;
                        break;
                    case DayOfWeek.Tuesday:
                        day = Resources.Generic.Site.Tuesday;
                        break;
                    case DayOfWeek.Wednesday:
                        day = Resources.Generic.Site.Wednesday;
                        break;
                    case DayOfWeek.Thursday:
                        day = Resources.Generic.Site.Thursday;
                        break;
                    case DayOfWeek.Friday:
                        day = Resources.Generic.Site.Friday;
                        break;
                    case DayOfWeek.Saturday:
                        day = Resources.Generic.Site.Saturday;
                        break;
                    case DayOfWeek.Sunday:
                        day = Resources.Generic.Site.Sunday;
                        break;
                    default:
                        throw new Exception("Day of the week not found: " + DayOfWeek);
                }
                return day;
            }
        }
        public bool Enabled { get; set; }
        /// <summary>
        /// Hour of the window start. Description appends ":00" to it, and PeriodOfMovimentInHours
        /// treats Start 0 together with End 0 as the whole day.
        /// </summary>
        public int Start { get; set; }
        public int End { get; set; }

        /// <summary>
        /// Valor em minutos de início de período.
        /// </summary>
        public int StartMinutes { get; set; }

        /// <summary>
        /// Valor em minutos do horário de fim do período.
        /// </summary>
        public int EndMinutes { get; set; }
        /// <summary>
        /// Shows End as the start when InvertHour is true; null and false both return Start.
        /// </summary>
        [BsonIgnore]
        public int StartForVisualizationOnly
        {
            get
            {
                if (InvertHour.HasValue)
                {
                    if (InvertHour.Value)
                        return End;
                }
                return Start;
            }
        }
        [BsonIgnore]
        public int PeriodOfMovimentInHours
        {
            // Length of the window in hours. Start 0 with End 0 gives 24 before InvertHour is
            // looked at, so an inverted 0-0 period is also 24. Otherwise Start 8, End 18 gives 10,
            // and with InvertHour true it gives 24 - 10 = 14, the hours outside 8 to 18. No wrap
            // is applied in the plain case, so Start 22, End 6 without inversion gives -16.
            get
            {
                if (Start == 0 && End == 0)
                {
                    return 24;
                }
                else
                {
                    if(InvertHour ?? false)
                    {
                        return 24 - (End - Start);
                    }
                    else
                    {
                        return End - Start;
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of StartForVisualizationOnly: returns Start when InvertHour is true, otherwise
        /// End.
        /// </summary>
        [BsonIgnore]
        public int EndForVisualizationOnly
        {
            get
            {
                if (InvertHour.HasValue)
                {
                    if (InvertHour.Value)
                        return Start;
                }
                return End;
            }
        }
        /// <summary>
        /// Nullable, so documents without the field read as null; every reader here treats null the
        /// same as false.
        /// </summary>
        public bool? InvertHour { get; set; }

        /// <summary>
        /// Disabled periods show only the day and "(Desabilitado)". Enabled ones show the
        /// visualization hours: Start 8, End 18 gives "&lt;day&gt; (8:00 às 18:00)", or "18:00 às
        /// 8:00" when inverted.
        /// </summary>
        public string Description
        {
            get
            {
                if (!Enabled)
                    return $"{DayName} (Desabilitado)";
                return $"{DayName} ({StartForVisualizationOnly}:00 às {EndForVisualizationOnly}:00)";
            }
        }
    }
}
