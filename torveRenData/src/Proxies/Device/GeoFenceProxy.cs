/*
 * Stores and reads geofences in a MongoDB collection through the MongoBaseNew helpers, and most
 * queries are limited to one owning user's ObjectId. Write methods pass point lists through
 * Point.NormalizePoints before saving. Every write method ends by running
 * UserCache.RemoveAllGeoFences and blocking on it with Wait, so a caller returns only after both
 * the database write and that cache call have finished. Delete keeps the document and marks it
 * with IsHistoryOnly, while DeleteGeoFence and DeleteAll remove documents outright; GetAllInRange
 * filters marked fences out, but the other readers return them. Watch and WatchAsync expose a
 * change stream over the collection.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Maps;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Helpers;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.Device
{
    public class GeoFenceProxy : MongoBaseNew<GeoFence>, IGeoFence
    {
        //Vai checar as mudanças na collection GeoFence
        public IAsyncCursor<ChangeStreamDocument<GeoFence>> Watch(int client, ChangeStreamOptions options = null)
        {
            // An empty change filter reports every insert, update and delete on the collection.
            return MongoWatch(mongoChangeFilterFilter.Empty, options);
        }

        /// <summary>
        /// Async form of Watch with the same empty filter; it returns the driver's task without
        /// awaiting it.
        /// </summary>
        public Task<IChangeStreamCursor<ChangeStreamDocument<GeoFence>>> WatchAsync(int client, ChangeStreamOptions options = null)
        {
            return MongoWatchAsync(mongoChangeFilterFilter.Empty, options);
        }

        /// <summary>
        /// GetAllInRange divides a distance by this mean Earth radius in kilometres to get the
        /// radians that a MongoDB $centerSphere query takes.
        /// </summary>
        private const int EarthRadius = 6371; //km

        public GeoFenceProxy()
            : base()
        {
        }

        /// <summary>
        /// Normalizes each fence's points in place, but unlike the Add overload that takes a point
        /// list, it runs no point-count check. The whole list goes to one MongoInsert call, and the
        /// cache call runs once afterwards.
        /// </summary>
        public void Insert(List<GeoFence> fences)
        {
            foreach (GeoFence fence in fences)
                fence.Points = Point.NormalizePoints(fence.Points);
            MongoInsert(fences);
            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
        }

        /// <summary>
        /// Inserts an already built fence after normalizing its points, and returns the same
        /// instance it was given.
        /// </summary>
        public GeoFence Add(GeoFence geoFence)
        {
            geoFence.Points = Point.NormalizePoints(geoFence.Points);
            MongoInsert(geoFence);
            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
            return geoFence;
        }

        /// <summary>
        /// Builds a new fence from loose fields and inserts it. ObjectId.Parse throws on a
        /// malformed userId before anything is written.
        /// </summary>
        public GeoFence Add(string userId, string code, string name, string typeId, int maxTimeIn, List<PointData> points, List<GeoFenceSpeedControl> speedControl, List<GeoFenceRpmControl> rpmControl, string color = "#e74c3c", bool alertArea = false, EnumTypeArea typeArea = EnumTypeArea.OUTROS, bool? isControlArea = null, bool? isWorkedArea = null, bool? isDistributionArea = null, bool? isLineString = null, int priority = 0, string address = null, ObjectId? id = null)
        {
            // Polygon fences must pass Asserter.CheckList with 3. Only when isLineString is true
            // is that check skipped, so a line fence is stored without it.
            if (!isLineString.HasValue || !isLineString.Value)
            {
                Asserter.CheckList(points, 3);
            }

            var tmp = new GeoFence
            {
                ID_User = ObjectId.Parse(userId),
                AreaTypeId = !string.IsNullOrEmpty(typeId) ? ObjectId.Parse(typeId) : ObjectId.Empty,
                MaxTimeInMinutes = maxTimeIn,
                Code = code,
                Name = name,
                AreaAlert = alertArea,
                TypeArea = typeArea.ToInt(),
                Points = Point.NormalizePoints(points),
                SpeedControl = speedControl,
                RpmControl = rpmControl,
                Color = color,
                IsControlArea = isControlArea,
                IsWorkedArea = isWorkedArea,
                IsDistributionArea = isDistributionArea,
                IsLineString = isLineString,
                CreationTime = DateTimeUtil.UtcNow,
                Priority = priority,
                Address = address
            };

            // A caller-supplied id is copied in before the insert; otherwise ID keeps whatever the
            // GeoFence initializer gave it.
            if (id.HasValue)
            {
                tmp.ID = id.Value;
            }

            MongoInsert(tmp);
            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
            return tmp;
        }

        /// <summary>
        /// Full edit that overwrites every listed field. Nullable flags passed as null are written
        /// as null, and an omitted color writes the default over the stored one. IsLineString,
        /// CreationTime and IsHistoryOnly keep their stored values.
        /// </summary>
        public void Update(string fenceId, string code, string name, string typeId, int maxTimeIn, List<PointData> points, List<GeoFenceSpeedControl> speedControl, List<GeoFenceRpmControl> rpmControl, string color = "#e74c3c", bool alertArea = false, EnumTypeArea typeArea = EnumTypeArea.OUTROS, bool? isControlArea = null, bool? isWorkedArea = null, bool? isDistributionArea = null, int priority = 0, string address = null)
        {
            // Update takes no line-string flag, so the check with 3 runs for every fence it edits.
            Asserter.CheckList(points, 3);

            var parameters = new List<UpdateDefinition<GeoFence>>();

            parameters.Add(mongoUpdate.Set(i => i.Name, name));
            parameters.Add(mongoUpdate.Set(i => i.Code, code));
            // As in Add, an empty typeId stores ObjectId.Empty.
            parameters.Add(mongoUpdate.Set(i => i.AreaTypeId, !string.IsNullOrEmpty(typeId) ? ObjectId.Parse(typeId) : ObjectId.Empty));
            parameters.Add(mongoUpdate.Set(i => i.MaxTimeInMinutes, maxTimeIn));
            parameters.Add(mongoUpdate.Set(i => i.SpeedControl, speedControl));
            parameters.Add(mongoUpdate.Set(i => i.RpmControl, rpmControl));
            parameters.Add(mongoUpdate.Set(i => i.Color, color));
            parameters.Add(mongoUpdate.Set(i => i.AreaAlert, alertArea));
            parameters.Add(mongoUpdate.Set(i => i.TypeArea, typeArea.ToInt()));
            parameters.Add(mongoUpdate.Set(i => i.IsControlArea, isControlArea));
            parameters.Add(mongoUpdate.Set(i => i.IsWorkedArea, isWorkedArea));
            parameters.Add(mongoUpdate.Set(i => i.IsDistributionArea, isDistributionArea));
            parameters.Add(mongoUpdate.Set(i => i.Priority, priority));
            parameters.Add(mongoUpdate.Set(i => i.Points, Point.NormalizePoints(points)));

            // Address is the one optional field: null keeps the stored address, while an empty
            // string overwrites it.
            if (address != null)
            {
                parameters.Add(mongoUpdate.Set(i => i.Address, address));
            }

            // The filter matches by ID alone and does not check the owning user.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(fenceId)),
                mongoUpdate.Combine(parameters)
                );

            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
        }

        public void UpdateByAreaType(string userId, string areaTypeId, string color)
        {
            // Recolors every fence of the user whose AreaTypeId equals areaTypeId, so one call
            // moves a new color to all fences of that type.
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)), mongoFilter.Eq(x => x.AreaTypeId, ObjectId.Parse(areaTypeId))), mongoUpdate.Combine(mongoUpdate.Set(i => i.Color, color)));
            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
        }

        /// <summary>
        /// BulkUpdate - Edição em massa de geozonas.
        /// Permite alterar tipo de área e/ou cor de múltiplas geozonas de uma vez.
        /// Leva em consideração todas as geozonas existentes do usuário selecionadas na tela.
        /// </summary>
        /// <param name="userId">ID do usuário</param>
        /// <param name="fenceIds">Lista de IDs das geozonas a serem atualizadas</param>
        /// <param name="color">Cor a ser aplicada (opcional)</param>
        /// <param name="areaTypeId">Tipo de área a ser aplicado (opcional)</param>
        public void BulkUpdate(string userId, List<string> fenceIds, string color = null, string areaTypeId = null)
        {
            // A null or empty id list writes nothing and skips the cache call.
            if (fenceIds == null || fenceIds.Count == 0)
            {
                return;
            }

            var updates = new List<UpdateDefinition<GeoFence>>();

            // A null or empty color or areaTypeId leaves that field unchanged. If neither is
            // supplied, the method returns below without writing.
            if (!string.IsNullOrEmpty(color))
            {
                updates.Add(mongoUpdate.Set(i => i.Color, color));
            }

            if (!string.IsNullOrEmpty(areaTypeId))
            {
                updates.Add(mongoUpdate.Set(i => i.AreaTypeId, ObjectId.Parse(areaTypeId)));
            }

            if (updates.Count == 0)
            {
                return;
            }

            // A malformed id throws here, before the update runs, so a bad list changes nothing.
            var objectIds = fenceIds.Select(id => ObjectId.Parse(id)).ToList();

            // The user condition limits the update to that user's fences. Ids owned by other users
            // match the In clause but are dropped by the And.
            MongoUpdate(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.In(x => x.ID, objectIds)
                ),
                mongoUpdate.Combine(updates)
            );

            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
        }

        /// <summary>
        /// Replaces only the point list; the check with 3 applies here too.
        /// </summary>
        public void Update(string fenceId, List<PointData> points)
        {
            Asserter.CheckList(points, 3);

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(fenceId)),
                mongoUpdate.Set(x => x.Points, Point.NormalizePoints(points)));

            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
        }

        public void UpdateMaxTimeInside(string pointId, int maxTimeInMinutes)
        {
            // pointId is matched against the fence ID, and only MaxTimeInMinutes changes.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(pointId)),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.MaxTimeInMinutes, maxTimeInMinutes))
                );

            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
        }

        /// <summary>
        /// Soft delete: the document stays, IsHistoryOnly becomes true and the name gets a marker.
        /// For example, "Portão" becomes "Portão (Deletada)". A second call finds "Deletada"
        /// already in the name and leaves it alone, so the suffix is never added twice.
        /// </summary>
        public void Delete(string fenceId)
        {
            // When no fence has this ID, the name starts out empty, and the update below then
            // matches no document.
            var fenceName = Get(fenceId)?.Name ?? "";

            if (!fenceName.Contains("Deletada"))
                fenceName += " (Deletada)";

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(fenceId)),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.IsHistoryOnly, true),
                                    mongoUpdate.Set(x => x.Name, fenceName))
                );

            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
        }

        /// <summary>
        /// Loads the requested fences first, limited to the user and with duplicate ids removed. It
        /// then hands them to GeoFenceDeletionHelper.NewBuildUpdates, which decides which writes to
        /// make.
        /// </summary>
        public void NewBulkDelete(string userId, List<string> fenceIds)
        {
            if (fenceIds == null || fenceIds.Count == 0) return;

            var user = ObjectId.Parse(userId);

            // Busca cercas completas para obter dados antes de deletar
            var filter = mongoFilter.And(mongoFilter.Eq(x => x.ID_User, user), mongoFilter.In(x => x.ID, fenceIds.Select(ObjectId.Parse).Distinct()));
            var geoFences = MongoList(filter);

            var writes = GeoFenceDeletionHelper.NewBuildUpdates(user, geoFences);
            // If the helper builds no writes, the method returns here, which also skips the cache
            // call.
            if (writes.Count == 0) return;

            try
            {
                var col = bmg.GetCollection<GeoFence>($"{nameof(GeoFence)}");
                // IsOrdered true applies the writes in list order and stops at the first one that
                // fails, leaving the earlier writes in place.
                col.BulkWrite(writes, new BulkWriteOptions { IsOrdered = true });
            }
            finally
            {
                // The cache call sits in finally, so it still runs when BulkWrite throws after
                // part of the batch has been applied.
                Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
            }
        }

        public void DeleteGeoFence(string id)
        {
            // Hard delete of one document by ID, unlike Delete, which keeps the fence as history.
            MongoDelete(mongoFilter.Eq(x => x.ID, ObjectId.Parse(id)));
            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
        }

        /// <summary>
        /// A null or empty userId returns an empty list instead of throwing from ObjectId.Parse.
        /// Results include soft-deleted fences and are sorted by Name in memory with the default
        /// string comparer.
        /// </summary>
        public List<GeoFence> GetAll(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return new List<GeoFence>();
            }
            var result = MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId))).OrderBy(x => x.Name).ToList();
            return result;
        }

        /// <summary>
        /// Projects only ID and Name, which is all the DTO needs, with the same empty-user guard
        /// and in-memory sort as GetAll.
        /// </summary>
        public List<GeoFenceSimpleDto> GetAllSimple(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return new List<GeoFenceSimpleDto>();
            }

            var filter = mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId));
            var projection = mongoProjection.Include(i => i.ID).Include(i => i.Name);

            return MongoList( filter,projection)
                .Select(x => new GeoFenceSimpleDto
                {
                    Id = x.ID_String,
                    Name = x.Name
                }).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Like GetAll, but limited to the given ids and sorted by Name on the server. Ids that
        /// belong to other users are left out, and a malformed id throws.
        /// </summary>
        public List<GeoFence> GetAllByAreaIds(string userId, List<string> areaIds)
        {
            return MongoList(
             mongoFilter.And(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)), mongoFilter.In(x => x.ID, areaIds.Select(ObjectId.Parse))), mongoSort.Ascending(x => x.Name)
             );
        }

        /// <summary>
        /// Same id lookup without the user condition, so fences of any user are returned.
        /// </summary>
        public List<GeoFence> GetAllByAreaIdsWithoutUser(List<string> areaIds)
        {
            return MongoList(
             mongoFilter.And(mongoFilter.In(x => x.ID, areaIds.Select(ObjectId.Parse))), mongoSort.Ascending(x => x.Name)
             );
        }

        /// <summary>
        /// Fences of several users in one query, with no sort.
        /// </summary>
        public List<GeoFence> GetAll(List<string> users)
        {
            return MongoList(mongoFilter.In(x => x.ID_User, users.Select(ObjectId.Parse)));
        }

        public List<GeoFence> GetAllDistributionsOfUsers(List<string> users)
        {
            // Matches only documents whose IsDistributionArea field exists and is true. Fences
            // where the flag is missing, null or false are excluded.
            return MongoList(mongoFilter.And(mongoFilter.In(x => x.ID_User, users.Select(ObjectId.Parse)),
                                             mongoFilter.Exists(x => x.IsDistributionArea, true),
                                             mongoFilter.Eq(x => x.IsDistributionArea, true)));
        }

        public List<GeoFence> GetAll()
        {
            // Reads the whole collection with no filter.
            return MongoList(mongoFilter.Empty);
        }

        public List<GeoFenceApi> GetAllApi(string userId)
        {
            // Projects ID, Name, Code and Points, then turns each point into a LatLngData pair for
            // the API shape.
            var definition = mongoProjection.Combine(mongoProjection.Include(p => p.ID),
                mongoProjection.Include(p => p.Name), mongoProjection.Include(p => p.Code),
                mongoProjection.Include(p => p.Points));

            return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)), definition)
                .Select(x => new GeoFenceApi
                {
                    Id = x.ID_String,
                    Name = x.Name,
                    Code = x.Code,
                    Points = x.Points.Select(y => new LatLngData
                    {
                        Lat = y.Latitude,
                        Lng = y.Longitude
                    }).ToList()
                }).ToList();
        }

        public List<GeoFenceData> GetAllData(string userId)
        {
            // Loads only the fields that the mapping below uses. AreaTypeId is turned into its
            // string form, and CreationTime, written as UTC by Add, is converted with
            // DateTimeUtil.ToLocal.
            var definition = mongoProjection.Combine(mongoProjection.Include(p => p.ID),
                mongoProjection.Include(p => p.Name), mongoProjection.Include(p => p.Code),
                mongoProjection.Include(p => p.Points), mongoProjection.Include(p => p.MaxTimeInMinutes), mongoProjection.Include(p => p.Priority),
                mongoProjection.Include(p => p.AreaTypeId), mongoProjection.Include(p => p.Color), mongoProjection.Include(p => p.IsControlArea),
                mongoProjection.Include(p => p.IsWorkedArea), mongoProjection.Include(p => p.IsDistributionArea),
                mongoProjection.Include(p => p.IsLineString),
                mongoProjection.Include(p => p.SpeedControl), mongoProjection.Include(p => p.RpmControl),
                mongoProjection.Include(p => p.IsHistoryOnly),
                mongoProjection.Include(p => p.CreationTime));

            return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)), definition)
                .Select(x => new GeoFenceData
                {
                    Id = x.ID_String,
                    Name = x.Name,
                    NameFormatted = x.NameFormatted,
                    Code = x.Code,
                    Points = x.Points,
                    AreaTypeId = x.AreaTypeId.ToString(),
                    MaxTimeIn = x.MaxTimeInMinutes,
                    SpeedControl = x.SpeedControl,
                    RpmControl = x.RpmControl,
                    Color = x.Color,
                    Priority = x.Priority,
                    IsControlArea = x.IsControlArea,
                    IsWorkedArea = x.IsWorkedArea,
                    IsDistributionArea = x.IsDistributionArea,
                    IsLineString = x.IsLineString,
                    IsHistoryOnly = x.IsHistoryOnly,
                    CreationTime = DateTimeUtil.ToLocal(x.CreationTime)
                }).ToList();
        }

        public List<GeoFence> GetAllInRange(string userID, PointData coordinates, float distanceInKm)
        {
            // Matches fences with points inside a sphere of distanceInKm around coordinates. For
            // example, 10 km gives 10 / 6371 ≈ 0.00157 radians.
            var filter = mongoFilter.GeoWithinCenterSphere(x => x.Points, coordinates.Latitude, coordinates.Longitude, distanceInKm / EarthRadius);

            var user = mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userID));

            //edit para ignorar cercas deletadas
            var historyOnly = mongoFilter.Where(fence => fence.IsHistoryOnly == false || fence.IsHistoryOnly == null);

            var filterCombine = mongoFilter.And(filter, user, historyOnly);
            var result = MongoList(filterCombine);
            return result;
        }

        public void DeleteAll(string userId)
        {
            // Removes every document of the user, soft-deleted fences included.
            MongoDelete(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));

            Task.Run(async () => await UserCache.RemoveAllGeoFences()).Wait();
        }

        public GeoFence Get(string fenceId)
        {
            // Returns null when no fence has this ID, and Delete relies on that.
            var p = MongoFirstOrDefault(mongoFilter.Eq(x => x.ID, ObjectId.Parse(fenceId)));
            return p;
        }

        /// <summary>
        /// Turns a fence into a point of interest centered on Point.GetPolygonCenter of its points.
        /// It copies the code, name, area type, time limit and ID, and sets Radius to a fixed 100.
        /// It returns null when the fence is missing.
        /// </summary>
        public PointOfInterest GetGeoPoi(string fenceId)
        {
            var p = MongoFirstOrDefault(mongoFilter.Eq(x => x.ID, ObjectId.Parse(fenceId)));

            if (p == null) return null;

            var centro = Point.GetPolygonCenter(p.Points);

            var poi = new PointOfInterest()
            {
                Code = p.Code,
                Name = p.Name,
                AreaTypeId = p.AreaTypeId,
                Point = centro,
                MaxTimeInMinutes = p.MaxTimeInMinutes,
                ID = p.ID,
                Radius = 100
            };

            return poi;
        }

        public List<GeoFence> Get(IEnumerable<ObjectId> ids)
        {
            // Lookup by ids with no user condition; ids that are not found are simply absent from
            // the result.
            var fences = MongoList(mongoFilter.In(x => x.ID, ids));
            return fences;
        }

        public GeoFence GetByCode(string userId, string code)
        {
            // Returns the first fence of the user with this code, or null. Nothing here makes
            // codes unique, and no sort decides which duplicate comes back.
            var p = MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                                                        mongoFilter.Eq(x => x.Code, code)));
            return p;
        }

        public bool Any(string userId, string code)
        {
            // Counts the matching documents and reports whether any exist, without loading them.
            var p = MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                                               mongoFilter.Eq(x => x.Code, code))) > 0;

            return p;
        }
    }
}
