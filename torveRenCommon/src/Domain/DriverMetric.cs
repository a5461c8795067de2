/*
 * Holds one driver's aggregated driving figures for a date as a MongoDB document. These cover
 * speeds, distances, time totals in seconds and counters for many kinds of exceeded limit. The
 * time totals are stored as raw seconds. Getters turn them into text through
 * DateTimeUtil.GetFormattedTimeSpan and turn the UTC start and end times into local times.
 * DriverName and Plates are marked BsonIgnore, so they are never saved and stay null on a loaded
 * document until something sets them. Directions holds device direction entries, and one getter
 * reduces them to the distinct device IDs.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Domain;

public class DriverMetric
{
    [BsonId]
    public ObjectId ID { get; set; }

    [BsonRequired]
    public ObjectId DriverId { get; set; }

    [BsonRequired]
    public double AverageSpeed { get; set; }

    [BsonRequired]
    public double MaxSpeed { get; set; }

    [BsonRequired]
    public double Distance { get; set; }

    [BsonIgnoreIfNull]
    public double DistanceOutOfAllowedPeriod { get; set; }

    [BsonIgnoreIfNull]
    public double DistanceTraveledOverMaximumSpeed { get; set; }

    [BsonIgnoreIfNull]
    public int TotalOnPercentage { get; set; }

    [BsonIgnoreIfNull]
    public int TotalOffPercentage { get; set; }

    [BsonRequired]
    public int TotalTimeInSeconds { get; set; }

    [BsonIgnoreIfNull]
    public int TotalTimOnMovingInSeconds { get; set; }
    
    [BsonIgnoreIfNull]
    public int TotalTimeEngineOnInSeconds { get; set; }

    [BsonIgnoreIfNull]
    public int TotalOnOutOfAllowedPeriod { get; set; }

    [BsonIgnoreIfNull]
    public int TotalTimeOverMaximumSpeed { get; set; }

    /// <summary>
    /// The long and short text forms differ only in the first flag passed to GetFormattedTimeSpan;
    /// all other flags are false.
    /// </summary>
    [BsonIgnore]
    public string TotalTime
    {
        get
        {
            return DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalTimeInSeconds), true, false, false, false, false);
        }
    }

    /// <summary>
    /// Formats TotalTimOnMovingInSeconds, e.g. 3,725 seconds becomes a TimeSpan of 1 h 2 min 5 s
    /// before formatting.
    /// </summary>
    [BsonIgnore]
    public string TotalTimeMoving
    {
        get
        {
            return DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalTimOnMovingInSeconds), true, false, false, false, false);
        }
    }   
    
    [BsonIgnore]
    public string TotalTimeShort
    {
        get
        {
            return DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalTimeInSeconds), false, false, false, false, false);
        }
    }

    [BsonIgnore]
    public string TotalTimeMovingShort
    {
        get
        {
            return DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalTimOnMovingInSeconds), false, false, false, false, false);
        }
    }

    [BsonIgnore]
    public string TotalTimeEngineOnShort
    {
        get
        {
            return DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalTimeEngineOnInSeconds), false, false, false, false, false);
        }
    }

    [BsonIgnoreIfNull]
    public int NumberOfStopsOn { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedExceed { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedExceed0Percent { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedExceed10Percent { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedExceed20Percent { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedExceed50Percent { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedRoadExceed { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedRoadExceed10Percent { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedRoadExceed20Percent { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedRoadExceed50Percent { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfRpmMovingExceed { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfRpmStoppedExceed { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfSpeedRpmExceed { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfMovingOutsideAllowedPeriod { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfUninterruptedDrivingExceeded { get; set; }

    [BsonIgnoreIfNull]
    public List<DeviceDirection> Directions { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfAccelerationExceed { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfDecelerationExceed { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfCurveExceed { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfAccelerationExceedDangerous { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfDecelerationExceedDangerous { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfCurveExceedDangerous { get; set; }

    [BsonIgnoreIfNull]
    public int NumberOfIdlingTimeExceed { get; set; }

    [BsonIgnore]    
    public string DriverName { get; set; }

    /// <summary>
    /// Returns null when Directions is null, an empty list when it is empty, and otherwise each
    /// DeviceId once, however many entries share it.
    /// </summary>
    [BsonIgnore]
    public List<string> DirectionsDeviceList
    {
        get
        {
            if (Directions == null)
                return null;

            return Directions.Select(x => x.DeviceId).Distinct().ToList();
        }
    }
    
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? StartTime { get; set; }
    
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? EndTime { get; set; }
    
    /// <summary>
    /// Unlike StartTime and EndTime, the metric date is read back with Kind Unspecified, not UTC.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
    public DateTime Date { get; set; }

    [BsonIgnore]
    public string Plates { get; set; }

    /// <summary>
    /// Returns null both when StartTime is missing and when it holds DateTime.MinValue, so a
    /// default timestamp never shows up as a real local time.
    /// </summary>
    [BsonIgnore]
    public DateTime? LocalStartTime => StartTime is null || StartTime == DateTime.MinValue ? null : StartTime.Value.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); 

    [BsonIgnore]
    public DateTime? LocalEndTime => EndTime is null || EndTime == DateTime.MinValue ? null : EndTime.Value.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); 
}
