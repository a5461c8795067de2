/*
 * Stores a set of UTC reset timestamps per device in MongoDB. The HashSet keeps each equal
 * DateTime only once.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain;

public class DeviceReset
{
    [BsonId]
    public ObjectId Id { get; set; }

    [BsonRequired]
    public ObjectId DeviceId { get; set; }

    [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public HashSet<DateTime> Metrics { get; set; }
}
