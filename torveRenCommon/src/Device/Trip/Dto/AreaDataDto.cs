/*
 * Reports one device's presence in a named area. It records device, group and management names,
 * drivers, entry and exit times, odometer readings, distances inside and outside, and several time
 * totals. Each time is a double in milliseconds and has a matching string built by
 * DateTimeUtil.GetFormattedTimeSpan. For the nullable times that string is empty when the source
 * is null. A derived percentage compares the time inside with the allowed time.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using Newtonsoft.Json;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using DateTimeUtil = _torveRen.Common.Utilities.DateTimeUtil;

namespace _torveRen.Common.Device.Trip.Dto;

public class AreaDataDto
{
    public string Id { get; set; }

    public List<string> TripIds { get; set; }
    public string DeviceId { get; set; }
    public string DeviceName { get; set; }
    public string DeviceGroupId { get; set; }
    public string DeviceGroupName { get; set; }
    public string DeviceManagementId { get; set; }
    public string DeviceManagementName { get; set; }

    public string DriverNames { get; set; }
    public string AreaName { get; set; }
    public string AreaTypeId { get; set; }
    public string AreaTypeName { get; set; }
    public DateTime? EntranceTime { get; set; }
    public DateTime? ExitTime { get; set; }

    public double StartOdometer { get; set; }
    public double EndOdometer { get; set; }

    /// <summary>
    /// Time spent inside the area in milliseconds, as TotalInFormatted and AllowedPeriodPercent
    /// read it.
    /// </summary>
    public double TotalIn { get; set; }

    public double TotalTripDistance { get; set; }
    public double DistanceIn { get; set; }
    public double DistanceOut { get; set; }

    public double TravelTimeOut { get; set; }

    /// <summary>
    /// The total-style fields pass true as the second formatting flag. These are TotalIn,
    /// TravelTimeOut and TotalTimeAllowed. Ignition, engine, moving and working pass false there.
    /// The flag meanings live in DateTimeUtil.
    /// </summary>
    public string TotalInFormatted =>
        DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalIn), false, true, true, false, false);

    public string TravelTimeOutFormatted =>
        DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TravelTimeOut), false, true, true, false, false);

    public int NumberOfVisits { get; set; }

    public string DevicePeriodOfMovement { get; set; }
    public double? TotalTimeAllowed { get; set; }

    /// <summary>
    /// Gives an empty string when no allowed time is set, rather than a formatted zero.
    /// TotalInFormatted, by contrast, always formats.
    /// </summary>
    public string TotalTimeAllowedFormatted => TotalTimeAllowed == null
        ? string.Empty
        : DateTimeUtil.GetFormattedTimeSpan(
            TimeSpan.FromMilliseconds(TotalTimeAllowed.Value),
            false, true, true, false, false);

    /// <summary>
    /// Null when the allowed time is missing or zero, which avoids dividing by zero. Otherwise it
    /// is rounded to two decimals. Example: TotalIn 5,400,000 ms with 7,200,000 ms allowed gives
    /// 75. A value over 100 means more time inside than allowed.
    /// </summary>
    public double? AllowedPeriodPercent => TotalTimeAllowed is null or 0
        ? null
        : Math.Round(TotalIn / TotalTimeAllowed.Value * 100, 2);

    public double? IgnitionTime { get; set; }

    /// <summary>
    /// Uses the same flags as engine, moving and working time, differing from the total-style
    /// fields only in the second flag.
    /// </summary>
    public string IgnitionTimeFormatted => IgnitionTime == null
        ? string.Empty
        : DateTimeUtil.GetFormattedTimeSpan(
            TimeSpan.FromMilliseconds(IgnitionTime.Value),
            false, false, true, false, false);

    public double? EngineTime { get; set; }

    public string EngineTimeFormatted => EngineTime == null
        ? string.Empty
        : DateTimeUtil.GetFormattedTimeSpan(
            TimeSpan.FromMilliseconds(EngineTime.Value),
            false, false, true, false, false);

    public double? MovingTime { get; set; }

    public string MovingTimeFormatted => MovingTime == null
        ? string.Empty
        : DateTimeUtil.GetFormattedTimeSpan(
            TimeSpan.FromMilliseconds(MovingTime.Value),
            false, false, true, false, false);

    /// <summary>
    /// Only code in this assembly can set DriverId.
    /// </summary>
    public string DriverId { get; internal set; }

    public double? WorkingTime { get; set; }

    public string WorkingTimeFormatted => WorkingTime == null
        ? string.Empty
        : DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(WorkingTime.Value),
            false, false, true, false, false);

    public double? AreaTotal { get; set; }
    public double? ApplicationTotalVolume { get; set; }
    public double? AverageSpeed { get; set; }
    public double? AverageRpm { get; set; }
    public string Justification { get; set; }
    public PointData Point { get; set; }
    public List<string> Attachments { get; set; }
}
