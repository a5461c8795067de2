/*
 * Holds the recorded departure, arrival, driver references and distance for a trip leg. Dates are
 * stored as UTC and null fields are omitted from the MongoDB document. The BsonIgnore members are
 * computed for display, or are Driver objects kept only in memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

public class LeadTimeAccomplished
{
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? Departure { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? Arrival { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId? DriverId { get; set; }
    [BsonIgnoreIfNull]
    public List<string>? DriversId { get; set; }

    [BsonIgnoreIfNull]
    [Description("In meters")]
    public double? Distance { get; set; }

    [BsonIgnore]
    public string DistanceFormatted => Math.Round(Distance ?? 0, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);

    [BsonIgnore]
    public DateTime? LocalArrival => Arrival.HasValue ? DateTimeUtil.ToLocal(Arrival.Value) : null;

    [BsonIgnore]
    public DateTime? LocalDeparture => Departure.HasValue ? DateTimeUtil.ToLocal(Departure.Value) : null;

    [BsonIgnore]
    public Driver? Driver { get; set; }

    [BsonIgnore]
    public List<Driver>? Drivers { get; set; }
}
