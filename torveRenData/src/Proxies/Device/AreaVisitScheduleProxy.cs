/*
 * Records scheduled visits of a device to an area in MongoDB and reads them back by id, or by
 * owner, device set and status. Insert starts each schedule as ACTIVE with an empty Visits history
 * and a creation time, and UpdateStatus changes only the status. GetAll and GetTotal build the
 * same filter, so the count matches the length of the list. CreateIndexes declares a non-unique
 * compound index on owner, device and area.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class AreaVisitScheduleProxy : MongoBaseNew<AreaVisitSchedule>, IAreaVisitSchedule
    {
        public void Insert(string userId,
                           string creatorId,
                           string creatorName,
                           string deviceId,
                           string deviceName,
                           bool isPolygon,
                           string areaId,
                           string areaName,
                           Common.Data.General.PointData point,
                           EnumVisitSchedulePeriodicity periodicity,
                           DateTime? at,
                           string observation)
        {
            // Every id string is parsed inside this initializer, before MongoInsert. A malformed
            // areaId, creatorId, deviceId or userId therefore throws and nothing is written.
            var doc = new AreaVisitSchedule
            {
                AreaId = ObjectId.Parse(areaId),
                CreatorId = ObjectId.Parse(creatorId),
                DeviceId = ObjectId.Parse(deviceId),
                UserId = ObjectId.Parse(userId),
                AreaName = areaName,
                At = at,
                CreatorName = creatorName,
                DeviceName = deviceName,
                IsPolygon = isPolygon,
                Observation = observation,
                Periodicity = periodicity,
                Point = point,
                Status = EnumVisitScheduleStatus.ACTIVE,
                CreationTime = DateTimeUtil.UtcNow,
                Visits = new List<AreaVisitScheduleHistory>()
            };

            MongoInsert(doc);
        }

        public void UpdateStatus(string visitId, EnumVisitScheduleStatus status)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(visitId)),
                mongoUpdate.Set(x => x.Status, status));
        }

        public AreaVisitSchedule Get(string visitId) => MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(visitId)));

        /// <summary>
        /// devicesId is converted to ObjectIds and matched with an In filter, so an empty list
        /// matches no documents and the result is empty rather than unfiltered. Results are ordered
        /// by AreaName in the query.
        /// </summary>
        public List<AreaVisitSchedule> GetAll(string userId, List<string> devicesId, EnumVisitScheduleStatus status)
            => MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                                          mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                                          mongoFilter.Eq(x => x.Status, status)),
                        mongoSort.Ascending(x => x.AreaName));

        public long GetTotal(string userId, List<string> devicesId, EnumVisitScheduleStatus status)
            => MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                                          mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                                          mongoFilter.Eq(x => x.Status, status)));

        internal override void CreateIndexes()
        {
            // The key order UserId, DeviceId, AreaId makes the first two fields a prefix that the
            // GetAll and GetTotal filters can use. Uniqueness is off, so one device may hold
            // several schedules for the same area.
            MongoIndex(mongoIndexKeys.Ascending(x => x.UserId).Ascending(x => x.DeviceId).Ascending(x => x.AreaId), new CreateIndexOptions { Unique = false }, false);
        }
    }
}
