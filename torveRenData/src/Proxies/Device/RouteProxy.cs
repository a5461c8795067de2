/*
 * Stores and queries device routes in MongoDB through the MongoBase helpers. Each route belongs to
 * one user and one device and carries a list of points, an active flag, a point status and the
 * time of its last status change. Writes load the whole document with Get, change fields and save
 * it back, while reads build filters from the legacy Query builder.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
namespace _torveRen.Data.Proxies.Device
{
    public class RouteProxy : MongoBase<Route, MongoSecondary>, IRoute
    {
        public RouteProxy() : base(true, true, true, false)
        {
        }
        /// <summary>
        /// A new route starts active, with status OUTSIDE and LastRouteTime at DateTime.MinValue,
        /// the same reset values that EnableDeviceRoute writes.
        /// </summary>
        public Route Add(string userId, string deviceId, string name, string description, List<PointData> points)
        {
            // Both checks run before the entity is built, so input they reject never reaches
            // MongoAdd.
            Asserter.CheckList(points, 3);
            Asserter.Check(name, 1, 50);

            // ObjectId.Parse throws on a malformed user or device id, so nothing is inserted in
            // that case.
            Route item = new Route
            {
                UserId = ObjectId.Parse(userId),
                DeviceId = ObjectId.Parse(deviceId),
                Name = name,
                Description = description,
                Points = points,
                CreationTime = DateTimeUtil.UtcNow,
                LastRouteTime = DateTime.MinValue,
                IsActive = true,
                Status = EnumPointStatus.OUTSIDE.ToInt()
            };

            MongoAdd(item);

            return item;
        }
        /// <summary>
        /// The new status and its time are written together in one save, so LastRouteTime always
        /// dates the stored status.
        /// </summary>
        public void UpdateStatus(string routeId, EnumPointStatus pointStatus, DateTime dateTime)
        {
            Route entity = Get(routeId);

            entity.Status = pointStatus.ToInt();
            entity.LastRouteTime = dateTime;
            MongoSave(entity);
        }
        /// <summary>
        /// Enabling and disabling both reset status and time, so a re-enabled route starts from
        /// OUTSIDE as if newly added.
        /// </summary>
        public void EnableDeviceRoute(string routeId, bool shouldEnable)
        {
            Route entity = Get(routeId);

            entity.IsActive = shouldEnable;
            entity.Status = EnumPointStatus.OUTSIDE.ToInt();
            entity.LastRouteTime = DateTime.MinValue;

            MongoSave(entity);
        }
        /// <summary>
        /// Matches on device and active flag only, so an active route of any user counts.
        /// </summary>
        public bool HasActiveRoute(string deviceId)
        {
            var queryDevice = Query.EQ(PropertyName<Route>(x => x.DeviceId), ObjectId.Parse(deviceId));
            var queryActive = Query.EQ(PropertyName<Route>(x => x.IsActive), true);

            var query = Query.And(queryDevice, queryActive);

            return MongoSingle(query, true) != null;
        }
        public void Delete(string routeId)
        {
            var query = Query.EQ(PropertyName<Route>(x => x.Id), ObjectId.Parse(routeId));

            MongoDelete(query);
        }
        public List<Route> GetAll(string userId)
        {
            var query = Query.EQ(PropertyName<Route>(x => x.UserId), ObjectId.Parse(userId));

            // MongoSelect returns the matches and the newest-first ordering is done in memory.
            return MongoSelect(query).OrderByDescending(x => x.CreationTime).ToList();
        }
        public List<Route> GetAllByDevice(string deviceId)
        {
            return MongoSelect(x => x.DeviceId == ObjectId.Parse(deviceId)).OrderByDescending(x => x.CreationTime).ToList();
        }
        public Route Get(string routeId)
        {
            var query = Query.EQ(PropertyName<Route>(x => x.Id), ObjectId.Parse(routeId));

            return MongoSingle(query, true);
        }
        public Route GetDeviceRoute(string userId, string deviceId)
        {
            var queryUser = Query.EQ(PropertyName<Route>(x => x.UserId), ObjectId.Parse(userId));
            var queryDevice = Query.EQ(PropertyName<Route>(x => x.DeviceId), ObjectId.Parse(deviceId));
            var queryActive = Query.EQ(PropertyName<Route>(x => x.IsActive), true);

            return MongoSingle(Query.And(queryUser, queryDevice, queryActive), true);
        }
        public bool IsDeviceInsideRoute(string userId, string deviceId, double latitude, double longitude)
        {
            var queryUser = Query.EQ(PropertyName<Route>(x => x.UserId), ObjectId.Parse(userId));
            var queryDevice = Query.EQ(PropertyName<Route>(x => x.DeviceId), ObjectId.Parse(deviceId));
            var queryActive = Query.EQ(PropertyName<Route>(x => x.IsActive), true);
            // With the spherical flag set, the legacy driver builds a $centerSphere filter whose
            // radius is in radians, centred on the coordinates in the order passed.
            var queryInsideArea = Query.WithinCircle(PropertyName<Route>(x => x.Points), latitude, longitude, 0.01567889620570712, true);

            var query = Query.And(queryUser, queryDevice, queryActive, queryInsideArea);

            // True when at least one active route of this user and device has a point inside the
            // circle.
            return MongoSelect(query).Any();
        }
        internal void CreateIndexes()
        {
        }
    }
}
