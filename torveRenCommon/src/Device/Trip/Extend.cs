/*
 * Turns stored trip records into continuous per-device timelines and rolls trips up into per-area
 * visit summaries. FillWithStoppedTime and FillWithStoppedTimeByIntervalList insert synthetic
 * stopped entries, marked with ObjectId.Empty, before, between and after real trips. They also add
 * one whole-interval entry per device with no trips, and price each gap with GetOutsidePeriod.
 * GroupTripsByArea flattens trip areas, chains back-to-back stays per area and device, builds one
 * DTO per chain through CreateAreaDto, then lets SetDistanceFromLastArea fill the gap distance and
 * time between a device's consecutive visits. GroupAreasTripsAndSetTotalTimeAllowed and
 * GroupTripsByDeviceAndGroup produce further summaries, and the class keeps no fields.
 */
using System.Text;
using MongoDB.Bson;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Device.Trip.Dto;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using static _torveRen.Common.Device.Trip.Dto.DeviceGroupTripsDto;

namespace _torveRen.Common.Device.Trip;

/// <summary>
/// Holds only static helpers. The methods whose first parameter is marked this are extension
/// methods on List&lt;DeviceTrip&gt;.
/// </summary>
public static class Extend
{
    /// <summary>
    /// Returns the trips of every listed device plus filler entries, so each device covers interval
    /// without holes, ordered by device id and then start time. Each filler's
    /// TotalTimeOutsidePeriod is GetOutsidePeriod over its own span, in milliseconds. Every trip's
    /// DeviceId should appear in devices: the device is looked up by id and handed to
    /// GetOutsidePeriod, which dereferences it, so a missing device throws as soon as the gap
    /// yields any hourly point.
    /// </summary>
    public static List<DeviceTrip> FillWithStoppedTime(this List<DeviceTrip> data, Interval interval, List<Domain.Device> devices, List<DeviceTrip> lastTrips = null)
    {
        // With no trips at all, each device gets a single entry spanning the whole interval. Its
        // only area, when present, is the LastArea of that device's entry in lastTrips, stretched
        // to the interval bounds.
        if (data.Count == 0)
        {
            var toReturn = new List<DeviceTrip>();
            foreach (var device in devices)
            {
                var totalPeriod = GetOutsidePeriod(new Interval(interval.Start,interval.End), device);
                // Null entries in lastTrips are skipped. When the list holds several trips for one
                // device, the first in list order wins.
                var lastTrip = lastTrips != null ? lastTrips.Where(x => x != null).FirstOrDefault(x => x.DeviceId == device.ID)  : null;
                toReturn.Add(
                    new DeviceTrip
                    {
                        Id = ObjectId.Empty,
                        StartTime = interval.Start,
                        EndTime = interval.End,
                        DeviceName = device.Name,
                        DeviceId = device.ID,
                        TotalTimeOutsidePeriod = totalPeriod.TotalMilliseconds,
                        DeviceGroupId = device.DeviceGroupId,
                        DeviceGroupName = device.DeviceGroupName,
                        DeviceManagementId = device.ManagementId,
                        DeviceManagementName = device.ManagementName,
                        Areas = lastTrip?.LastArea !=null ? new ()
                        {
                            new()
                            {
                                Id = lastTrip.LastArea.Id,
                                AreaTypeId = lastTrip.LastArea.AreaTypeId,
                                AreaTypeName = lastTrip.LastArea.AreaTypeName,
                                Code = lastTrip.LastArea.Code,
                                Name = lastTrip.LastArea.Name,
                                Type = lastTrip.LastArea.Type,
                                EntranceTime = interval.Start,
                                ExitTime = interval.End
                            }
                        } : null
                    });
            }

            return toReturn;
        }

        // Devices with at least one trip are handled in the loop below. The others,
        // devicesMissing, get whole-interval entries after it.
        var tripDevicesIds = data.Select(s => s.DeviceId).Distinct().ToList();

        var devicesMissing = devices.Where(w => !tripDevicesIds.Contains(w.ID)).ToList();
        
        // Groups the trips by device id as a string. Order between groups doesn't matter, because
        // the result is sorted again before returning.
        var tripsGroupByDevice = data.Select(x => x).GroupBy(o => new { DeviceId = o.DeviceId.ToString() }).OrderBy(o => o.Key.DeviceId).ToList();

        List<DeviceTrip> toResult = new();
        
        foreach (var day in tripsGroupByDevice)
        {
            List<DeviceTrip> newListGrouped = new ();
            // Each group holds one device's trips. They are sorted by start time so that
            // consecutive items bound each gap.
            var orderedTrips = day.Select(s => s).OrderBy(x => x.StartTime).ToList();
            // The loop below empties orderedTrips, so this copy keeps the sorted trips for reading
            // the first and last trip afterwards.
            var interv = new List<DeviceTrip>(orderedTrips);
            // Each pass emits the head trip and, if another trip follows, a filler from its end to
            // the next trip's start. The gap length isn't checked, so touching trips yield a
            // zero-length filler and overlapping trips a negative one.
            while (orderedTrips.Count > 0)
            {
                var curr = orderedTrips[0];
                var next = orderedTrips.Count > 1 ? orderedTrips[1] : null;

                newListGrouped.Add(curr);
                orderedTrips.RemoveAt(0);

                // Preenche o intervalo entre o fim do curr e o início do next
                if (next != null)
                {
                    // Resolved from devices rather than taken from the trip, because
                    // GetOutsidePeriod needs the device's PeriodOfMovement.
                    var device = devices.FirstOrDefault(f => f.ID == curr.DeviceId);
                    var missingTime = GetOutsidePeriod(new Interval(curr.EndTime, next.StartTime), device);
                    // The stopped span is pinned to the next trip's starting position and
                    // odometer, with start and end equal, so it contributes no distance. Message
                    // ids come from the trip before the gap. The area is that trip's LastArea,
                    // re-timed to the gap.
                    var fillerTripStoppedMachine = new DeviceTrip
                    {
                        Id = ObjectId.Empty,
                        StartTime = curr.EndTime,
                        EndTime = next.StartTime,
                        Location = new DeviceTrip.LocationData
                        {
                            Start = next.Location?.Start,
                            End = next.Location?.Start
                        },
                        Distance = new DeviceTrip.DistanceData
                        {
                            StartOdometer = next.Distance?.StartOdometer,
                            EndOdometer = next.Distance?.StartOdometer
                        },
                        TotalTimeOutsidePeriod = missingTime.TotalMilliseconds,
                        StartMessageId = curr.StartMessageId,
                        EndMessageId  = curr.EndMessageId,
                        Areas = curr.LastArea != null ? new()
                        {
                            new()
                            {
                                Id = curr.LastArea.Id,
                                AreaTypeId = curr.LastArea.AreaTypeId,
                                AreaTypeName = curr.LastArea.AreaTypeName,
                                Code = curr.LastArea.Code,
                                Name = curr.LastArea.Name,
                                Type = curr.LastArea.Type,
                                EntranceTime = curr.EndTime,
                                ExitTime = next.StartTime
                            }
                        }: null,
                        DeviceName = curr.DeviceName,
                        DeviceId = curr.DeviceId,
                        DeviceShortId = curr.DeviceShortId,
                        DeviceGroupId = curr.DeviceGroupId,
                        DeviceGroupName = curr.DeviceGroupName,
                        DeviceManagementId = curr.DeviceManagementId,
                        DeviceManagementName = curr.DeviceManagementName
                    };
                    // Added right after curr, so the list alternates trip, filler, trip in time
                    // order.
                    newListGrouped.Add(fillerTripStoppedMachine);
                }
            }

            // Earliest trip of this device. A leading filler covers interval.Start up to its
            // start, using that trip's start location, odometer and FirstArea, because the device
            // was about to leave from there.
            var first = interv.First();
            // Intervalo entre o time enviado e o primeiro registro encontrado é preenchido
            if (interval.Start < first.StartTime)
            {
                var device = devices.FirstOrDefault(f => f.ID == first.DeviceId);
                var missingTime = GetOutsidePeriod(new Interval(interval.Start, first.StartTime), device);
                var fillerTripStoppedMachine = new DeviceTrip
                {
                    Id = ObjectId.Empty,
                    StartTime = interval.Start,
                    EndTime = first.StartTime,
                    Location = new DeviceTrip.LocationData
                    {
                        Start = first.Location?.Start,
                        End = first.Location?.Start
                    },
                    Distance = new DeviceTrip.DistanceData
                    {
                        StartOdometer = first.Distance?.StartOdometer,
                        EndOdometer = first.Distance?.StartOdometer
                    },
                    TotalTimeOutsidePeriod = missingTime.TotalMilliseconds,
                    StartMessageId = first.StartMessageId,
                    EndMessageId  = first.EndMessageId,
                    Areas = first.FirstArea != null ? new()
                    {
                        new()
                        {
                            Id = first.FirstArea.Id,
                            AreaTypeId = first.FirstArea.AreaTypeId,
                            AreaTypeName = first.FirstArea.AreaTypeName,
                            Code = first.FirstArea.Code,
                            Name = first.FirstArea.Name,
                            Type = first.FirstArea.Type,
                            EntranceTime = interval.Start,
                            ExitTime = first.StartTime
                        }
                    }: null,
                    DeviceName = first.DeviceName,
                    DeviceId = first.DeviceId,
                    DeviceShortId = first.DeviceShortId,
                    DeviceGroupId = first.DeviceGroupId,
                    DeviceGroupName = first.DeviceGroupName,
                    DeviceManagementId = first.DeviceManagementId,
                    DeviceManagementName = first.DeviceManagementName
                };
                // Inserted at the front to keep the list chronological. Example: interval starts
                // 06:00 and the first trip starts 07:30, giving a 06:00–07:30 filler ahead of it.
                newListGrouped.Insert(0, fillerTripStoppedMachine);
            }

            // Latest-starting trip. Its end time bounds the trailing filler.
            var last = interv.Last();

            var timeEnd = interval.End;

            if (timeEnd > last.EndTime)
            {
                // Clips the trailing filler to the current time so a stopped span never runs into
                // the future. Example: interval ends 23:59, now is 15:00 and the last trip ended
                // 14:00, giving a 14:00–15:00 filler.
                if (timeEnd > DateTimeUtil.UtcNow)
                {
                    timeEnd = DateTimeUtil.UtcNow;
                }

                var device = devices.FirstOrDefault(f => f.ID == last.DeviceId);
                var missingTime = GetOutsidePeriod(new Interval(last.EndTime, timeEnd), device);
                // Trailing filler sits at the last trip's end location and end odometer, the place
                // where the device stopped.
                var fillerTripStoppedMachine = new DeviceTrip
                {
                    Id = ObjectId.Empty,
                    StartTime = last.EndTime,
                    EndTime = timeEnd,
                    Location = new DeviceTrip.LocationData
                    {
                        Start = last.Location?.End,
                        End = last.Location?.End
                    },
                    Distance = new DeviceTrip.DistanceData
                    {
                        StartOdometer = last.Distance?.EndOdometer,
                        EndOdometer = last.Distance?.EndOdometer
                    },
                    TotalTimeOutsidePeriod = missingTime.TotalMilliseconds,
                    StartMessageId = last.StartMessageId,
                    EndMessageId  = last.EndMessageId,
                    Areas = last.LastArea != null ? new()
                    {
                        new()
                        {
                            Id = last.LastArea.Id,
                            AreaTypeId = last.LastArea.AreaTypeId,
                            AreaTypeName = last.LastArea.AreaTypeName,
                            Code = last.LastArea.Code,
                            Name = last.LastArea.Name,
                            Type = last.LastArea.Type,
                            EntranceTime = last.EndTime,
                            ExitTime = timeEnd
                        }
                    }: null,
                    DeviceName = last.DeviceName,
                    DeviceId = last.DeviceId,
                    DeviceShortId = last.DeviceShortId,
                    DeviceGroupId = last.DeviceGroupId,
                    DeviceGroupName = last.DeviceGroupName,
                    DeviceManagementId = last.DeviceManagementId,
                    DeviceManagementName = last.DeviceManagementName
                };
                newListGrouped.Add(fillerTripStoppedMachine);
            }
            toResult.AddRange(newListGrouped);
        }

        // These devices had no trip in data. Like the empty-data branch, each gets one
        // whole-interval entry, but this branch also sets DeviceShortId.
        if (devicesMissing?.Count > 0)
        {
            foreach (var device in devicesMissing)
            {
                var lastTrip = lastTrips != null ? lastTrips.Where(x => x != null).FirstOrDefault(x => x.DeviceId == device.ID)  : null;
                var totalPeriod = GetOutsidePeriod(new Interval(interval.Start,interval.End), device);
                toResult.Add(
                    new DeviceTrip
                    {
                        Id = ObjectId.Empty,
                        StartTime = interval.Start,
                        EndTime = interval.End,
                        DeviceName = device.Name,
                        DeviceId = device.ID,
                        DeviceShortId = device.ShortId,
                        TotalTimeOutsidePeriod = totalPeriod.TotalMilliseconds,
                        DeviceGroupId = device.DeviceGroupId,
                        DeviceGroupName = device.DeviceGroupName,
                        DeviceManagementId = device.ManagementId,
                        DeviceManagementName = device.ManagementName,
                        Areas = lastTrip?.LastArea != null ? new ()
                        {
                            new ()
                            {
                                Id = lastTrip.LastArea.Id,
                                AreaTypeId = lastTrip.LastArea.AreaTypeId,
                                AreaTypeName = lastTrip.LastArea.AreaTypeName,
                                Code = lastTrip.LastArea.Code,
                                Name = lastTrip.LastArea.Name,
                                Type = lastTrip.LastArea.Type,
                                EntranceTime = interval.Start,
                                ExitTime = interval.End
                            }
                        }: null
                    });
            }
        }

        // Sorting by device and start time interleaves fillers, trips and whole-interval entries
        // into one timeline per device.
        return toResult.OrderBy(o => o.DeviceId).ThenBy(o => o.StartTime).ToList();
    }

