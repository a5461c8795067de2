/*
 * Stores and reads passbook records in MongoDB through the MongoBaseNew helpers. It builds
 * filters, updates and indexes with the typed mongoFilter, mongoUpdate and mongoIndexKeys
 * builders. Add creates a record in ENDURANCE status with an empty history, and Update later
 * changes the status and appends a history entry. The Get methods select by id, by user and
 * status, or by user, status and creation period. Every string id goes through ObjectId.Parse,
 * which throws on text that is not a valid ObjectId.
 */
using _torveRen.Common.Data;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;
using System;
using System.Collections.Generic;
using System.Linq;
using Convert = _torveRen.Common.Utilities.Convert;

namespace _torveRen.Data.Proxies.General
{
    public class PassbookProxy : MongoBaseNew<Passbook>, IPassbook
    {
        public void Add(string userId, string updaterId, string updaterName, string areaId, string areaName, bool isPolygon, string productId, string productName, Int32 endurance, String field, String description, DateTime applicationEndTime)
        {
            // ApplicationEndTime is always passed through DateTimeUtil.ToUtc with the South
            // America standard zone, whatever the Kind of the incoming value, unlike
            // PaymentProxy.Add, which keeps values that are already UTC. History starts empty so
            // Update can append to it.
            var item = new Passbook()
            {
                UserId = ObjectId.Parse(userId),
                UpdaterId = ObjectId.Parse(updaterId),
                UpdaterName = updaterName,
                Area = new PassbookAreaData() { Id = ObjectId.Parse(areaId), Name = areaName, IsPolygon = isPolygon },
                Status = EnumPassbookStatus.ENDURANCE,
                CreationTime = DateTimeUtil.UtcNow,
                Product = new PassbookProductData() { Id = ObjectId.Parse(productId), Name = productName, Endurance = endurance },
                ApplicationEndTime = DateTimeUtil.ToUtc(applicationEndTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                Description = description,
                Field = field,
                History = new List<PassbookHistory>()
            };

            MongoInsert(item);
        }

        public void Update(string passbookId, string updaterId, string updaterName, EnumPassbookStatus status)
        {
            // The record is read first so the history entry can be built from its full current
            // state; Get's result is used without a null check.
            var item = Get(passbookId);

            // A stored record may have no history list, so one is created before the append.
            if (item.History == null)
                item.History = new List<PassbookHistory>();

            item.UpdaterId = ObjectId.Parse(updaterId);
            item.UpdaterName = updaterName;
            item.Status = status;
            // Cast runs after the three assignments above, so the entry it builds from item sees
            // the new updater and status.
            item.History.Add(Convert.Cast<PassbookHistory>(item));

            // Only these four fields are written, so any other change made to item here would not
            // be stored.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(passbookId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdaterId, item.UpdaterId),
                    mongoUpdate.Set(x => x.UpdaterName, item.UpdaterName),
                    mongoUpdate.Set(x => x.Status, item.Status),
                    mongoUpdate.Set(x => x.History, item.History)));
        }

        public Passbook Get(string passbookId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(passbookId)));
        }

        public List<Passbook> GetAll(string userId, EnumPassbookStatus status)
        {
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.Status, status)));
        }

        public List<Passbook> GetAllByPeriod(string userId, EnumPassbookStatus status, Interval interval)
        {
            var filters = new List<FilterDefinition<Passbook>>();

            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            // Both bounds are inclusive, so a record created exactly at interval.End is returned.
            filters.Add(mongoFilter.Gte(x => x.CreationTime, interval.Start));
            filters.Add(mongoFilter.Lte(x => x.CreationTime, interval.End));
            filters.Add(mongoFilter.Eq(x => x.Status, status));

            return MongoList(mongoFilter.And(filters));
        }

        public long GetAllTotal(string userId, EnumPassbookStatus status)
        {
            return MongoCount(mongoFilter.And(
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.Status, status)));
        }

        internal void CreateIndexes()
        {
            // The compound key on UserId then Status matches the filters of GetAll and
            // GetAllTotal, and its UserId prefix also serves GetAllByPeriod.
            MongoIndex(mongoIndexKeys.Ascending(x => x.UserId).Ascending(x => x.Status));
        }
    }
}
