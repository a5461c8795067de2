/*
 * Stores and edits NotationGroup documents in MongoDB. Each group belongs to a user and holds a
 * list of NotationData entries, each identified by an integer Code. Reads go through the base
 * helpers MongoFirstOrDefault and MongoList, which use the inherited mongoFilter and mongoUpdate
 * builders. After each write that locates its group, the method blocks while it removes the
 * owner's NotationGroupCache entry, keyed by the user id string, so the next cached read for that
 * user reloads from the database. The geofence-aware add and update methods first normalise the id
 * list and check it for conflicts through NotationGroupGeoFenceIdsValidator, and only then write.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Caching;

namespace _torveRen.Data.Proxies.Device
{
    public class NotationGroupProxy : MongoBaseNew<NotationGroup>, INotationGroup
    {
        public NotationGroupProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(NotationGroup notationGroup)
        {
            MongoInsert(notationGroup);
            // The cache key is the owner's id, so a group with no owner has no cache entry to drop
            // and the removal is skipped.
            if (notationGroup != null && notationGroup.UserId != ObjectId.Empty)
            {
                // Wait blocks the caller until the removal finishes, so the method returns only
                // after the stale entry is gone. An exception from Remove reaches the caller
                // wrapped in an AggregateException.
                Task.Run(async () => await NotationGroupCache.Remove(notationGroup.UserId.ToString())).Wait();
            }
        }

        /// <summary>
        /// The group is loaded before deleting for two reasons: to return false when the id matches
        /// nothing, and to learn the owner needed for the cache key. ObjectId.Parse throws on an id
        /// that is not a valid ObjectId string.
        /// </summary>
        public bool Delete(string id)
        {
            var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));
            var notationGroup = MongoFirstOrDefault(filter);
            if (notationGroup == null)
            {
                return false;
            }

            // The string constructor parses the same hex id again, so this filter targets the
            // document found above.
            MongoDelete(mongoFilter.Eq(x => x.Id, new ObjectId(id)));
            Task.Run(async () => await NotationGroupCache.Remove(notationGroup.UserId.ToString())).Wait();
            return true;
        }

        public NotationGroup Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        /// <summary>
        /// Every group is fetched, and sorting by LocalCreationTime (oldest first) happens in
        /// memory after the query, not in MongoDB.
        /// </summary>
        public List<NotationGroup> GetAll()
        {
            return MongoList(mongoFilter.Empty)
                .OrderBy(x => x.LocalCreationTime)
                .ToList();
        }

        /// <summary>
        /// Same ordering as GetAll, limited to one owner. A malformed userId makes Parse throw
        /// instead of returning an empty list.
        /// </summary>
        public List<NotationGroup> GetAllByUserId(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)))
                .OrderBy(x => x.LocalCreationTime)
                .ToList();
        }

        /// <summary>
        /// Only the Name field is written. The existence check both supplies the owner for cache
        /// removal and turns a missing group into false.
        /// </summary>
        public bool Update(string id, string name)
        {
            var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(id));
            var notationGroup = MongoFirstOrDefault(filter);
            if (notationGroup == null)
            {
                return false;
            }

            MongoUpdate(filter, mongoUpdate.Combine(new List<UpdateDefinition<NotationGroup>>
            {
                mongoUpdate.Set(x => x.Name, name)
            }));

            Task.Run(async () => await NotationGroupCache.Remove(notationGroup.UserId.ToString())).Wait();
            return true;
        }

        /// <summary>
        /// The ElemMatch makes the query match only a group that contains an entry with this code.
        /// The returned document holds the whole Notations array, so the entry is picked out in
        /// memory afterwards.
        /// </summary>
        public NotationData GetNotationDataByIdGroup(string groupId, int code)
        {
            var filterNotationData = mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(groupId)), mongoFilter.ElemMatch(x => x.Notations, n => n.Code == code));

            var group = MongoFirstOrDefault(filterNotationData);
            if (group == null)
            {
                return null;
            }

            var notations = group.Notations;
            if (notations == null)
            {
                return null;
            }

            return notations.FirstOrDefault(x => x.Code == code);
        }

        /// <summary>
        /// Unlike the group-based lookup, a blank or malformed userId returns null instead of
        /// throwing. If several of the user's groups hold the code, the entry comes from the first
        /// group the query returns.
        /// </summary>
        public NotationData GetNotationDataByIdUser(string userId, int code)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                return null;
            }

            if (!ObjectId.TryParse(userId, out var userObjectId))
            {
                return null;
            }

            var filterNotationData = mongoFilter.And(mongoFilter.Eq(x => x.UserId, userObjectId), mongoFilter.ElemMatch(x => x.Notations, n => n.Code == code));

            var group = MongoFirstOrDefault(filterNotationData);
            if (group == null)
            {
                return null;
            }

            var notations = group.Notations;
            if (notations == null)
            {
                return null;
            }

            return notations.FirstOrDefault(x => x.Code == code);
        }

        /// <summary>
        /// The check spans every group the user owns, not one group, so it reports whether the code
        /// is used anywhere for that user.
        /// </summary>
        public bool ExistsCode(string userId, int code)
        {
            var filterNotationData = mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)), mongoFilter.ElemMatch(x => x.Notations, n => n.Code == code));

            var group = MongoFirstOrDefault(filterNotationData);

            return group != null;
        }

        /// <summary>
        /// An empty or malformed geofenceId gives false, but groupId goes through Parse and throws
        /// when malformed. Only the single GeoFenceId field of each entry is compared, not the
        /// GeoFenceIds list.
        /// </summary>
        public bool ExistsGeoFenceInGroup(string groupId, string geofenceId)
        {
            if (string.IsNullOrEmpty(geofenceId) || !ObjectId.TryParse(geofenceId, out var geoId))
            {
                return false;
            }

            var filterNotationData = mongoFilter.And(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(groupId)),
                mongoFilter.ElemMatch(x => x.Notations,
                    n => n.GeoFenceId == geoId));

            var group = MongoFirstOrDefault(filterNotationData);
            return group != null;
        }

        /// <summary>
        /// ignoredNotationCode lets an edit leave the notation being changed out of the conflict
        /// check. A group that is not found is handed to HasConflict as null.
        /// </summary>
        public bool ExistsAnyGeoFenceInGroup(string groupId, List<string> geoFenceIds, int? ignoredNotationCode = null)
        {
            if (!ObjectId.TryParse(groupId, out var grpId))
            {
                return false;
            }

            if (!NotationGroupGeoFenceIdsValidator.TryNormalize(geoFenceIds, out var normalizedGeoFenceIds))
            {
                return false;
            }

            var group = MongoFirstOrDefault(
                mongoFilter.Eq(x => x.Id, grpId));

            return NotationGroupGeoFenceIdsValidator.HasConflict(group, normalizedGeoFenceIds, ignoredNotationCode);
        }

        /// <summary>
        /// The new group starts with only a name and an owner. new ObjectId throws for a userId
        /// that is not valid hex, before anything is inserted.
        /// </summary>
        public NotationGroup CreateNotationGroup(string userId, string nameGroup)
        {
            var notationGroup = new NotationGroup
            {
                Name = nameGroup
                ,
                UserId = new ObjectId(userId)
            };
            MongoInsert(notationGroup);

            Task.Run(async () => await NotationGroupCache.Remove(userId)).Wait();

            return notationGroup;
        }

        /// <summary>
        /// AddToSet would only skip an element identical in every field. The code pre-check rejects
        /// any entry whose Code is already in the group, even when its other fields differ.
        /// </summary>
        public bool AddNotationData(string notationGroupId, NotationData notationData)
        {
            var filterNotationData = mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(notationGroupId)), mongoFilter.ElemMatch(x => x.Notations, n => n.Code == notationData.Code));

            var notationDatabase = MongoFirstOrDefault(filterNotationData);

            if (notationDatabase != null)
            {
                return false;
            }

            var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(notationGroupId));
            var update = mongoUpdate.AddToSet(x => x.Notations, notationData);

            MongoUpdate(filter, update);

            // The group is re-read after the update only to find its owner for cache removal.
            var notationGroup = Get(notationGroupId);
            if (notationGroup != null)
            {
                Task.Run(async () => await NotationGroupCache.Remove(notationGroup.UserId.ToString())).Wait();
            }

            return true;
        }

        /// <summary>
        /// The checks run in order: group exists, code unused, geofence list normalises, no
        /// conflict. Any failure returns false before anything is written.
        /// </summary>
        public bool AddNotationDataWithGeoFenceIds(string notationGroupId, NotationData notationData, List<string> geoFenceIds = null)
        {
            if (notationData == null || !ObjectId.TryParse(notationGroupId, out var grpId))
            {
                return false;
            }

            var notationGroup = MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, grpId));
            if (notationGroup == null)
            {
                return false;
            }

            var notationExistsByCode = notationGroup.Notations != null &&
                                       notationGroup.Notations.Any(n => n != null && n.Code == notationData.Code);
            if (notationExistsByCode)
            {
                return false;
            }

            if (!NotationGroupGeoFenceIdsValidator.TryNormalize(geoFenceIds, out var normalizedGeoFenceIds))
            {
                return false;
            }

            if (NotationGroupGeoFenceIdsValidator.HasConflict(notationGroup, normalizedGeoFenceIds))
            {
                return false;
            }

            // For one id [A], GeoFenceId is A and GeoFenceIds is [A]. For [A, B], GeoFenceId is
            // null and GeoFenceIds is [A, B]. For an empty list, both are null. GeoFenceName is
            // always cleared.
            notationData.GeoFenceId = normalizedGeoFenceIds.Count == 1 ? normalizedGeoFenceIds[0] : null;
            notationData.GeoFenceName = null;
            notationData.GeoFenceIds = normalizedGeoFenceIds.Count == 0 ? null : normalizedGeoFenceIds;

            var filter = mongoFilter.Eq(x => x.Id, grpId);
            var update = mongoUpdate.AddToSet(x => x.Notations, notationData);

            MongoUpdate(filter, update);

            Task.Run(async () => await NotationGroupCache.Remove(notationGroup.UserId.ToString())).Wait();
            return true;
        }

        /// <summary>
        /// The "$" in each path is the positional operator. It targets the array element matched by
        /// the ElemMatch in the filter, so the same filter must be passed to MongoUpdate. A null
        /// timer or ignitionOn removes that field instead of storing null. GeoFenceIds is not
        /// touched here.
        /// </summary>
        public bool UpdateNotationData(string notationGroupId, int code, string name, bool? ignitionOn, int? timer, List<string> machinesKeys, bool workTrigger, string geoFenceName, string color, string geoFenceId = null)
        {
            if (!ObjectId.TryParse(notationGroupId, out var grpId))
            {
                return false;
            }

            var filterNotationData = mongoFilter.And(
                mongoFilter.Eq(x => x.Id, grpId),
                mongoFilter.ElemMatch(x => x.Notations, n => n.Code == code));

            var document = MongoFirstOrDefault(filterNotationData);
            if (document == null)
            {
                return false;
            }

            // A blank geoFenceId clears both GeoFenceId and GeoFenceName. A non-blank one that
            // fails to parse returns false, and because this check runs after the existence check,
            // nothing has been written at that point.
            var clearGeoFence = string.IsNullOrWhiteSpace(geoFenceId);
            ObjectId parsedGeoFenceId = default;
            if (!clearGeoFence && !ObjectId.TryParse(geoFenceId, out parsedGeoFenceId))
            {
                return false;
            }

            var update = new List<UpdateDefinition<NotationGroup>>
            {
                mongoUpdate.Set("Notations.$.Name", name),
                mongoUpdate.Set("Notations.$.MachinesKeys", machinesKeys),
                mongoUpdate.Set("Notations.$.Color", color),
                timer == null
                    ? mongoUpdate.Unset("Notations.$.Timer")
                    : mongoUpdate.Set("Notations.$.Timer", timer),
                ignitionOn == null
                    ? mongoUpdate.Unset("Notations.$.IgnitionOn")
                    : mongoUpdate.Set("Notations.$.IgnitionOn", ignitionOn),
                mongoUpdate.Set("Notations.$.WorkTrigger", workTrigger),
                clearGeoFence
                    ? mongoUpdate.Unset("Notations.$.GeoFenceId")
                    : mongoUpdate.Set("Notations.$.GeoFenceId", parsedGeoFenceId),
                clearGeoFence
                    ? mongoUpdate.Unset("Notations.$.GeoFenceName")
                    : mongoUpdate.Set("Notations.$.GeoFenceName", geoFenceName)
            };

            MongoUpdate(filterNotationData, mongoUpdate.Combine(update));

            Task.Run(async () => await NotationGroupCache.Remove(document.UserId.ToString())).Wait();
            return true;
        }

        /// <summary>
        /// Existence is checked in memory over the loaded array, and null entries are skipped.
        /// Passing code to HasConflict keeps the notation's own current geofences from counting as
        /// a conflict.
        /// </summary>
        public bool UpdateNotationDataWithGeoFenceIds(string notationGroupId, int code, string name, bool? ignitionOn, int? timer, List<string> machinesKeys, bool workTrigger, string color, List<string> geoFenceIds = null)
        {
            if (!ObjectId.TryParse(notationGroupId, out var grpId))
            {
                return false;
            }

            var notationGroup = MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, grpId));
            if (notationGroup?.Notations == null || notationGroup.Notations.All(n => n == null || n.Code != code))
            {
                return false;
            }

            if (!NotationGroupGeoFenceIdsValidator.TryNormalize(geoFenceIds, out var normalizedGeoFenceIds))
            {
                return false;
            }

            if (NotationGroupGeoFenceIdsValidator.HasConflict(notationGroup, normalizedGeoFenceIds, code))
            {
                return false;
            }

            // The cast makes both branches ObjectId?, so no single id is recorded unless exactly
            // one id remains after normalising.
            var normalizedGeoFenceId = normalizedGeoFenceIds.Count == 1 ? (ObjectId?)normalizedGeoFenceIds[0] : null;

            var filterNotationData = mongoFilter.And(
                mongoFilter.Eq(x => x.Id, grpId),
                mongoFilter.ElemMatch(x => x.Notations, n => n.Code == code));

            // GeoFenceName is always unset, and GeoFenceIds is removed when the normalised list is
            // empty. This keeps the three geofence fields consistent with the add method.
            var update = new List<UpdateDefinition<NotationGroup>>
            {
                mongoUpdate.Set("Notations.$.Name", name),
                mongoUpdate.Set("Notations.$.MachinesKeys", machinesKeys),
                mongoUpdate.Set("Notations.$.Color", color),
                timer == null
                    ? mongoUpdate.Unset("Notations.$.Timer")
                    : mongoUpdate.Set("Notations.$.Timer", timer),
                ignitionOn == null
                    ? mongoUpdate.Unset("Notations.$.IgnitionOn")
                    : mongoUpdate.Set("Notations.$.IgnitionOn", ignitionOn),
                mongoUpdate.Set("Notations.$.WorkTrigger", workTrigger),
                normalizedGeoFenceId == null
                    ? mongoUpdate.Unset("Notations.$.GeoFenceId")
                    : mongoUpdate.Set("Notations.$.GeoFenceId", normalizedGeoFenceId.Value),
                mongoUpdate.Unset("Notations.$.GeoFenceName"),
                normalizedGeoFenceIds.Count == 0
                    ? mongoUpdate.Unset("Notations.$.GeoFenceIds")
                    : mongoUpdate.Set("Notations.$.GeoFenceIds", normalizedGeoFenceIds)
            };

            MongoUpdate(filterNotationData, mongoUpdate.Combine(update));

            Task.Run(async () => await NotationGroupCache.Remove(notationGroup.UserId.ToString())).Wait();
            return true;
        }

        /// <summary>
        /// No existence check is made, so the method returns true whenever the group id parses,
        /// whether or not the filter matched an entry.
        /// </summary>
        public bool UpdateNotationData(string notationGroupId, int code, List<string> machinesKeys)
        {
            if (!ObjectId.TryParse(notationGroupId, out var grpId))
            {
                return false;
            }

            var filterNotationData = mongoFilter.And(mongoFilter.Eq(x => x.Id, grpId), mongoFilter.ElemMatch(x => x.Notations, n => n.Code == code));
            var update = new List<UpdateDefinition<NotationGroup>>
            {
                mongoUpdate.Set("Notations.$.MachinesKeys", machinesKeys)
            };

            MongoUpdate(filterNotationData, mongoUpdate.Combine(update));

            var notationGroup = Get(notationGroupId);
            if (notationGroup != null)
            {
                Task.Run(async () => await NotationGroupCache.Remove(notationGroup.UserId.ToString())).Wait();
            }

            return true;
        }

        /// <summary>
        /// Every entry with the code is removed from the loaded list, and the whole array is
        /// written back with Set. The result is true whenever the group exists, even if no entry
        /// had that code.
        /// </summary>
        public bool DeleteNotationData(string notationGroupId, int code)
        {
            var filter = mongoFilter.Eq(x => x.Id, ObjectId.Parse(notationGroupId));
            var notationGroup = MongoFirstOrDefault(filter);
            if (notationGroup == null)
            {
                return false;
            }
            notationGroup.Notations.RemoveAll(n => n.Code == code);
            var update = mongoUpdate.Set(x => x.Notations, notationGroup.Notations);
            MongoUpdate(filter, update);

            Task.Run(async () => await NotationGroupCache.Remove(notationGroup.UserId.ToString())).Wait();
            return true;
        }
    }
}