    /// <summary>
    /// Single-device variant that fills each interval of intervals on its own and returns
    /// everything, sorted by device id and start time. A trip counts for an interval only when it
    /// lies entirely inside it. A trip crossing an interval boundary therefore appears in no
    /// interval, and one inside overlapping intervals appears in each. Unlike FillWithStoppedTime,
    /// the trailing filler isn't clipped to the current time.
    /// </summary>
    public static List<DeviceTrip> FillWithStoppedTimeByIntervalList(this List<DeviceTrip> data, List<Interval> intervals, Domain.Device device, List<DeviceTrip> lastTrips = null)
    {
        var toResult = new List<DeviceTrip>();
        
        foreach (var item in intervals)
        {
            var tripsInInterval = data.Where(w => w.StartTime >= item.Start && w.EndTime <= item.End).ToList();
            
            if (tripsInInterval.Count == 0)
            {
                List<DeviceTrip> toReturn = new();
                var totalPeriod = GetOutsidePeriod(new Interval(item.Start,item.End), device);
                // Picks the device's trip whose start is nearest to the interval start in either
                // direction, by absolute tick difference. Example: interval starts 08:00,
                // candidate trips start 06:00 and 09:00, so the 09:00 trip wins with 1 hour
                // against 2. On a tie the earlier list entry wins, since OrderBy keeps input
                // order.
                var lastTrip = lastTrips != null ? lastTrips.Where(x => x != null).Where(x => x.DeviceId == device.ID).OrderBy(x => Math.Abs((x.StartTime - item.Start).Ticks)).FirstOrDefault()  : null;
                toReturn.Add(
                    new DeviceTrip
                    {
                        Id = ObjectId.Empty,
                        StartTime = item.Start,
                        EndTime = item.End,
                        DeviceName = device.Name,
                        DeviceId = device.ID,
                        DeviceShortId = device.ShortId,
                        TotalTimeOutsidePeriod = totalPeriod.TotalMilliseconds,
                        DeviceGroupId = device.DeviceGroupId,
                        DeviceGroupName = device.DeviceGroupName,
                        DeviceManagementId = device.ManagementId,
                        DeviceManagementName = device.ManagementName,
                        Areas = lastTrip?.LastArea != null ? new ()
                        {
                            new ()
                            {
                                Id = lastTrip.LastArea.Id,
                                AreaTypeId = lastTrip.LastArea.AreaTypeId,
                                AreaTypeName = lastTrip.LastArea.AreaTypeName,
                                Code = lastTrip.LastArea.Code,
                                Name = lastTrip.LastArea.Name,
                                Type = lastTrip.LastArea.Type,
                                EntranceTime = item.Start,
                                ExitTime = item.End
                            }
                        } : null
                    });
                toResult.AddRange(toReturn);
            }
            else
            {
                // tripsInInterval isn't filtered by device, so trips are still grouped per device
                // id. GetOutsidePeriod, however, always uses the device parameter.
                var tripsGroupByDevice = tripsInInterval.Select(x => x).GroupBy(o => new { DeviceId = o.DeviceId.ToString() }).OrderBy(o => o.Key.DeviceId).ToList();
                
                List<DeviceTrip> toResult2 = new();
                
                foreach (var day in tripsGroupByDevice)
                {
                    List<DeviceTrip> newListGrouped = new ();
                    // Sorted by start time so the loop below sees each gap between consecutive
                    // trips.
                    var orderedTrips = day.Select(s => s).OrderBy(x => x.StartTime).ToList();
                    while (orderedTrips.Count > 0)
                    {
                        var curr = orderedTrips[0];
                        var next = orderedTrips.Count > 1 ? orderedTrips[1] : null;

                        newListGrouped.Add(curr);
                        orderedTrips.RemoveAt(0);

                        // Preenche o intervalo entre o fim do curr e o início do next
                        if (next != null)
                        {
                            var missingTime = GetOutsidePeriod(new Interval(curr.EndTime, next.StartTime), device);
                            // Same filler shape as in FillWithStoppedTime: pinned to the next
                            // trip's start position and odometer, with curr's message ids and
                            // LastArea re-timed to the gap.
                            var fillerTripStoppedMachine = new DeviceTrip
                            {
                                Id = ObjectId.Empty,
                                StartTime = curr.EndTime,
                                EndTime = next.StartTime,
                                Location = new DeviceTrip.LocationData
                                {
                                    Start = next.Location?.Start,
                                    End = next.Location?.Start
                                },
                                Distance = new DeviceTrip.DistanceData
                                {
                                    StartOdometer = next.Distance?.StartOdometer,
                                    EndOdometer = next.Distance?.StartOdometer
                                },
                                TotalTimeOutsidePeriod = missingTime.TotalMilliseconds,
                                StartMessageId = curr.StartMessageId,
                                EndMessageId  = curr.EndMessageId,
                                Areas = curr.LastArea != null ? new()
                                {
                                    new()
                                    {
                                        Id = curr.LastArea.Id,
                                        AreaTypeId = curr.LastArea.AreaTypeId,
                                        AreaTypeName = curr.LastArea.AreaTypeName,
                                        Code = curr.LastArea.Code,
                                        Name = curr.LastArea.Name,
                                        Type = curr.LastArea.Type,
                                        EntranceTime = curr.EndTime,
                                        ExitTime = next.StartTime
                                    }
                                }: null,
                                DeviceName = curr.DeviceName,
                                DeviceId = curr.DeviceId,
                                DeviceShortId = curr.DeviceShortId,
                                DeviceGroupId = curr.DeviceGroupId,
                                DeviceGroupName = curr.DeviceGroupName,
                                DeviceManagementId = curr.DeviceManagementId,
                                DeviceManagementName = curr.DeviceManagementName
                            };
                            newListGrouped.Add(fillerTripStoppedMachine);
                        }
                    }

                    toResult2.AddRange(newListGrouped);
                }

                // The leading and trailing fillers are computed once per interval over the
                // combined list. With trips from more than one device, only the first group's
                // first entry and the last group's last entry get padded.
                var first = toResult2.First();
                // Intervalo entre o time enviado e o primeiro registro encontrado é preenchido
                if (item.Start < first.StartTime)
                {
                    // Leading gap from the interval start to the first entry, priced against the
                    // device parameter.
                    var missingTime = GetOutsidePeriod(new Interval(item.Start, first.StartTime), device);
                    var fillerTripStoppedMachine = new DeviceTrip
                    {
                        Id = ObjectId.Empty,
                        StartTime = item.Start,
                        EndTime = first.StartTime,
                        Location = new DeviceTrip.LocationData
                        {
                            Start = first.Location?.Start,
                            End = first.Location?.Start
                        },
                        Distance = new DeviceTrip.DistanceData
                        {
                            StartOdometer = first.Distance?.StartOdometer,
                            EndOdometer = first.Distance?.StartOdometer
                        },
                        TotalTimeOutsidePeriod = missingTime.TotalMilliseconds,
                        StartMessageId = first.StartMessageId,
                        EndMessageId  = first.EndMessageId,
                        Areas = first.FirstArea != null ? new()
                        {
                            new()
                            {
                                Id = first.FirstArea.Id,
                                AreaTypeId = first.FirstArea.AreaTypeId,
                                AreaTypeName = first.FirstArea.AreaTypeName,
                                Code = first.FirstArea.Code,
                                Name = first.FirstArea.Name,
                                Type = first.FirstArea.Type,
                                EntranceTime = item.Start,
                                ExitTime = first.StartTime
                            }
                        }: null,
                        DeviceName = first.DeviceName,
                        DeviceId = first.DeviceId,
                        DeviceShortId = first.DeviceShortId,
                        DeviceGroupId = first.DeviceGroupId,
                        DeviceGroupName = first.DeviceGroupName,
                        DeviceManagementId = first.DeviceManagementId,
                        DeviceManagementName = first.DeviceManagementName
                    };
                    toResult2.Insert(0, fillerTripStoppedMachine);
                }

                // The last entry of the combined list, which may itself be a between-trips filler.
                // Its end bounds the trailing gap.
                var last = toResult2.Last();

                var timeEnd = item.End;

                // No comparison with the current time here, so an interval ending in the future
                // gets a filler up to item.End.
                if (timeEnd > last.EndTime)
                {
                    var missingTime = GetOutsidePeriod(new Interval(last.EndTime, timeEnd), device);
                    var fillerTripStoppedMachine = new DeviceTrip
                    {
                        Id = ObjectId.Empty,
                        StartTime = last.EndTime,
                        EndTime = timeEnd,
                        Location = new DeviceTrip.LocationData
                        {
                            Start = last.Location?.End,
                            End = last.Location?.End
                        },
                        Distance = new DeviceTrip.DistanceData
                        {
                            StartOdometer = last.Distance?.EndOdometer,
                            EndOdometer = last.Distance?.EndOdometer
                        },
                        TotalTimeOutsidePeriod = missingTime.TotalMilliseconds,
                        StartMessageId = last.StartMessageId,
                        EndMessageId  = last.EndMessageId,
                        Areas = last.LastArea != null ? new()
                        {
                            new()
                            {
                                Id = last.LastArea.Id,
                                AreaTypeId = last.LastArea.AreaTypeId,
                                AreaTypeName = last.LastArea.AreaTypeName,
                                Code = last.LastArea.Code,
                                Name = last.LastArea.Name,
                                Type = last.LastArea.Type,
                                EntranceTime = last.EndTime,
                                ExitTime = timeEnd
                            }
                        }: null,
                        DeviceName = last.DeviceName,
                        DeviceId = last.DeviceId,
                        DeviceShortId = last.DeviceShortId,
                        DeviceGroupId = last.DeviceGroupId,
                        DeviceGroupName = last.DeviceGroupName,
                        DeviceManagementId = last.DeviceManagementId,
                        DeviceManagementName = last.DeviceManagementName
                    };
                    toResult2.Add(fillerTripStoppedMachine);
                }
                toResult.AddRange(toResult2);
            }
        }
        
        // Entries from all intervals are merged and sorted together, so overlapping intervals can
        // produce overlapping entries for the same device.
        return toResult.OrderBy(o => o.DeviceId).ThenBy(o => o.StartTime).ToList();
    }

