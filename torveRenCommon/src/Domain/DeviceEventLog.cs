/*
 * Models one recorded vehicle event, such as speeding, high RPM, harsh driving, a panic button, a
 * fuel drop or a lost signal, as a MongoDB document that also serializes to JSON. It can be built
 * from a newer position message plus the list of positions around it, or from an older GPS data
 * record. Stored members carry BSON attributes. Members marked BsonIgnore are worked out on read
 * for display: local times, Portuguese descriptions, duration text and risk-management state. The
 * nested history's newest comment time, or CreationTime when there is none, drives both the
 * elapsed-seconds counter and the blue/orange/red color.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class DeviceEventLog
    {
        #region Constructors

        /// <summary>
        /// Leaves every property at its default value, so deserializers and object initializers can
        /// fill it in.
        /// </summary>
        public DeviceEventLog()
        {
        }

        /// <summary>
        /// Create new event log from DeviceMessage object
        /// </summary>
        public DeviceEventLog(EnumEventLogType eventType, Device device, DeviceMessageNew position,
            List<DeviceMessageNew> positionsList, int? fuelLevelDrop = null, bool update = false)
        {
            // Copies device identity and position readings. Only positionsList is used for the
            // span fields below, so it must not be empty, because First and Last throw on an empty
            // sequence.
            Type = eventType;
            DeviceId = device.ID;
            DeviceName = device.NameFormatted;
            DeviceShortId = device.ShortId;
            // An empty string, not null, marks a position without an area.
            AreaName = position.Area?.Name ?? "";
            CreationTime = position.PositionDateTime;
            DeviceGpsId = position.Id;
            // The parentheses make the extension method run even when there is no driver; it then
            // receives a null code.
            DriverCode = (position.Driver?.Code).OnlyNumbersAnLetters();
            // With no driver the id becomes ObjectId.Empty rather than null, so the field is still
            // written despite BsonIgnoreIfNull.
            DriverId = position.Driver?.Id ?? ObjectId.Empty;
            DriverName = position.Driver?.NameFormatted;
            IgnitionOn = position.Flag.Ignition ?? false;
            Rpm = position.Telemetry?.Rpm ?? 0;
            Speed = position.Telemetry.Speed ?? 0;
            // Left null here, so TypeName uses DeviceMaxSpeed for speeding text unless this is
            // assigned later.
            MaxSpeedBySystem = null;
            Longitude = position.Telemetry.Longitude;
            Latitude = position.Telemetry.Latitude;
            FuelLevelOne = position.Telemetry.FuelLevelOne ?? 0;
            AdBlueLevel = position.Telemetry.AdBlueLevel ?? 0;
            FuelLevelDrop = fuelLevelDrop;
            IsRaining = position.Flag.Raining ?? false;
            Message = string.Empty;
            DoSendEmail = true;
            // The duration is the seconds between the list's first and last entries, truncated to
            // int. For example, 10:00:00 to 10:02:30.7 gives 150. The list order decides which
            // ends are used.
            TotalTime = (int)(positionsList.Last().PositionDateTime - positionsList.First().PositionDateTime)
                .TotalSeconds;
            // Distance is the last odometer reading minus the first. For example, 1520.4 − 1500.0
            // = 20.4 in odometer units.
            TotalDistance = positionsList.Last().Telemetry.Odometer - positionsList.First().Telemetry.Odometer;
            Location = position.Location;
            // StartTime and EndTime come from the same list ends as TotalTime, so the three stay
            // consistent.
            StartTime = positionsList.First().PositionDateTime;
            EndTime = positionsList.Last().PositionDateTime;
            Update = update;
            PanicName = position.PanicName;
        }

        /// <summary>
        /// Creates a new object from DeviceGpsData object
        /// </summary>
        public DeviceEventLog(EnumEventLogType eventType, Device device, DeviceGpsData position, int totalTime,
            bool update = false)
        {
            Type = eventType;
            DeviceId = device.ID;
            DeviceName = device.NameFormatted;
            DeviceShortId = device.ShortId;
            // The area name prefers the point of interest, then the geofence, then an empty
            // string.
            AreaName = position.DevicePointOfInterest?.Name ?? position.DeviceGeoFence?.Name ?? "";
            CreationTime = position.CreationTime;
            // The record's string id is parsed into an ObjectId, which throws if it isn't a valid
            // 24-digit hex id.
            DeviceGpsId = new ObjectId(position.ID);
            DriverCode = (position.DeviceComm?.IButton).OnlyNumbersAnLetters();
            // A null or empty driver id becomes ObjectId.Empty; any other value must parse as an
            // ObjectId.
            DriverId = string.IsNullOrEmpty(position.DriverId) ? ObjectId.Empty : new ObjectId(position.DriverId);
            IgnitionOn = position.IgnitionOn;
            Rpm = position.DeviceCanBus?.Rpm ?? 0;
            Speed = position.Speed;
            MaxSpeedBySystem = null;

            Longitude = position.Longitude;
            Latitude = position.Latitude;
            Message = string.Empty;
            DoSendEmail = true;
            // The caller supplies the duration in seconds. StartTime, EndTime, TotalDistance and
            // the fuel fields stay null in this path.
            TotalTime = totalTime;
            Update = update;
            Location = position.Location;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Maps to the document's _id; JSON goes through ObjectIdConverter.
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? DeviceId { get; set; }
        
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? DeviceGpsId { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? DriverId { get; set; }

        [BsonIgnoreIfNull] public string DriverCode { get; set; }

        [BsonIgnoreIfNull] public string DriverName { get; set; }

        /// <summary>
        /// Not persisted; filled in for display only.
        /// </summary>
        [BsonIgnore] public string DriverGroupName { get; set; }

        [BsonIgnoreIfNull] public bool? DoSendEmail { get; set; }

        [BsonIgnoreIfNull] public double? Latitude { get; set; }

        [BsonIgnoreIfNull] public double? Longitude { get; set; }

        [BsonIgnoreIfNull] public bool IgnitionOn { get; set; }

        [BsonIgnoreIfNull] public double Speed { get; set; }

        [BsonIgnoreIfNull] public int Rpm { get; set; }

        [BsonIgnoreIfNull] public int? MaxSpeedBySystem { get; set; }

        [BsonIgnoreIfNull] public int? MaxRpmBySystem { get; set; }

        [BsonIgnoreIfNull]
        [Description("In Seconds")]
        public int? TotalTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("Custom Message")]
        public string Message { get; set; }

        [BsonIgnoreIfNull] public string AreaId { get; set; }

        [BsonIgnoreIfNull] public string AreaName { get; set; }
        
        /// <summary>
        /// Stored as the enum member's name, so renaming a member changes what is written and
        /// breaks matching against stored documents.
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumEventLogType Type { get; set; }

        /// <summary>
        /// Required and stored as UTC. From a position message it is the position's own timestamp.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? DeviceGpsCreationTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StartTime { get; set; }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? EndTime { get; set; }

        [BsonIgnoreIfNull] public string Justification { get; set; }

        [BsonIgnoreIfNull] public int? PedalAcelerator { get; set; }

        [BsonIgnoreIfNull] public int? FuelLevelOne { get; set; }

        [BsonIgnoreIfNull] public int? FuelLevelDrop { get; set; }

        [BsonIgnoreIfNull] public int? AdBlueLevel { get; set; }

        [BsonIgnoreIfNull] public bool? IsRaining { get; set; }

        [BsonIgnoreIfNull] public bool? IsCritical { get; set; }

        [BsonIgnoreIfNull] public string Origin { get; set; }

        [BsonIgnoreIfNull] public string Destiny { get; set; }

        [BsonIgnoreIfNull] public double? TotalDistance { get; set; }

        [BsonIgnoreIfNull] public double? AverageSpeed { get; set; }

        /// <summary>
        /// Null average counts as 0, rounded to two decimals, e.g. 63.456 gives 63.46.
        /// </summary>
        [BsonIgnore]
        public double AverageSpeedFormatted => Math.Round(AverageSpeed ?? 0, 2);

        [BsonIgnoreIfNull] public string Status { get; set; }

        [BsonIgnoreIfNull] public string MonitoringNumber { get; set; }

        [BsonIgnoreIfNull] public RiskManagementHistory History { get; set; }

        [BsonIgnoreIfNull] public int? DeviceMaxSpeed { get; set; }

        [BsonIgnoreIfNull] public string DeviceName { get; set; }

        [BsonIgnoreIfNull] public uint DeviceShortId { get; set; }

        [BsonIgnoreIfNull] public List<FileInfo> Files { get; set; }

        /// <summary>
        /// A file attached to the event, with a flag telling whether it has been uploaded.
        /// </summary>
        public class FileInfo
        {
            public string FileName { get; set; }
            public bool Uploaded { get; set; }
        }

        /// <summary>
        /// Marked obsolete; AppDestinationTypes holds a list of destinations instead.
        /// </summary>
        [Obsolete]
        public EnumAppType? AppDestinationType { get; set; }

        [BsonIgnoreIfNull]
        public List<EnumAppType> AppDestinationTypes { get; set; }

        [BsonIgnoreIfNull] public EnumDriverAppModules? AppModule { get; set; }

        [BsonIgnore] public string DeviceGroupName { get; set; }

        /// <summary>
        /// Converts the stored UTC creation time through DateTimeUtil.ToLocal.
        /// </summary>
        [BsonIgnore] public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime);

        [BsonIgnore] public DateTime? LocalStartTime => StartTime != null ? DateTimeUtil.ToLocal(StartTime.Value) : null;

        [BsonIgnore] public DateTime? LocalEndTime => EndTime != null ? DateTimeUtil.ToLocal(EndTime.Value) : null;

        /// <summary>
        /// Falls back to CreationTime when no GPS creation time was stored.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDeviceGpsCreationTime =>
            DeviceGpsCreationTime == null
                ? DateTimeUtil.ToLocal(CreationTime)
                : DateTimeUtil.ToLocal(DeviceGpsCreationTime.Value);

        /// <summary>
        /// Subtracts the event duration from the local creation time. For example, 14:10:00 with
        /// TotalTime 90 gives 14:08:30; a null TotalTime gives the creation time itself.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalEventStartime
        {
            get
            {
                var eventLog = LocalCreationTime;
                return eventLog.AddSeconds((TotalTime ?? 0) * -1);
            }
        }

        [BsonIgnore] public bool IsCriticalValue => IsCritical ?? false;

        /// <summary>
        /// Whole seconds since the last comment, or since creation when there is none.
        /// </summary>
        [BsonIgnore]
        public int TimePassedInSeconds =>
            (int)DateTimeUtil.Now.Subtract(LastInterationTime).TotalSeconds;

        /// <summary>
        /// Built from TotalTimeValue, so a null TotalTime gives a zero span.
        /// </summary>
        [BsonIgnore]
        public TimeSpan TotalTimeSpan => TimeSpan.FromSeconds(TotalTimeValue);

        [BsonIgnore]
        public string TotalTimeInTimeSpan => DateTimeUtil.GetFormattedTimeSpan(TotalTimeSpan);

        [BsonIgnoreIfNull]
        public bool Update { get; set; }

        [BsonIgnore]
        public string RiskManagementColor
        {
            get
            {
                var emptyColor = "";
                var blueColor = "blue";
                var orangeColor = "orange";
                var redColor = "red";

                // Age is measured from LastInterationTime. For example, a last comment seven
                // minutes ago gives orange even though comments exist.
                var dateTime = LastInterationTime;

                //If the last interaction is less than five minutes old, color the event blue when it has comments.
                var timeSpanResult = DateTimeUtil.Now.Subtract(dateTime);
                if (timeSpanResult.TotalMinutes < 5)
                {
                    if (History?.Comments?.Any() == true)
                        return blueColor;
                    return emptyColor; //White color(standard) is add when no comment found.
                }

                //If is between 5 and 15 minutes without any new interaction, color the event 
                //with orange to feedback to management to drivers in charge to put a new comment and solve the event.
                if (timeSpanResult.TotalMinutes < 15)
                    return orangeColor;

                //If is 15 minutes or more without any new interaction, color the event 
                //with red(alert color) to feedback to management to drivers in charge to put a new comment and solve the event.
                return redColor;
            }
        }
        
        /// <summary>
        /// The newest comment time, or CreationTime when the history is missing or has no comments.
        /// </summary>
        [BsonIgnore]
        public DateTime LastInterationTime => History?.LastCommentDate ?? CreationTime;

        [BsonIgnore]
        public string Address { get; set; }
        
        [BsonIgnoreIfNull]
        public LocationNew Location { get; set; }

        /// <summary>
        /// Empty when there is no location.
        /// </summary>
        [BsonIgnore]
        public string RoadTypeName => Location?.RoadTypeName ?? "";

        /// <summary>
        /// True when there is no history, the history is closed, or it has no comments. False only
        /// for an open history with at least one comment.
        /// </summary>
        [BsonIgnore]
        public bool RiskManagementChangeColor => History?.IsOpen != true || History?.Comments?.Any() != true;


        [BsonIgnoreIfNull] public string PanicName { get; set; }

        /// <summary>
        /// Builds a Portuguese description for the event type. The optional parts are a rain note,
        /// a severity word from IsCritical, the pedal percentage only when above zero, and an
        /// area-control note when MaxSpeedBySystem is set.
        /// </summary>
        [BsonIgnore]
        public string TypeName
        {
            get
            {
                var rain = IsRaining ?? false ? " (na chuva)" : "";
                var status = IsCritical ?? false ? " Perigosa" : " Leve";
                var pedalAccelerationPressed =
                    PedalAcelerator != null && PedalAcelerator.GetValueOrDefault() > 0
                        ? $" com o pedal pressionado em {PedalAcelerator} %"
                        : "";
                var areaControlMaxSpeed = MaxSpeedBySystem != null ? " pela área de controle" : "";
                var panicName = PanicName ?? "-";
                switch (Type)
                {
                    case EnumEventLogType.DRIVER_NOT_IDENTIFIED:
                        return "Motorista não cadastrado com código nº " + DriverCode;

                    case EnumEventLogType.SPEED_EXCEED:
                        // MaxSpeedBySystem wins over DeviceMaxSpeed. If the chosen value is null
                        // or not positive, the measured speed is shown as the limit. For example,
                        // null, 80 and Speed 95 give limit '80' exceeded at 95 km/h.
                        var maxSpeed = MaxSpeedBySystem ?? DeviceMaxSpeed;
                        return maxSpeed != null && maxSpeed.GetValueOrDefault() > 0
                            ? $"Velocidade máxima '{maxSpeed.Value}' excedida{rain}{areaControlMaxSpeed} em {Speed} km/h"
                            : $"Velocidade máxima '{Speed}' excedida{rain}{areaControlMaxSpeed}";

                    case EnumEventLogType.RPM_MOVING_EXCEED:
                        return $"Rpm máximo '{Rpm}' em movimento excedido{rain}";

                    case EnumEventLogType.RPM_STOPPED_EXCEED:
                        return $"Rpm máximo '{Rpm}' parado excedido{rain}";

                    case EnumEventLogType.SPEED_RPM_EXCEED:
                        return $"Ponto neutro em movimento detectado, Velocidade '{Speed}' | Rpm '{Rpm}'{rain}";

                    case EnumEventLogType.ACCELERATION_EXCEED:
                        return $"Aceleração{status}{rain}{pedalAccelerationPressed}";

                    case EnumEventLogType.DECELERATION_EXCEED:
                        return $"Frenagem{status}{rain}";

                    case EnumEventLogType.CURVE_EXCEED:
                        return $"Curva{status}{rain}";

                    case EnumEventLogType.WITHOUT_SIGNAL:
                        return $"Veículo sem sinal";

                    case EnumEventLogType.PANIC:
                        return $"Botão de pânico {panicName} acionado";

                    case EnumEventLogType.FUEL_LEVEL_DROP:
                        return $"Queda de {FuelLevelDrop} % do nível do tanque";

                    case EnumEventLogType.LOW_ADBLUE_LVL:
                        return $"Nível do tanque de arla baixo em {AdBlueLevel} %";

                    case EnumEventLogType.LOW_FUEL_LVL:
                        return $"Nível do tanque baixo em {FuelLevelOne} %";

                    case EnumEventLogType.ROAD_SPEED_EXCEED:
                        // Uses only the device limit. When it is missing or not positive, the
                        // limit is left out of the text.
                        return DeviceMaxSpeed != null && DeviceMaxSpeed.GetValueOrDefault() > 0
                            ? $"Velocidade máxima da via {DeviceMaxSpeed} excedida em {Speed} km/h"
                            : $"Velocidade máxima da via excedida em {Speed} km/h";
                    default:
                        // Any other type falls back to the enum's description.
                        return Type.GetDescription();
                }
            }
        }
        
        /// <summary>
        /// A null TotalTime counts as zero seconds.
        /// </summary>
        [BsonIgnore]
        [Description("In Seconds")]
        public int TotalTimeValue => TotalTime ?? 0;

        [BsonIgnore]
        public string TotalTimeStringFormatted
        {
            get
            {
                // Zero or negative durations show nothing.
                if (TotalTimeValue <= 0)
                    return "";

                switch (Type)
                {
                    case EnumEventLogType.SPEED_EXCEED:
                        return $"{TotalTimeValue} segundos";

                    case EnumEventLogType.IDLING_TIME:
                        // Idling time is shown in minutes rounded to two decimals, e.g. 125
                        // seconds gives 2.08.
                        var minute = (double)TotalTimeValue / 60;

                        return $"{Math.Round(minute, 2)} minutos";

                    default:
                        return TotalTimeValue.ToString();
                }
            }
        }

        [BsonIgnore]
        public double TotalTimeByTypeValue 
        {
            get
            {
                if (TotalTimeValue <= 0)
                    return 0;

                // Returns minutes for the listed types and seconds otherwise. For example, 90
                // seconds of idling gives 1.5.
                switch (Type)
                { 
                    case EnumEventLogType.SPEED_EXCEED:
                        return TotalTimeValue;

                    case EnumEventLogType.AREA_IN:
                    case EnumEventLogType.IDLING_TIME:
                    case EnumEventLogType.MAX_TIME_STOPPED_OUTSIDE_AREA_EXCEED:
                    case EnumEventLogType.WITHOUT_SIGNAL:
                        return (double)TotalTimeValue / 60;

                    default:
                        return TotalTimeValue;
                }
            }
        }

        [BsonIgnore]
        public string DriverCodeFormatted
        {
            get
            {
                // Text appears only when no driver name is known but a driver code was read,
                // marking an unregistered driver.
                if (!string.IsNullOrEmpty(DriverName) || string.IsNullOrEmpty(DriverCode))
                    return "";

                return " Não cadastrado (código: " + DriverCode + ")";
            }
        }

        #endregion

        #region RiskManagement

        /// <summary>
        /// Comments on the event, and whether the event is still open for handling.
        /// </summary>
        public class RiskManagementHistory
        {
            public List<RiskManagementComment> Comments { get; set; }
            public bool IsOpen { get; set; }

            [BsonIgnore]
            public int NumberOfComments => Comments?.Count() ?? 0;

            [BsonIgnore]
            public DateTime? LastCommentDate =>
                Comments?.OrderByDescending(x => x.CreationTime).FirstOrDefault()?.CreationTime;
        }

        public class RiskManagementComment
        {
            [BsonId] public ObjectId Id { get; set; }

            public string DriverId { get; set; }

            public string UserId { get; set; }

            public string Comment { get; set; }

            public DateTime CreationTime { get; set; }

            [BsonIgnore] public string UserName { get; set; }

            [BsonIgnore] public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime);

            /// <summary>
            /// HTML-decodes the stored comment, e.g. "&amp;lt;b&amp;gt;" becomes "&lt;b&gt;".
            /// </summary>
            [BsonIgnore] public string CommentDecoded => WebUtility.HtmlDecode(Comment);
        }

        #endregion
    }
}
