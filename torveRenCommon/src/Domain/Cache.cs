/*
 * Describes a cache entry that points at an item by ObjectId, with its server and cache type
 * stored as Int32, a request counter and a UTC clean time also offered in local time.
 */
using _torveRen.Common.Enumerator;
using System;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

// ReSharper disable VariableHidesOuterVariable

namespace _torveRen.Common.Domain;

public class Cache
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ObjectId ItemId { get; set; }

    /// <summary>
    /// Stored as an Int32, so saved documents depend on the numeric values of EnumCacheServer
    /// staying the same.
    /// </summary>
    [BsonIgnoreIfNull, BsonRepresentation(MongoDB.Bson.BsonType.Int32)]
    public EnumCacheServer Server { get; set; }

    [BsonIgnoreIfNull, Obsolete] public string Serial { get; set; }

    [BsonRequired, BsonRepresentation(MongoDB.Bson.BsonType.Int32)]
    public EnumCacheType Type { get; set; }

    [BsonRequired] public int Requests { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CleanTime { get; set; }

    [BsonIgnore] public DateTime LocalCleanTime => CleanTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
}
