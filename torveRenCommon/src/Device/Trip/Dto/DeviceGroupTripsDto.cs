/*
 * Summarizes one device's trips within a group over a period. It holds times, odometers, speeds,
 * distances, idling consumption and time totals in milliseconds, each total paired with a
 * formatted string. The alert counts are derived on every read by filtering the nested Events list
 * by event type. Each event carries its own time, location, speed and formatted values.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Device.Trip.Dto;

public class DeviceGroupTripsDto
{
    public string? GroupId { get; set; }
    public string? GroupName { get; set; }
    public string?  DeviceId { get; set; }
    public string?  DeviceName { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }

    public double? StartOdometer { get; set; }

    public double? EndOdometer { get; set; }
    
    public double AverageSpeed { get; set; }
    public double AverageSpeedExceeded { get; set; }
    public double? MaxSpeed { get; set; }
    public double Distance { get; set; }
    public double DistanceOutOfAllowedPeriod { get; set; }
    
    public double IdlingConsumption { get; set; }

    public int NumberOfVisits { get; set; }

    public double TotalTime { get; set; }

    public double TotalTimeMoving { get; set; }
    public double TotalTimeEngine { get; set; }
    public double TotalTimeIdlingTolerance { get; set; }
    public double TotalTimeOverMaximumSpeed { get; set; }

    /// <summary>
    /// All five formatted totals use the same flag set. It matches the one AreaDataDto uses for
    /// TotalIn.
    /// </summary>
    public string TotalTimeFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTime), false, true, true, false, false);

    public string TotalTimeMovingFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTimeMoving), false, true, true, false, false);

    public string TotalTimeEngineFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTimeEngine), false, true, true, false, false);

    public string TotalTimeIdlingToleranceFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTimeIdlingTolerance), false, true, true, false, false);
    public string TotalTimeOverMaximumSpeedFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTimeOverMaximumSpeed), false, true, true, false, false);
    
    /// <summary>
    /// Must be set before any of the Number properties below is read, because each one filters this
    /// list.
    /// </summary>
    public List<EventsDto> Events { get; set; }

    /// <summary>
    /// Each count re-scans Events on every read. Example: two AREA_IN events and one SPEED_EXCEED
    /// event give NumberAreaInAlerts 2 and NumberOfSpeedExceed 1, with the other counts 0.
    /// </summary>
    public int NumberAreaInAlerts => Events.Where(w => w.Type == EnumEventLogType.AREA_IN).Count();
    public int NumberIdlingTimeAlerts => Events.Where(w => w.Type == EnumEventLogType.IDLING_TIME).Count();
    public int NumberOfSpeedRpmExceed => Events.Where(w => w.Type == EnumEventLogType.SPEED_RPM_EXCEED).Count();
    public int NumberOfRpmStoppedExceed => Events.Where(w => w.Type == EnumEventLogType.RPM_STOPPED_EXCEED).Count();
    public int NumberOfRpmMovingExceed => Events.Where(w => w.Type == EnumEventLogType.RPM_MOVING_EXCEED).Count();
    
    public int NumberOfSpeedExceed => Events.Where(w => w.Type == EnumEventLogType.SPEED_EXCEED).Count();

    /// <summary>
    /// One logged event as listed under a device's group trips.
    /// </summary>
    public class EventsDto
    {
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Recomputed on each read by converting CreationTime to the E_SOUTH_AMERICA_STANDARD_TIME
        /// zone. CreationTime itself stays unconverted.
        /// </summary>
        public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        public string? DeviceName { get; set; }
        public string? DriverName { get; set; }
        public string? AreaName { get; set; }
        public double TotalTime { get; set; }

        public string TotalTimeFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalTime), false, true, true, false,
            false);
        public EnumEventLogType Type { get; set; }

        /// <summary>
        /// Display text comes from the enum value's description.
        /// </summary>
        public string TypeName => Type.GetDescription();
        public LocationNew Location { get; set; }
        /// <summary>
        /// Falls back to an empty string when Location or its road type name is null.
        /// </summary>
        public string RoadTypeName => Location?.RoadTypeName ?? "";
        public double? TotalDistance { get; set; }
        public double? AverageSpeed { get; set; }
        public double Speed { get; set; }
    }
}
