/*
 * Describes a diagnostics reading stored in MongoDB for a device, holding optional CAN and OBD
 * property groups under a UTC creation time. It also defines plain sensor and ISOBus parameter
 * shapes. The OBD and sensor classes omit null values from the stored document, and their
 * Identifier fields are not persisted at all.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class DeviceCanDiagnostics
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId DeviceId { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            // Recomputed from the UTC CreationTime on each access via ToLocal with
            // EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME, and not stored.
            get { return this.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        /// <summary>
        /// Either group may be null, in which case its element is left out of the stored document.
        /// </summary>
        [BsonIgnoreIfNull]
        public CanProperties CanProperties { get; set; }

        [BsonIgnoreIfNull]
        public OBDProperties OBDProperties { get; set; }

        public DeviceCanDiagnostics()
        {
        }
    }

    public class OBDProperties
    {
        [BsonIgnoreIfNull]
        public int? Speed { get; set; }

        [BsonIgnoreIfNull]
        public int? RPM { get; set; }

        [BsonIgnoreIfNull]
        public int? EngineTemperature { get; set; }

        [BsonIgnoreIfNull]
        public int? FuelLevel { get; set; }

        [BsonIgnoreIfNull]
        public int? EngineLoad { get; set; }
    }

    public class XirgoSensors
    {
        /// <summary>
        /// Not persisted, so it is 0 for any sensor read back from the database.
        /// </summary>
        [BsonIgnore]
        public int Identifier { get; set; }

        [BsonIgnoreIfNull]
        public double? Value { get; set; }

        [BsonIgnoreIfNull]
        public string SensorString { get; set; }

        [BsonIgnoreIfNull]
        public string EnumSensor { get; set; }
    }

    public class GalileoSensors
    {
        /// <summary>
        /// Same rule as in XirgoSensors: not stored, so it reads back as 0.
        /// </summary>
        [BsonIgnore]
        public int Identifier { get; set; }

        [BsonIgnoreIfNull]
        public double? Value { get; set; }

        [BsonIgnoreIfNull]
        public string SensorString { get; set; }

        [BsonIgnoreIfNull]
        public string EnumSensor { get; set; }
    }

    /// <summary>
    /// Carries no BSON attributes, so every property is stored under its own name, including a null
    /// Name.
    /// </summary>
    public class ISOBusParameters
    {
        public int Ddi { get; set; }

        public int Number { get; set; }

        public double Value { get; set; }

        public string Name { get; set; }
    }
}