    /// <summary>
    /// Builds one visit DTO per unbroken chain of area entries for each area and device pair,
    /// sorted by device and entrance time, with gap distance and travel time filled in. Returns
    /// null, not an empty list, when data is empty, or when filtering leaves nothing, because
    /// SetDistanceFromLastArea returns null on an empty list.
    /// </summary>
    public static List<AreaDataDto> GroupTripsByArea(List<DeviceTrip> data, List<PointOfInterestData> areas,
        List<AreaType> areasType, List<Domain.Device> userDevices)
    {
        if (data.Count == 0)
        {
            return null;
        }
        
        // Flattens every trip's Areas into trip and area pairs. An empty areas list keeps all of
        // them; otherwise only pairs whose area id appears in areas survive. The pairs are then
        // grouped by area id and device id, compared as strings.
        var groupBy = data.Where(w => w.Areas != null)
            .SelectMany(tripEntity => tripEntity.Areas,
                (tripEntity, area) => new { TripEntity = tripEntity, Area = area })
            .Where(w => areas.Select(s => s.Id.ToString()).Count() == 0 || areas.Select(s => s.Id.ToString()).Any(a => a == w.Area.Id.ToString()))
            .GroupBy(a => new { AreaId = a.Area.Id.ToString(), DeviceId = a.TripEntity.DeviceId.ToString() })
            .ToList();
        
        List<AreaDataDto> toResult = new ();
        
        foreach(var group in groupBy)
        {
            List<DeviceTrip.AreaData> groupedTripsByArea = new ();
            
            List<DeviceTrip.AreaData> previousGroupedTripsByArea = null;
            
            // Distinct ids of the real trips behind this group. Filler entries carry
            // ObjectId.Empty and are left out, so they add area time but no trip ids.
            var tripsId = group.Select(s => s.TripEntity).ToList()
                .Where(w => w.Id != ObjectId.Empty && !string.IsNullOrEmpty(w.Id.ToString()))
                .Select(s => s.Id.ToString()).Distinct().ToList();

            // Device name, group id and group name come from the group's last pair. A group is
            // never empty, so the "" fallbacks only apply to null values on that trip.
            var deviceName = group.Select(s => s.TripEntity).LastOrDefault()?.DeviceName ?? "";
            
            var deviceGroupId = group.Select(s => s.TripEntity).LastOrDefault()?.DeviceGroupId.ToString() ?? "";

            var deviceGroupName = group.Select(s => s.TripEntity).LastOrDefault()?.DeviceGroupName ?? "";
            var deviceId = group.Key.DeviceId;
            
            // Null when areas is empty or lacks this id, leaving the DTO's Point null.
            var area = areas.FirstOrDefault(f => f.Id.ToString() == group.Key.AreaId);

            var areaPoint = area != null
                ? new PointData
                {
                    Id = area.Id,
                    Latitude = area.Latitude,
                    Longitude = area.Longitude
                }
                : null;
            
            var userDevice = userDevices.FirstOrDefault(x => x.ID.ToString() == deviceId) ;
            
            var managementId = userDevice?.ManagementId.ToString() ?? string.Empty ;
            var managementName = userDevices.FirstOrDefault(x => x.ID.ToString() == deviceId)?.ManagementName;
            
            // Only enabled movement periods count. The result is null for a device missing from
            // userDevices, and CreateAreaDto then allows zero time and prints "-".
            var periods = userDevices.FirstOrDefault(x => x.ID.ToString() == deviceId)?.PeriodOfMovement?.Where(w => w.Enabled).ToList() ;
            // Entries ordered by entrance time, each paired with its trip's driver, so the
            // chaining below walks them chronologically.
            List<(DeviceTrip.AreaData Area, string driverName, ObjectId? driverid)> areaE = group.Select(s => (s.Area, s.TripEntity.DriverName, s.TripEntity.DriverId)).OrderBy(s => s.Area.EntranceTime).ToList();

            bool hasDayChanged = false;

            List<string> driverNames = new ();
            
            string driverId = null;

            for (int i = 0; i < areaE.Count; i++)
            {
                // An entry extends the current visit only when its entrance time equals the
                // previous entry's exit time exactly. Example: 08:00–09:00, 09:00–10:00 and
                // 11:00–12:00 give one visit 08:00–10:00, then a new visit starting at 11:00.
                // Fillers are built to start where the previous trip ended, which is what lets
                // trips and stops chain.
                if (groupedTripsByArea.Count == 0 || groupedTripsByArea.Last().ExitTime == areaE[i].Area.EntranceTime)
                {
                    groupedTripsByArea.Add(areaE[i].Area);
                    if (areaE[i].driverName != null && !driverNames.Contains(areaE[i].driverName))
                    {
                        driverNames.Add(areaE[i].driverName);
                    }

                    // Overwritten on every chained entry, so the visit keeps the driver id of its
                    // latest entry. A null ObjectId? becomes an empty string here.
                    driverId = areaE[i].driverid.ToString();
                    hasDayChanged = false;
                }
                else
                {
                    hasDayChanged = true;
                }

                // A single entry is emitted at once. On a break the visit built so far is emitted,
                // then the entry that broke the chain starts the next visit with its own driver
                // name and id.
                if (areaE.Count == 1 || hasDayChanged)
                {
                    toResult.Add(CreateAreaDto(groupedTripsByArea, previousGroupedTripsByArea, periods, areasType,
                        deviceId,
                        deviceName, deviceGroupId, deviceGroupName, driverNames, driverId, tripsId, areaPoint, managementId, managementName));
                    // A copy is kept because groupedTripsByArea is cleared and reused right after.
                    previousGroupedTripsByArea = new List<DeviceTrip.AreaData>(groupedTripsByArea);
                    groupedTripsByArea.Clear();
                    driverNames.Clear();
                    driverId = null;
                    groupedTripsByArea.Add(areaE[i].Area);
                    if (areaE[i].driverName != null)
                    {
                        driverNames.Add(areaE[i].driverName);
                    }
                    driverId = areaE[i].driverid.ToString();
                }
            }

            // Emits the still-open last visit. Groups with one entry were already emitted inside
            // the loop, and the count check keeps them from being emitted twice.
            if (groupedTripsByArea.Count > 0 && areaE.Count > 1)
            {
                var namesDrives = areaE.Where(x => x.driverName != null).Select(x => x.driverName).ToList().Distinct();
                driverNames.AddRange(namesDrives.Where(x => x != null).ToList());
                
                toResult.Add(CreateAreaDto(groupedTripsByArea, previousGroupedTripsByArea, periods, areasType,
                    deviceId,
                    deviceName, deviceGroupId, deviceGroupName, driverNames, driverId, tripsId, areaPoint, managementId, managementName));
                
                driverNames.Clear();
            }
        }
        // SetDistanceFromLastArea walks each device's visits in list order, so this sort by device
        // and entrance time must come first.
        return SetDistanceFromLastArea(toResult.OrderBy(o => o.DeviceId).ThenBy(o => o.EntranceTime).ToList());
    }

