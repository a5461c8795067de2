/*
 * Represents one message from a device as stored in MongoDB. It holds a sequence number, the
 * transmission reasons that triggered the message, and embedded sections for info, flags, GPS,
 * telemetry and network. Optional sections cover driver, passenger, macro, location, CAN, area,
 * accelerometer and reconstruction data. Required sections must be present when a document is
 * read, while optional ones are left out while null. The two Local properties are computed from
 * stored values on each read and are not persisted.
 */
using _torveRen.Common.Data.General;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessage
{
    [BsonId]
    public ObjectId Id { get; set; }

    [BsonRequired]
    public ObjectId DeviceId { get; set; }

    [BsonIgnoreIfNull]
    public uint SequenceNumber { get; set; }

    [BsonRequired]
    public List<TransmissionReason> Events { get; set; }

    [BsonRequired]
    public DeviceMessageInfo Info { get; set; }

    [BsonRequired]
    public DeviceMessageFlag Flag { get; set; }

    [BsonRequired]
    public DeviceMessageGps Gps { get; set; }

    [BsonRequired]
    public DeviceMessageTelemetry Telemetry { get; set; }

    [BsonIgnoreIfNull]
    public DeviceMessageEventDetail EventDetail { get; set; }

    [BsonRequired]
    public DeviceMessageNetwork Network { get; set; }

    [BsonIgnoreIfNull]
    public DeviceMessageDriver Driver { get; set; }

    [BsonIgnoreIfNull]
    public DeviceMessagePassenger Passenger { get; set; }

    [BsonIgnoreIfNull]
    public DeviceMessageMacro Macro { get; set; }

    [BsonIgnoreIfNull]
    public LocationNew? Location { get; set; }

    [BsonIgnoreIfNull]
    public DeviceMessageCanOne? CanOne { get; set; }

    [BsonIgnoreIfNull]
    public DeviceMessageCanTwo? CanTwo { get; set; }

    [BsonIgnoreIfNull]
    public List<DeviceMessageArea>? Area { get; set; }

    [BsonIgnoreIfNull]
    public List<DeviceMessageAccelerometer>? AccelerometerSamples { get; set; }

    [BsonIgnoreIfNull]
    public List<DeviceMessageReconstruction>? ReconstructionsSamples { get; set; }

    /// <summary>
    /// Read back with Kind UTC, which is the value LocalPositionDateTime passes to ToLocal.
    /// </summary>
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime PositionDateTime { get; set; }

    public DeviceMessage()
    {
    }

    [BsonIgnore]
    public DateTime LocalPositionDateTime { get => PositionDateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }

    /// <summary>
    /// Uses the timestamp embedded in the ObjectId Id, accurate to whole seconds, as the insertion
    /// time.
    /// </summary>
    [BsonIgnore]
    public DateTime LocalInsertionDateTime { get => Id.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
    
}
