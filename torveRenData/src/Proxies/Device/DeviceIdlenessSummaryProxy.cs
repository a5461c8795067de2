/*
 * Stores and queries DeviceIdlenessSummary documents in MongoDB through the MongoBaseNew helpers.
 * A summary is identified by its device id and its Date, which Save sets to the interval start.
 * Save removes the stored document for that key and then inserts the new one. Reads select
 * summaries by device or by driver within an inclusive date range.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceIdlenessSummaryProxy : MongoBaseNew<DeviceIdlenessSummary>, IDeviceIdlenessSummary
    {
        public void Save(string deviceId, Interval interval, DeviceIdlenessSummary deviceIdlenessSummaryProxy)
        {
            // Deleting first makes saving the same device and interval start again replace the
            // stored summary instead of adding a second one.
            Remove(deviceId, interval);
            // ObjectId.Parse throws for a string that is not a valid ObjectId, and in that case
            // the removal above has already failed the same way.
            deviceIdlenessSummaryProxy.DeviceId = ObjectId.Parse(deviceId);
            deviceIdlenessSummaryProxy.Date = interval.Start;

            MongoInsert(deviceIdlenessSummaryProxy);
        }

        public List<DeviceIdlenessSummary> GetAll(List<string> devicesId, Interval interval)
        {
            // Both date bounds are inclusive. Because Date holds the interval start, a summary
            // matches when its start falls within the range.
            return MongoList(mongoFilter.And(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                                             mongoFilter.Gte(x => x.Date, interval.Start),
                                             mongoFilter.Lte(x => x.Date, interval.End)));
        }

        public List<DeviceIdlenessSummary> GetAllByDrivers(List<string> driversId, Interval interval)
        {
            // Matches a document when any metric in either period has a DriverId in the list.
            // DriverId is compared as a string.
            return MongoList(mongoFilter.And(mongoFilter.Or(mongoFilter.ElemMatch("WorkingPeriod.DeviceIdlenessMetrics", Builders<DeviceIdlenessTripMetric>.Filter.In("DriverId", driversId)),
                                                            mongoFilter.ElemMatch("OutsideWorkingPeriod.DeviceIdlenessMetrics", Builders<DeviceIdlenessTripMetric>.Filter.In("DriverId", driversId))
                                                           ),
                                             mongoFilter.Gte(x => x.Date, interval.Start),
                                             mongoFilter.Lte(x => x.Date, interval.End)));
        }

        public void Remove(string deviceId, Interval interval)
        {
            // Matches Date exactly against the interval start, so only a summary saved with that
            // same start is removed.
            MongoDelete(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                                        mongoFilter.Eq(x => x.Date, interval.Start)));
        }

        public DeviceIdlenessSummaryProxy() : base(true, true, true, true, false)
        {
        }
    }
}
