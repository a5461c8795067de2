/*
 * Stores and queries lead time records (planned trips of a device, with expected and accomplished
 * timing, areas, positions and path) in a MongoDB collection through the MongoBaseNew helpers. Add
 * creates a record in SCHEDULED status. The Update overloads and setters then either replace whole
 * sub-objects such as Expected or Accomplished, or set single fields, matched by the record's
 * ObjectId. Queries build lists of filters that are ANDed together and often exclude the heavy
 * Positions and Path fields from the result. Every string id is turned into an ObjectId with
 * ObjectId.Parse, so an id that is not valid hex throws before any database call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using static _torveRen.Common.Maps.GoogleNew;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Enumerator;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Lead time repository over the LeadTime collection, using the shared filter, update and
    /// projection builders from its base class.
    /// </summary>
    public class LeadTimeProxy : MongoBaseNew<LeadTime>, ILeadTime
    {
        public LeadTimeProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Builds a complete LeadTime and inserts it, returning the new id. userId, creatorId and
        /// deviceId must parse as ObjectIds, or nothing is written.
        /// </summary>
        public string Add(string userId, string creatorId, string name, string deviceId, List<string> driversId, DateTime departure, DateTime arrival, List<LeadTimeArea> points, List<GoogleAddressGeometryLocation> steps, int distance, int duration, uint shortId, string referentialCode = null, int leadTimeHashCode = 0, LeadTimeRevenueCost revenueCost = null)
        {
            // DirectionDuration and TotalDuration are both filled from the same duration value, so
            // a 3600 input stores 3600 in each field.
            var directionDuration = duration;
            var totalDuration = directionDuration;

            // The Id is generated on the client before the insert, so the returned id is known
            // without reading the document back. Status starts as SCHEDULED and Accomplished
            // starts as an empty object.
            var leadtime = new LeadTime
            {
                Id = ObjectId.GenerateNewId(),
                Code = referentialCode,
                Status = EnumLeadTimeStatus.SCHEDULED,
                UserId = ObjectId.Parse(userId),
                CreatorId = ObjectId.Parse(creatorId),
                Name = name,
                DeviceId = ObjectId.Parse(deviceId),
                DeviceShortId = shortId,
                Areas = points,
                CreationTime = DateTimeUtil.UtcNow,
                Expected = new LeadTimeExpected
                {
                    DriversId = driversId,
                    Departure = departure.ToUtc(),
                    Arrival = arrival.ToUtc(),
                    Distance = distance,
                    DirectionDuration = duration,
                    TotalDuration = totalDuration
                },
                Accomplished = new LeadTimeAccomplished(),
                LeadTimeHashCode = leadTimeHashCode,
                Path = steps,
                RevenueCost = revenueCost
            };

            MongoInsert(leadtime);

            // ObjectId.ToString gives the 24-character hex form, which Get, Update and Delete
            // accept back through ObjectId.Parse.
            return leadtime.Id.ToString();
        }

        /// <summary>
        /// Rewrites the planned part of an existing lead time. Status, Code, UserId, CreatorId,
        /// CreationTime and Accomplished are left as stored.
        /// </summary>
        public void Update(string id, string name, string deviceId, List<string> driversId, DateTime departure, DateTime arrival, List<LeadTimeArea> points, List<GoogleAddressGeometryLocation> steps, int distance, int duration, uint shortId, int leadTimeHashCode = 0, LeadTimeRevenueCost revenuecost = null)
        {
            var directionDuration = duration;
            var totalDuration = directionDuration;

            var expected = new LeadTimeExpected
            {
                DriversId = driversId,
                Departure = departure.ToUtc(),
                Arrival = arrival.ToUtc(),
                Distance = distance,
                DirectionDuration = duration,
                TotalDuration = totalDuration
            };

            // Expected is set as one sub-document, so every expected field is replaced, not
            // merged. RevenueCost is written even when it is null, which clears any stored value.
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Name, name),
                    mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoUpdate.Set(x => x.DeviceShortId, shortId),
                    mongoUpdate.Set(x => x.Expected, expected),
                    mongoUpdate.Set(x => x.Areas, points),
                    mongoUpdate.Set(x => x.Path, steps),
                    mongoUpdate.Set(x => x.LeadTimeHashCode, leadTimeHashCode),
                    mongoUpdate.Set(x => x.RevenueCost, revenuecost)
                    )
                );
        }

        /// <summary>
        /// The filter matches on DeviceId rather than on a lead time id, so it targets lead times
        /// of that device in bulk.
        /// </summary>
        public void UpdateShortId(string deviceId, uint deviceShortId)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                 mongoUpdate.Combine(
                     mongoUpdate.Set(x => x.DeviceShortId, deviceShortId)
                 )
            );
        }

        /// <summary>
        /// Sets only the status and leaves every other field untouched.
        /// </summary>
        public void Update(string id, EnumLeadTimeStatus status)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Status, status)
                )
            );
        }

        public void UpdateLeadTimePoints(string id, List<LeadTimeArea> points)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Areas, points))
            );
        }

        /// <summary>
        /// Writes the tracking results of a lead time in one update: status, accomplished values,
        /// areas, positions, notification flags, check time, cost and the waiting flag.
        /// </summary>
        public void Update(string id, EnumLeadTimeStatus status, List<LeadTimeArea> points, List<LeadTimePosition> positions,
            DateTime? departure, DateTime? arrival, double? distance, bool isLateDepatureNotificationSent, string realDriverId,
            DateTime lastCheckTime, LeadTimeCost leadTimeCost, bool waitingProcess, bool? isOutOfOrderNotification = false)
        {

            // A null or empty realDriverId leaves DriverId null instead of letting ObjectId.Parse
            // throw.
            ObjectId? realDriverObjId = null;

            if (!string.IsNullOrEmpty(realDriverId))
            {
                realDriverObjId = ObjectId.Parse(realDriverId);
            }


            // Accomplished is replaced as a whole, so any accomplished value not set in this
            // initializer goes back to its default on each call.
            var realized = new LeadTimeAccomplished
            {
                DriverId = realDriverObjId,
                Departure = departure,
                Arrival = arrival,
                Distance = distance,
            };

            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Status, status),
                    mongoUpdate.Set(x => x.Accomplished, realized),
                    mongoUpdate.Set(x => x.Areas, points),
                    mongoUpdate.Set(x => x.IsLateNotification, isLateDepatureNotificationSent),
                    mongoUpdate.Set(x => x.IsOutOfOrderNotification, isOutOfOrderNotification),
                    mongoUpdate.Set(x => x.Positions, positions),
                    mongoUpdate.Set(x => x.LastCheckTime, lastCheckTime),
                    mongoUpdate.Set(x => x.Cost, leadTimeCost),
                    mongoUpdate.Set(x => x.WaitingProcess, waitingProcess)
                    )
                );
        }

        /// <summary>
        /// Marks the lead time IN_PROGRESS and records the forced start in the same update, so the
        /// two fields cannot disagree.
        /// </summary>
        public void Update(string id, DateTime forceStartTime)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                    mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.Status, EnumLeadTimeStatus.IN_PROGRESS),
                        mongoUpdate.Set(x => x.ForceStartTime, forceStartTime)
                )
            );
        }

        /// <summary>
        /// DateTime.MaxValue is later than any real timestamp, so any comparison of LastCheckTime
        /// against a real time sees it as not yet reached.
        /// </summary>
        public void SetRouteAsValidated(string leadTimeId)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(leadTimeId)),
                    mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.LastCheckTime, DateTime.MaxValue)
                )
            );
        }

        public void Delete(string id)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public LeadTime Get(string id)
        {
            // Returns null when no document has this id.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public LeadTime GetByCode(string userId, string referentialCode)
        {
            // An empty code returns null without querying. This keeps a null code from matching,
            // through Eq, every document of the user whose Code is null or missing.
            if (string.IsNullOrEmpty(referentialCode))
            {
                return null;
            }

            var referencialCodeFilter = mongoFilter.Eq(x => x.Code, referentialCode);
            var userIdFilter = mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId));

            return MongoFirstOrDefault(mongoFilter.And(referencialCodeFilter, userIdFilter));
        }

        /// <summary>
        /// Status uses In, so an empty status list matches nothing. A null or empty devicesId list
        /// adds no device filter at all.
        /// </summary>
        public List<LeadTime> GetAll(string userId, List<EnumLeadTimeStatus> status, List<string> devicesId)
        {
            var filters = new List<FilterDefinition<LeadTime>>();

            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            filters.Add(mongoFilter.In(x => x.Status, status));

            if (devicesId != null && devicesId.Any())
                filters.Add(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));

            // Path is excluded from the projection, so the returned objects carry no path data.
            return MongoList(mongoFilter.And(filters), (mongoProjection.Combine(mongoProjection.Exclude(p => p.Path))));
        }


        /// <summary>
        /// Only null skips the device or driver filter. An empty deviceId string is still passed to
        /// ObjectId.Parse.
        /// </summary>
        public List<LeadTime> GetAll(string userId, List<EnumLeadTimeStatus> status, string deviceId, string driverId)
        {
            var filters = new List<FilterDefinition<LeadTime>>
            {
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.In(x => x.Status, status)
            };

            if (deviceId != null)
                filters.Add(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));

            // AnyEq matches when the Expected.DriversId array contains driverId as one of its
            // elements.
            if (driverId != null)
                filters.Add(mongoFilter.AnyEq(x => x.Expected.DriversId, driverId));

            return MongoList(mongoFilter.And(filters), (mongoProjection.Combine(mongoProjection.Exclude(p => p.Path))));
        }

        public List<LeadTime> GetAllByStatus(List<EnumLeadTimeStatus> status)
        {
            var filters = new List<FilterDefinition<LeadTime>>();

            filters.Add(mongoFilter.In(x => x.Status, status));

            // Every user is included. Positions and Path are left out because the result can span
            // the whole collection.
            return MongoList(mongoFilter.And(filters), (mongoProjection.Combine(mongoProjection.Exclude(p => p.Positions), mongoProjection.Exclude(p => p.Path))));
        }

        public void UpdatePoints(string id, List<LeadTimeArea> points)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Areas, points)
                )
            );
        }

        /// <summary>
        /// Both interval bounds are inclusive on the expected departure. For example, Start 08:00
        /// and End 18:00 include a departure at exactly 18:00.
        /// </summary>
        public List<LeadTime> GetAllByPeriod(string userId, string deviceId, Interval interval, EnumLeadTimeStatus status)
        {
            var filters = new List<FilterDefinition<LeadTime>>();

            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            filters.Add(mongoFilter.Eq(x => x.Status, status));
            filters.Add(mongoFilter.Gte(x => x.Expected.Departure, interval.Start));
            filters.Add(mongoFilter.Lte(x => x.Expected.Departure, interval.End));

            if (!string.IsNullOrEmpty(deviceId))
                filters.Add(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));

            return MongoList(mongoFilter.And(filters), (mongoProjection.Combine(mongoProjection.Exclude(p => p.Positions), mongoProjection.Exclude(p => p.Path))));
        }

        /// <summary>
        /// Returns lead times that are not FINISHED, plus finished ones still flagged
        /// WaitingProcess, with expected departure inside the interval. No projection is applied,
        /// so full documents are loaded.
        /// </summary>
        public List<LeadTime> GetAllUnfinished(Interval interval)
        {
            var filters = new List<FilterDefinition<LeadTime>>();

            filters.Add(mongoFilter.Or(mongoFilter.Ne(x => x.Status, EnumLeadTimeStatus.FINISHED), mongoFilter.Eq(x => x.WaitingProcess, true)));
            filters.Add(mongoFilter.Gte(x => x.Expected.Departure, interval.Start));
            filters.Add(mongoFilter.Lte(x => x.Expected.Departure, interval.End));

            return MongoList(mongoFilter.And(filters));
        }

        /// <summary>
        /// Reports whether the device already has an unfinished lead time of the same user whose
        /// expected period overlaps the interval.
        /// </summary>
        public bool HasAnotherLeadTimeWithThisPlateInThisInterval(string deviceId, string userId, string leadTimeId, Interval interval)
        {
            var filters = new List<FilterDefinition<LeadTime>>();

            filters.Add(mongoFilter.Ne(x => x.Status, EnumLeadTimeStatus.FINISHED));

            // When leadTimeId is given, the method returns false without running any query.
            if (!string.IsNullOrEmpty(leadTimeId))
                return false;// Lead time já criado, validar no update.

            if (!string.IsNullOrEmpty(deviceId))
                filters.Add(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));

            if (!string.IsNullOrEmpty(userId))
                filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));

            var list = MongoList(mongoFilter.And(filters));

            // Only non-Ended trips of this device and user are loaded, and overlap is tested here
            // in memory. A hit is either a trip that covers the whole interval or one whose
            // expected departure or arrival falls inside it.
            var inicio = list.Any(x => x.Expected.Departure <= interval.Start && x.Expected.Arrival >= interval.End);
            // All bounds are inclusive. For the interval 10:00–12:00, a trip from 09:00 to 13:00
            // hits the first test, a trip from 11:00 to 14:00 hits through its departure, and one
            // from 08:00 to 10:00 hits because its arrival equals Start.
            var fim = list.Any(x => (x.Expected.Arrival >= interval.Start && x.Expected.Arrival <= interval.End) || (x.Expected.Departure >= interval.Start && x.Expected.Departure <= interval.End));

            return inicio || fim;
        }

        /// <summary>
        /// Each filter is optional except the user. Status, interval, devices, invoice and name
        /// narrow the query in the database, and drivers narrow the result in memory.
        /// </summary>
        public List<LeadTime> GetReport(string userId, List<string> devicesId, List<string> listDriversIds, Interval interval, List<EnumLeadTimeStatus> status, string invoice, string name)
        {
            var filters = new List<FilterDefinition<LeadTime>>();

            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));

            if (status != null && status.Count > 0)
                filters.Add(mongoFilter.In(x => x.Status, status));

            if (interval != null)
            {
                filters.Add(mongoFilter.Gte(x => x.Expected.Departure, interval.Start));
                filters.Add(mongoFilter.Lte(x => x.Expected.Departure, interval.End));
            }

            if (devicesId != null && devicesId.Any())
                filters.Add(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));

            if (!string.IsNullOrEmpty(invoice))
                filters.Add(mongoFilter.ElemMatch(x => x.Areas, area => area.Invoices.Contains(invoice)));

            if (!string.IsNullOrEmpty(name))
                filters.Add(mongoFilter.Regex(x => x.Name, new BsonRegularExpression(Regex.Escape(name), "i")));

            var leadtimes = MongoList(mongoFilter.And(filters), (mongoProjection.Combine(mongoProjection.Exclude(p => p.Positions), mongoProjection.Exclude(p => p.Path))));

            if (listDriversIds != null && listDriversIds.Any())
            {
                // Filtering by driver runs after loading. A lead time with DriversId [b, c]
                // survives a request for [a, b], and one with [c] is removed.
                leadtimes.RemoveAll(x => !listDriversIds.Any(y => x.DriversId.Contains(y)));
            }

            return leadtimes;
        }

        /// <summary>
        /// Returns the whole lead time, not the area, and only if one of its Areas has the given
        /// PointId; otherwise it returns null.
        /// </summary>
        public LeadTime GetAreaByPointId(string leadId, string pointId)
        {
            return MongoFirstOrDefault(mongoFilter.And(
                                       mongoFilter.Eq(x => x.Id, ObjectId.Parse(leadId)),
                                       mongoFilter.ElemMatch(x => x.Areas, Builders<LeadTimeArea>.Filter.Eq(y => y.PointId, ObjectId.Parse(pointId))))
                                   );
        }

        /// <summary>
        /// devicesId must be non-null because it is projected directly, and an empty list makes In
        /// count nothing.
        /// </summary>
        public long GetAllTotal(string userId, EnumLeadTimeStatus status, List<string> devicesId)
        {
            return MongoCount(mongoFilter.And(
                   mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                   mongoFilter.Eq(x => x.Status, status),
                   mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse))
            ));
        }

        /// <summary>
        /// The optional interval applies to CreationTime, not to the expected departure used by the
        /// other period queries.
        /// </summary>
        public List<LeadTime> GetAll(string userId, Interval interval = null)
        {
            var filters = new List<FilterDefinition<LeadTime>>();

            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));

            if (interval != null)
            {
                filters.Add(mongoFilter.Gte(x => x.CreationTime, interval.Start));
                filters.Add(mongoFilter.Lte(x => x.CreationTime, interval.End));
            }

            return MongoList(mongoFilter.And(filters));
        }

        public void UpdateDriversId(string leadTimeId, List<string> driversList)
        {
            // Only Expected.DriversId changes; the other expected values stay as stored.
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(leadTimeId)),
                    mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.Expected.DriversId, driversList)
                )
            );
        }

        public void UpdateLeadTimeRoute(string leadTimeId, LeadTimeRoute route)
        {
            // The route is stored as compressed UTF-8 JSON bytes. Anything reading Route must
            // decompress, decode as UTF-8 and deserialize, in that order.
            byte[] compressed = Utils.Compress(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(route)));

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(leadTimeId)),
                    mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.Route, compressed)
                )
            );
        }

        /// <summary>
        /// The interval applies to the accomplished departure, so a lead time that never departed
        /// has no date there and falls outside any given interval.
        /// </summary>
        public List<LeadTime> GetAllAutomaticReport(string userId, List<string> devicesId, Interval interval)
        {
            var filters = new List<FilterDefinition<LeadTime>>();

            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));

            if (devicesId != null && devicesId.Any())
                filters.Add(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));

            if (interval != null)
            {
                filters.Add(mongoFilter.Gte(x => x.Accomplished.Departure, interval.Start));
                filters.Add(mongoFilter.Lte(x => x.Accomplished.Departure, interval.End));
            }

            // No projection is applied, so Positions and Path are loaded in full.
            return MongoList(mongoFilter.And(filters));
        }
    }
}
