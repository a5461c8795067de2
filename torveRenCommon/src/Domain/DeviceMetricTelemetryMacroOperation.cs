/*
 * Stores one macro operation as a MongoDB document, with its macro, an optional driver, a
 * begin/end span, working totals and a required list of per-area entries. Each area entry has its
 * own span and optional totals. It also has two read-only time-of-day buckets, derived from its
 * begin time.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class DeviceMetricTelemetryMacroOperation
    {
        [BsonId]
        public ObjectId Id { get; set; }

        
        public ObjectId? DriverId { get; set; }

        public ObjectId DeviceMacroId { get; set; }

        [BsonIgnoreIfNull]
        public string DriverName { get; set; }

        [BsonRequired]
        public string MacroName { get; set; }

        public DateTime WhenBegin { get; set; }

        public DateTime WhenEnd { get; set; }

        [BsonRequired]
        public List<DeviceMetricTelemetryMacroOperationInArea> AreaOperations { get; set; }

        public double TotalWorkingElapsed { get; set; }

        public double TotalWorkingArea { get; set; }
    }

    public class DeviceMetricTelemetryMacroOperationInArea
    {
        [BsonRequired]
        public string AreaName { get; set; }

        public DateTime WhenBegin { get; set; }

        public DateTime WhenEnd { get; set; }

        [BsonIgnoreIfNull]
        public double? TotalWorkingArea { get; set; }

        [BsonIgnoreIfNull]
        public double? TotalWorkingElapsed { get; set; }

        /// <summary>
        /// Buckets the hour of WhenBegin as 0–11 → 1, 12–17 → 2 and 18–23 → 3, so 14:30 gives 2.
        /// The stored clock value is used as is, with no time-zone conversion.
        /// </summary>
        public byte Hours
        {
            get
            {
                var hours = WhenBegin.TimeOfDay.Hours;
                return hours < 12 ? (byte)1 : hours < 18 ? (byte)2 : (byte)3;
            }
        }

        /// <summary>
        /// Uses the same cutoffs as Hours and returns the matching label, so bucket 2 always pairs
        /// with "Tarde".
        /// </summary>
        public string MomentOfDay
        {
            get
            {
                var hours = WhenBegin.TimeOfDay.Hours;
                return hours < 12 ? "Manhã" : hours < 18 ? "Tarde" : "Noite";
            }
        }
    }
}
