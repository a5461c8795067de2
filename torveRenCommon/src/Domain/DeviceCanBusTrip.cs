/*
 * Describes one CAN bus trip of a device as stored in MongoDB, together with the per-range time
 * shares recorded for it. Fields marked BsonIgnoreIfNull are left out of the stored document when
 * null. Fields marked BsonIgnore are never written to or read from it. BsonRequired makes
 * deserialization fail when its element is absent. The read-only properties derive display values
 * from the stored ones: local creation time, kilometers per liter, and TimeSpan forms of the
 * minute and second counters.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class DeviceCanBusTrip
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId DeviceId { get; set; }

        /// <summary>
        /// Nullable so a trip can have no driver, in which case the element is omitted from BSON;
        /// JSON output goes through ObjectIdConverter instead of Newtonsoft's default handling.
        /// </summary>
        [BsonIgnoreIfNull]        
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? DriverId { get; set; }

        /// <summary>
        /// Not persisted, so a trip read from the database has DeviceName null until code fills it.
        /// </summary>
        [BsonIgnore]
        public string DeviceName { get; set; }

        [BsonIgnoreIfNull]
        [Description("em minutos")]
        public int? StartHourmeter { get; set; }

        [Description("em minutos")]
        [BsonIgnoreIfNull]
        public int? EndHourmeter { get; set; }

        /// <summary>
        /// Not persisted, so it is null after a database read unless code assigns it.
        /// </summary>
        [BsonIgnore]
        public int? TotalHourmeter { get; set; }

        [BsonIgnoreIfNull]
        [Description("em km")]
        public double? StartOdometer { get; set; }

        [BsonIgnoreIfNull]
        [Description("em km")]
        public double? EndOdometer { get; set; }

        /// <summary>
        /// Not persisted either; KilometersPerLiter reads it as 0 when it was never assigned, which
        /// yields 0 whenever TotalConsumption is a nonzero number.
        /// </summary>
        [BsonIgnore]
        [Description("em km")]
        public double? TotalOdometer { get; set; }

        /// <summary>
        /// Start, end and idling consumption are described in tenths of liters, while
        /// TotalConsumption, which KilometersPerLiter divides by, is described in liters.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("em décimos de litros")]
        public double? StartConsumption { get; set; }

        [BsonIgnoreIfNull]
        [Description("em décimos de litros")]
        public double? EndConsumption { get; set; }

        [Description("em décimos de litros")]
        [BsonIgnoreIfNull]
        public double? IdlingConsumption { get; set; }

        [Description("em minutos")]
        [BsonIgnoreIfNull]
        public double? EngineOn { get; set; }

        [Description("em minutos")]
        [BsonIgnoreIfNull]
        public double? SlowRunning { get; set; }

        [Description("em minutos")]
        [BsonIgnoreIfNull]
        public double? EngineOnMoving { get; set; }

        [Description("em minutos")]
        [BsonIgnoreIfNull]
        public double? EngineOnWithMotorBrake { get; set; }

        [Description("em minutos")]
        [BsonIgnoreIfNull]
        public double? IdlingTime { get; set; }

        [Description("em minutos")]
        [BsonIgnoreIfNull]
        public double? IdlingTimeOverTolerance { get; set; }

        [Description("em segundos")]
        [BsonIgnoreIfNull]
        public double? TimeWithSpeedExceeded { get; set; }

        [Description("em litros")]
        [BsonIgnoreIfNull]
        public double? TotalConsumption { get; set; }

        [BsonIgnoreIfNull]
        public double? CO2Emission { get; set; }

        /// <summary>
        /// Each list holds range buckets with the share of trip time spent inside each range; a
        /// null list is left out of the stored document.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<DeviceCanBusTripRange> SpeedRange { get; set; }

        [BsonIgnoreIfNull]
        public List<DeviceCanBusTripRange> RpmRange { get; set; }

        [BsonIgnoreIfNull]
        public List<DeviceCanBusTripRange> AcceleratorRange { get; set; }

        [BsonIgnoreIfNull]
        public List<DeviceCanBusTripRange> TurboRange { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalNeutralNumber { get; set; }

        [BsonIgnoreIfNull]
        [Description("em segundos")]
        public int? TotalNeutralTime { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalAbruptAcceleration { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalSpeedExceed { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalAbruptDeceleration { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalAbruptCurve { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalOfLowFuelLevel { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalOfMaxFuelLevelDrop { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalOfLowAdBlueLvl { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalOfSupply { get; set; }
        
        [BsonIgnoreIfNull]
        public int? TotalOfRpmExceed { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalOfNeutralPoint { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalOfEngineOffToleranceAfterStop { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalOfKickdown { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalIdlingTime { get; set; }

        /// <summary>
        /// Stored as UTC; the Kind option makes the driver hand back values with DateTimeKind.Utc
        /// after a read.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Computed from CreationTime on every access through ToLocal with
        /// EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME, and never stored.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get
            {
                return this.CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        [BsonIgnore]
        // calcula media de km por litro
        public double KilometersPerLiter
        {
            get
            {                
                // Null values count as 0 and the division is in double, so it never throws: 120 km
                // over 10 gives 12, zero consumption with a positive distance gives
                // PositiveInfinity, and both zero or null give NaN.
                return this.TotalOdometer.GetValueOrDefault() / this.TotalConsumption.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Like the other minute-based Formatted properties, rounds with Math.Round's default
        /// to-even rule before converting, so 90.4 becomes 90 and shows as 01:30:00, 2.5 becomes 2,
        /// and a null counter shows as 00:00:00.
        /// </summary>
        [BsonIgnore]
        public TimeSpan EngineOnFormatted
        {
            get
            {
                return TimeSpan.FromMinutes(Math.Round(this.EngineOn.GetValueOrDefault()));
            }
        }

        [BsonIgnore]
        public TimeSpan SlowRunningFormatted
        {
            get
            {
                return TimeSpan.FromMinutes(Math.Round(this.SlowRunning.GetValueOrDefault()));
            }
        }

        [BsonIgnore]
        public TimeSpan EngineOnMovingFormatted
        {
            get
            {              
                return TimeSpan.FromMinutes(Math.Round(this.EngineOnMoving.GetValueOrDefault()));
            }
        }

        [BsonIgnore]
        public TimeSpan EngineOnWithMotorBrakeFormatted
        {
            get
            {
                return TimeSpan.FromMinutes(Math.Round(this.EngineOnWithMotorBrake.GetValueOrDefault()));
            }
        }

        [BsonIgnore]
        public TimeSpan IdlingTimeFormatted
        {
            get
            {                
                return TimeSpan.FromMinutes(Math.Round(this.IdlingTime.GetValueOrDefault()));
            }
        }

        [BsonIgnore]
        public TimeSpan IdlingTimeOverToleranceFormatted
        {
            get
            {                
                return TimeSpan.FromMinutes(Math.Round(this.IdlingTimeOverTolerance.GetValueOrDefault()));
            }
        }

        [BsonIgnore]
        public TimeSpan TimeWithSpeedExceededFormatted
        {
            get
            {
                // Uses seconds instead of minutes, matching the unit of TimeWithSpeedExceeded,
                // with the same to-even rounding: 75.5 rounds to 76 and shows as 00:01:16.
                return TimeSpan.FromSeconds(Math.Round(this.TimeWithSpeedExceeded.GetValueOrDefault()));
            }
        }

        /// <summary>
        /// Every property starts at its default, so nullable counters and lists are null until set.
        /// </summary>
        public DeviceCanBusTrip()
        {
        }
    }

    /// <summary>
    /// One bucket of a range histogram; Start and Value must be present in the stored element,
    /// while End is left out when null.
    /// </summary>
    public class DeviceCanBusTripRange
    {
        /// <summary>
        /// Intervalo escolhido como “intervalo mínimo”
        /// </summary>
        [BsonRequired]
        public int Start { get; set; }

        /// <summary>
        /// Intervalo escolhido como “intervalo máximo”
        /// </summary>
        [BsonIgnoreIfNull]
        public int? End { get; set; }

        /// <summary>
        /// Valor percentual de tempo no trajeto dentro do intervalo informado
        /// </summary>
        [BsonRequired]
        public double Value { get; set; }

        /// <summary>
        /// Not persisted, so it reads as false on every range loaded from the database, whatever it
        /// was when saved.
        /// </summary>
        [BsonIgnore]
        public bool IsPercentage { get; set; }
    }
}
