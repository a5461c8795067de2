/*
 * Holds the digital input states of a device as stored in MongoDB: integer fields for ignition,
 * panic and the Edn2 to Edn4 inputs, nullable flags for equipment sensors, and other nullable
 * status codes. The IgnitionOn and EdnNOn properties turn an integer state into a bool by
 * comparing it with the integer form of EnumEventType.ON. They are computed on each read and never
 * stored.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceInput
{
    /// <summary>
    /// Ignition, Panic, Edn2 to Edn4 and Movement are non-nullable ints, so they are always
    /// written, and they read back as 0 when the stored document lacks them.
    /// </summary>
    [BsonIgnoreIfNull]
    public int Ignition { get; set; }

    [BsonIgnore]
    public bool IgnitionOn
    {
        get
        {
            return Ignition == EnumEventType.ON.ToInt();
        }
    }

    [BsonIgnoreIfNull]
    public int Panic { get; set; }

    [BsonIgnoreIfNull]
    public int Edn2 { get; set; }

    [BsonIgnore]
    public bool Edn2On
    {
        get
        {
            return Edn2 == EnumEventType.ON.ToInt();
        }
    }

    [BsonIgnoreIfNull]
    public int Edn3 { get; set; }

    [BsonIgnore]
    public bool Edn3On
    {
        get
        {
            return Edn3 == EnumEventType.ON.ToInt();
        }
    }

    [BsonIgnoreIfNull]
    public int Edn4 { get; set; }

    [BsonIgnore]
    public bool Edn4On
    {
        get
        {
            return Edn4 == EnumEventType.ON.ToInt();
        }
    }

    /// <summary>
    /// These nullable sensor flags are left out of the stored document while null, so null and
    /// false stay distinct.
    /// </summary>
    [BsonIgnoreIfNull]
    public bool? FeedSensor { get; set; }

    [BsonIgnoreIfNull]
    public bool? DumpSensor { get; set; }

    [BsonIgnoreIfNull]
    public bool? TankSensor { get; set; }

    [BsonIgnoreIfNull]
    public bool? PtoSensor { get; set; }

    [BsonIgnoreIfNull]
    public bool? ScrewSensor { get; set; }

    [BsonIgnoreIfNull]
    public int? IN1 { get; set; }

    [BsonIgnoreIfNull]
    public int? IN2 { get; set; }

    [BsonIgnoreIfNull]
    public int? IN3 { get; set; }

    [BsonIgnoreIfNull]
    public int? Evs { get; set; }

    [BsonIgnoreIfNull]
    public int? EC { get; set; }

    [BsonIgnoreIfNull]
    public int? VehicleBattery { get; set; }

    [BsonIgnoreIfNull]
    public int? Jammer { get; set; }

    [BsonIgnoreIfNull]
    public int? EComm { get; set; }

    [BsonIgnoreIfNull]
    public int Movement { get; set; }

    [BsonIgnoreIfNull]
    public int? ControlPoint { get; set; }

    [BsonIgnoreIfNull]
    public int? GeoFence { get; set; }

    [BsonIgnoreIfNull]
    public int? GPSQuality { get; set; }

    [BsonIgnoreIfNull]
    public int? DiscAntGps { get; set; }

    [BsonIgnoreIfNull]
    public int? Acelerometer { get; set; }
    
    [BsonIgnoreIfNull]
    public bool? IsRaining { get; set; }
}
