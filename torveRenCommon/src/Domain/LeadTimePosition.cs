/*
 * Records one GPS sample taken during a trip: the device, its location, whether it was moving or
 * outside, and its UTC creation time.
 */
using System;
using _torveRen.Common.Data.General;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class LeadTimePosition
{
    [BsonRequired]
    public ObjectId DeviceGpsId { get; set; }

    [BsonRequired]
    public PointData Point { get; set; }

    [BsonRequired]
    public bool IsMoving { get; set; }

    [BsonIgnoreIfNull]
    public bool IsOutside { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }
}
