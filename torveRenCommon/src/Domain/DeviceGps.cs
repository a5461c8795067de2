using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using MongoDB.Bson.Serialization.IdGenerators;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Utilities;
using System.Linq;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Data.Api;
using _torveRen.Common.Network;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// One stored tracker position; most members are skipped when null so sparse positions stay
    /// small in the collection.
    /// </summary>
    public class DeviceGps
    {
        /// <summary>
        /// Position id
        /// </summary>
        [BsonId]
        public ObjectId ID { get; set; }

        /// <summary>
        /// Read-only and derived from ID; BsonIgnoreIfNull does not stop a get-only property from
        /// being written, so the string copy may be stored alongside ID.
        /// </summary>
        [BsonIgnoreIfNull]
        public string ID_String
        {
            get { return ID.ToString(); }
        }

        /// <summary>
        /// ObjectId is a value type, so BsonIgnoreIfNull never omits it; an unset device is stored
        /// as ObjectId.Empty.
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId ID_Device { get; set; }

        /// <summary>
        /// A non-nullable bool is never null, so false is always written; the same holds for the
        /// other plain bool and number fields marked this way.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("We need to know when a data comes from device or its get on cache")]
        public bool TrueDriver { get; set; }

        /// <summary>
        /// An unset driver stays ObjectId.Empty, which HasDriver treats as no driver.
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId DriverId { get; set; }

        [BsonIgnoreIfNull]
        public string Ibutton { get; set; }

        /// <summary>
        /// Se for preciso reconstruir a posição
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsReconstruction { get; set; }


        /// <summary>
        /// Marked obsolete; EventType and EventsType hold the event data of a position.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete]
        public bool? IsEventOnly { get; set; }
        /// <summary>
        /// Is from LORA DEVICE
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsLoraMessage { get; set; }

        /// <summary>
        /// Quando é um device celular, ao invés de obter estes dados vindo de comandos CAN ou GPS,
        /// obtemos este dados indo diretamente no dispostivo Android
        /// </summary>
        [BsonIgnoreIfNull]
        public bool IsMobile { get; set; }

        /// <summary>
        /// Informacao do dispositivo se está carregando a bateria, ou se está descarregando
        /// usado para device mobile
        /// </summary>
        [BsonIgnoreIfNull]
        public string MobileBatteryState { get; set; }

        /// <summary>
        /// Unique id for every position
        /// Can be used to avoid duplicate records
        ///
        /// </summary>
        [BsonIgnoreIfNull]
        public long? MemoryIndex { get; set; }

        /// <summary>
        /// Mobile Country Code.
        /// Mobile network code bound to a country
        /// </summary>
        [BsonIgnoreIfNull]
        public int? CellMcc { get; set; }

        /// <summary>
        /// Mobile network Code
        /// </summary>
        [BsonIgnoreIfNull]
        public int? CellMnc { get; set; }
        /// <summary>
        /// Local area code - broadcasted by cell tower
        /// Identifies a network of cell towers (cluster of cells)
        /// </summary>
        [BsonIgnoreIfNull]
        public int? CellLac { get; set; }
        /// <summary>
        /// Cell ID - broadcasted by cell tower
        /// </summary>
        [BsonIgnoreIfNull]
        public int? CellId { get; set; }



        /// <summary>
        /// Running AND Speed == 0
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? Idling { get; set; }

        /// <summary>
        /// If the device is running out of period
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsRunningOutsidePeriod { get; set; }

        /// <summary>
        /// Needs both MCC and MNC; with either missing it returns a fixed message instead of
        /// calling CellInfo.
        /// </summary>
        [BsonIgnore]
        public string CellProviceName
        {
            get
            {
                if (this.CellMcc.HasValue && this.CellMnc.HasValue)
                {
                    // A pair absent from CellInfo yields null, which is reported as "not found"
                    // rather than thrown.
                    NetworkData data = CellInfo.Get(this.CellMcc, this.CellMnc);
                    if (data != null)
                        return $"{data.NetworkName} ({data.Country})";
                    else
                        return $"Mcc:{CellMcc} and Mnc:{CellMnc} not found.";
                }
                return "Mcc and Mnc not provided.";
            }
        }
        #region Controle da posição que é mostrada no web mapping.
        /// <summary>
        /// Backing field for Speed; it keeps the exact value while the getter rounds.
        /// </summary>
        private double speed;

        #endregion


        /// <summary>
        /// Has driver
        /// </summary>
        /// <value></value>
        [BsonIgnore]
        public bool HasDriver
        {
            // Prefers Ibutton and falls back to DeviceComm.IButton; the id counts only if
            // something remains after keeping letters and digits, so a string of separators means
            // no driver unless DriverId is set.
            get { return !string.IsNullOrEmpty(Text.Text.OnlyNumbersAnLetters(string.IsNullOrEmpty(Ibutton) ? this.DeviceComm?.IButton : Ibutton, "")) || DriverId != ObjectId.Empty; }
        }

        #region Event

        /// <summary>
        ///  Type of event detected in current Gps position
        /// </summary>
        [BsonRepresentation(BsonType.Int32)]
        [BsonIgnoreIfNull]
        public EnumEventLogType EventType { get; set; }

        /// <summary>
        /// Lista de eventos. Foi criado a principio para tratar eventos de inicio e fim, para mensagens que trafegam mais de um evento por vez
        /// </summary>
        [BsonRepresentation(BsonType.Int32)]
        [BsonIgnoreIfNull]
        public List<EnumEventLogType> EventsType { get; set; }

        /// <summary>
        /// Event Detail from Device
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceMessageEventDetail DeviceEventDetail { get; set; }


        /// <summary>
        /// Returns null, not an empty string, when there are no events, so callers must handle
        /// null.
        /// </summary>
        [BsonIgnore]
        public string EventsTypeList
        {
            get
            {
                // An empty list is treated the same as a missing one.
                if (EventsType == null || EventsType.Count == 0)
                    return null;
                var list = new List<string>();
                foreach (var ev in EventsType)
                {
                    // Enum.GetName returns null for a value with no named member, which Join then
                    // renders as empty text.
                    list.Add(Enum.GetName(typeof(EnumEventLogType), ev));
                }
                return string.Join(", ", list);
            }
        }
        #endregion
        #region Dependent Objects

        ///<summary>
        /// Lista dos possíveis motoristas
        ///</summary>
        [BsonIgnoreIfNull]
        public List<string> Drivers { get; set; }

        /// <summary>
        /// Driver name ... depends on external driver database
        /// </summary>
        [BsonIgnore]
        public string DriverName { get; set; }

        #endregion
        #region Additional Objects

        /// <summary>
        /// Gets or sets geographic coordinate of DeviceGps.
        ///
        /// </summary>
        [BsonIgnoreIfNull]
        public LocationNew Location { get; set; }



        /// <summary>
        /// Extra item
        ///
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceComm DeviceComm { get; set; }

        /// <summary>
        /// Gets or sets comm events that are not output or inputs
        ///
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceEvent DeviceEvent { get; set; }

        /// <summary>
        /// Inputs b3 and b4
        ///
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceInput DeviceInput { get; set; }
        /// <summary>
        /// Linear Inputs of input 0,1 and 2
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceLinearInput DeviceLinearInput { get; set; }

        /// <summary>
        /// Outputs b3 and b4, and eventually more.
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceOutput DeviceOutput { get; set; }

        /// <summary>
        /// All CAN info
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete("REMOVER")]
        public DeviceCan DeviceCan { get; set; }

        /// <summary>
        /// Current CAN data; DeviceCan above is obsolete.
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceCanBus DeviceCanBus { get; set; }
        /// <summary>
        /// Device com status especiais, como falterias, pin ta invertido etc
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceBelbeVikStatus DeviceBelbeVikStatus { get; set; }
        /// <summary>
        /// Macro Inputs
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceMacroInput DeviceMacroInput { get; set; }
        /// <summary>
        /// Point of interest
        /// </summary>
        [BsonIgnoreIfNull]
        public DevicePointOfInterest PointOfInterest { get; set; }

        /// <summary>
        /// GeoFence
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceGeoFence GeoFence { get; set; }

        /// <summary>
        /// dados de internet, melhor por exemplo
        /// </summary>
        [BsonIgnoreIfNull]
        public QuanetoMonitoring QuanetoMonitoring { get; set; }




        #endregion




        /// <summary>
        /// Eventually my report and device gps have different manufacturer, so the gps header manufacturer is report manufacturer
        /// </summary>
        [BsonIgnoreIfNull]
        public int ID_Manufacturer { get; set; }

        #region Breadcumbing and Event sequencing

        /// <summary>
        /// This is used when creating breadcrumb in order to join many positions in a single route
        ///
        /// </summary>
        [BsonIgnoreIfNull]
        public long? LastRouteId { get; set; }



        /// <summary>
        /// This is used when creating breadcrumb in order to join many positions in a single route
        ///
        /// </summary>
        [BsonIgnoreIfNull]
        public long? LastEventId { get; set; }

        /// <summary>
        /// Indicates if position is not valid because there was more than one oso in the interval
        /// </summary>
        [BsonIgnoreIfNull]
        public bool PositionNotValid { get; set; }


        /// <summary>
        /// Indicates if Gps position needs more event check like geofence change or poi distance
        /// </summary>
        [BsonIgnoreIfNull]
        public bool DoNeedCheckEvent { get; set; }

        /// <summary>
        /// Resumo da latitude
        /// </summary>
        [BsonIgnoreIfNull]
        public double Latitude { get; set; }

        /// <summary>
        ///Resumo da longitude
        /// </summary>
        [BsonIgnoreIfNull]
        public double Longitude { get; set; }

        /// <summary>
        /// Resumo da altitude
        /// </summary>
        [BsonIgnoreIfNull]
        public double? Altitude { get; set; }

        /// <summary>
        /// Resumo da angulo da bussula em relação ao norte
        /// </summary>
        [BsonIgnoreIfNull]
        public string NorthAngle { get; set; }
        /// <summary>
        /// Resumo da velocidade
        /// </summary>
        [BsonIgnoreIfNull]
        public double Speed
        {
            // Math.Round uses banker's rounding, so 12.5 reads back as 12 and 13.5 as 14; the
            // rounded value is also what gets stored.
            get { return Math.Round(speed); }
            set { speed = value; }
        }
        /// <summary>
        /// Resume the speed ratio od ONLY WHEN 6827
        /// </summary>
        [BsonIgnoreIfNull]
        public int? SpeedRatioOd { get; set; }

        /// <summary>
        /// Resume the cable status only for l8 device
        /// </summary>
        [BsonIgnoreIfNull]
        public string CableStatus { get; set; }

        /// <summary>
        /// Numero de satélites detectados
        /// </summary>
        [BsonIgnoreIfNull]
        public int? SatNum { get; set; }

        /// <summary>
        /// Plain int? with no enum, so any integer is accepted.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Type { get; set; }


        [BsonIgnoreIfNull]
        public double GprsQuality { get; set; }


        [BsonIgnoreIfNull]
        public double? Hdop { get; set; }



        /// <summary>
        /// Nullable, so it is omitted when unknown rather than stored as false.
        /// </summary>
        [MongoDB.Bson.Serialization.Attributes.BsonIgnoreIfNull]
        public bool? IsLastPosition { get; set; }


        /// <summary>
        /// Is vehicle moving
        ///
        /// </summary>
        [BsonIgnoreIfNull]
        public bool IsMoving { get; set; }

        /// <summary>
        /// Null means not reported, distinct from false.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsWorking { get; set; }
        /// <summary>
        /// Filled when we recieve observation command - just to add a data from app on device
        /// </summary>
        [BsonIgnoreIfNull]
        public string Observation { get; set; }
        #endregion
        /// <summary>
        /// Helps "optimization" - reduce I/O server load cause
        /// </summary>
        [MongoDB.Bson.Serialization.Attributes.BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? TimeEventChecked { get; set; }


        /// <summary>
        /// Created time
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Local time when gps did the position
        /// </summary>
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public DateTime LocalCreationTime
        {
            // Derived on each read and not stored; CreationTime must be UTC for this to be right.
            get { return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }



        /// <summary>
        /// Time when it was inserted on db. Se o valor for nulo, use o tempo do Id para calcular quando chegou na api INSERTION_TIME
        /// </summary>
        [MongoDB.Bson.Serialization.Attributes.BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [System.Obsolete]
        public DateTime? InsertionTime { get; set; }

        /// <summary>
        /// Local Time when API got information
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalInsertionTime
        {
            // Uses the ObjectId timestamp, so the result has one-second resolution and reflects
            // when the Id was generated, not the obsolete InsertionTime field.
            get { return DateTimeUtil.ToLocal(this.ID.CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        ///<summary>
        /// How much time since device did the position
        ///</summary>
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public TimeSpan TimeElapsedSoFar
        {
            // Goes negative if CreationTime lies in the future, which the text formatter then
            // reports as an empty string.
            get { return DateTimeUtil.UtcNow.Subtract(CreationTime); }
        }




        ///<summary>
        /// Properly formatted time elapsed since device has last checked for info
        ///</summary>
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public string FormattedTimeElapsedSoFar
        {
            // Reports only the largest unit: 2 days 5 hours gives "mais de 2 dias", 3 hours 10
            // minutes gives "mais de 3 horas".
            get
            {
                string toReturn = "";
                //if have days return days
                if (this.TimeElapsedSoFar.Days > 0)
                    return "mais de " + this.TimeElapsedSoFar.Days + " dias";
                //if have hours return hours
                if (this.TimeElapsedSoFar.Hours > 0)
                    return "mais de " + this.TimeElapsedSoFar.Hours + " horas";
                //if minutes garater zero return minutes
                if (this.TimeElapsedSoFar.Seconds > 0)
                {
                    // Minutes are reported only when the seconds part is also non-zero, so exactly
                    // 5 minutes 0 seconds falls through and returns an empty string.
                    if (this.TimeElapsedSoFar.Minutes > 0)
                    {
                        return "mais de " + this.TimeElapsedSoFar.Minutes + " minutos";
                    }
                }
                //return seconds
                if (this.TimeElapsedSoFar.Seconds > 0)
                    return this.TimeElapsedSoFar.Seconds + " segundos ";

                // Reached when the elapsed time is under a second, negative, or a whole number of
                // minutes.
                return toReturn;
            }
        }

        /// <summary>
        /// Running status based on device report instead of status received
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? EngineRunning { get; set; }

        /// <summary>
        /// Running status based on device report calculated instead of status received
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? SlowRunning { get; set; }

    }
}
