/*
 * Stores and reads area alert documents in a MongoDB collection through the helpers inherited from
 * MongoBaseNew. Add builds and inserts a new alert, Update overwrites its editable fields by id,
 * Delete removes it, and the getters filter by id, owner or area. Ids arrive as hex strings and
 * become ObjectIds through ObjectId.Parse, which throws on a malformed string before any query
 * runs. Watch and WatchAsync open a change stream with an empty filter, so callers receive every
 * change made to the collection.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.Device
{
    public class AreaAlertProxy : MongoBaseNew<AreaAlert>, IAreaAlert
    {
        public AreaAlertProxy() { }

        public IAsyncCursor<ChangeStreamDocument<AreaAlert>> Watch(int client, ChangeStreamOptions? options = null)
            => MongoWatch(mongoChangeFilterFilter.Empty, options);

        public Task<IChangeStreamCursor<ChangeStreamDocument<AreaAlert>>> WatchAsync(int client, ChangeStreamOptions? options = null)
        => MongoWatchAsync(mongoChangeFilterFilter.Empty, options);

        /// <summary>
        /// CreationTime is stamped here with DateTimeUtil.UtcNow, and UserId is set only here. The
        /// method returns the same instance it handed to MongoInsert rather than reading the stored
        /// document back.
        /// </summary>
        public AreaAlert Add(string userId,
                             string name,
                             string description,
                             List<AreaAlertType> areas,
                             List<string> devices,
                             bool doVerifyDevicesToSendEmail,
                             bool doSendAlertWithOutsideAnyArea,
                             List<string> email)
        {
            Asserter.Check(name, 1, 100);
            Asserter.CheckIfNotNullOrEmpty(description, 1, 1000);

            var doc = new AreaAlert
            {
                UserId = ObjectId.Parse(userId),
                Name = name,
                Description = description,
                CreationTime = DateTimeUtil.UtcNow,
                Areas = areas,
                Devices = devices,
                DoVerifyDevicesToSendEmail = doVerifyDevicesToSendEmail,
                DoSendAlertWithOutsideAnyArea = doSendAlertWithOutsideAnyArea,
                Emails = email
            };

            MongoInsert(doc);

            return doc;
        }

        /// <summary>
        /// Replaces the seven editable fields of the alert matched by id in one combined update, so
        /// they change together. UserId and CreationTime are not part of the update and keep their
        /// stored values. The name and description checks use the same bounds as Add, so keep the
        /// two in step when changing either.
        /// </summary>
        public void Update(string alertId,
                           string name,
                           string description,
                           List<AreaAlertType> areas,
                           List<string> devices,
                           bool doVerifyDevicesToSendEmail,
                           bool doSendAlertWithOutsideAnyArea,
                           List<string> emails)
        {
            Asserter.Check(name, 1, 100);
            Asserter.CheckIfNotNullOrEmpty(description, 1, 1000);

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(alertId)), mongoUpdate.Combine(mongoUpdate.Set(x => x.Name, name),
                                                                                                mongoUpdate.Set(x => x.Description, description),
                                                                                                mongoUpdate.Set(x => x.Areas, areas),
                                                                                                mongoUpdate.Set(x => x.Devices, devices),
                                                                                                mongoUpdate.Set(x => x.DoVerifyDevicesToSendEmail, doVerifyDevicesToSendEmail),
                                                                                                mongoUpdate.Set(x => x.Emails, emails),
                                                                                                mongoUpdate.Set(x => x.DoSendAlertWithOutsideAnyArea, doSendAlertWithOutsideAnyArea)));
        }

        public void Delete(string alertId)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(alertId)));
        }

        /// <summary>
        /// The filter by owner runs in the query. The CreationTime ordering is applied in memory
        /// after the list is fetched, so results come oldest first.
        /// </summary>
        public List<AreaAlert> GetAllByUser(string userId) => MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))).OrderBy(x => x.CreationTime).ToList();
        
        /// <summary>
        /// No sort is applied, so the order is whatever the unfiltered query returns.
        /// </summary>
        public List<AreaAlert> GetAll() => MongoList(mongoFilter.Empty).ToList();

        /// <summary>
        /// Returns alerts whose area list holds an entry with the given area id, oldest first.
        /// </summary>
        public List<AreaAlert> GetAllByArea(string areaId) => MongoList(mongoFilter.ElemMatch(x => x.Areas, z => z.Id == areaId)).OrderBy(x => x.CreationTime).ToList();

        public AreaAlert Get(string alertId) => MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(alertId)));
        internal override void CreateIndexes()
        {
        }
    }
}
