/*
 * Enriches per-device road speed summaries and aggregates them into report views by road type, by
 * device group and by driver, plus a JSON list of event coordinates. Summary first fills in
 * device, group and driver names on each element in place, then sorts the list by device name and
 * passes that same list to the other methods. The other methods only read their input and build
 * new objects from it. Every road entry is cast to DeviceMetricRoad, so an entry of any other type
 * throws InvalidCastException.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device;

public static class DeviceMetricRoadsSummaryExtension
{
    public static dynamic Summary(
        this List<DeviceMetricRoadsSummaryData> listSummary,
        List<_torveRen.Common.Domain.Device> devices,
        List<DeviceGroup> deviceGroups,
        List<Driver> drivers,
        Common.Domain.User user
        )
    {
        // The elements are enriched concurrently. Each iteration writes only to its own element
        // and only reads the shared device, group and driver lists. An element whose device is not
        // found is skipped, so its names stay unset and its RoadsSummary is neither sorted nor
        // replaced.
        Parallel.ForEach(listSummary, element =>
        {
            var device = devices.FirstOrDefault(x => x.ID_String == element.DeviceInfo.DeviceId);
            if (device == null) return;
            var deviceGroup = deviceGroups.FirstOrDefault(x => x.Devices.Contains(device.ID_String));
            element.DeviceInfo.DeviceName = device.NameFormatted;
            // Devices with no group all get the ObjectId.Empty string as their group id, so
            // SummaryByDeviceGroup merges them into one bucket.
            element.DeviceInfo.DeviceGroupId = deviceGroup?.ID_String ?? ObjectId.Empty.ToString();
            element.DeviceInfo.DeviceGroupName = deviceGroup?.Name ?? user?.DefaultDeviceGroupNameFormatted ?? "Outros";
            element.DeviceInfo.DeviceRoadSpeedSetting = device.RoadSpeedSetting ?? new DeviceRoadSpeedSetting(){SpeedSetting = Common.Enumerator.EnumFleetPolicySpeedSetting.AUTOMATIC};
            // A null RoadsSummary becomes an empty list so that later flattening steps see no
            // roads instead of null.
            element.RoadsSummary = element.RoadsSummary?.OrderBy(x => ((DeviceMetricRoad)x).RoadType).ToList() ?? new List<DeviceMetricRoadData>();
            
            foreach (DeviceMetricRoadData roadData in element.RoadsSummary)
            {
                DeviceMetricRoad speed = (DeviceMetricRoad)roadData;
                speed.Events.ForEach(x =>
                {
                    // A driver who is not found gets an empty name. SummaryByDriver later treats
                    // that empty name as an unidentified driver.
                    x.DriverName = drivers.FirstOrDefault(d => d.ID == x.DriverId)?.Name ?? "";
                });
                // Within each device, events are ordered newest first.
                speed.Events = speed.Events.OrderByDescending(x => x.CreationTime).ToList();
            }
        });

        var origenList = listSummary.OrderBy(x => x.DeviceInfo.DeviceName).ToList();
        dynamic listSummaryByRoad = SummaryByRoad(origenList);
        List<dynamic> listSummaryByDriver= SummaryByDriver(origenList);
        List<DeviceMetricRoadsSummaryData> listSummaryByDevice = SummaryByDeviceGroup(origenList);
        // This uses the same method and input as listSummaryByRoad, so both fields hold equal
        // content.
        dynamic summaryByEvents = SummaryByRoad(origenList);
        string latLongeEvents = GetJsonSpeedExceededLatLong(origenList);
        return new 
        {
            Summary = origenList,
            ListSummaryByRoad = listSummaryByRoad,
            ListSummaryByDeviceGroup = listSummaryByDevice,
            ListSummaryEvents = summaryByEvents,
            ListSummaryByDriver = listSummaryByDriver, 
            LatLongeEvents = latLongeEvents
        };
    }
    
    /// <summary>
    /// The total is the sum of each road's DurationWithSpeedExceeded. Each road-type bucket sums
    /// the Duration of its events instead. Percentage divides the bucket sum by that total. For
    /// example, 30 minutes of events out of a 120-minute total gives 25.0.
    /// </summary>
    public static dynamic SummaryByRoad(this List<DeviceMetricRoadsSummaryData> summary)
    {
        long totalDuration = summary.SelectMany(x => x.RoadsSummary).Sum(x => ((DeviceMetricRoad)x).DurationWithSpeedExceeded.Ticks);
        TimeSpan totalTimeEvents = TimeSpan.FromTicks(totalDuration);

        var listSummaryByRoad = summary.SelectMany(x => x.RoadsSummary)
            .GroupBy(x => ((DeviceMetricRoad)x).RoadType)
            .Select(x => new
                {
                    RoadType = x.Key, 
                    DurationWithSpeedExceeded = TimeSpan.FromTicks(x.Sum(e => 
                        ((DeviceMetricRoad)e).Events.Sum(time => time.Duration.Ticks))),
                    Percentage = x.Sum(e => 
                        ((DeviceMetricRoad)e).Events.Sum(time => 
                            time.Duration.Ticks)) > 0 ? Math.Round(
                        ((double)x.Sum(e => 
                            ((DeviceMetricRoad)e).Events.Sum(time => 
                                time.Duration.Ticks)) / totalTimeEvents.Ticks) * 100, 2) : 0,
                    TotalEvents = x.Sum(e => ((DeviceMetricRoad)e).Events.Count),
                    AverageSpeed = (int)(x.Any(a => ((DeviceMetricRoad)a).AverageSpeed > 0 ) ? x.Where(a => ((DeviceMetricRoad)a).AverageSpeed > 0 ).Average(a => ((DeviceMetricRoad)a).AverageSpeed) : 0)
                })
            .ToList();

        return new
        {
            TotalDurationEvents = totalTimeEvents.GetFormattedTimeSpan(false, true, false, false, false),
            ListSummaryByRoad = listSummaryByRoad
        };
    }
    
    /// <summary>
    /// Builds one pseudo-device per group id, with the group name stored in DeviceName. Roads of
    /// the same type are merged across the group's devices.
    /// </summary>
    public static List<DeviceMetricRoadsSummaryData> SummaryByDeviceGroup(this List<DeviceMetricRoadsSummaryData> summary)
    {
        var listTags = summary.GroupBy(x => x.DeviceInfo.DeviceGroupId).Select(x => new DeviceMetricRoadsSummaryData()
        {
            DeviceInfo = new DeviceInfoMetricRoad
            {
                DeviceName = x.First().DeviceInfo.DeviceGroupName,
                DeviceGroupId = x.First().DeviceInfo.DeviceGroupId,
            },
            RoadsSummary = x.Where(y => y.RoadsSummary.Count > 0).SelectMany(m => m.RoadsSummary).GroupBy(r => ((DeviceMetricRoad)r).RoadType).Select(r => new DeviceMetricRoadData
            {
                RoadType = r.Key,
                Distance = (float)Math.Round(r.Sum(d => ((DeviceMetricRoad)d).Distance), 2),
                Duration = TimeSpan.FromSeconds(r.Sum(s => ((DeviceMetricRoad)s).Duration.TotalSeconds)),
                DurationWithSpeedExceeded = TimeSpan.FromSeconds(r.Sum(s => ((DeviceMetricRoad)s).DurationWithSpeedExceeded.TotalSeconds)),
                Events = r.Where(speed => ((DeviceMetricRoad)speed).Events?.Count > 0).SelectMany(s => ((DeviceMetricRoad)s).Events).Select(speed => speed).OrderBy(speedInfo => speedInfo.CreationTime).ToList(),
                MaxSpeedConfigured = ((DeviceMetricRoad)r.FirstOrDefault())?.MaxSpeedConfigured,
                AverageSpeed = (float)Math.Round((double)(r.Any(s => ((DeviceMetricRoad)s).AverageSpeed > 0 ) ? r.Where(s => ((DeviceMetricRoad)s).AverageSpeed > 0 ).Average(s => ((DeviceMetricRoad)s).AverageSpeed) : 0), 2),
                MaximumSpeedReached = (float)Math.Round((double)r.Max(s => ((DeviceMetricRoad)s).MaximumSpeedReached), 2),
                AverageSpeedExceeded = (float)Math.Round((double)(r.Any(s => ((DeviceMetricRoad)s).AverageSpeedExceeded > 0 ) ? r.Where(s => ((DeviceMetricRoad)s).AverageSpeedExceeded > 0 ).Average(s => ((DeviceMetricRoad)s).AverageSpeedExceeded) : 0), 2),
                DistanceWithSpeedExceeded = (float)Math.Round(r.Sum(s => ((DeviceMetricRoad)s).DistanceWithSpeedExceeded), 2),
            }).ToList()
        }).ToList();
        return listTags;
    }

    /// <summary>
    /// Flattens every event's location into LatLngData and serializes the list with the
    /// MongoDB.Bson ToJson extension. It returns an empty string when there are no events.
    /// </summary>
    public static string GetJsonSpeedExceededLatLong(this List<DeviceMetricRoadsSummaryData> summary)
    {
        List<DeviceMetricRoadEventInfo> listEvents = summary.SelectMany(x => x.RoadsSummary).SelectMany(x => ((DeviceMetricRoad)x).Events).ToList();

        if (listEvents.Any())
        {
        return listEvents.Select(s => new _torveRen.Common.Data.General.LatLngData()
        {
            Lat = s.Location.Latitude,
            Lng = s.Location.Longitude,
        }).ToJson();   
        }
        return "";
    }
    
    public static List<dynamic> SummaryByDriver(this List<DeviceMetricRoadsSummaryData> summary)
    {
        // Returns an empty list when no events exist. This also avoids the percentage division
        // below.
        List<dynamic> listSummaryByDriver = new List<dynamic>();
        var listByRoadType =
            summary.SelectMany(x => x.RoadsSummary)
                .GroupBy(x => ((DeviceMetricRoad)x).RoadType)
                .Select(x => new 
                {
                    RoadType = x.Key,
                    Events = x.SelectMany(e => ((DeviceMetricRoad)e).Events).ToList()
                }).ToList();
        
        List<DeviceMetricRoadEventInfo> listAllEvents =
            listByRoadType.SelectMany(x => x.Events).ToList();
        
        if (!listAllEvents.Any()) return listSummaryByDriver;
        
        // Distinct keeps null as its own id. Because null == null is true for nullable ObjectId,
        // events without a driver are grouped together.
        List<ObjectId?> listDriverId = listAllEvents
            .Select(x => x.DriverId)
            .Distinct()
            .ToList();
                
        long durationTotalSpeed = listAllEvents.Sum(x => x.Duration.Ticks);
                
        foreach (var driverId in listDriverId)
        {
            // The name comes from the first event carrying this id. A null id or an empty name
            // falls back to the fixed unidentified-driver label.
            string summaryDriverName = driverId.HasValue ? listAllEvents.FirstOrDefault(x => x.DriverId == driverId)?.DriverName : null;
            summaryDriverName = string.IsNullOrEmpty(summaryDriverName)? "Motorista sem identificação" : summaryDriverName;
            List<dynamic> listByRoadType_driverId = new List<dynamic>();
            int totalEvents = 0;
            long durationTotalSpeed_driverId = 0;
            // Every road type appears for every driver, even with zero events. This keeps the
            // per-driver breakdowns aligned.
            foreach (var roadGroup in listByRoadType)
            {
                var listRoadEvents = roadGroup.Events.Where(x => x.DriverId == driverId).ToList();
                long durationEventDriver = listRoadEvents.Sum(x => x.Duration.Ticks);
                totalEvents += listRoadEvents.Count;
                durationTotalSpeed_driverId += durationEventDriver;
                listByRoadType_driverId.Add(new
                {
                    roadGroup.RoadType,
                    Events = listRoadEvents.Count,
                    Duration = TimeSpan.FromTicks(durationEventDriver).GetFormattedTimeSpan(false, true, false, false, false)
                });
            }

            listSummaryByDriver.Add(new
            {
                DriverName = summaryDriverName,
                EventsByDriver = listByRoadType_driverId,
                TotalEvents = totalEvents,
                Duration = TimeSpan.FromTicks(durationTotalSpeed_driverId).GetFormattedTimeSpan(false, true, false, false, false),
                Percentage = Math.Round(((double)durationTotalSpeed_driverId / durationTotalSpeed) * 100, 2)
            });
        }

        // The entries are anonymous objects held as dynamic, so TotalEvents is read by reflection
        // to sort drivers by event count, highest first.
        return listSummaryByDriver.OrderByDescending(x => x.GetType().GetProperty("TotalEvents").GetValue(x, null)).ToList();
    }
}
