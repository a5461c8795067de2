/*
 * Holds the planned schedule for a trip: UTC departure and arrival, driver references, distance in
 * meters and durations in seconds. Dates, distance and durations are BsonRequired, so a stored
 * document missing any of them fails to deserialize. The display members format the durations,
 * convert the distance to kilometres and convert the times to local, all recomputed on each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain;

public class LeadTimeExpected
{
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime Departure { get; set; }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime Arrival { get; set; }


    [BsonIgnoreIfNull]
    public ObjectId? DriverId { get; set; }
    [BsonIgnoreIfNull]
    public List<string>? DriversId { get; set; }

    [BsonRequired]
    [Description("In meters")]
    public double Distance { get; set; }

    /// <summary>
    /// Per its description this total includes time stopped at points, while DirectionDuration is
    /// described only as seconds.
    /// </summary>
    [BsonRequired]
    [Description("In seconds including the time stopped in points")]
    public double TotalDuration { get; set; }

    [BsonRequired]
    [Description("In seconds")]
    public double DirectionDuration { get; set; }


    [BsonIgnore]
    public string TotalDurationFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalDuration), true);

    [BsonIgnore]
    public string DirectionDurationFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(DirectionDuration), true);

    /// <summary>
    /// Divides meters by 1000 and rounds to one decimal in the invariant culture, so 12345 gives
    /// "12.3".
    /// </summary>
    [BsonIgnore]
    public string DistanceFormatted => Math.Round(Distance / 1000, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);

    [BsonIgnore]
    public DateTime LocalArrival => DateTimeUtil.ToLocal(Arrival);

    [BsonIgnore]
    public DateTime LocalDeparture => DateTimeUtil.ToLocal(Departure);

    [BsonIgnore]
    public Driver? Driver { get; set; }

    [BsonIgnore]
    public List<Driver>? Drivers { get; set; }
}
