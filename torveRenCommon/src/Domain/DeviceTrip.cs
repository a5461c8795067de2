/*
 * Holds one device trip as a MongoDB document that is also serialized to JSON, with nested classes
 * grouping its location, speed, fuel, agricultural, duration, distance, area, stop, road, climate
 * and comment data. Stored fields are filled elsewhere; the expression-bodied members derive local
 * times, totals, differences and display strings on every read and keep nothing of their own.
 * Times on the trip and its parts are handled in milliseconds, except RoadData.Time, which is read
 * as seconds. Area entries feed the outside-area totals and the first and last area lookups, so
 * changing Areas changes those results at once.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.Utilities;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Abstractions;

namespace _torveRen.Common.Domain;

public class DeviceTrip : ICloneable, IDeviceTripMetric
{
    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId Id { get; set; }

    [BsonRequired]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId DeviceId { get; set; }

    [BsonIgnoreIfNull]
    public uint DeviceShortId { get; set; }

    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId? DriverId { get; set; }

    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId? AssistantDriverId { get; set; }

    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId? DeviceGroupId { get; set; }

    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId? DeviceManagementId { get; set; }

    [BsonIgnoreIfNull]
    public string DeviceName { get; set; }

    [BsonIgnoreIfNull]
    public string DriverName { get; set; }

    [BsonIgnoreIfNull]
    public string AssistantDriverName { get; set; }

    [BsonIgnoreIfNull]
    public string DeviceGroupName { get; set; }

    [BsonIgnoreIfNull]
    public string DeviceManagementName { get; set; }

    /// <summary>
    /// Marked BsonIgnore, so it is never written to or read from the database and only carries a
    /// value set in memory.
    /// </summary>
    [BsonIgnore]
    public string DriverGroup { get; set; }

    [BsonIgnoreIfNull]
    public double? Score { get; set; }

    [BsonIgnoreIfNull]
    public int? TrafficFineQuantity { get; set; }

    [BsonRequired]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId StartMessageId { get; set; }

    [BsonRequired]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId EndMessageId { get; set; }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime StartTime { get; set; }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime EndTime { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? StartTimeOutsidePeriod { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? EndTimeOutsidePeriod { get; set; }

    /// <summary>
    /// Not persisted, so it is 0 after loading from the database until code sets it;
    /// TotalTimeInsidePeriod and TotalTimeOutsidePeriodFormatted read it.
    /// </summary>
    [BsonIgnore]
    public double TotalTimeOutsidePeriod { get; set; }

    [BsonIgnoreIfNull]
    public LocationData Location { get; set; }

    [BsonIgnoreIfNull]
    public CommonData Common { get; set; }

    [BsonIgnoreIfNull]
    public AgriData Agri { get; set; }

    [BsonIgnoreIfNull]
    public ReportData Report { get; set; }

    [BsonIgnoreIfNull]
    public List<EventData> Events { get; set; }

    [BsonIgnoreIfNull]
    public DistanceData Distance { get; set; }

    [BsonIgnoreIfNull]
    public DurationData Duration { get; set; }

    [BsonIgnoreIfNull]
    public List<AreaData> Areas { get; set; }

    [BsonIgnoreIfNull]
    public List<DirectionStopData> DirectionsStops { get; set; }

    [BsonIgnoreIfNull]
    public List<SensorData> Sensors { get; set; }

    [BsonIgnoreIfNull]
    public bool Finished { get; set; }

    [BsonIgnoreIfNull]
    public List<RoadData> RoadsSummary { get; set; }

    [BsonIgnoreIfNull]
    public ClimateData Climate { get; set; }

    [BsonIgnoreIfNull]
    public List<Comment> CommentsList { get; set; }

    /// <summary>
    /// Converts the stored time with the ToLocal extension, always to the one zone named by this
    /// enum value, whatever the device's location.
    /// </summary>
    public DateTime LocalStartTime => StartTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    public DateTime LocalEndTime => EndTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    /// <summary>
    /// The null-conditional call yields null when no outside-period start was recorded, instead of
    /// converting a default date.
    /// </summary>
    public DateTime? LocalStartTimeOutsidePeriod => StartTimeOutsidePeriod?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    public DateTime? LocalEndTimeOutsidePeriod => EndTimeOutsidePeriod?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    /// <summary>
    /// Milliseconds between start and end; negative if EndTime is earlier than StartTime. For
    /// example, 08:00 to 09:30 gives 5,400,000.
    /// </summary>
    public double TotalTime => (EndTime - StartTime).TotalMilliseconds;
    public double TotalTimeInHours => (EndTime - StartTime).TotalHours;

    /// <summary>
    /// Goes through milliseconds because TotalTime is in milliseconds; the same flag set is used by
    /// most duration strings in this type.
    /// </summary>
    public string TotalTimeFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTime), false, true, true, false, false);

    public string TotalTimeOutsidePeriodFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTimeOutsidePeriod), false, true, true, false, false);

    /// <summary>
    /// Subtracts the time spent inside every area from the whole trip time. For example, a
    /// 3,600,000 ms trip with areas of 1,200,000 and 600,000 ms in TotalIn gives 1,800,000; with no
    /// areas or a null list the whole trip time is returned.
    /// </summary>
    public double? TotalTimeOutsideArea => Areas?.Count > 0
        ? TotalTime - Areas.Sum(ad => ad.TotalIn)
        : TotalTime;

    /// <summary>
    /// Areas whose Distance or Total is null add nothing to the sum, and the result is null
    /// whenever the trip's own distance is missing. For example, a 120 km trip with area distances
    /// 30 and null gives 90.
    /// </summary>
    public double? TotalDistanceOutsideArea => Areas?.Count > 0
        ? Distance?.Total - Areas.Sum(ad => ad.Distance?.Total)
        : Distance?.Total;

    /// <summary>
    /// Returns an empty string rather than null when there is no outside-area time, so display code
    /// can bind it directly.
    /// </summary>
    public string TotalTimeOutsideAreaFormatted => TotalTimeOutsideArea != null
        ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTimeOutsideArea.Value), false, true, true, false, false)
        : string.Empty;

    /// <summary>
    /// Matches by exact equality with the trip start, so an area entered even a tick later is not
    /// picked; null when none matches or Areas is null.
    /// </summary>
    public AreaData FirstArea => Areas?.FirstOrDefault(f => f.EntranceTime == StartTime);
    /// <summary>
    /// Takes the last area whose exit time equals the trip end exactly, so overlapping entries
    /// resolve to the later one in the list.
    /// </summary>
    public AreaData LastArea => Areas?.LastOrDefault(f => f.ExitTime == EndTime);

    public DeviceRoadSpeedSetting DeviceRoadSpeedSetting { get; set; }

    [Description("Campo utilizado para ser a Key(Name) de uma entidade agrupada")]
    public string GenericName { get; set; }

    [Description("Campo utilizado para ser a Key de uma entidade agrupada")]
    public string GenericId { get; set; }

    /// <summary>
    /// Since TotalTimeOutsidePeriod is not persisted, a freshly loaded trip reports its whole
    /// TotalTime here until that field is set.
    /// </summary>
    public double TotalTimeInsidePeriod => TotalTime - TotalTimeOutsidePeriod;

    /// <summary>
    /// Gives null unless fuel consumption is present and non-zero and distance is present, which
    /// keeps the division from producing infinity. For example, a distance of 150 and fuel
    /// consumption of 30 gives 5.
    /// </summary>
    public double? KilometersPerLiter => Common?.FuelConsumption != null && Common?.FuelConsumption != 0 && Distance?.Total != null
        ? Distance?.Total / Common?.FuelConsumption
        : null;

    /// <summary>
    /// Trip endpoints, plus the positions that go with StartTimeOutsidePeriod and
    /// EndTimeOutsidePeriod; also reused by sensors and stops.
    /// </summary>
    public class LocationData
    {
        [BsonIgnoreIfNull]
        public LocationNew Start { get; set; }

        [BsonIgnoreIfNull]
        public LocationNew End { get; set; }

        [BsonIgnoreIfNull]
        public LocationNew StartOutsidePeriod { get; set; }

        [BsonIgnoreIfNull]
        public LocationNew EndOutsidePeriod { get; set; }
    }

    /// <summary>
    /// Speed, RPM, emission and fuel figures shared by the trip, its areas and its stops; every
    /// value is optional and left out of the document when null.
    /// </summary>
    public class CommonData
    {
        [BsonIgnoreIfNull]
        public double? MaxSpeed { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageSpeed { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageWorkingSpeed { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageDislocatingSpeed { get; set; }

        [BsonIgnoreIfNull]
        public int? MaxRpm { get; set; }

        [BsonIgnoreIfNull]
        public int? AverageRpm { get; set; }

        [BsonIgnoreIfNull]
        public int? AverageWorkingRpm { get; set; }

        [BsonIgnoreIfNull]
        public double? Co2Emission { get; set; }

        [BsonIgnoreIfNull]
        public double? FuelConsumption { get; set; }

        [BsonIgnoreIfNull]
        public double? IdlingFuelConsumption { get; set; }

        [BsonIgnoreIfNull]
        public double? WorkingFuelConsumption { get; set; }

        [BsonIgnoreIfNull]
        public double? DislocatingFuelConsumption { get; set; }

        [BsonIgnoreIfNull]
        public double? AveragePitch { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageSpeedOutsidePeriod { get; set; }
    }

    public class AgriData
    {
        [BsonIgnoreIfNull]
        public double? WorkingArea { get; set; }

        [BsonIgnoreIfNull]
        public double? ApplicationVolume { get; set; }
        
        [BsonIgnoreIfNull]
        public double? AverageApplicationRate { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageUltrassonicDistance { get; set; }
    }

    /// <summary>
    /// Start, End and Delta are stored independently; Delta is not computed from the other two
    /// here.
    /// </summary>
    public class HourOrMovementSummary
    {
        [BsonIgnoreIfNull]
        public double? Start { get; set; }

        [BsonIgnoreIfNull]
        public double? End { get; set; }

        [BsonIgnoreIfNull]
        public double? Delta { get; set; }
    }

    /// <summary>
    /// Minimum, maximum and average of one measured quantity, used for the report and working-state
    /// readings.
    /// </summary>
    public class StatisticalSummary
    {
        [BsonIgnoreIfNull]
        public double? Min { get; set; }

        [BsonIgnoreIfNull]
        public double? Max { get; set; }

        [BsonIgnoreIfNull]
        public double? Avg { get; set; }
    }

    public class WorkingStateData
    {
        [BsonIgnoreIfNull]
        public HourOrMovementSummary Odometer { get; set; }

        [BsonIgnoreIfNull]
        public StatisticalSummary Speed { get; set; }

        [BsonIgnoreIfNull]
        public StatisticalSummary PrimeExaustRpm { get; set; }

        [BsonIgnoreIfNull]
        public StatisticalSummary CuttingPressure { get; set; }

        [BsonIgnoreIfNull]
        public StatisticalSummary CuttingHeight { get; set; }

        [BsonIgnoreIfNull]
        public StatisticalSummary ActualApplicationRate { get; set; }

        [BsonIgnoreIfNull]
        public int? ReverseModeCounter { get; set; }
    }

    /// <summary>
    /// Extended readings grouped by measured quantity, each as either a min/max/avg summary or a
    /// start/end/delta summary.
    /// </summary>
    public class ReportData
    {
        [BsonIgnoreIfNull]
        public StatisticalSummary EngineCoolantTemperature { get; set; }

        [BsonIgnoreIfNull]
        public StatisticalSummary HydraulicOilTemperature { get; set; }

        [BsonIgnoreIfNull]
        public StatisticalSummary PumpBoxTemperature { get; set; }

        [BsonIgnoreIfNull]
        public StatisticalSummary EngineFuelRate { get; set; }

        [BsonIgnoreIfNull]
        public StatisticalSummary EngineLoad { get; set; }

        [BsonIgnoreIfNull]
        public HourOrMovementSummary EngineHourmeter { get; set; }

        [BsonIgnoreIfNull]
        public HourOrMovementSummary ElevatorHourmeter { get; set; }

        [BsonIgnoreIfNull]
        public WorkingStateData WorkingState { get; set; }
    }

    public class DistanceData
    {
        [BsonIgnoreIfNull]
        public double? StartOdometer { get; set; }

        [BsonIgnoreIfNull]
        public double? EndOdometer { get; set; }

        [BsonIgnoreIfNull]
        public double? Total { get; set; }

        [BsonIgnoreIfNull]
        [Description("TotalOutsidePeriod")]
        public double? RunningOutsidePeriod { get; set; }

        [BsonIgnoreIfNull]
        public double? StartOdometerOutsidePeriod { get; set; }

        [BsonIgnoreIfNull]
        public double? EndOdometerOutsidePeriod { get; set; }

        [BsonIgnoreIfNull]
        public double? ManeuveringOdometer { get; set; }

        [BsonIgnoreIfNull]
        public double? WorkingOdometer { get; set; }
    }

    /// <summary>
    /// Durations read as milliseconds by the formatted properties below, alongside hourmeter
    /// readings and RPM range values.
    /// </summary>
    public class DurationData
    {
        [BsonIgnoreIfNull]
        public uint? Ignition { get; set; }

        [BsonIgnoreIfNull]
        public uint? Engine { get; set; }

        [BsonIgnoreIfNull]
        public uint? Moving { get; set; }

        [BsonIgnoreIfNull]
        public uint? Idling { get; set; }

        [BsonIgnoreIfNull]
        public uint? IdlingTolerance { get; set; }

        [BsonIgnoreIfNull]
        public int? SpeedExceed { get; set; }

        [BsonIgnoreIfNull]
        public uint? Maneuvering { get; set; }

        [BsonIgnoreIfNull]
        public uint? Dislocating { get; set; }

        [BsonIgnoreIfNull]
        public uint? Working { get; set; }

        [BsonIgnoreIfNull]
        public uint? RunningOutsidePeriod { get; set; }

        [BsonIgnoreIfNull]
        public uint? IdlingOutsidePeriod { get; set; }

        [BsonIgnoreIfNull]
        public uint? IdlingToleranceOutsidePeriod { get; set; }

        [BsonIgnoreIfNull]
        public uint? EngineOutsidePeriod { get; set; }

        [BsonIgnoreIfNull]
        public double? StartHourmeter { get; set; }

        [BsonIgnoreIfNull]
        public double? EndHourmeter { get; set; }

        /// <summary>
        /// Lifted subtraction: null if either reading is missing. For example, 1250.5 at the end
        /// and 1240 at the start give 10.5.
        /// </summary>
        [BsonIgnoreIfNull]
        public double? Hourmeter => EndHourmeter - StartHourmeter;

        [BsonIgnoreIfNull]
        [Description("Faixa de marcha lenta")]
        public double? RpmSlowRunning { get; set; }

        [BsonIgnoreIfNull]
        [Description("Faixa de torque")]
        public double? RpmTorque { get; set; }

        [BsonIgnoreIfNull]
        [Description("Faixa super econômica")]
        public double? RpmEconomy { get; set; }

        [BsonIgnoreIfNull]
        [Description("Faixa de potência")]
        public double? RpmPower { get; set; }

        [BsonIgnoreIfNull]
        [Description("Faixa de freio motor")]
        public double? RpmRetarder { get; set; }

        [BsonIgnoreIfNull]
        [Description("Faixa de perigo")]
        public double? RpmDanger { get; set; }

        [BsonIgnoreIfNull]
        [Description("Faixa de performance")]
        public double? RpmPerformance { get; set; }

        [BsonIgnore]
        public string IgnitionFormatted => Ignition != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(Ignition.Value), false, true, true, false, false) : string.Empty;

        [BsonIgnore]
        public string EngineFormatted => Engine != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(Engine.Value), false, true, true, false, false) : string.Empty;
        
        /// <summary>
        /// Passes a different pair of leading flags from the sibling properties, so the moving time
        /// may be formatted differently from the others.
        /// </summary>
        [BsonIgnore]
        public string MovingFormatted => Moving != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(Moving.Value), true, false, true, false, false) : string.Empty;
        
        [BsonIgnore]
        public string IdlingFormatted => Idling != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(Idling.Value), false, true, true, false, false) : string.Empty;
        
        [BsonIgnore]
        public string IdlingToleranceFormatted => IdlingTolerance != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(IdlingTolerance.Value), false, true, true, false, false) : string.Empty;
        
        [BsonIgnore]
        public string ManeuveringFormatted => Maneuvering != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(Maneuvering.Value), false, true, true, false, false) : string.Empty;
        
        [BsonIgnore]
        public string DislocatingFormatted => Dislocating != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(Dislocating.Value), false, true, true, false, false) : string.Empty;
        
        [BsonIgnore]
        public string WorkingFormatted => Working != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(Working.Value), false, true, true, false, false) : string.Empty;
        
        [BsonIgnore]
        public string RunningOutsidePeriodFormatted => RunningOutsidePeriod != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(RunningOutsidePeriod.Value), false, true, true, false, false) : string.Empty;
        
        [BsonIgnore]
        public string IdlingOutsidePeriodFormatted => IdlingOutsidePeriod != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(IdlingOutsidePeriod.Value), false, true, true, false, false) : string.Empty;
        
        [BsonIgnore]
        public string IdlingToleranceOutsidePeriodFormatted => IdlingToleranceOutsidePeriod != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(IdlingToleranceOutsidePeriod.Value), false, true, true, false, false) : string.Empty;
        
        [BsonIgnore]
        public string EngineOutsidePeriodFormatted => EngineOutsidePeriod != null
            ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(EngineOutsidePeriod.Value), false, true, true, false, false) : string.Empty;

        /// <summary>
        /// Takes ignition time, not engine time, as the base, and counts a missing outside-period
        /// value as 0. For example, Ignition 5000 and RunningOutsidePeriod 1200 give 3800; null
        /// Ignition gives null.
        /// </summary>
        [BsonIgnore]
        public uint? RunningInsidePeriod => Ignition - RunningOutsidePeriod.GetValueOrDefault();

        /// <summary>
        /// Same rule as RunningInsidePeriod: a missing outside part counts as 0, a missing Idling
        /// gives null.
        /// </summary>
        [BsonIgnore]
        public uint? IdlingInsidePeriod => Idling - IdlingOutsidePeriod.GetValueOrDefault();

        [BsonIgnore]
        public uint? IdlingToleranceInsidePeriod => IdlingTolerance - IdlingToleranceOutsidePeriod.GetValueOrDefault();

        /// <summary>
        /// Engine time minus the part outside the period, with a null outside part treated as 0.
        /// </summary>
        [BsonIgnore]
        public uint? EngineInsidePeriod => Engine - EngineOutsidePeriod.GetValueOrDefault();

        /// <summary>
        /// Null if Engine, Moving or Working is null, because lifted addition and subtraction
        /// propagate null. For example, Engine 10000, Moving 6000 and Working 2500 give 1500.
        /// </summary>
        [BsonIgnore]
        public uint? EngineStopped => Engine - (Moving + Working);
    }

    /// <summary>
    /// A sensor's own time span, location and the areas it touched during the trip.
    /// </summary>
    public class SensorData
    {
        [BsonIgnoreIfNull]
        public EnumSensorType Type { get; set; }

        [BsonIgnoreIfNull]
        public List<AreaData> Areas { get; set; }

        [BsonIgnoreIfNull]
        public LocationData Location { get; set; }

        [BsonIgnoreIfNull]
        public DateTime StartTime { get; set; }

        [BsonIgnoreIfNull]
        public DateTime EndTime { get; set; }
    }

    /// <summary>
    /// A count of events of one type within the trip.
    /// </summary>
    public class EventData
    {
        [BsonRequired]
        public EnumEventLogType Type { get; set; }

        /// <summary>
        /// Not stored; built on every read from the description that EnumExtention returns for
        /// Type.
        /// </summary>
        [BsonIgnore]
        public string TypeName => EnumExtention.GetDescription(Type);

        [BsonRequired]
        public uint Total { get; set; }
    }

    /// <summary>
    /// An area visit with its own metrics, extending the message-level area entry so its entrance,
    /// exit and time-in values come from the base class.
    /// </summary>
    public class AreaData : DeviceMessageNew.AreaData, IDeviceTripMetric
    {
        [BsonIgnoreIfNull]
        public CommonData Common { get; set; }

        [BsonIgnoreIfNull]
        public DistanceData Distance { get; set; }

        [BsonIgnoreIfNull]
        public DurationData Duration { get; set; }

        [BsonIgnoreIfNull]
        public AgriData Agri { get; set; }

        [BsonIgnoreIfNull]
        public List<string> Attachments { get; set; }

        /// <summary>
        /// Explicit implementation, so callers reach this only through IDeviceTripMetric; it
        /// reports the base class's time inside the area rather than an exit-minus-entrance span.
        /// </summary>
        [JsonIgnore]
        double IDeviceTripMetric.TotalTime => TotalIn;

        /// <summary>
        /// Returns 0 when either the entrance or exit time is missing; otherwise for example 08:00
        /// to 10:30 gives 2.5.
        /// </summary>
        [JsonIgnore]
        public double TotalTimeInHours => ExitTime != null && EntranceTime != null ? (ExitTime - EntranceTime).Value.TotalHours : 0;
    }

    /// <summary>
    /// One leg of the trip: either a movement with distance data or a stop, told apart by IsStop.
    /// </summary>
    public class DirectionStopData
    {
        [BsonIgnoreIfNull]
        public CommonData Common { get; set; }

        [BsonIgnoreIfNull]
        public DistanceData Distance { get; set; }

        [BsonIgnoreIfNull]
        public DurationData Duration { get; set; }

        [BsonIgnoreIfNull]
        public LocationData Location { get; set; }

        [BsonIgnoreIfNull]
        public AreaData Area { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? StartTime { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Milliseconds between the two times, or 0 when either is missing, so the formatted string
        /// shows a zero span rather than failing.
        /// </summary>
        [BsonIgnore]
        public double TotalTime => StartTime != null && EndTime != null ? (EndTime.Value - StartTime.Value).TotalMilliseconds : 0;

        [BsonIgnore]
        public string TotalTimeFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTime), false, true, true, false, false);

        [BsonIgnore]
        public DateTime? LocalStartTime => StartTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [BsonIgnore]
        public DateTime? LocalEndTime => EndTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// A leg counts as a stop only when it has no distance data at all; a leg with a distance
        /// object whose Total is 0 still counts as movement.
        /// </summary>
        [BsonIgnore]
        public bool IsStop => Distance == null;
    }

    /// <summary>
    /// Per-road-type summary of distance, time, top speed and passage count within the trip.
    /// </summary>
    public class RoadData
    {
        [BsonRequired]
        public EnumEventLogType Type { get; set; }

        [BsonRequired]
        public double Distance { get; set; }

        [BsonRequired]
        public int Time { get; set; }

        [BsonRequired]
        public double MaxSpeed { get; set; }

        [BsonRequired]
        public int Count { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageSpeed { get; set; }

        [BsonIgnoreIfNull]
        public int? MaxSpeedConfigurated { get; set; }

        [BsonIgnoreIfNull]
        public LocationNew Location { get; set; }

        /// <summary>
        /// Falls back to an empty string when there is no location or the location has no road type
        /// name.
        /// </summary>
        [BsonIgnore]
        public string RoadTypeName => Location?.RoadTypeName ?? "";

        /// <summary>
        /// Rounds to two decimals for display while keeping a number, for example 12.3456 becomes
        /// 12.35.
        /// </summary>
        [BsonIgnore]
        public double DistanceFormatted => Math.Round(Distance, 2);

        /// <summary>
        /// Reads Time as seconds, unlike the millisecond durations elsewhere in this type, and
        /// passes a different flag set.
        /// </summary>
        [BsonIgnore]
        public string TimeFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(Time), false, true, false, false, false);
    }

    /// <summary>
    /// Averages of weather readings over the whole trip and over the working portion only.
    /// </summary>
    public class ClimateData
    {
        [BsonIgnoreIfNull]
        public double? AverageTemperature { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageWindSpeed { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageHumidity { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageWorkingTemperature { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageWorkingWindSpeed { get; set; }

        [BsonIgnoreIfNull]
        public double? AverageWorkingHumidity { get; set; }
    }

    /// <summary>
    /// A user note attached to the trip; Id is its own document key inside the trip's list.
    /// </summary>
    public class Comment
    {
        [BsonId]
        public ObjectId Id { get; set; }
        public string UserId { get; set; }
        public string Description { get; set; }
        public DateTime CreationTime { get; set; }
        
        /// <summary>
        /// Not stored; filled in memory, with UserId being the persisted link to the user.
        /// </summary>
        [BsonIgnore] 
        public string UserName { get; set; }
        
        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// Decodes HTML entities in the stored text for display, for example "&amp;lt;b&amp;gt;"
        /// becomes "&lt;b&gt;"; the stored Description is left as is.
        /// </summary>
        [BsonIgnore]
        public string DescriptionDecoded => System.Net.WebUtility.HtmlDecode(Description);
    }

    public object Clone()
    {
        return this;
    }
}