    /// <summary>
    /// Summarises one chain of area entries. groupedTripsByArea must be non-empty, with its first
    /// EntranceTime and last ExitTime set, since both are read through Value. The distance fields
    /// use the first non-null start odometer and the last non-null end odometer. Durations, totals
    /// and volumes are summed across entries, and speed and rpm are averaged. Id is the area's id,
    /// not a trip id.
    /// </summary>
    public static AreaDataDto CreateAreaDto(List<DeviceTrip.AreaData> groupedTripsByArea, List<DeviceTrip.AreaData> previousGroupedTripsByArea,
        List<Period> period, List<AreaType> areasType, string deviceId, string deviceName, string deviceGroupId,
        string deviceGroupName, List<string> driverNames, string driverId, List<string> tripsId, PointData point, string deviceManagementId, string deviceManagementName)
    {
        int totalTimeAllowed = 0;
        // For each date that Utils.EachInterval yields over the visit span, the allowed hours of
        // the matching weekday's period are added, in milliseconds. Example: two dates with 8-hour
        // periods give 2 × 8 × 3,600,000 = 57,600,000. The int total leaves its range past about
        // 596 hours, which is 2,147,483,647 ms.
        foreach (var date in Utils.EachInterval(new Interval(groupedTripsByArea.First().EntranceTime.Value, groupedTripsByArea.Last().ExitTime.Value)))
        {
            var per = period != null ? period.FirstOrDefault(x => x.DayOfWeek == date.DayOfWeek) : null;
            if (per != null)
            {
                totalTimeAllowed += (per.PeriodOfMovimentInHours * 60 * 60 * 1000);
            }
        }
        
        StringBuilder periodOfMovement = new();

        // Descriptions of the periods for the entrance and exit weekdays, with "-" when no period
        // or no description exists.
        var dayOfBeginEntered = period != null ? period.FirstOrDefault(x => x.DayOfWeek == groupedTripsByArea.First().EntranceTime.Value.Date.DayOfWeek)?.Description : null;
        dayOfBeginEntered ??= "-";
        
        var dayOfEndEntered = period != null ? period.FirstOrDefault(x => x.DayOfWeek == groupedTripsByArea.Last().ExitTime.Value.Date.DayOfWeek)?.Description : null;
        dayOfEndEntered ??= "-";

        // The range text appears only when the visit lasts at least a full day. Example: Monday
        // 22:00 to Tuesday 06:00 is 8 hours and shows just Monday's description. Monday 22:00 to
        // Tuesday 23:00 shows "Monday's - Tuesday's".
        if ((groupedTripsByArea.Last().ExitTime - groupedTripsByArea.First().EntranceTime).Value.TotalDays >= 1)
        {
            periodOfMovement.Append($"{dayOfBeginEntered} - {dayOfEndEntered}");
        }
        else
        {
            periodOfMovement.Append(dayOfBeginEntered);
        }
        
        AreaDataDto dto = new()
        {
            Id = groupedTripsByArea.First().Id.ToString(),
            TripIds = tripsId,
            DeviceId = deviceId,
            DeviceName = deviceName,
            DeviceGroupId = deviceGroupId,
            DeviceGroupName = deviceGroupName,
            DeviceManagementId = deviceManagementId,
            DeviceManagementName = deviceManagementName,
            DriverNames = string.Join(", ", driverNames),
            DriverId = driverId,
            Justification = groupedTripsByArea.First().Justification,
            AreaName = groupedTripsByArea.First().Name,
            AreaTypeId = groupedTripsByArea.First().AreaTypeId.ToString(),
        };
        dto.AreaTypeName = areasType.FirstOrDefault(f => f.Id == groupedTripsByArea.First().AreaTypeId)?.Name;
        // The DTO takes the Local variants of the times, while the allowed time and period text
        // above are computed from EntranceTime and ExitTime.
        dto.EntranceTime = groupedTripsByArea.First().EntranceTimeLocal;
        dto.ExitTime = groupedTripsByArea.Last().ExitTimeLocal;
        dto.TotalIn = groupedTripsByArea.Sum(s => s.TotalIn);
        // Example: first start odometer 1150, last end odometer 1200, giving 50. A missing side
        // counts as 0, so with only an end reading the result is that raw reading.
        dto.DistanceIn = (groupedTripsByArea.LastOrDefault(f => f.Distance?.EndOdometer != null)?.Distance?.EndOdometer ?? 0) - (groupedTripsByArea.FirstOrDefault(f => f.Distance?.StartOdometer != null)?.Distance?.StartOdometer ?? 0);
        dto.StartOdometer = groupedTripsByArea.FirstOrDefault(f => f.Distance?.StartOdometer != null)?.Distance?.StartOdometer.GetValueOrDefault() ?? 0;
        dto.EndOdometer = groupedTripsByArea.LastOrDefault(f => f.Distance?.EndOdometer != null)?.Distance?.EndOdometer.GetValueOrDefault() ?? 0;
        dto.TotalTimeAllowed = totalTimeAllowed;
        dto.DevicePeriodOfMovement = periodOfMovement.ToString();
        dto.IgnitionTime = groupedTripsByArea.Sum(s => s.Duration?.Ignition ?? 0);
        dto.EngineTime = groupedTripsByArea.Sum(s => s.Duration?.Engine ?? 0);
        dto.MovingTime = groupedTripsByArea.Sum(s => s.Duration?.Moving ?? 0);
        dto.WorkingTime = groupedTripsByArea.Sum(s => s.Duration?.Working ?? 0);
        dto.AreaTotal = groupedTripsByArea.Sum(s => s.Agri?.WorkingArea ?? 0);
        dto.ApplicationTotalVolume = groupedTripsByArea.Sum(s => s.Agri?.ApplicationVolume ?? 0);
        // Entries without Common, such as fillers, count as 0 in these averages. Example: speeds
        // 40 and missing give 20.
        dto.AverageSpeed = groupedTripsByArea.Average(s => s.Common?.AverageSpeed ?? 0);
        dto.AverageRpm = groupedTripsByArea.Average(s => s.Common?.AverageRpm ?? 0);
        dto.Point = point;
        dto.Attachments = groupedTripsByArea.First().Attachments;
        dto.TotalTripDistance = groupedTripsByArea.Sum(s => s.Distance?.Total ?? 0);
        
        return dto;
    }

