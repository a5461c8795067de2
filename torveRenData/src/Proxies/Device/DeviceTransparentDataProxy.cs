/*
 * Stores and queries free-form data records for devices in MongoDB, keyed by device ObjectId and
 * stamped with a creation time. Every method parses the device id string with ObjectId.Parse, so a
 * malformed id throws before any query runs. Reads filter by device and optionally an inclusive
 * time interval, while the pattern search returns matching device ids rather than records.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

#endregion

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceTransparentDataProxy : MongoBase<DeviceTransparentData, MongoSecondary>, IDeviceTransparentData
    {
        public void Add(string deviceId, string data, DateTime creationTime)
        {
            var deviceTransparentData = new DeviceTransparentData
            {
                DeviceId = ObjectId.Parse(deviceId),
                Data = data,
                CreationTime = creationTime
            };
            // Unacknowledged write concern means the insert is not awaited, so a server-side
            // failure raises no error here.
            MongoAdd(deviceTransparentData, WriteConcern.Unacknowledged);
        }

        public void DeleteAll(string deviceId)
        {
            MongoDeleteBulk(Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)));
        }

        public List<DeviceTransparentData> GetAll(string deviceId)
        {
            // Sorted by creation time descending, so the newest record comes first.
            return MongoSelect(Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)), SortBy.Descending(PropertyName(x => x.CreationTime))).ToList();
        }

        public List<DeviceTransparentData> GetAll(string deviceId, Paging paging)
        {
            return MongoSelect(Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)), SortBy.Descending(PropertyName(x => x.CreationTime)), paging).ToList();
        }

        public List<string> GetAllZalrelio(List<string> devicesId, string data, Interval interval)
        {
            // The data argument is a regex pattern, not literal text; for example "^AB" matches
            // any Data starting with AB.
            var regularExpression = new BsonRegularExpression(data);
            // Start and End are both inclusive. Only DeviceId is fetched, and Distinct collapses
            // several matches from one device into a single id; an empty device list matches
            // nothing.
            return MongoSelect(
                    Query.And
                    (
                        Query.Matches(PropertyName(x => x.Data), regularExpression),
                        Query.GTE(PropertyName(x => x.CreationTime), interval.Start),
                        Query.LTE(PropertyName(x => x.CreationTime), interval.End),
                        Query.In(PropertyName(x => x.DeviceId), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x))))
                    ),
                    Fields.Include(PropertyName(x => x.DeviceId)),
                    false)
                .Select(x => x.DeviceId.ToString()).Distinct().ToList();
        }

        public List<DeviceTransparentData> GetAllByDate(string deviceId, Interval interval)
        {
            // No sort is given here, so records come back in server order.
            return MongoSelect(Query.And(Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName(x => x.CreationTime), interval.End)
            )).ToList();
        }

        internal void CreateIndexes()
        {
            // DeviceId leads the compound index so per-device time-range queries and the
            // creation-time sort can use it.
            MongoCreateIndex(false, true, false, x => x.DeviceId, x => x.CreationTime);
            MongoCreateIndex(false, true, TimeSpan.FromDays(10), x => x.CreationTime);
        }

        public DeviceTransparentDataProxy()
            : base(true, true, true)
        {
        }
    }
}
