/*
 * Represents a point of interest as seen from a device: string identifiers, location, radius,
 * distance, whether the device is outside, and when it entered. Display text is built from the
 * entry time.
 */
using System;
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DevicePointOfInterest
{
    public string Id { get; set; }

    [BsonIgnoreIfNull]
    public string AreaTypeId { get; set; }

    [BsonIgnoreIfNull]
    public string Code { get; set; }

    public string Name { get; set; }

    public string NameFormatted => $"{Name} {LocalTimeInFormatted}";

    public string Description { get; set; }

    public PointData Point { get; set; }

    public int Radius { get; set; }

    [BsonIgnoreIfNull, Obsolete]
    public int Type { get; set; }

    [BsonIgnoreIfNull, System.ComponentModel.Description("Time in minutes")]
    public int MaxTimeIn { get; set; }

    public double Distance { get; set; }

    public bool NotIn { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? TimeIn { get; set; }

    [BsonIgnoreIfNull]
    public bool LastAreaInside { get; set; }

    /// <summary>
    /// A null TimeIn stays null. Otherwise the ToLocal extension converts it.
    /// </summary>
    [BsonIgnore]
    public DateTime? LocalTimeIn => TimeIn?.ToLocal();

    /// <summary>
    /// Empty when there is no entry time. An entry on the current local day, by DateTimeUtil.Now,
    /// shows as (HH:mm), and an older entry as (dd/MM/yy HH:mm).
    /// </summary>
    [BsonIgnore]
    public string LocalTimeInFormatted => LocalTimeIn == null ? "" :
        $"({LocalTimeIn.Value.ToString((LocalTimeIn?.Date == DateTimeUtil.Now.Date) ? "HH:mm" : "dd/MM/yy HH:mm")})";
}