    /// <summary>
    /// Fills DistanceOut and TravelTimeOut on the given DTOs in place and returns the same list, or
    /// null when it is empty. GroupBy keeps input order inside each device, so the list must
    /// already be sorted by entrance time. Example: previous visit ends at odometer 1000 at 10:00,
    /// next starts at 1030 at 10:45, giving DistanceOut 30 and TravelTimeOut 2,700,000 ms.
    /// </summary>
    public static List<AreaDataDto> SetDistanceFromLastArea(List<AreaDataDto> data)
    {
        if (data.Count == 0)
        {
            return null;
        }
        
        foreach (var device in data.GroupBy(g => g.DeviceId).ToList())
        {
            AreaDataDto last = null;
            int count = 0;

            foreach (var area in device.Select(s => s).ToList())
            {
                // The first visit of each device has no predecessor and gets 0 for both values.
                var distanceInLastAreawitoutThisArea =
                    last != null ? area.StartOdometer - last.EndOdometer : 0;

                // Read through Value, so both the current EntranceTime and the previous ExitTime
                // must be set.
                var tempInLastArea = last != null ? (area.EntranceTime - last.ExitTime).Value.TotalMilliseconds : 0;

                area.DistanceOut = distanceInLastAreawitoutThisArea;
                area.TravelTimeOut = tempInLastArea;

                // Inside one device group every DeviceId matches, so last always becomes the
                // current area.
                last = count == 0 || area.DeviceId == last?.DeviceId ? area : null;
                count++;
            }
        }

        return data;
    }
    
