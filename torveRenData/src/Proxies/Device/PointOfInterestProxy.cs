/*
 * Stores and queries a user's points of interest in a MongoDB collection, using the Mongo helpers
 * and the filter, update, sort and projection builders inherited from MongoBaseNew. Every method
 * that writes, whether it inserts, upserts, updates or deletes, then blocks on
 * UserCache.RemoveAllPointsOfInterest, so cached point lists are dropped before the call returns.
 * Delete only marks a document as history and renames it; DeleteFromBase, DeleteAll and
 * DeleteAllWithType remove documents. Reads filter by user, code, name, area type, id list or
 * distance, and two of them project to lighter API and data shapes. Ids arrive as strings and go
 * through ObjectId.Parse, which throws on a malformed value.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Data.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _torveRen.Common.Data.General;

namespace _torveRen.Data.Proxies.Device
{
    public class PointOfInterestProxy : MongoBaseNew<PointOfInterest>, IPointOfInterest
    {
        /// <summary>
        /// Earth radius in kilometres, used by GetAllInRange to turn a distance into the radians
        /// that a spherical centre query expects, e.g. 10 km / 6371 ≈ 0.00157.
        /// </summary>
        private const int EarthRadius = 6371;

        public PointOfInterestProxy() : base(true, true, true, true, false)
        {
        }

        #region| Save |

        /// <summary>
        /// Opens a change stream with an empty filter, so changes to any document in the collection
        /// are reported; options are passed through unchanged.
        /// </summary>
        public IAsyncCursor<ChangeStreamDocument<PointOfInterest>> Watch(int client, ChangeStreamOptions? options = null)
        {
            return MongoWatch(mongoChangeFilterFilter.Empty, options);
        }

        /// <summary>
        /// Asynchronous form of Watch with the same empty filter; the task yields the change stream
        /// cursor.
        /// </summary>
        public Task<IChangeStreamCursor<ChangeStreamDocument<PointOfInterest>>> WatchAsync(int client, ChangeStreamOptions? options = null)
        {
            return MongoWatchAsync(mongoChangeFilterFilter.Empty, options);
        }

        /// <summary>
        /// Inserts the given documents as they are, with no validation or defaulting, then clears
        /// the cache.
        /// </summary>
        public void Insert(List<PointOfInterest> points)
        {
            MongoInsert(points);

            // Wait blocks the caller until the cache removal finishes, so a read made right after
            // this call cannot be served stale points; a failure there surfaces wrapped in an
            // AggregateException.
            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        public void Save(PointOfInterest point)
        {
            // Only these ten fields are written; TypeArea, SpeedControl, RpmControl, Color,
            // Priority, Address, FullAddressHashCode and IsHistoryOnly keep their stored values on
            // an existing document and are left out of a newly upserted one.
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.ID_User, point.ID_User),
                mongoUpdate.Set(x => x.AreaTypeId, point.AreaTypeId),
                mongoUpdate.Set(x => x.AreaAlert, point.AreaAlert),
                mongoUpdate.Set(x => x.Code, point.Code),
                mongoUpdate.Set(x => x.Name, point.Name),
                mongoUpdate.Set(x => x.Description, point.Description),
                mongoUpdate.Set(x => x.Point, point.Point),
                mongoUpdate.Set(x => x.CreationTime, point.CreationTime),
                mongoUpdate.Set(x => x.Radius, point.Radius),
                mongoUpdate.Set(x => x.MaxTimeInMinutes, point.MaxTimeInMinutes)
            );

            // The pair of Code and ID_User acts as the key: with IsUpsert, a missing pair creates
            // a new document, and the equality fields of the filter are stored in it.
            MongoUpdate(mongoFilter.And(
                    mongoFilter.Eq(x => x.Code, point.Code),
                    mongoFilter.Eq(x => x.ID_User, point.ID_User)),
                update,
                new UpdateOptions { IsUpsert = true }
            );

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        public PointOfInterest Add(string userId, string code, string name, string description, int radius, PointData point, string typeId, int maxTimeIn, List<PointOfInterestSpeedControl> speedControl, List<PointOfInterestRpmControl> rpmControl, bool alertArea = false, EnumTypeArea typeArea = EnumTypeArea.GLOBAL, string color = "#e74c3c", int? fullAddressHashCode = null, int priority = 0, string address = null)
        {
            // Name is checked against the bounds 1 and 500 before anything is built or written.
            Asserter.Check(name, 1, 500);

            // CreationTime is stamped with the current UTC time; an empty or null typeId becomes
            // ObjectId.Empty rather than null, and userId must be a valid ObjectId string.
            var newPoint = new PointOfInterest()
            {
                ID_User = ObjectId.Parse(userId),
                Name = name,
                Code = code,
                Description = description,
                Point = point,
                AreaTypeId = !String.IsNullOrEmpty(typeId) ? ObjectId.Parse(typeId) : ObjectId.Empty,
                AreaAlert = alertArea,
                TypeArea = typeArea.ToInt(),
                CreationTime = DateTimeUtil.UtcNow,
                Radius = radius,
                MaxTimeInMinutes = maxTimeIn,
                SpeedControl = speedControl,
                RpmControl = rpmControl,
                Color = color,
                FullAddressHashCode = fullAddressHashCode,
                Priority = priority,
                Address = address,
            };

            MongoInsert(newPoint);

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();

            // Returns the same instance that was handed to MongoInsert.
            return newPoint;
        }

        public void Update(string pointId, string code, string name, string description, int radius, string typeId, int maxTimeIn, double latitude, double longitude, List<PointOfInterestSpeedControl> speedControl, List<PointOfInterestRpmControl> rpmControl, bool alertArea = false, EnumTypeArea typeArea = EnumTypeArea.GLOBAL, string color = "#e74c3c", int? fullAddressHashCode = null, int priority = 0, string address = null)
        {
            // Replaces the listed fields on the document with this id; ID_User, CreationTime and
            // IsHistoryOnly are not touched, and Point is rebuilt from the separate latitude and
            // longitude.
            var updateDefinitions = new List<UpdateDefinition<PointOfInterest>>
            {
                mongoUpdate.Set(x => x.Name, name),
                mongoUpdate.Set(x => x.Code, code),
                mongoUpdate.Set(x => x.Description, description),
                mongoUpdate.Set(x => x.AreaTypeId, !String.IsNullOrEmpty(typeId) ? ObjectId.Parse(typeId) : ObjectId.Empty),
                mongoUpdate.Set(x => x.AreaAlert, alertArea),
                mongoUpdate.Set(x => x.TypeArea, typeArea.ToInt()),
                mongoUpdate.Set(x => x.Radius, radius),
                mongoUpdate.Set(x => x.MaxTimeInMinutes, maxTimeIn),
                mongoUpdate.Set(x => x.SpeedControl, speedControl),
                mongoUpdate.Set(x => x.RpmControl, rpmControl),
                mongoUpdate.Set(x => x.Color, color),
                mongoUpdate.Set(x => x.FullAddressHashCode, fullAddressHashCode),
                mongoUpdate.Set(x => x.Priority, priority),
                mongoUpdate.Set(x => x.Point, new PointData { Latitude = latitude, Longitude = longitude }),
            };

            // A null address keeps the stored one, while an empty string overwrites it;
            // UpdateAddress, by contrast, always writes.
            if (address != null)
            {
                updateDefinitions.Add(mongoUpdate.Set(x => x.Address, address));
            }

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(pointId)),
                mongoUpdate.Combine(updateDefinitions));

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        public void UpdateName(string pointId, string code, string name)
        {
            // Changes only Name and Code; nothing checks whether another point of the same user
            // already has that code.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(pointId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Name, name),
                    mongoUpdate.Set(x => x.Code, code)));

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        /// <summary>
        /// Sets the area type on the listed ids with no user restriction.
        /// </summary>
        public void UpdateType(List<string> pointsId, string areaTypeId)
        {
            // Every id must parse; an empty list gives an $in with no values, which matches
            // nothing.
            var filter = mongoFilter.In(x => x.ID, pointsId.Select(ObjectId.Parse));
            // An empty areaTypeId stores null here, whereas Add, Update and UpdateAreaTypeBulk
            // store ObjectId.Empty, so a filter on one of these values will not match points that
            // hold the other.
            var update = mongoUpdate.Combine(
                mongoUpdate.Set<ObjectId?>(x => x.AreaTypeId, !string.IsNullOrEmpty(areaTypeId) ? ObjectId.Parse(areaTypeId) : null)
            );

            MongoUpdate(filter, update);

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        public void UpdateMaxTimeInside(string pointId, int maxTimeInMinutes)
        {
            // Writes only MaxTimeInMinutes on the document with this id.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(pointId)),
                    mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.MaxTimeInMinutes, maxTimeInMinutes)));

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        /// <summary>
        /// Soft delete: the document stays and is flagged IsHistoryOnly, which GetAllInRange
        /// filters out, while GetAll and the projection reads still return it.
        /// </summary>
        public void Delete(string pointId)
        {
            var point = Get(pointId);

            // A missing point yields an empty name, so the update below would store " (Deletada)";
            // with no matching id that update changes nothing.
            var name = point?.Name ?? "";

            // The Contains check keeps repeated deletes from stacking the suffix, e.g. "Depot"
            // becomes "Depot (Deletada)" once and stays so.
            if (!name.Contains("Deletada"))
            {
                name = $"{name} (Deletada)";
            }

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(pointId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.IsHistoryOnly, true),
                    mongoUpdate.Set(x => x.Name, name)));

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        public void DeleteFromBase(string id)
        {
            // Hard delete of the single document with this id.
            MongoDelete(mongoFilter.Eq(x => x.ID, ObjectId.Parse(id)));

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        public void DeleteAll(string userId)
        {
            // Removes every point owned by the user, including history-only ones.
            MongoDelete(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        public void DeleteAllWithType(string userId, string typeId)
        {
            // typeId must parse, so an empty string throws here, and points whose type was stored
            // as ObjectId.Empty cannot be targeted this way.
            MongoDelete(mongoFilter.And(
                mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.AreaTypeId, ObjectId.Parse(typeId))));

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }
        #endregion

        #region| Get |

        public bool Any(string userId)
        {
            // Counts all of the user's documents, history-only included, and reports whether there
            // is at least one.
            return MongoCount(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId))) > 0;
        }

        public bool Any(string userId, string code)
        {
            // Reports whether the user already has a point with this code; Add does not run this
            // check itself.
            return MongoCount(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Eq(x => x.Code, code))) > 0;
        }

        public List<PointOfInterest> GetAllByName(string userId, string name)
        {
            // Exact equality on Name, so "Depot (Deletada)" does not match "Depot".
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Eq(x => x.Name, name)));
        }

        public PointOfInterest GetByCode(string userId, string code)
        {
            // Returns the first match, or null when the user has no point with this code.
            return MongoFirstOrDefault(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Eq(x => x.Code, code)));
        }

        public PointOfInterest Get(string pointId)
        {
            // Returns null when no document has this id.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.ID, ObjectId.Parse(pointId)));
        }

        public List<PointOfInterest> GetAll(string userId)
        {
            // All of the user's points, history-only ones included, ordered by name.
            return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)), mongoSort.Ascending(x => x.Name));
        }

        public List<PointOfInterest> GetAllByAreaIds(string userId, List<string> areaIds)
        {
            // Ids that belong to another user are dropped by the user filter rather than raising
            // an error.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.In(x => x.ID, areaIds.Select(ObjectId.Parse))
                )
                , mongoSort.Ascending(x => x.Name)
            );
        }

        public List<PointOfInterest> GetAllByAreaIdsWithoutUser(List<string> areaIds)
        {
            // Same lookup as GetAllByAreaIds without the user condition; And with one filter
            // behaves like that filter alone.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.In(x => x.ID, areaIds.Select(ObjectId.Parse))
                )
                ,
                mongoSort.Ascending(x => x.Name)
            );
        }

        public List<PointOfInterest> GetAll()
        {
            // Loads the whole collection, unsorted.
            return MongoList(mongoFilter.Empty);
        }

        public List<PointOfInterest> GetAll(string userId, string areaTypeId)
        {
            // areaTypeId must parse, so an empty value throws before the query runs.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Eq(x => x.AreaTypeId, ObjectId.Parse(areaTypeId))),
                mongoSort.Ascending(x => x.Name));
        }

        public List<PointOfInterest> GetAllInRange(string userID, PointData coordinates, double distanceInKm)
        {
            // The distance is converted to radians for the spherical centre query, e.g. 5 km gives
            // 5 / 6371 ≈ 0.000785.
            var filterDistance = mongoFilter.GeoWithinCenterSphere(x => x.Point,
                coordinates.Latitude, coordinates.Longitude,
                distanceInKm / EarthRadius);

            var userFilter = mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userID));

            // A missing or null IsHistoryOnly counts as active, so documents without the flag are
            // still returned; only those explicitly set to true are excluded.
            var historyFilter = mongoFilter.Where(point => point.IsHistoryOnly == false || point.IsHistoryOnly == null);

            // User, distance and history conditions must all hold; the result is not sorted.
            var finalFilter = mongoFilter.And(userFilter, filterDistance, historyFilter);

            return MongoList(finalFilter);
        }

        public void UpdateByAreaType(string userId, string areaTypeId, string color)
        {
            // Writes Color on every point of the user with this area type, although the method
            // sits among the reads.
            var update = mongoUpdate.Combine(mongoUpdate.Set(x => x.Color, color));
            var finalFilter = mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Eq(x => x.AreaTypeId, ObjectId.Parse(areaTypeId)));

            MongoUpdate(finalFilter, update);

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        public void UpdateAreaTypeBulk(string userId, string areaTypeId, List<string> poiIds)
        {
            // Each id must parse; the query runs lazily when the filter is built below.
            var filterIds = poiIds.Select(x => ObjectId.Parse(x));

            // Only ids owned by the user change; an empty areaTypeId stores ObjectId.Empty,
            // matching what Add and Update write.
            MongoUpdate(mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.In(x => x.ID, filterIds)),
                    mongoUpdate.Set(x => x.AreaTypeId, areaTypeId != "" ? ObjectId.Parse(areaTypeId) : ObjectId.Empty));

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();

        }

        public void UpdateAddress(string pointId, string address)
        {
            // Writes the address as given, so a null value clears the stored one.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(pointId)),
                    mongoUpdate.Set(x => x.Address, address));

            Task.Run(async () => { await UserCache.RemoveAllPointsOfInterest(); }).Wait();
        }

        public List<PointOfInterestApi> GetAllApi(string userId)
        {
            // Loads only five fields and maps them to the API shape; history-only points are
            // included.
            return MongoList(
                filter: mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                projection: mongoProjection.Combine(
                    mongoProjection.Include(p => p.ID),
                    mongoProjection.Include(p => p.Name),
                    mongoProjection.Include(p => p.Code),
                    mongoProjection.Include(p => p.Radius),
                    mongoProjection.Include(p => p.Point)
                )
            ).Select(x => new PointOfInterestApi()
            {
                Id = x.ID_String,
                Name = x.Name,
                Code = x.Code,
                Radius = x.Radius,
                Latitude = x.Point.Latitude,
                Longitude = x.Point.Longitude
            }).ToList();
        }

        public List<PointOfInterestData> GetAllData(string userId)
        {
            // Loads fourteen fields, leaving out Description, AreaAlert, TypeArea and Address,
            // which the mapped result does not carry.
            return MongoList(
                filter: mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                projection: mongoProjection.Combine(
                    mongoProjection.Include(p => p.ID),
                    mongoProjection.Include(p => p.Name),
                    mongoProjection.Include(p => p.Code),
                    mongoProjection.Include(p => p.Radius),
                    mongoProjection.Include(p => p.Point),
                    mongoProjection.Include(p => p.MaxTimeInMinutes),
                    mongoProjection.Include(p => p.AreaTypeId),
                    mongoProjection.Include(p => p.Color),
                    mongoProjection.Include(p => p.SpeedControl),
                    mongoProjection.Include(P => P.RpmControl),
                    mongoProjection.Include(p => p.IsHistoryOnly),
                    mongoProjection.Include(p => p.Priority),
                    mongoProjection.Include(p => p.FullAddressHashCode),
                    mongoProjection.Include(p => p.CreationTime)
                )
            ).Select(x => new PointOfInterestData()
            {
                Id = x.ID_String,
                Name = x.Name,
                Code = x.Code,
                Radius = x.Radius,
                Latitude = x.Point.Latitude,
                Longitude = x.Point.Longitude,
                MaxTimeIn = x.MaxTimeInMinutes,
                Priority = x.Priority,
                AreaTypeId = x.AreaTypeId.ToString(),
                SpeedControl = x.SpeedControl,
                RpmControl = x.RpmControl,
                Color = x.Color,
                IsHistoryOnly = x.IsHistoryOnly,
                FullAddressHashCode = x.FullAddressHashCode,
                CreationTime = DateTimeUtil.ToLocal(x.CreationTime)
            }).ToList();
        }

        #endregion
    }
}
