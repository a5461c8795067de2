/*
 * Keeps one document per device whose Metrics set holds dates. Add expands an Interval into dates,
 * keeps those less than 90 days old and adds them to the set with an upsert, so the document is
 * created on first use. Remove pulls a single date, and GetAll returns only the documents that
 * still hold at least one date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Framework.Context;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceResetProxy : MongoBaseNew<DeviceReset>, IDeviceReset
    {
        public DeviceResetProxy() : base(true, true, true, true, false)
        {
        }

        public void Add(string deviceId, Interval interval)
        {
            // Days counts whole days, so a date 89.9 days ago gives 89 and is kept. Future dates
            // give a negative count and are kept too.
            List<DateTime> dates = interval.Each().Where(x => DateTimeUtil.Now.Subtract(x).Days < 90).ToList();
            if (!dates.Any())
            {
                return;
            }

            // Duplicates from the interval are dropped here; AddToSetEach also skips dates that
            // are already stored.
            HashSet<DateTime> uniqueDates = new HashSet<DateTime>(dates.ToArray());
            this.MongoUpdate(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.AddToSetEach(x => x.Metrics, uniqueDates),
                new UpdateOptions { IsUpsert = true }
            );
        }
        public void Remove(string deviceId, DateTime date)
        {
            this.MongoUpdate(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.Pull(x => x.Metrics, date)
            );
        }
        public List<DeviceReset> GetAll()
        {
            // Documents emptied by Remove stay in the collection, but this size filter leaves them
            // out.
            return this.MongoList(mongoFilter.SizeGt(x => x.Metrics, 0));
        }

        internal void CreateIndexes()
        {
        }
    }
}