    /// <summary>
    /// Merges visit DTOs per device, and per area id and entrance date when the flags are on,
    /// summing TotalIn. Every other field comes from the first or last item in input order, so data
    /// should be sorted by entrance time for ExitTime to be the latest. TotalTimeAllowed is the
    /// first item's value, not a sum. Id isn't copied, so results carry none. Returns null on null
    /// or empty input.
    /// </summary>
    public static List<AreaDataDto> GroupAreasTripsAndSetTotalTimeAllowed(List<AreaDataDto> data, bool groupByArea = true, bool groupByDay = true)
    {
        if (data == null || data.Count == 0)
        {
            return null;
        }

        // A switched-off flag puts null in that key slot, merging all areas or all days of a
        // device. The date comes from EntranceTime.Value, which must be set.
        var toGroup = data.GroupBy(a => new { a.DeviceId, Id = groupByArea ? a.Id : null, EntranceTime = groupByDay ? (DateTime?)a.EntranceTime.Value.Date : null }).ToList();
        List<AreaDataDto> result = new List<AreaDataDto>();

        foreach (var item in toGroup)
        {
            var totalIn = item.Sum(area => area.TotalIn);

            AreaDataDto areagroup = new()
            {
                DeviceId = item.First().DeviceId,
                EntranceTime = item.First().EntranceTime,
                ExitTime = item.Last().ExitTime,
                AreaTypeId = item.First().AreaTypeId,
                AreaTypeName = item.First().AreaTypeName,
                AreaName = item.First().AreaName,
                DeviceName = item.First().DeviceName,
                DeviceGroupName = item.First().DeviceGroupName,
                DeviceManagementId = item.First().DeviceManagementId,
                DeviceManagementName = item.First().DeviceManagementName,
                TotalTimeAllowed = item.First().TotalTimeAllowed,
                DevicePeriodOfMovement = item.First().DevicePeriodOfMovement,
                TotalIn = totalIn
            };

            result.Add(areagroup);
        }

        return result.OrderBy(o => o.DeviceId).ThenBy(o => o.EntranceTime).ToList();
    }


