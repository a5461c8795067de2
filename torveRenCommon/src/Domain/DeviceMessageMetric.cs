/*
 * Stores aggregated driving metrics for a device at a point in time, with optional driver, area
 * and visit justification, as a MongoDB document. Distances are in kilometres and durations in
 * seconds, as their Description attributes state. The local time and the allowed-period text are
 * derived on each read and never stored.
 */
using System.ComponentModel;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessageMetric
{
    [BsonId]
    public ObjectId Id { get; set; }
    
    /// <summary>
    /// The Description attributes only annotate members; the document key is Id.
    /// </summary>
    [BsonRequired]
    [Description("Primary Key")]
    public ObjectId DeviceId { get; set; }
    /// <summary>
    /// Stored and read as UTC; LocalDateTime gives the same instant in South America standard time.
    /// </summary>
    [BsonRequired]
    [Description("Primary Key")]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime DateTime { get; set; }
    [BsonIgnore]
    public DateTime LocalDateTime => this.DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    
    [BsonIgnoreIfNull]
    [Description("Primary Key")]
    public ObjectId? DriverId { get; set; }
    [BsonIgnoreIfNull]
    public string? DriverName { get; set; }
    [BsonIgnoreIfNull]
    [Description("Primary Key")]
    public ObjectId? AreaId { get; set; }
    [BsonIgnoreIfNull]
    public string? AreaCode { get; set; }
    [BsonIgnoreIfNull]
    public string? AreaName { get; set; }
    [BsonIgnoreIfNull]
    public ObjectId? AreaTypeId { get; set; }
    [BsonIgnoreIfNull]
    public string? AreaTypeName { get; set; }
    
    [BsonIgnoreIfNull]
    public DeviceMessageMetricVisitJustification VisitJustification { get; set; }
    
    [BsonIgnoreIfNull]
    public double? AverageSpeed { get; set; }
    [BsonIgnoreIfNull]
    public double? MaxSpeed { get; set; }
    [BsonIgnoreIfNull]
    [Description("Km")]
    public double? Odometer { get; set; }
    [BsonIgnoreIfNull]
    [Description("Km")]
    public double? OdometerPeriodNotAllowed { get; set; }
    [BsonIgnoreIfNull]
    [Description("In Seconds")]
    public double? IgnitionTime { get; set; }
    [BsonIgnoreIfNull]
    [Description("In Seconds")]
    public double? EngineTime { get; set; }
    [BsonIgnoreIfNull]
    [Description("In Seconds")]
    public double? SpeedExceedTime { get; set; }
    [BsonIgnoreIfNull]
    [Description("In Seconds")]
    public double? IdlingTime { get; set; }
    [BsonIgnoreIfNull]
    [Description("In Seconds")]
    public double? MovingTime { get; set; }
    [BsonIgnoreIfNull]
    [Description("In Seconds")]
    public double? EngineTimePeriodNotAllowed { get; set; }
    /// <summary>
    /// Counts of abrupt events rather than durations, so no unit applies.
    /// </summary>
    [BsonIgnoreIfNull]
    public int? NumberOfAbruptAcceleration { get; set; }
    [BsonIgnoreIfNull]
    public int? NumberOfAbruptDeceleration { get; set; }
    [BsonIgnoreIfNull]
    public int? NumberOfAbruptCurve { get; set; }
    [BsonIgnoreIfNull]
    public Period? PeriodAllowed { get; set; }
    /// <summary>
    /// Display text: no period means the whole day is allowed, a period with Enabled false means
    /// forbidden all day, otherwise the start and end values each get :00 appended, so 8 and 18
    /// give 8:00 às 18:00.
    /// </summary>
    [BsonIgnore]
    public string PeriodAllowedFormatted 
    {
        get 
        {
            if(this.PeriodAllowed == null)
                return "0:00 às 23:59";
            if(this.PeriodAllowed.Enabled == false)
                return "Proibido o dia todo";
            return $"{this.PeriodAllowed.StartForVisualizationOnly}:00 às {this.PeriodAllowed.EndForVisualizationOnly}:00";
        }
    }
}
