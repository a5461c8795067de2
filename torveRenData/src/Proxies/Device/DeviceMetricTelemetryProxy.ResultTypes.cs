/*
 * Defines the result shapes that device telemetry queries are read into, mostly documents whose
 * Mongo "_id" carries a grouping key (a device, a status, or a composite day, hour, week or resume
 * key). Several classes store a raw value in a private field and scale it only on read. The getter
 * divides by 60, 1000, 3600 or 10000 while the setter keeps the raw number, so reading a property
 * and assigning it back scales it a second time. Derived totals, percentages and status labels are
 * computed on each read, and a null input yields null or an empty string rather than an exception.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Resources;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Newtonsoft.Json;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
    {
    }
    /// <summary>
    /// Holds start and end readings for one device; each *Total subtracts initial from final after
    /// both sides have been scaled, and a missing reading on either side makes the total null.
    /// </summary>
    public class DeviceSumHourmeterOdometer
    {
        public DeviceSumHourmeterOdometer()
        {
           
        }

        public ObjectId Id { get; set; }

        public string Name { get; set; }

        private double? hourmeterInitial;

        public double? HourmeterInitial
        {
            // The stored value is divided by 60 on read, so 90 reads as 1.5, and HourmeterTotal
            // works on those scaled figures.
            get => hourmeterInitial / 60.0F; set => hourmeterInitial = value;
        }

        private double? hourmeterFinal;

        public double? HourmeterFinal
        {
            get => hourmeterFinal / 60.0F; set => hourmeterFinal = value;
        }

        /// <summary>
        /// With a raw initial of 600 and a raw final of 690, this gives 11.5 - 10 = 1.5.
        /// </summary>
        public double? HourmeterTotal => HourmeterFinal - HourmeterInitial;

        private double? hourmeterWorkedInitial;

        public double? HourmeterWorkedInitial
        {
            get => hourmeterWorkedInitial / 60.0F; set => hourmeterWorkedInitial = value;
        }

        private double? hourmeterWorkedFinal;

        public double? HourmeterWorkedFinal
        {
            get => hourmeterWorkedFinal / 60.0F; set => hourmeterWorkedFinal = value;
        }

        public double? HourmeterWorkedTotal => HourmeterWorkedFinal - HourmeterWorkedInitial;

        private double? odometerInitial;

        public double? OdometerInitial
        {
            // The stored value is divided by 1000 on read, so 12500 reads as 12.5.
            get => odometerInitial / 1000.0F; set => odometerInitial = value;
        }

        private double? odometerFinal;

        public double? OdometerFinal
        {
            get => odometerFinal / 1000.0F; set => odometerFinal = value;
        }

        public double? OdometerTotal => OdometerFinal - OdometerInitial;

        /// <summary>
        /// Fuel readings are not scaled, unlike the hourmeter and odometer readings above.
        /// </summary>
        public double? FuelInitial { get; set; }

        public double? FuelFinal { get; set; }

        public double? FuelTotal => FuelFinal - FuelInitial;

        public double? TotalArea { get; set; }

        public double? TotalFuelConsumption { get; set; }

        public double? TotalVolume { get; set; }
    }

    /// <summary>
    /// The Mongo "_id" of each result maps to DeviceId, so there is one row per device.
    /// </summary>
    public class DeviceMetricTelemetryResumeByDevice
    {
        [BsonElement("_id")]
        public ObjectId DeviceId { get; set; }

        public String DeviceName { get; set; }

        public Interval Interval { get; set; }

        public DateTime FirstDateTime { get; set; }

        public DateTime LastDateTime { get; set; }

        public double? OdometerTotal { get; set; }

        public double? AreaTotal { get; set; }

        public double? FuelConsumptionTotal { get; set; }

        public double? SprayVolumeTotal { get; set; }

        public double? WeightTotal { get; set; }

        public double? SeedAvg { get; set; }

        public double? RpmWorkAvg { get; set; }

        public double? SpeedWorkAvg { get; set; }

        public Times Times { get; set; }
    }

    /// <summary>
    /// The Description attributes mark the totals as seconds. Each *Percent string divides a part
    /// by Total and formats it with the current culture's percent pattern, and a null part or Total
    /// gives an empty string.
    /// </summary>
    public class Times
    {
        [Description("Scale second")]
        public double? Total { get; set; }

        [Description("Scale second")]
        public double? EngineTotal => WorkedTotal + DisplacementTotal + ManeuverTotal + StoppedTotal + SupplyTotal;

        [Description("")]
        public string EnginePercent => $"{EngineTotal / Total:P}";

        [Description("Scale second")]
        public double? WorkedTotal { get; set; }

        [Description("")]
        public string WorkedPercent => $"{WorkedTotal / Total:P}";

        [Description("Scale second")]
        public double? DisplacementTotal { get; set; }

        [Description("")]
        public string DisplacementPercent => $"{DisplacementTotal / Total:P}";

        [Description("Scale second")]
        public double? ManeuverTotal { get; set; }

        [Description("")]
        public string ManeuverPercent => $"{ManeuverTotal / Total:P}";

        [Description("Scale second")]
        public double? StoppedTotal { get; set; }

        [Description("")]
        public string StoppedPercent => $"{StoppedTotal / Total:P}";

        [Description("Scale second")]
        public double? StoppedOffTotal => Total - EngineTotal;

        [Description("")]
        public string StoppedOffPercent => $"{StoppedOffTotal / Total:P}";

        [Description("Scale second")]
        public double? SupplyTotal { get; set; }

        [Description("")]
        public string SupplyPercent => $"{SupplyTotal / Total:P}";
    }

    /// <summary>
    /// Maps the "_id" to a position status and looks up its display name and colour through Mapping
    /// on every read.
    /// </summary>
    public class DeviceStatisticsPerStatus
    {
        [BsonElement("_id")]
        public EnumPositionStatus Status { get; set; }

        public string StatusName => Mapping.GetPositionStatusName(Status);

        public string StatusColor => Mapping.GetPositionStatusColor(Status, "Rendavio");

        public double? Value { get; set; }
    }

    /// <summary>
    /// Both times are divided by 3600 on read, so a stored 7200 reads as 2.
    /// </summary>
    public class DeviceRpmPerformance
    {
        [BsonElement("_id")]
        public EnumPositionStatus Status { get; set; }

        private double? timePerformance;

        public double? TimePerformance
        {
            get => timePerformance / 3600.0F;
            set => timePerformance = value;
        }

        private double? timeEconomic;

        public double? TimeEconomic
        {
            get => timeEconomic / 3600.0F;
            set => timeEconomic = value;
        }
    }

    /// <summary>
    /// Per-day, per-status statistics keyed by the composite DeviceStatisticsPerDayKey held in
    /// "_id"; Date and Status simply forward to that key.
    /// </summary>
    public class DeviceStatisticsByDateStatus
    {
        [BsonElement("_id")]
        public DeviceStatisticsPerDayKey Key { get; set; }

        public DateTime Date => Key.Date;

        public EnumPositionStatus Status => Key.Status;

        /// <summary>
        /// The week number follows the current culture's calendar, week rule and first day of week,
        /// so the same date can give different weeks under different cultures.
        /// </summary>
        public int? WeekOfYear => CultureInfo.CurrentCulture.DateTimeFormat?.Calendar?.GetWeekOfYear(Key.Date, CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);

        public double? OdometerRelative { get; set; }

        private double? timeElapsed { get; set; }

        public double? TimeElapsed
        {
            // Divided by 3600 on read, so 5400 reads as 1.5.
            get => timeElapsed / 3600.0F;
            set => timeElapsed = value;
        }

        public double? SpeedAverage { get; set; }

        public double? SpeedMax { get; set; }

        public double? RpmAverage { get; set; }

        public double? RpmMax { get; set; }

        public double? FuelConsumption { get; set; }

        private double? areaTotal { get; set; }

        public double? AreaTotal
        {
            // Divided by 10000 on read, so 25000 reads as 2.5.
            get => areaTotal / 10000.0F;
            set => areaTotal = value;
        }

        public double? TemperatureMax { get; set; }

        public double? TemperatureMin { get; set; }

        public double? HumidityMax { get; set; }

        public double? HumidityMin { get; set; }

        public double? WindVelocityMax { get; set; }

        public double? WindVelocityMin { get; set; }

        public string WeatherStationId { get; set; }
    }

    public class DeviceStatisticsPerHourKey
    {
        public DateTime DateTime { get; set; }

        public EnumPositionStatus Status { get; set; }
    }

    /// <summary>
    /// Hour-level rows. Here TimeElapsed is returned unscaled, unlike in the day and week classes,
    /// while AreaTotal is still divided by 10000.
    /// </summary>
    public class DeviceStatisticsByHourStatus
    {
        [BsonElement("_id")]
        public DeviceStatisticsPerHourKey Key { get; set; }

        public TimeSpan TimeSpan { get; set; }

        /// <summary>
        /// Key.DateTime and the TimeSpan property are passed to DateTimeUtil.ToLocal on every read,
        /// so TimeSpan must be set before Hour or DateTime is read.
        /// </summary>
        public int Hour => DateTimeUtil.ToLocal(Key.DateTime, TimeSpan).Hour;

        public DateTime? DateTime => DateTimeUtil.ToLocal(Key.DateTime, TimeSpan);

        public EnumPositionStatus Status => Key.Status;

        public double? OdometerRelative { get; set; }

        private double? timeElapsed { get; set; }

        public double? TimeElapsed
        {
            get => timeElapsed;
            set => timeElapsed = value;
        }

        public double? SpeedAverage { get; set; }

        public double? SpeedMax { get; set; }

        public double? RpmAverage { get; set; }

        public double? RpmMax { get; set; }

        public double? FuelConsumption { get; set; }

        private double? areaTotal { get; set; }

        public double? AreaTotal
        {
            get => areaTotal / 10000.0F;
            set => areaTotal = value;
        }

        public double? Temperature { get; set; }

        public double? Humidity { get; set; }

        public double? WindVelocity { get; set; }
    }

    public class DeviceStatisticsPerDayKey
    {
        public DateTime Date { get; set; }

        public EnumPositionStatus Status { get; set; }
    }

    /// <summary>
    /// Week-level rows keyed by WeekOfYear and status, using the same 3600 and 10000 read scaling
    /// as the day rows.
    /// </summary>
    public class DeviceStatisticsByWeekStatus
    {
        [BsonElement("_id")]
        public DeviceStatisticsPerWeekKey Key { get; set; }

        public int WeekOfYear => Key.WeekOfYear;

        public EnumPositionStatus Status => Key.Status;

        public double? OdometerRelative { get; set; }

        private double? timeElapsed { get; set; }

        public double? TimeElapsed
        {
            get => timeElapsed / 3600.0F;
            set => timeElapsed = value;
        }

        public double? SpeedAverage { get; set; }

        public double? SpeedMax { get; set; }

        public double? RpmAverage { get; set; }

        public double? RpmMax { get; set; }

        public double? FuelConsumption { get; set; }

        private double? areaTotal { get; set; }

        public double? AreaTotal
        {
            get => areaTotal / 10000.0F;
            set => areaTotal = value;
        }

        public double? TemperatureMax { get; set; }

        public double? TemperatureMin { get; set; }

        public double? HumidityMax { get; set; }

        public double? HumidityMin { get; set; }

        public double? WindVelocityMax { get; set; }

        public double? WindVelocityMin { get; set; }
    }

    public class DeviceStatisticsPerWeekKey
    {
        public int WeekOfYear { get; set; }

        public EnumPositionStatus Status { get; set; }
    }

    /// <summary>
    /// Group is kept out of JSON with JsonIgnore and exposed instead through the flattened
    /// DateTime, DeviceId, AreaId and status properties below.
    /// </summary>
    public class DeviceMetricTelemetryResumeByKeys
    {
        [BsonElement("_id")]
        [JsonIgnore]
        public ResumeKeys Group { get; set; }

        public DateTime DateTime
        {
            get
            {
                // This builds a date with no time part from the grouped year, month and day. An
                // impossible combination such as month 13 makes the DateTime constructor throw.
                return new DateTime(Group.Year, Group.Month, Group.Day);
            }
        }

        public String DeviceId
        {
            get
            {
                return Group.DeviceId.ToString();
            }
        }

        public string DeviceName { get; set; }

        public String AreaId
        {
            get
            {
                // For a group with no area, the nullable ObjectId formats as an empty string.
                return Group.AreaId.ToString();
            }
        }

        public string AreaName { get; set; }

        public EnumPositionStatus? Status
        {
            get
            {
                // The stored status is passed through ToInt and cast back to the enum, and a
                // missing status stays null.
                return Group.Status.HasValue ? (EnumPositionStatus?)Group.Status.Value.ToInt() : null;
            }
        }

        public String StatusName
        {
            get
            {
                // Without a status, the name and colour fall back to empty strings instead of
                // calling Mapping.
                if (!Group.Status.HasValue)
                {
                    return "";
                }

                return Mapping.GetPositionStatusName(Group.Status.Value);
            }
        }

        public String StatusColor
        {
            get
            {
                if (!Group.Status.HasValue)
                {
                    return "";
                }

                return Mapping.GetPositionStatusColor(Group.Status.Value, "Rendavio");
            }
        }

        public double? AverageSpeed { get; set; }

        public double? AverageRpm { get; set; }

        public double? AverageSeed { get; set; }

        public double? TotalFuelConsumption { get; set; }

        public double? TotalHarvest { get; set; }

        public double? AverageHarvest { get; set; }

        public double? TotalArea { get; set; }

        public double? TotalSprayVolume { get; set; }

        public double? AverageSprayFlow { get; set; }

        public double? TotalHourmeter { get; set; }

        public double? TotalHourmeterWorked { get; set; }

        public double? TotalOdometer { get; set; }

        public double? TimeElapsed { get; set; }
    }
    /// <summary>
    /// The composite "_id" of a resume row: one calendar day per device, optionally split further
    /// by area and by status.
    /// </summary>
    public class ResumeKeys
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public ObjectId DeviceId { get; set; }
        public ObjectId? AreaId { get; set; }
        public EnumPositionStatus? Status { get; set; }
    }
}
