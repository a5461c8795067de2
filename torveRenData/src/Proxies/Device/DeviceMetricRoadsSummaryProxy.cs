/*
 * Stores one road-usage summary document per device and interval start in a MongoDB collection,
 * and reads them back as per-device totals broken down by road type. Save replaces by calling
 * Remove first and then inserting, so the pair of device and start date keeps at most one summary
 * written through this path. GetAll and GetAllByDriver differ only in how they select documents.
 * Both pull the matches into memory, group them by device and then by road type, and merge the
 * entries into one DeviceMetricRoadsSummaryData per device.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMetricRoadsSummaryProxy : Framework.Context.MongoBaseNew<DeviceMetricRoadsSummary>, IDeviceMetricRoadsSummary
    {
        public DeviceMetricRoadsSummaryProxy() : base(true, true, true, true, false)
        {
        }
        /// <summary>
        /// Overwrites the given object's DeviceId and Date before inserting it, so the caller's
        /// instance is changed.
        /// </summary>
        public void Save(string deviceId, Interval interval, DeviceMetricRoadsSummary deviceMetricRoadsSummary)
        {
            // An unparseable deviceId throws here, before anything is deleted or inserted.
            Remove(deviceId, interval);

            deviceMetricRoadsSummary.DeviceId = ObjectId.Parse(deviceId);
            // Only interval.Start is stored. Remove and the range queries match on this value.
            deviceMetricRoadsSummary.Date = interval.Start;

            MongoInsert(deviceMetricRoadsSummary);
        }
        public List<DeviceMetricRoadsSummaryData> GetAll(List<string> devicesId, Interval interval)
        {
            // Start and End are both inclusive. An empty devicesId list matches nothing, and a
            // device with no documents in range gets no entry in the result.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                    mongoFilter.Gte(x => x.Date, interval.Start),
                    mongoFilter.Lte(x => x.Date, interval.End)
                )
            )
                .ToList()
                .GroupBy(x => x.DeviceId)
                .Select(x => new DeviceMetricRoadsSummaryData
                {
                    DeviceInfo = new DeviceInfoMetricRoad
                    {
                        DeviceId = x.Key.ToString()
                    },
                    RoadsSummary = x.Where(y => y.RoadsSummary.Count > 0).SelectMany(m => m.RoadsSummary).GroupBy(r => r.RoadType).Select(r => new DeviceMetricRoadData
                    {
                        RoadType = r.Key,
                        Distance = (float)System.Math.Round(r.Sum(d => d.Distance), 2),
                        Duration = System.TimeSpan.FromSeconds(r.Sum(s => s.Duration.TotalSeconds)),
                        DurationWithSpeedExceeded = System.TimeSpan.FromSeconds(r.Sum(s => s.DurationWithSpeedExceeded.TotalSeconds)),
                        Events = r.Where(speed => speed.Events?.Count > 0).SelectMany(s => s.Events).OrderBy(speedInfo => speedInfo.CreationTime).ToList(),
                        MaxSpeedConfigured = r.FirstOrDefault()?.MaxSpeedConfigured,
                        AverageSpeed = (float)System.Math.Round(r.Any(s => s.AverageSpeed > 0) ? r.Where(s => s.AverageSpeed > 0).Average(s => s.AverageSpeed) : 0, 2),
                        MaximumSpeedReached = (float)System.Math.Round(r.Max(s => s.MaximumSpeedReached), 2),
                        AverageSpeedExceeded = (float)System.Math.Round(r.Any(s => s.AverageSpeedExceeded > 0) ? r.Where(s => s.AverageSpeedExceeded > 0).Average(s => s.AverageSpeedExceeded) : 0, 2),
                        DistanceWithSpeedExceeded = (float)System.Math.Round(r.Sum(s => s.DistanceWithSpeedExceeded), 2)
                    }).ToList()
                }).ToList();
        }
        public List<DeviceMetricRoadsSummaryData> GetAllByDriver(string driverId, Interval interval)
        {
            // The dotted path selects any document where at least one nested event has this
            // driver. Every road entry of each matched document is then aggregated, including
            // events that belong to other drivers.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq("RoadsSummary.Events.DriverId", ObjectId.Parse(driverId)),
                    mongoFilter.Gte(x => x.Date, interval.Start),
                    mongoFilter.Lte(x => x.Date, interval.End)
                )
            )
                .ToList()
                .GroupBy(x => x.DeviceId)
                .Select(x => new DeviceMetricRoadsSummaryData
                {
                    DeviceInfo = new DeviceInfoMetricRoad
                    {
                        DeviceId = x.Key.ToString()
                    },
                    RoadsSummary = x.Where(y => y.RoadsSummary.Count > 0).SelectMany(m => m.RoadsSummary).GroupBy(r => r.RoadType).Select(r => new DeviceMetricRoadData
                    {
                        RoadType = r.Key,
                        Distance = (float)System.Math.Round(r.Sum(d => d.Distance), 2),
                        Duration = System.TimeSpan.FromSeconds(r.Sum(s => s.Duration.TotalSeconds)),
                        DurationWithSpeedExceeded = System.TimeSpan.FromSeconds(r.Sum(s => s.DurationWithSpeedExceeded.TotalSeconds)),
                        Events = r.Where(speed => speed.Events?.Count > 0).SelectMany(s => s.Events).OrderBy(speedInfo => speedInfo.CreationTime).ToList(),
                        MaxSpeedConfigured = r.FirstOrDefault()?.MaxSpeedConfigured,
                        AverageSpeed = (float)System.Math.Round(r.Any(s => s.AverageSpeed > 0) ? r.Where(s => s.AverageSpeed > 0).Average(s => s.AverageSpeed) : 0, 2),
                        MaximumSpeedReached = (float)System.Math.Round(r.Max(s => s.MaximumSpeedReached), 2),
                        AverageSpeedExceeded = (float)System.Math.Round(r.Any(s => s.AverageSpeedExceeded > 0) ? r.Where(s => s.AverageSpeedExceeded > 0).Average(s => s.AverageSpeedExceeded) : 0, 2),
                        DistanceWithSpeedExceeded = (float)System.Math.Round(r.Sum(s => s.DistanceWithSpeedExceeded), 2)
                    }).ToList()
                }).ToList();
        }
        /// <summary>
        /// Only interval.Start is compared, and only for exact equality. interval.End has no effect
        /// on which documents are deleted.
        /// </summary>
        public void Remove(string deviceId, Interval interval)
        {
            MongoDelete(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.Eq(x => x.Date, interval.Start)
                )
            );
        }
    }
}
