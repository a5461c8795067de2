/*
 * Records which device a driver logged in from and when, keeping the time in UTC and deriving a
 * local time for display.
 */
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain;

public class DriverLogin
{
    [BsonRequired]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId ID_Device { get; set; }
    
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    /// <summary>
    /// Converts the UTC CreationTime using the fixed E_SOUTH_AMERICA_STANDARD_TIME zone, whatever
    /// the user's own zone is.
    /// </summary>
    [BsonIgnore]
    public DateTime? LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
}