    /// <summary>
    /// Summarises each device's trips into one DTO, then groups those DTOs by device group id;
    /// devices without a known group fall under a null key. Returns null on empty data. events must
    /// not be null, since its Count is read.
    /// </summary>
    public static List<IGrouping<string, DeviceGroupTripsDto>> GroupTripsByDeviceAndGroup(this List<DeviceTrip> data, List<DeviceGroup> devicesGroups, List<DeviceEventLog> events)
    {
        if (data.Count == 0)
        {
            return null;
        }
        var groupByToResult = data.GroupBy(g => g.DeviceId.ToString()).ToList();
        // Devices are looked up across every group's list, and the owning group is found through
        // the device's GroupId.
        var devices = devicesGroups.SelectMany(s => s.DevicesList).ToList();

        List<DeviceGroupTripsDto> result = new ();
        foreach (var trip in groupByToResult)
        {
            var device = devices.FirstOrDefault(f => f.ID.ToString() == trip.Key);
            
            var group = devicesGroups.FirstOrDefault(f => f.ID.ToString() == device?.GroupId);
            
            // Only events whose DeviceId matches this device are kept. TotalTimeValue is treated
            // as seconds and turned into milliseconds, so 90 becomes 90,000. Each event gets the
            // driver of the device's first trip.
            var eventsList = events.Count > 0 ?
                events.Where(w => w.DeviceId != null && w.DeviceId.ToString() == trip.Key)
                    .Select(s => new EventsDto
                    {
                        CreationTime = s.CreationTime,
                        DeviceName = device?.NameFormatted,
                        DriverName = trip.First().DriverName,
                        AreaName = s.AreaName,
                        TotalTime = TimeSpan.FromSeconds(s.TotalTimeValue).TotalMilliseconds,
                        Type = s.Type,
                        Location = s.Location,
                        TotalDistance = s.TotalDistance,
                        AverageSpeed = s.AverageSpeed,
                        Speed = s.Speed
                    })
                    .ToList() : new List<EventsDto>();

            // Start and end come from the first and last trip in data order. Odometers come from
            // the first and last trip with Distance. NumberOfVisits is the number of trips,
            // fillers included. MaxSpeed stays null when no trip has a value.
            result.Add(new DeviceGroupTripsDto
            {
                DeviceId = trip.Key,
                DeviceName = trip.First().DeviceName,
                GroupId = group?.ID.ToString(),
                GroupName = group?.NameFormatted,
                StartTime = trip.First().StartTime,
                EndTime = trip.Last().EndTime,
                StartOdometer = trip.FirstOrDefault(f => f.Distance != null)?.Distance.StartOdometer,
                EndOdometer = trip.LastOrDefault(f => f.Distance != null)?.Distance.EndOdometer,
                AverageSpeed = trip.Average(a => a.Common?.AverageSpeed ?? 0),
                AverageSpeedExceeded = trip.Average(a => a.Duration?.SpeedExceed ?? 0),
                Events = eventsList,
                MaxSpeed = trip.Max(m => m.Common?.MaxSpeed),
                Distance = trip.Sum(s => s.Distance?.Total ?? 0),
                DistanceOutOfAllowedPeriod = trip.Sum(s => s.Distance?.RunningOutsidePeriod ?? 0),
                NumberOfVisits = trip.Count(),
                IdlingConsumption = trip.Sum(s => s.Common?.IdlingFuelConsumption ?? 0),
                TotalTime = trip.Sum(s => s.TotalTime),
                TotalTimeMoving = trip.Sum(s => s.Duration?.Moving ?? 0),
                TotalTimeEngine = trip.Sum(s => s.Duration?.Engine ?? 0),
                TotalTimeIdlingTolerance = trip.Sum(s => s.Duration?.IdlingTolerance ?? 0),
                TotalTimeOverMaximumSpeed = trip.Sum(s => s.Duration?.SpeedExceed ?? 0)
            });
        }
        
        return result.GroupBy(g => g.GroupId).ToList();
    }
    
