/*
 * Summarises road-speed-exceed events per road type. Events without a location are skipped. Each
 * group sums distance and time, averages speed rounded to two decimals, and reports the highest
 * speed, where it happened and how many events occurred. It also looks up the device's configured
 * limit for that road type.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Device.Trip.Model;

internal class RoadSummary
{
    internal static List<RoadData> Run(List<DeviceEventLog> events, Domain.Device device)
    {
        var filterEvents = events.Where(w => w.Type == Enumerator.EnumEventLogType.ROAD_SPEED_EXCEED).ToList();
        
        // No speed-exceed event gives null; if every such event lacks a location, the result is an
        // empty list instead.
        if ( filterEvents.Count == 0)
            return null;
        
        return
            filterEvents.Where(w=>w.Location!= null)
                .GroupBy(g1 => g1.Location.RoadType)
                .Select(x => new RoadData
                {
                    Type = x.First().Type,
                    Location = x.OrderByDescending(o=>o.Speed).FirstOrDefault()?.Location,
                    Distance = x.Sum(s=>s.TotalDistance.GetValueOrDefault()),
                    Time = x.Sum(s=>s.TotalTimeValue),
                    AverageSpeed = Math.Round(x.Average(a=>a.AverageSpeed).GetValueOrDefault(),2),
                    MaxSpeed = x.Max(m=>m.Speed),
                    Count = x.ToList().Count,
                    MaxSpeedConfigurated = Utils.GetMaxSpeedConfigurated(device?.RoadSpeedSetting, x.First().Location?.RoadType)
                    
                }).ToList();
    }
}
