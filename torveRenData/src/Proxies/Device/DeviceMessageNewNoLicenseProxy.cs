/*
 * Reads and writes device telemetry messages of type DeviceMessageNewNoLicense in MongoDB, through
 * the filter, sort, update and projection builders and the query helpers inherited from
 * MongoBaseNew. Every public method takes device or message ids as hex strings or ObjectIds and
 * turns them into one filter, optionally with a sort, paging or projection. That filter is then
 * handed to a single base helper to insert, update, fetch, list or delete. Time-range queries
 * filter on PositionDateTime, while the id-range queries use the ObjectId order of the message
 * itself.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMessageNewNoLicenseProxy : MongoBaseNew<DeviceMessageNewNoLicense>, IDeviceMessageNewNoLicense
    {
        /// <summary>
        /// Passes fixed flags to the base class and keeps the caller's online-archive choice; the
        /// plain temp collection is turned off while the 48-hour one stays on, each with its own
        /// start time.
        /// </summary>
        public DeviceMessageNewNoLicenseProxy(bool doUseOnlineArchive = false)
            : base(true, true, false, true, doUseOnlineArchive)
        {
            this.doUseTempCollection = false;
            this.doUseTempCollection48Hr = true;
            this.tempCollectionStarTimeUtc = new DateTime(2024, 3, 15).ToUtc();
            this.tempCollectionStarTimeUtc48Hr = new DateTime(2024, 2, 9).ToUtc();
            this.doUseOnlineArchive = doUseOnlineArchive;
        }

        public void Insert(DeviceMessageNewNoLicense message)
        {
            MongoInsert(message);
        }

        public void Insert(List<DeviceMessageNewNoLicense> messages)
        {
            MongoInsert(messages);
        }

        /// <summary>
        /// ObjectId.Parse throws on a string that is not a valid 24-digit hex id, so a bad id fails
        /// before any database call; the same holds for every string id in this class.
        /// </summary>
        public void UpdateLocation(string messageId, LocationNew location)
        {
            MongoUpdateOne(mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(messageId))),
                mongoUpdate.Set(x => x.Location, location));
        }
        /// <summary>
        /// Only TransmissionReason is copied from the given telemetry; every other field of that
        /// object is ignored.
        /// </summary>
        public void UpdateTransmission(string messageId, DeviceMessageNewNoLicense telemetry)
        {
            TransmissionReason transmissionReason = telemetry.TransmissionReason;
            MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(messageId))),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.TransmissionReason, transmissionReason)));
        }

        public DeviceMessageNewNoLicense Get(string messageId)
        {
            return MongoFirstOrDefault(mongoFilter
                .Eq(x => x.Id, ObjectId.Parse(messageId)));
        }
        /// <summary>
        /// No sort is passed, so the returned message is whichever match the base helper yields
        /// first.
        /// </summary>
        public DeviceMessageNewNoLicense GetFirst(string deviceId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
        }
        public DeviceMessageNewNoLicense GetFirstMachineWorkingEvent(string deviceId)
        {
            FilterDefinition<DeviceMessageNewNoLicense> filterDefinition = mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)) &
                                              mongoFilter.Eq(x => x.TransmissionReason, TransmissionReason.MACHINE_WORKING_EVENT);
            return MongoFirstOrDefault(filterDefinition);
        }
        /// <summary>
        /// includeTimeEqual picks Lte or Lt on PositionDateTime: a message stamped exactly at
        /// before is returned only when it is true; the descending sort makes the result the newest
        /// earlier message.
        /// </summary>
        public DeviceMessageNewNoLicense GetLast(string deviceId, DateTime before, bool includeTimeEqual = false, bool doUseTemp = true)
        {
            List<FilterDefinition<DeviceMessageNewNoLicense>> andFilters = new List<FilterDefinition<DeviceMessageNewNoLicense>>();
            andFilters.Add(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
            andFilters.Add(includeTimeEqual == true ? mongoFilter.Lte(x => x.PositionDateTime, before) : mongoFilter.Lt(x => x.PositionDateTime, before));
            return MongoFirstOrDefault(mongoFilter.And(andFilters), mongoSort.Descending(x => x.PositionDateTime), doUseTemp: doUseTemp);
        }
        /// <summary>
        /// Searches all listed devices together and returns a single message, the newest one before
        /// the given time among any of them, not one per device.
        /// </summary>
        public DeviceMessageNewNoLicense GetLast(List<string> devicesId, DateTime before)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                mongoFilter.Lt(x => x.PositionDateTime, before)), mongoSort.Descending(x => x.PositionDateTime), doUseTemp: true);
        }
        /// <summary>
        /// Skips nothing and takes count messages, newest first, all strictly before the given
        /// time.
        /// </summary>
        public List<DeviceMessageNewNoLicense> GetLatest(string deviceId, DateTime before, int count)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lt(x => x.PositionDateTime, before)), mongoSort.Descending(x => x.PositionDateTime), 0, count);
        }
        /// <summary>
        /// Keeps only messages whose Flag.Engine is true and returns at most 50 of them, newest
        /// first.
        /// </summary>
        public List<DeviceMessageNewNoLicense> GetLastWithCAN(string deviceId, DateTime before)
        {
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lt(x => x.PositionDateTime, before),
                mongoFilter.Eq(x => x.Flag.Engine, true)), mongoSort.Descending(x => x.PositionDateTime), 0, 50, true);
        }

        /// <summary>
        /// Each excluded expression becomes one Exclude and all are combined into one projection;
        /// with no exclusions the projection stays null and whole documents come back. Both
        /// interval ends are inclusive.
        /// </summary>
        public List<DeviceMessageNewNoLicense> GetAll(List<string> devicesId, Interval interval, params System.Linq.Expressions.Expression<Func<DeviceMessageNewNoLicense, object>>[] exclude)
        {
            ProjectionDefinition<DeviceMessageNewNoLicense> projection = null;
            if ((exclude != null) && (exclude.Length > 0))
            {
                projection = mongoProjection.Combine(exclude.Select(expression =>
                {
                    return mongoProjection.Exclude(expression);
                }));
            }

            return MongoList(mongoFilter.And(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                mongoFilter.Gte(x => x.PositionDateTime, interval.Start), mongoFilter.Lte(x => x.PositionDateTime, interval.End)), projection: projection);
        }
        public List<DeviceMessageNewNoLicense> GetAllByInsertionDateTime(List<string> devicesId, Interval interval, params System.Linq.Expressions.Expression<Func<DeviceMessageNewNoLicense, object>>[] exclude)
        {
            ProjectionDefinition<DeviceMessageNewNoLicense> projection = null;
            if ((exclude != null) && (exclude.Length > 0))
            {
                projection = mongoProjection.Combine(exclude.Select(expression =>
                {
                    return mongoProjection.Exclude(expression);
                }));
            }
            // An ObjectId begins with its creation time in seconds, so ids generated from the
            // interval bounds let the range on Id stand in for the insertion time instead of
            // PositionDateTime.
            ObjectId start = ObjectId.GenerateNewId(interval.Start);
            ObjectId end = ObjectId.GenerateNewId(interval.End);
            return MongoList(mongoFilter.And(mongoFilter.Gte(x => x.Id, start), mongoFilter.Lte(x => x.Id, end),
                mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse))), projection: projection);
        }
        /// <summary>
        /// Both id bounds are exclusive and the sort is descending by Id, so the result is the most
        /// recently created message strictly between the two ids.
        /// </summary>
        public DeviceMessageNewNoLicense GetLastBetween(string startId, string endId)
        {
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Gt(x => x.Id, ObjectId.Parse(startId)),
                mongoFilter.Lt(x => x.Id, ObjectId.Parse(endId))), mongoSort.Descending(x => x.Id), doUseTemp: true);
        }
        /// <summary>
        /// Both id bounds are inclusive and results run oldest first by Id; page 1 with size limit
        /// returns at most limit messages, 10000 by default.
        /// </summary>
        public List<DeviceMessageNewNoLicense> GetBetween(string startId, string endId, int limit = 10000)
        {
            FilterDefinition<DeviceMessageNewNoLicense> filterDefinition = mongoFilter.And(mongoFilter.Gte(x => x.Id, ObjectId.Parse(startId)),
                mongoFilter.Lte(x => x.Id, ObjectId.Parse(endId)));
            SortDefinition<DeviceMessageNewNoLicense> sortDefinition = mongoSort.Ascending(x => x.Id);
            return MongoList(filterDefinition, new Paging(1, limit), sortDefinition).ToList();
        }
        /// <summary>
        /// Same as the overload above, further narrowed to one device.
        /// </summary>
        public List<DeviceMessageNewNoLicense> GetBetween(string deviceId, string startId, string endId, int limit = 10000)
        {
            FilterDefinition<DeviceMessageNewNoLicense> filterDefinition = mongoFilter.And(
mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
mongoFilter.Gte(x => x.Id, ObjectId.Parse(startId)), mongoFilter.Lte(x => x.Id, ObjectId.Parse(endId)));
            SortDefinition<DeviceMessageNewNoLicense> sortDefinition = mongoSort.Ascending(x => x.Id);
            return MongoList(filterDefinition, new Paging(1, limit), sortDefinition).ToList();
        }

        /// <summary>
        /// Removes every message whose id is in the list.
        /// </summary>
        public void Delete(List<ObjectId> messagesId)
        {
            MongoDelete(mongoFilter.In(x => x.Id, messagesId));
        }
        public void DeleteByDevices(List<ObjectId> devicesId)
        {
            MongoDelete(mongoFilter.In(x => x.DeviceId, devicesId));
        }
        /// <summary>
        /// Removes only the given devices' messages whose PositionDateTime lies within the
        /// interval, both ends included.
        /// </summary>
        public void DeleteByDevices(List<ObjectId> devicesId, Interval interval)
        {
            MongoDelete(mongoFilter.And(mongoFilter.In(x => x.DeviceId, devicesId), mongoFilter.Gte(x => x.PositionDateTime, interval.Start), mongoFilter.Lte(x => x.PositionDateTime, interval.End)));
        }
        /// <summary>
        /// The delete runs before the insert and no transaction is opened here, so if the insert
        /// fails the old messages are already gone.
        /// </summary>
        public void OverwriteAll(List<ObjectId> messagesIdOld, List<DeviceMessageNewNoLicense> newMessages)
        {
            //deletes old messages
            MongoDelete(mongoFilter.In(x => x.Id, messagesIdOld));

            //adds new messages
            MongoInsert(newMessages);
        }
    }
}
