/*
 * Computes a trip's distance figures from odometer readings and, where those are missing or flat,
 * from speed and time. The first and last nonzero odometer readings give start, end and total,
 * with the previous trip's odometer as a fallback. Messages flagged RunningOutsidePeriod supply
 * separate outside-period bounds. Each state's index pairs are then walked to sum odometer deltas
 * for RunningOutsidePeriod and speed-based estimates for Working, Dislocating and Maneuvering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;

namespace _torveRen.Common.Device.Trip.Model;

internal class Distance
{
    internal static DistanceData Run
    (
        Dictionary<Compute.TripState, List<int>> indexes,
        List<DeviceMessageNew> messages,
        Domain.Device device,
        double? lastTripOdometer = null
    )
    {
        var runningOutsidePeriodMetric = new Compute.Metrics();
        var indexSchedule = new Compute.Index();
        var startOdometer = messages
            .FirstOrDefault(x => x.Telemetry.Odometer != null && x.Telemetry.Odometer != 0)
            ?.Telemetry.Odometer;

        var endOdometer = messages
            .LastOrDefault(x => x.Telemetry.Odometer != null && x.Telemetry.Odometer != 0)
            ?.Telemetry.Odometer;

        // With no usable odometer, start and end both take lastTripOdometer (or 0). Total is then
        // 0, so the speed-based estimate is reported instead.
        if (startOdometer == null)
        {
            startOdometer = lastTripOdometer ?? 0;
            endOdometer = startOdometer;
        }

        // Example: start 1200.5 and end 1212.5 give total 12, while a total of 0 or below falls
        // back to estimatedTotal.
        var total = endOdometer - startOdometer;
        double estimatedTotal = 0;
        double workingOdometer = 0;
        double maneuveringOdometer = 0;

        var startOdometerOutsidePeriod = messages
            .FirstOrDefault(x => x.Telemetry.Odometer != null && x.Telemetry.Odometer != 0 &&
                                 x.Flag.RunningOutsidePeriod == true)
            ?.Telemetry.Odometer;
        var endOdometerOutsidePeriod = messages.LastOrDefault(x =>
                x.Telemetry.Odometer != null &&
                x.Telemetry.Odometer != 0 &&
                x.Flag.RunningOutsidePeriod == true)
            ?.Telemetry.Odometer;

        foreach (var index in indexes)
        {
            if (index.Value.Count == 0) continue;

            // The pair list is copied so that RemoveRange below leaves the caller's lists intact.
            // Each pair is a [start, end] of inclusive positions into messages.
            var indexList = index.Value.ToList();
            while (indexList?.Count > 0)
            {
                indexSchedule.startIndex = indexList[0];
                indexSchedule.endIndex = indexList[1];
                indexSchedule.packs = messages.GetRange(indexSchedule.startIndex,
                    (indexSchedule.endIndex - indexSchedule.startIndex) + 1);
                switch (index.Key)
                {
                    case Compute.TripState.RunningOutsidePeriod:
                        // Under nullable arithmetic, a segment with no nonzero odometer makes the
                        // sum null, and it stays null for every later segment.
                        runningOutsidePeriodMetric.distance ??= 0;
                        runningOutsidePeriodMetric.distance +=
                            indexSchedule.packs.LastOrDefault(x => x.Telemetry.Odometer != null && x.Telemetry.Odometer != 0)
                                ?.Telemetry.Odometer -
                            indexSchedule.packs.FirstOrDefault(x =>
                                    x.Telemetry.Odometer != null && x.Telemetry.Odometer != 0)
                                ?.Telemetry.Odometer;
                        break;
                    // Working and Maneuvering distances are also added to estimatedTotal, while
                    // Dislocating counts only there. States without a case, such as Moving and
                    // Idling, are skipped.
                    case Compute.TripState.Working:
                        estimatedTotal += GetDistance(indexSchedule.packs);
                        workingOdometer += GetDistance(indexSchedule.packs);
                        break;
                    case Compute.TripState.Dislocating:
                        estimatedTotal += GetDistance(indexSchedule.packs);
                        break;
                    case Compute.TripState.Maneuvering:
                        estimatedTotal += GetDistance(indexSchedule.packs);
                        maneuveringOdometer += GetDistance(indexSchedule.packs);
                        break;
                }

                indexList.RemoveRange(0, 2);
            }
        }

        return new DistanceData
        {
            StartOdometer = startOdometer,
            EndOdometer = endOdometer,
            Total = total > 0 ? total : estimatedTotal,
            RunningOutsidePeriod = runningOutsidePeriodMetric.distance,
            StartOdometerOutsidePeriod = startOdometerOutsidePeriod,
            EndOdometerOutsidePeriod = endOdometerOutsidePeriod,
            ManeuveringOdometer = maneuveringOdometer,
            WorkingOdometer = workingOdometer
        };
    }

    /// <summary>
    /// Estimates kilometres by treating positive speeds as km/h. Their average divided by 3.6 gives
    /// m/s, multiplying by the seconds between the first and last positive-speed messages gives
    /// metres, and dividing by 1000 gives kilometres. Example: 36 km/h is 10 m/s, and over 600 s
    /// that is 6000 m, returned as 6. Segments with no positive speed return 0.
    /// </summary>
    private static double GetDistance(IReadOnlyList<DeviceMessageNew> packs)
    {
        var speeds = packs.Where(x => x.Telemetry.Speed > 0);
        if (speeds.Count() > 0)
        {
            var speed = speeds.Average(x => x.Telemetry.Speed) / 3.6;
            var seconds = (speeds.Last().PositionDateTime - speeds.First().PositionDateTime).TotalSeconds;
            // speed is nullable because Telemetry.Speed is, but the count check above already
            // ensures there are values to average.
            if (speed != null)
            {
                return (speed.Value * seconds) / 1000;
            }
        }
        else
        {
            return 0;
        }

        return 0;
    }
}
