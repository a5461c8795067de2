/*
 * Keeps, per driver, the set of metric timestamps that have been reset; HashSet drops any
 * timestamp added twice.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain;

public class DriverReset
{
    [BsonId]
    public ObjectId Id { get; set; }
    
    [BsonRequired]
    public ObjectId DriverId { get; set; }
    
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public HashSet<DateTime> Metrics { get; set; }
}