    /// <summary>
    /// Returns the time within interval that falls outside the device's movement period. device
    /// must not be null, because its PeriodOfMovement is read for every hourly point. An interval
    /// yielding no hourly points returns TimeSpan.Zero.
    /// </summary>
    public static TimeSpan GetOutsidePeriod(Interval interval, Domain.Device device)
    {
        // Splits the interval into hourly points and sums each run of consecutive points that fall
        // outside the device's movement period. A run adds the time from its first point to the
        // next inside point, or to the interval's end when none follows. Example: points 17:00,
        // 18:00, 19:00 with only 17:00 inside and the interval ending at 19:30 add 1.5 hours.
        var allTimes = Utils.EachIntervalByHour(interval).ToList();
        TimeSpan toReturn = TimeSpan.Zero;
        while(allTimes.Count > 0)
        {
            // Takes the run of leading points that are outside the period. Each point is checked
            // against the period for its own weekday, or null when that weekday has none, and
            // Utils.IsOutsidePeriod makes the decision.
            var toAnalyze = allTimes.TakeWhile(x => Utils.IsOutsidePeriod(device.PeriodOfMovement?.FirstOrDefault(b => b.DayOfWeek == x.DayOfWeek), x)).ToList();
            if (toAnalyze.Count == 0)
            {
                // The head point is inside the period, so it is dropped alone and the scan
                // restarts at the next point.
                allTimes.RemoveRange(0,1);
                continue;
            }
            else
            {
                allTimes.RemoveRange(0,toAnalyze.Count);
                // After removing the run, the new head is the inside point that stopped TakeWhile,
                // so the run is measured up to it. An empty remainder measures to the interval end
                // converted with ToLocalTime.
                toReturn += ((allTimes.Count > 0 ? allTimes[0] : interval.End.ToLocalTime()) - toAnalyze.First());
            }
        }
        return toReturn;
    }
}
