using _torveRen.Common.Abstractions;
using _torveRen.Common.Data;
using _torveRen.Common.Data.Api;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Network;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace _torveRen.Common.Data.Device
{
    /// <summary>
    /// Gps data.
    /// </summary>
    public class DeviceGpsData : ICloneable, IDevicePosition
    {        
        #region Public properties

        /// <summary>
        /// Id in database data.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Device ID.
        /// </summary>
        public string ID_Device { get; set; }

        /// <summary>
        /// Vehicle plate.
        /// </summary>
        public string Plate { get; set; }

        /// <summary>
        /// Informa se ja foi checado eventos baseados nessa transmissao, para evitar lançar eventos.
        /// </summary>
        public bool DoNeedCheckEvent { get; set; }
        #endregion

        #region Position
        /// <summary>
        /// Position not valid flag.
        /// </summary>
        [JsonIgnore]
        public bool PositionNotValid { get; set; }
        #endregion 

        #region Engine Running
        /// <summary>
        /// Engine Running.
        /// </summary>
        public bool? EngineRunning { get; set; }

        /// <summary>
        /// Valor efetivo de Engine Running.
        /// </summary>
        public bool EngineRunningValue
        {
            get
            {
                // Reads the raw field, not Speed, so a positive speed marks the engine as running
                // even when ignition is off, and this overrides an EngineRunning of false. With no
                // speed, a null EngineRunning counts as false.
                if (speed > 0)
                {
                    return true;
                }

                return EngineRunning.GetValueOrDefault();
            }
        }
        #endregion

        #region Slow Running
        /// <summary>
        /// Slow Running.
        /// </summary>
        public bool? SlowRunning { get; set; }
        #endregion

        #region Memory Index

        /// <summary>
        /// Memory index.
        /// </summary>
        public long MemoryIndex { get; set; }

        #endregion

        #region Celular
        /// <summary>
        /// Cell MCC.
        /// </summary>
        public int? CellMcc { get; set; }

        /// <summary>
        /// Cell MNC.
        /// </summary>
        public int? CellMnc { get; set; }

        /// <summary>
        /// Cell LAC.
        /// </summary>
        public int? CellLac { get; set; }

        /// <summary>
        /// Cell ID.
        /// </summary>
        public int? CellId { get; set; }

        #endregion

        #region Transmission Reason

        /// <summary>
        /// Reason to transmit message.
        /// </summary>
        public long TransmissionReason { get; set; }

        #endregion

        #region Mobile

        /// <summary>
        /// Valida se é veicular ou mobile
        /// </summary>
        public bool IsMobile { get; set; }

        /// <summary>
        /// Valida o estado da bateria do mobile.
        /// </summary>
        [JsonIgnore]
        public string MobileBateryState { get; set; }

        /// <summary>
        /// Determina se a bateria do aparelho esta ok
        /// </summary>
        public bool IsMobileBateryOk
        {
            get
            {
                // A missing battery state counts as good; otherwise only "good" in any letter case
                // does.
                return MobileBateryState == null || MobileBateryState.ToLower() == "good";
            }
        }
        #endregion

        #region Moving/Is Working

        /// <summary>
        /// Moving flag.
        /// </summary>
        public bool IsMoving { get; set; }

        /// <summary>
        /// Is Operating flag.
        /// </summary>
        public bool? IsOperating { get; set; }

        /// <summary>
        /// Is working flag.
        /// </summary>
        public bool? IsWorking { get; }

        #endregion

        #region Coordinates
        /// <summary>
        /// Latitudo.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Longitude.
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Altitude.
        /// </summary>
        public double? Altitude { get; set; }

        /// <summary>
        /// Distance from start message.
        /// </summary>
        public double Distance { get; set; }
        #endregion

        #region RPM
        /// <summary>
        /// RPM.
        /// </summary>
        public int Rpm { get; set; }

        #endregion

        #region Odometer & Hourmeter

        /// <summary>
        /// Odometer.
        /// </summary>
        public double? Odometer { get; set; }

        /// <summary>
        /// Hourmeter.
        /// </summary>
        public long Hourmeter { get; set; }
        #endregion

        #region Event flags

        /// <summary>
        /// Engine overheating flag.
        /// </summary>
        public bool Edn2 { get; set; }

        /// <summary>
        /// Excess Speed flag.
        /// </summary>
        public bool Edn3 { get; set; }

        /// <summary>
        /// Normal Speed Return flag.
        /// </summary>
        public bool Edn4 { get; set; }

        /// <summary>
        /// Speed exceed flag.
        /// </summary>
        public bool SpeedExceed { get; set; }

        public bool NormalSpeedReturn { get; set; }

        /// <summary>
        /// Acceleration exceed flag.
        /// </summary>
        public bool AccelerationExceed { get; set; }

        /// <summary>
        /// Deceleration exceed flag.
        /// </summary>
        public bool DecelerationExceed { get; set; }

        /// <summary>
        /// Define se o device esta online
        /// </summary>
        public bool IsOnline { get; set; }

        /// <summary>
        /// Flag to indicate if position is reconstruction.
        /// </summary>
        public bool? IsReconstruction { get; set; }

        /// <summary>
        /// Flag to indicate if position comes from Lora device.
        /// </summary>
        public bool? IsLoraMessage { get; set; }

        /// <summary>
        /// Flag to indicate if position was recorded outside of the working timetable.
        /// </summary>
        public bool? IsRunningOutsidePeriod { get; set; }

        #endregion
        #region Event IDLING

        /// <summary>
        /// IDLING EVENT.
        /// </summary>
        public bool Idling { get; set; }

        #endregion

        #region Rpm Moving / Rpm Stopped
        /// <summary>
        /// Rpm Moving Exceed.
        /// </summary>
        public bool RpmMovingExceed { get; set; }

        /// <summary>
        /// Rpm Stoped Exceed.
        /// </summary>
        public bool RpmStoppedExceed { get; set; }
        #endregion

        #region Speed Rpm
        public bool SpeedRpmExceed { get; set; }
        #endregion

        #region Curve
        public bool CurveExceed { get; set; }
        #endregion

        #region Event flags
        /// <summary>
        /// Pending maintenance flag
        /// </summary>
        public string MaintenancePendingMessage { get; set; }

        #endregion

        #region Temperaturas
        /// <summary>
        /// Temperatura 1
        /// </summary>
        public double? Temperature1 { get; set; }

        /// <summary>
        /// Temperatura 2
        /// </summary>
        public double? Temperature2 { get; set; }
        #endregion

        #region DateTemperature
        /// <summary>
        /// Data da temperatura.
        /// </summary>
        public System.DateTime? DateTemperature { get; set; }

        /// <summary>
        /// Data da temperatura utilizada para front.
        /// </summary>
        [BsonIgnore]
        public System.DateTime? LocalDateTemperature
        {
            get
            {
                // Both local times are converted with the fixed South America Standard Time zone,
                // not the viewer's zone; DateTemperature and CreationTime are taken as UTC.
                if (DateTemperature != null)
                    return DateTimeUtil.ToLocal(this.DateTemperature.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

                return null;
            }
        }
        #endregion

        #region MapRouteName

        /// <summary>
        /// Nome da rota vinculada no momento do gps
        /// </summary>
        public string MapRouteName { get; set; }
        #endregion

        #region QuanetoMonitoring

        /// <summary>
        /// Informações QuanetoMonitoring
        /// </summary>
        public QuanetoMonitoring QuanetoMonitoring { get; set; }
        #endregion

        #region AreaTypeStatus

        /// <summary>
        /// Informações AreaTypeStatus
        /// </summary>
        public DeviceAreaTypeStatus AreaTypeStatus { get; set; }

        public string AreaTypeStatusName
        {
            get
            {
                return AreaTypeStatus?.NameFormatted;
            }
        }
        #endregion

        #region LiveLeadTime
        public DeviceSummaryLeadTime LiveLeadTime { get; set; }
        #endregion

        #region DeviceName

        [BsonIgnore]
        /// <summary>
        /// Nome do device em que foi identificado o evento
        /// </summary>
        public string DeviceName { get; set; }

        [BsonIgnore]
        /// <summary>
        /// Device operadora de Celular.
        /// </summary>
        public string CellProviceName
        {
            get
            {
                // Both codes are needed for the lookup; either missing gives a fixed message
                // rather than null, so callers always get text.
                if (this.CellMcc == null || this.CellMnc == null)
                {
                    return "Mcc and Mnc not provided.";
                }

                NetworkData networData = CellInfo.Get(this.CellMcc, this.CellMnc);

                // A pair unknown to CellInfo yields a message naming both codes instead of a
                // provider name.
                if (networData == null)
                {
                    return $"Mcc:{this.CellMcc} and Mnc:{this.CellMnc} not found.";
                }

                return $"{networData.NetworkName} ({networData.Country})";
            }
        }

        #endregion

        #region Charging Flag
        /// <summary>
        /// Flag para indicar se o dispositivo elétrico esta recarregando.
        /// </summary>
        public bool IsCharging { get; set; }
        #endregion

        #region Device Power Supply

        /// <summary>
        /// Tensão de Alimentação.
        /// </summary>
        public double PowerSupply { get; set; }

        #endregion

        #region Driver

        /// <summary>
        /// User verified.
        /// </summary>
        [JsonIgnore]
        public bool TrueDriver { get; set; }

        /// <summary>
        /// RFID for driver card.
        /// </summary>
        [JsonIgnore]
        public string IButton { get; set; }

        /// <summary>
        /// Device manufacturer.
        /// </summary>
        [JsonIgnore]
        public EnumManufacturer Manufacturer { get; set; }

        /// <summary>
        /// Determina se tem driver pelo ibutton.
        /// </summary>
        [JsonIgnore]
        public bool HasDriver
        {
            get
            {
                // Driver presence comes from the iButton code after stripping everything but
                // digits and letters; an empty result or one made only of zeros counts as no card.
                string onlyNumberAndLetters = Text.Text.OnlyNumbersAnLetters(this.IButton, string.Empty);

                // The pattern needs at least one zero, so an empty string does not match; the
                // empty case is covered by the IsNullOrEmpty test.
                bool isOnlyZero = Regex.IsMatch(onlyNumberAndLetters, "^0+$");
                if (string.IsNullOrEmpty(onlyNumberAndLetters) || isOnlyZero)
                {
                    // With no usable card, a driver still counts as present when DriverId holds
                    // a non-empty value other than the empty ObjectId text.
                    return !string.IsNullOrEmpty(this.DriverId) && this.DriverId != ObjectId.Empty.ToString();
                }

                return true;
            }
        }

        /// <summary>
        /// Driver Mongo ID.
        /// </summary>
        public string DriverId { get; set; }

        /// <summary>
        /// Driver name.
        /// </summary>
        public string DriverName { get; set; }

        /// <summary>
        /// Driver name simple.
        /// </summary>
        public string DriverSimple { get; set; }
        #endregion

        #region Ignition & Blocker

        /// <summary>
        /// Velocidade.
        /// </summary>
        public double Speed
        {
            get
            {
                // Reported speed is hidden as 0 whenever ignition is not ON, including an unset
                // ignition of 0 when that differs from ON; the raw value stays in the field and
                // setting Ignition later brings it back.
                if (this.ignition != EnumEventType.ON.ToInt())
                {
                    return 0;
                }

                return this.speed;
            }
            set
            {
                this.speed = value;
            }
        }

        private double speed;

        public List<EnumEventLogType> EventsType { get; set; }

        /// <summary>
        /// Event time in UTC time zone.
        /// </summary>
        [JsonIgnore]
        public System.DateTime CreationTime { get; set; }
        
        /// <summary>
        /// Event time in local time zone.
        /// </summary>
        public System.DateTime LocalCreationTime
        {
            get
            {
                return DateTimeUtil.ToLocal(this.CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        /// <summary>
        /// Flag para indicar se deve calcular se o dispositivo perdeu a conexão.
        /// </summary>
        [JsonIgnore]
        public bool CheckDateConection { get; set; }

        /// <summary>
        /// Variável utilizada pelo SwLiveCore para saber se precisa lançar o evento de perca de conexão, sem precisar esperar o evento do SwTelemetry.
        /// </summary>
        public bool ConnectionLostSendLiveAlert { get; set; }

        /// <summary>
        /// Flag to indicate if device lost connection
        /// </summary>
        public bool HasLostConnection
        {
            get
            {
                // The date check runs only when CheckDateConection is set; otherwise the stored
                // flag is returned as is, so a stale report still reads as connected unless a
                // caller set the flag.
                if (this.CheckDateConection)
                {
                    #region Mobile

                    // Vehicle trackers use the ignition state to pick the silence limit: 10
                    // minutes with ignition on, 120 minutes with it off. Example: ignition on and
                    // the report is 11 minutes old gives true; ignition off and 11 minutes gives
                    // false.
                    if (!this.IsMobile)
                    {
                        // CreationTime is compared against UTC now, so it must hold a UTC time; a
                        // local time would shift the gap by the zone offset.
                        System.TimeSpan tsdiff = DateTimeUtil.UtcNow.Subtract(this.CreationTime);

                        //Elec com ignição e perdeu conexão a mais de 10min, não esperou o teste do SwTelemetry.
                        if (Ignition == EnumEventType.ON.ToInt() && tsdiff.TotalMinutes >= 10)
                        {
                            return true;
                        }
                        else if (Ignition == EnumEventType.OFF.ToInt() && tsdiff.TotalMinutes >= 120)
                        {
                            return true;
                        }
                    }

                    #endregion

                    else if (DateTimeUtil.UtcNow.Subtract(this.CreationTime).TotalDays >= 3)
                    {
                        return true;
                    }
                }

                // Falls back to the stored value, so a true set by a caller is never cleared by
                // the date check; the check can only add a loss, not remove one.
                return hasLostConnection;
            }
            set
            {
                this.hasLostConnection = value;
            }
        }

        private bool hasLostConnection;

        /// <summary>
        /// Ignition.
        /// </summary>
        public int Ignition
        {
            get
            {
                return ignition;
            }
            set
            {
                ignition = value;
            }
        }
        private int ignition;

            /// <summary>
            /// Ignition on.
            /// </summary>
        public bool IgnitionOn { 
            get
            {
                // Compares with the same ON value used by the Speed getter and the images, so all
                // of them agree on what ignition on means.
                return Ignition == EnumEventType.ON.ToInt();
            }
        }

        /// <summary>
        /// Ignition image.
        /// </summary>
        public string IgnitionImage
        {
            // The checks run in a fixed priority: phone (blue) first, then lost connection
            // (yellow), then ignition off (red), then green. Moving the lost-connection test below
            // ignition would show a silent vehicle as red or green.
            get
            {
                if (IsMobile)
                    return "/static/images/circle/blue/medium/normal.png";

                if (HasLostConnection)
                    return "/static/images/circle/yellow/medium/normal.png";

                if (Ignition != EnumEventType.ON.ToInt())
                    return "/static/images/circle/red/medium/normal.png";

                return "/static/images/circle/green/medium/normal.png";
            }
        }

        /// <summary>
        /// Imagem pequena
        /// </summary>
        public string ImageSmall
        {
            get
            {
                if (IsMobile)
                    return "/static/images/circle/blue/small/normal.png";

                if (HasLostConnection)
                    return "/static/images/circle/yellow/small/normal.png";

                if (Ignition != EnumEventType.ON.ToInt())
                    return "/static/images/circle/red/small/normal.png";

                return "/static/images/circle/green/small/normal.png";
            }
        }

        /// <summary>
        /// Imagem média
        /// </summary>
        public string ImageMedium
        {
            get
            {
                if (IsMobile)
                    return "/static/images/circle/blue/medium/normal.png";

                if (HasLostConnection)
                    return "/static/images/circle/yellow/medium/normal.png";

                // Only the medium and large markers carry the heading; the empty heading falls
                // back to the "normal" image so the path always names an existing file form.
                var northAngle = string.IsNullOrEmpty(NorthAngle) ? "normal" : NorthAngle;

                if (Ignition != EnumEventType.ON.ToInt())
                    return "/static/images/circle/red/medium/" + northAngle + ".png";

                return "/static/images/circle/green/medium/" + northAngle + ".png";
            }
        }

        /// <summary>
        /// Imagem Grande
        /// </summary>
        public string ImageLarge
        {
            get
            {
                if (IsMobile)
                    return "/static/images/circle/blue/large/normal.png";

                if (HasLostConnection)
                    return "/static/images/circle/yellow/large/normal.png";

                var northAngle = string.IsNullOrEmpty(NorthAngle) ? "normal" : NorthAngle;

                if (Ignition != EnumEventType.ON.ToInt())
                    return "/static/images/circle/red/large/" + northAngle + ".png";
                
                return "/static/images/circle/green/large/" + northAngle + ".png";
            }
        }

        /// <summary>
        /// North angle.
        /// </summary>
        public string NorthAngle
        {
            get
            {
                // An empty raw value gives an empty text, which the image properties turn into
                // "normal"; any other value goes through GetCardinal and is lowercased to match
                // the image file names.
                if (string.IsNullOrEmpty(this.northAngle))
                {
                    return string.Empty;
                }

                return Maps.Point.GetCardinal(this.northAngle).ToString().ToLower();
            }
            set
            {
                this.northAngle = value;
            }
        }

        /// <summary>
        /// North angle valor.
        /// </summary>
        public double NorthAngleValue
        {
            get
            {
                return Maps.Point.GetNorthAngleValue(this.northAngle);
            }
        } 
        private string northAngle;

        /// <summary>
        /// RSSI.
        /// </summary>
        public int? Rssi 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Buzzer.
        /// </summary>
        public int Buzzer { get; set; }

        /// <summary>
        /// Buzzer on.
        /// </summary>
        public bool BuzzerOn
        {
            get
            {
                return this.Buzzer == EnumEventType.ON.ToInt();
            }
        }

        /// <summary>
        /// Blocker.
        /// </summary>
        public int Blocker { get; set; }

        /// <summary>
        /// Blocker on.
        /// </summary>
        public bool BlockerOn
        {
            get
            {
                return this.Blocker == EnumEventType.ON.ToInt();
            }
        }
        #endregion

        #region Observation

        /// <summary>
        /// Observação
        /// </summary>
        public string Observation { get; set; }

        #endregion

        #region Location

        /// <summary>
        /// Informações Location
        /// </summary>
        [JsonIgnore]
        public LocationNew Location { get; set; }

        #endregion

        #region Device Can Bus

        /// <summary>
        /// Informações DeviceCanBus
        /// </summary>
        public DeviceCanBus DeviceCanBus { get; set; }
        #endregion

        #region Device Message Can One

        /// <summary>
        /// Informações DeviceMessageCanOne
        /// </summary>
        public DeviceMessageCanOne DeviceMessageCanBusOne { get; set; }
        #endregion

        #region Device Message Can Two

        /// <summary>
        /// Informações DeviceMessageCanTwo
        /// </summary>
        public DeviceMessageCanTwo DeviceMessageCanBusTwo { get; set; }
        #endregion

        public DeviceBelbeVikStatus DeviceBelbeVikStatus { get; set; }

        #region DeviceLinearInput

        [JsonIgnore]
        public DeviceLinearInput DeviceLinearInput { get; set; }

        #endregion

        #region DeviceComm
        [JsonIgnore]
        public DeviceComm DeviceComm { get; set; }
        #endregion

        #region HasTelemetry

        [BsonIgnore]
        public bool HasTelemetry
        {
            get
            {
                List<EnumBelbeVikEvent> telemetryEvents = new List<EnumBelbeVikEvent>
                {
                    EnumBelbeVikEvent.EVNT_ENGINETEMP_MAX_IN,
                    EnumBelbeVikEvent.EVNT_ENGINETEMP_MAX_OUT,

                    EnumBelbeVikEvent.LOW_BATTERY,
                    EnumBelbeVikEvent.LOW_BATTERY_ENDED,

                    EnumBelbeVikEvent.GPS_SIGNAL_JAMMING,
                    EnumBelbeVikEvent.GPS_SIGNAL_JAMMING_ENDED,

                    EnumBelbeVikEvent.GPS_ANTENNA_CUT_OFF,
                    EnumBelbeVikEvent.GPS_ANTENNA_CUT_OFF_ENDED,

                    EnumBelbeVikEvent.LOW_BATTERY_FOR_KEEP_POWER,
                    EnumBelbeVikEvent.LOW_BATTERY_FOR_KEEP_POWER_ENDED,

                    EnumBelbeVikEvent.GPS_ANTENNA_CUT_OFF_ALERT,
                    EnumBelbeVikEvent.GPS_ANTENNA_CUT_OFF_ALERT_ENDED,

                    EnumBelbeVikEvent.GPS_SIGNAL_JAMMING_ALERT,
                    EnumBelbeVikEvent.GPS_SIGNAL_JAMMING_ALERT_ENDED,

                    EnumBelbeVikEvent.GPS_SATELLITES_NOT_ACQUIRED,
                    EnumBelbeVikEvent.GPS_SATELLITES_NOT_ACQUIRED_ENDED,

                    EnumBelbeVikEvent.GPS_SATELLITES_NOT_ACQUIRED_ALERT,
                    EnumBelbeVikEvent.GPS_SATELLITES_NOT_ACQUIRED_ALERT_ENDED,

                    EnumBelbeVikEvent.LOW_BATTERY_FOR_KEEP_POWER_ALERT,
                    EnumBelbeVikEvent.LOW_BATTERY_FOR_KEEP_POWER_ALERT_ENDED,

                    EnumBelbeVikEvent.ALTERNATOR_CONNECTION_STATUS_CONNECTED,
                    EnumBelbeVikEvent.ALTERNATOR_CONNECTION_STATUS_DISCONNECTED,

                    EnumBelbeVikEvent.EVAP_CANISTER,
                    EnumBelbeVikEvent.EVAP_CANISTER_ENDED,

                    EnumBelbeVikEvent.O2_SENSOR,
                    EnumBelbeVikEvent.O2_SENSOR_ENDED,

                    EnumBelbeVikEvent.THERMOSTAT,
                    EnumBelbeVikEvent.THERMOSTAT_ENDED,

                    EnumBelbeVikEvent.ALTERNATOR,
                    EnumBelbeVikEvent.ALTERNATOR_ENDED,

                    EnumBelbeVikEvent.FUEL_LEVEL_SENSOR,
                    EnumBelbeVikEvent.FUEL_LEVEL_SENSOR_ENDED,

                    EnumBelbeVikEvent.INJECTOR_RAIL,
                    EnumBelbeVikEvent.INJECTOR_RAIL_ENDED,

                    EnumBelbeVikEvent.FUEL_PUMP_RELAY,
                    EnumBelbeVikEvent.FUEL_PUMP_RELAY_ENDED,

                    EnumBelbeVikEvent.OIL_PRESSURE,
                    EnumBelbeVikEvent.OIL_PRESSURE_ENDED,

                    EnumBelbeVikEvent.TRIP_05mi,
                    EnumBelbeVikEvent.TRIP_10mi,
                    EnumBelbeVikEvent.TRIP_50mi,
                    EnumBelbeVikEvent.TRIP_100mi,
                    EnumBelbeVikEvent.TRIP_150mi,
                    EnumBelbeVikEvent.TRIP_200mi,

                    EnumBelbeVikEvent.INTERNAL_TEMPERATURE_LESS_THAN_MINUS_FORTY,
                };

                // A missing DeviceComm or event list counts as having telemetry; otherwise at
                // least one event must be in the list above. The list is rebuilt on every read.
                return
                    this.DeviceComm?.Events == null ||
                    this.DeviceComm.Events.Any(x => telemetryEvents.Any(y => y == x));
            }
        }
        #endregion

        /// <summary>
        /// Ponto de interesse.
        /// </summary>
        public DevicePointOfInterest DevicePointOfInterest { get; set; }

        /// <summary>
        /// Cerca eletrônica.
        /// </summary>
        public DeviceGeoFence DeviceGeoFence { get; set; }

        [JsonIgnore]
        public DeviceMacroInput Macro { get; set; }

        public string MacroFormatted
        {
            get
            {
                if (Macro == null)
                {
                    return string.Empty;
                }

                return $"{Macro.Code} - {Macro.Name}";
            }
        }

        public string PointOfInterest
        {
            get
            {
                // While events for this report are still to be checked, the place text, its timed
                // form and the area type group are all hidden as empty strings.
                if (this.DoNeedCheckEvent)
                {
                    return string.Empty;
                }

                return Presentation.DataDisplayFormat.EncodeLocationContext(this.DevicePointOfInterest, this.DeviceGeoFence, false);
            }
        }

        public string PointOfInterestWithTime
        {
            get
            {
                if (this.DoNeedCheckEvent)
                {
                    return string.Empty;
                }

                return Presentation.DataDisplayFormat.EncodeLocationContext(this.DevicePointOfInterest, this.DeviceGeoFence, true);
            }
        }

        public string PointOfInterestGroup
        {
            get
            {
                if (this.DoNeedCheckEvent)
                {
                    return string.Empty;
                }

                // A point of interest wins over a geofence; an area type equal to the empty
                // ObjectId text counts as none and falls through to the geofence.
                if (this.DevicePointOfInterest != null && !string.IsNullOrEmpty(this.DevicePointOfInterest.AreaTypeId))
                {
                    if (this.DevicePointOfInterest.AreaTypeId != ObjectId.Empty.ToString())
                    {
                        return this.DevicePointOfInterest.AreaTypeId;
                    }
                }

                if (this.DeviceGeoFence != null && !string.IsNullOrEmpty(this.DeviceGeoFence.AreaTypeId))
                {
                    if (this.DeviceGeoFence.AreaTypeId != ObjectId.Empty.ToString())
                    {
                        return this.DeviceGeoFence.AreaTypeId;
                    }
                }

                return string.Empty;
            }
        }

        public string PointOfInterestId
        {
            get
            {
                // Unlike PointOfInterestGroup, this and PointOfInterestTypeId do not read
                // DoNeedCheckEvent and do not skip the empty ObjectId text; either may be null.
                return this.DevicePointOfInterest?.Id ?? this.DeviceGeoFence?.Id;
            }
        }

        public string PointOfInterestTypeId
        {
            get
            {
                return this.DevicePointOfInterest?.AreaTypeId ?? this.DeviceGeoFence?.AreaTypeId;
            }
        }

        /// <summary>
        /// Formatted address.
        /// </summary>
        public string Address
        {
            get
            {
                if (this.PositionNotValid)
                {
                    return string.Empty;
                }

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // A missing Location, or one still marked Submitted, gives the fixed placeholder
                // text instead of an empty string; only an invalid position gives empty.
                if (this.Location == null || this.Location.Submitted)
                {
                    return "Endereço não disponível no momento";
                }

                // Only the first non-empty of City, State2 and State3 is used as the locality,
                // then State, Street and StreetNumber, each followed by a separator.
                if (!string.IsNullOrEmpty(this.Location.City))
                {
                    sb.Append(this.Location.City + " - ");
                }
                else if (!string.IsNullOrEmpty(this.Location.State2))
                {
                    sb.Append(this.Location.State2 + " - ");
                }
                else if (!string.IsNullOrEmpty(this.Location.State3))
                {
                    sb.Append(this.Location.State3 + " - ");
                }

                if (!string.IsNullOrEmpty(this.Location.State))
                {
                    sb.Append(this.Location.State + ", ");
                }

                if (!string.IsNullOrEmpty(this.Location.Street))
                {
                    sb.Append(this.Location.Street + ", ");
                }

                if (!string.IsNullOrEmpty(this.Location.StreetNumber))
                {
                    sb.Append(this.Location.StreetNumber + ", ");
                }

                // Removes the separator left after the last part. Example: City "A" and State "B"
                // only gives "A - B"; with nothing set the result is an empty string.
                return sb.ToString().TrimEnd(',', ' ');
            }
        }

        public string ImgApp
        {
            get 
            {
                // Red is the default, so an ignition other than ON without a lost connection stays
                // red; lost connection wins over ignition on. Unlike the other images, phones get
                // no separate colour here.
                ImgFleetApp imgApp = ImgFleetApp.circleRed;

                if (this.HasLostConnection)
                {
                    imgApp = ImgFleetApp.circleYellow;
                }
                else if (this.IgnitionOn)
                {
                    imgApp = ImgFleetApp.circleGreen;
                }

                return imgApp.ToString();
            }
        }
        #region Methods

        /// <summary>
        /// Clone object.
        /// </summary>
        public object Clone()
        {
            // Shallow copy: reference members such as Location, DeviceComm, EventsType and the
            // driver data stay shared with the copy, so changing them affects both.
            return MemberwiseClone();
        }

        /// <summary>
        /// Sets both coordinates in one call; no range check is done, so any double is stored as
        /// given.
        /// </summary>
        public void UpdateCoordinate(double lat, double lng)
        {
            this.Latitude = lat;
            this.Longitude = lng;
        }

        #endregion

    }
}
