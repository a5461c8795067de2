using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Utilities;
using System;
using _torveRen.Common.NewtonsoftConverter;
using Newtonsoft.Json;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Device ultima Posição + evento eventualmente ocorrido durante processo de tratamento posição
    /// </summary>
    public class DeviceGpsSubmittedEvent
    {
        /// <summary>
        /// Serialised to JSON through ObjectIdConverter instead of Newtonsoft's default object
        /// form.
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }
        /// <summary>
        /// BsonRequired makes deserialisation fail when the element is absent from the stored
        /// document.
        /// </summary>
        [BsonRequired]
        public ObjectId DeviceGpsId { get; set; }
        [BsonRequired]
        public ObjectId DeviceId { get; set; }
        /// <summary>
        /// ObjectId is a value type, so this is always stored; an unset driver is ObjectId.Empty.
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId DriverId { get; set; }
        [BsonIgnoreIfNull]
        public string IButton { get; set; }
        /// <summary>
        /// Unlike DeviceGps.Speed, this value is stored without rounding.
        /// </summary>
        [BsonIgnoreIfNull]
        public double Speed { get; set; }
        [BsonRequired]
        public double Latitude { get; set; }
        [BsonRequired]
        public double Longitude { get; set; }
        [BsonIgnoreIfNull]
        public DeviceCanBus DeviceCanBus { get; set; }
        /// <summary>
        /// Deserialisation fails when any of these required sub-documents is missing from a stored
        /// event.
        /// </summary>
        [BsonRequired]
        public DeviceComm DeviceComm { get; set; }
        [BsonRequired]
        public DeviceEvent DeviceEvent { get; set; }
        [BsonRequired]
        public DeviceInput DeviceInput { get; set; }
        [BsonRequired]
        public DeviceLinearInput DeviceLinearInput { get; set; }
        [BsonIgnoreIfNull]
        public DeviceMacroInput DeviceMacroInput { get; set; }
        [BsonIgnoreIfNull]
        public DeviceOutput DeviceOutput { get; set; }
        [BsonIgnoreIfNull]
        public List<string> Drivers { get; set; }
        /// <summary>
        /// Always written because a bool is never null.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool TrueDriver { get; set; }


        /// <summary>
        /// Stored as text, copied as is from the position.
        /// </summary>
        [BsonIgnoreIfNull]
        public string NorthAngle { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Not stored; derived from CreationTime in South America Standard Time on each read.
        /// </summary>
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public DateTime LocalCreationTime
        {
            get { return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }


        /// <summary>
        /// Flag to set when any error was encountered 
        /// </summary>
        [BsonIgnore]
        public bool AnyError { get; set; }
        /// <summary>
        /// The members marked BsonIgnore here live only in memory during processing and are lost on
        /// a round trip through the database.
        /// </summary>
        [BsonIgnore]
        public bool IbuttonUpdated { get; set; }
        /// <summary>
        /// Not stored; set only while the position is being processed.
        /// </summary>
        [BsonIgnore]
        public DevicePointOfInterest DevicePointOfInterest { get; set; }
        /// <summary>
        /// Not stored, unlike DeviceGps.GeoFence which is persisted.
        /// </summary>
        [BsonIgnore]
        public DeviceGeoFence DeviceGeoFence { get; set; }
        /// <summary>
        /// Event that occurred in current position, most times of NONE
        /// </summary>
        [BsonIgnore]
        public List<EnumEventLogType> Events { get; set; }
        /// <summary>
        /// provement eventual mensagem que o cliente deseja mandar para o cliente. Ex: mensagem que veio de IBUTTON kit data device @Para+1234
        /// </summary>
        [BsonIgnore]
        public string CustomMessage { get; set; }
        /// <summary>
        /// Set true when the engine is running with more speed than previous position
        /// </summary>
        [BsonIgnore]
        public bool SpeedChange { get; set; }
        /// <summary>
        /// Set true when the slow moving changed to speed more than 
        /// </summary>
        [BsonIgnore]
        public bool CanChange { get; set; }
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

        /// <summary>
        /// Same meaning as DeviceGps.MemoryIndex, under a differently cased name, so the BSON
        /// element names differ between the two collections.
        /// </summary>
        [BsonIgnoreIfNull]
        public long? Memoryindex { get; set; }
        /// <summary>
        /// Null means the flag was not set.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsReconstruction { get; set; }
        /// <summary>
        /// Null means the flag was not set.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsLoraMessage { get; set; }
        /// <summary>
        /// Omitted when null.
        /// </summary>
        [BsonIgnoreIfNull]
        public LastValidDriver LastValidDriver { get; set; }
        /// <summary>
        /// If the device is running out of period
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsRunningOutsidePeriod { get; set; }

        /// <summary>
        /// Omitted when null.
        /// </summary>
        [BsonIgnoreIfNull]
        public LocationNew Location { get; set; }

        /// <summary>
        /// Omitted when null.
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceMessageEventDetail DeviceEventDetail { get; set; }
    }

    /// <summary>
    /// DriverId is kept as a string here, unlike the ObjectId fields elsewhere.
    /// </summary>
    public class LastValidDriver
    {
        /// <summary>
        /// A DateTime is never null, so it is always stored, as DateTime.MinValue if unset.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        [BsonIgnoreIfNull]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Stored only when set.
        /// </summary>
        [BsonIgnoreIfNull]
        public string? IButton { get; set; }

        /// <summary>
        /// Stored only when set.
        /// </summary>
        [BsonIgnoreIfNull]
        public string? DriverId { get; set; }
    }
}
