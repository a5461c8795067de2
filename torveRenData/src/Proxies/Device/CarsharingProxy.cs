/*
 * Stores and queries carsharing bookings in MongoDB through the MongoBaseNew base, which supplies
 * the mongoFilter and mongoUpdate builders and the MongoInsert, MongoUpdate, MongoCount, MongoList
 * and MongoFirstOrDefault calls. Add inserts a booking in IN_USE status. The update methods,
 * Finish and Delete then change fields of one document found by its Id, and Delete only marks a
 * document as DELETED without removing it. Each query builds a list of filters and joins them with
 * And. String ids are parsed to ObjectId before any database call, so a malformed id throws a
 * FormatException first. GetAllInProcess keeps returning a booking that Finish closed without a
 * distance until UpdateDistance fills the distance in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class CarsharingProxy : MongoBaseNew<Carsharing>, ICarsharing
    {
        public CarsharingProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Builds the whole document in memory and inserts it with one call. When id is null a new
        /// ObjectId is generated; otherwise the caller's id is kept, so an id that already exists
        /// reaches the insert as a duplicate.
        /// </summary>
        public void Add(string userId, string deviceId, string driverId, DateTime startTime, DateTime endTime, string observation, List<string> passengers, int? vacancies, string origin, string destination, string driverName, ObjectId? id = null)
        {
            // Both times go through ToUtc before they are stored, which keeps them comparable with
            // the UTC bounds that IsAvailable and InUseByPeriodList build. Every new booking
            // starts as IN_USE, whatever its start time.
            Carsharing carsharing = new Carsharing()
            {
                Id = id == null ? ObjectId.GenerateNewId() : (ObjectId)id,
                UserId = ObjectId.Parse(userId),
                DeviceId = ObjectId.Parse(deviceId),
                DriverId = ObjectId.Parse(driverId),
                DriverName = driverName,
                StartTime = startTime.ToUtc(),
                EndTime = endTime.ToUtc(),
                Observation = observation,
                Status = EnumCarsharingStatus.IN_USE,
                Passengers = passengers,
                Vacancies = vacancies,
                Origin = origin,
                Destination = destination
            };

            MongoInsert(carsharing);
        }

        public void UpdateStatus(string id, EnumCarsharingStatus status) =>
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.Status, status));

        public void UpdateDistance(string id, double distance) =>
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.Distance, distance));

        public void UpdateStartTime(string id, DateTime startTime) =>
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.StartTime, startTime));

        public void UpdateStartMessageId(string id, string startMessageId) =>
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.StartMessageId, startMessageId));

        public void UpdateEndMessageId(string id, string endMessageId) =>
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.EndMessageId, endMessageId));

        public void UpdateNearingEndNotificationSent(string id, bool sent) =>
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.NearingEndNotificationSent, sent));

        /// <summary>
        /// Passengers and Vacancies are set in one combined update on a single document, so a
        /// reader never sees a new passenger list next to the old vacancy count.
        /// </summary>
        public void UpdatePassengers(string id, List<string> passengers, int? vacancies) =>
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Passengers, passengers),
                    mongoUpdate.Set(x => x.Vacancies, vacancies)));

        /// <summary>
        /// This is a soft delete. The document stays in the collection with status DELETED, so
        /// GetAll and GetTotal still return it when DELETED is in their status list, or when that
        /// list is null or empty.
        /// </summary>
        public void Delete(string id)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.Status, EnumCarsharingStatus.DELETED));
        }

        /// <summary>
        /// Returns true when a Scheduled or InProgress booking of the same user and device matches
        /// either period condition below. It returns false when no such booking is found.
        /// </summary>
        public bool IsAvailable(string userId, string deviceId, DateTime startTime, DateTime endTime)
        {
            List<FilterDefinition<Carsharing>> filters = new List<FilterDefinition<Carsharing>>();
            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            filters.Add(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
            // Only OPEN and IN_USE bookings are checked. FINISHED and DELETED ones never count,
            // even when their period matches.
            filters.Add(mongoFilter.In(x => x.Status, new List<EnumCarsharingStatus>() { EnumCarsharingStatus.OPEN, EnumCarsharingStatus.IN_USE }));
            
            // Rn A: start date net de la nuova presa è dentro la presa di una carsharing già esistente
            // Rn B: end date nuova presa è dentro la presa di una carsharing già esistente

            // The period conditions are combined with Or, so a booking counts if it covers the
            // new start or the new end. The bounds are inclusive. For example, an existing
            // booking from 10:00 to 12:00 matches a request from 10:30 to 11:30, and also one
            // from 11:00 to 13:00.
            filters.Add(mongoFilter.Or(
                            mongoFilter.And(
                                mongoFilter.Lte(x => x.StartTime, startTime.ToUtc()),
                                mongoFilter.Gte(x => x.EndTime, startTime.ToUtc())),
                            mongoFilter.And(
                                mongoFilter.Lte(x => x.StartTime, endTime.ToUtc()),
                                mongoFilter.Gte(x => x.EndTime, endTime.ToUtc()))));

            // Any single match is enough. The count is not limited to one, but the result is only
            // whether it is above zero.
            return MongoCount(mongoFilter.And(filters)) > 0;
        }

        /// <summary>
        /// Returns the IN_USE bookings of one user that overlap the requested period, across all of
        /// that user's devices.
        /// </summary>
        public List<Carsharing> InUseByPeriodList(string userId, DateTime startTime, DateTime endTime)
        {
            Interval cartUsageInterval = new Interval(startTime.ToUtc(), endTime.ToUtc());
            
            List<FilterDefinition<Carsharing>> filters = new List<FilterDefinition<Carsharing>>();
            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
            filters.Add(mongoFilter.In(x => x.Status, new List<EnumCarsharingStatus>() { EnumCarsharingStatus.IN_USE }));
            // The first And clause is an inclusive overlap test on its own. For a request from
            // 10:00 to 12:00, a booking from 11:30 to 14:00 matches because 11:30 <= 12:00 and
            // 14:00 >= 10:00. A booking from 12:00 to 13:00 also matches, because the bounds are
            // inclusive.
            filters.Add(mongoFilter.Or(
                            mongoFilter.And(
                                mongoFilter.Lte(x => x.StartTime, endTime.ToUtc()),
                                mongoFilter.Gte(x => x.EndTime, startTime.ToUtc())),
                            mongoFilter.And(
                                mongoFilter.Gte(x => x.StartTime, startTime.ToUtc()),
                                mongoFilter.Lte(x => x.StartTime, endTime.ToUtc())),
                            mongoFilter.And(
                                mongoFilter.Gte(x => x.EndTime, startTime.ToUtc()),
                                mongoFilter.Lte(x => x.EndTime, endTime.ToUtc()))));

            return MongoList(mongoFilter.And(filters));
        }

        public Carsharing Get(string id) => MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));

        /// <summary>
        /// Only userId is required. Each optional filter is added only when its argument is
        /// non-null, and for lists also non-empty, so passing nothing returns every booking of the
        /// user in any status.
        /// </summary>
        public List<Carsharing> GetAll(string userId, List<EnumCarsharingStatus> status, List<string> devicesId, List<string> driversId, Interval interval = null, bool preciseInterval = false, string origin = null, string destination = null)
        {
            List<FilterDefinition<Carsharing>> filters = new List<FilterDefinition<Carsharing>>();
            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));

            if (status != null && status.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.Status, status));
            }

            if (devicesId != null && devicesId.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)));
            }

            if (driversId != null && driversId.Count > 0)
            {
                // The list is materialized once so the same ObjectId values feed both filters.
                var driversIdList = driversId.Select(ObjectId.Parse).ToList();
                var filter1 = mongoFilter.In(x => x.DriverId, driversIdList);
                // This filter names the Passengers field as a string and tests it against the same
                // ObjectId list. A booking matches when the id is its driver or appears in that
                // field.
                var filter2 = Builders<Common.Domain.Carsharing>.Filter.In("Passengers", driversIdList);
                filters.Add(mongoFilter.Or(filter1, filter2));
            }

            if (interval is not null)
            {
                // With preciseInterval, any booking that overlaps the interval is returned.
                // Without it, only bookings that lie fully inside the interval are returned. For
                // an interval from 08:00 to 18:00, a booking from 17:00 to 19:00 is returned in
                // the first mode but not in the second.
                if (preciseInterval)
                {
                    filters.Add(mongoFilter.Or(
                        mongoFilter.And(
                            mongoFilter.Lte(x => x.StartTime, interval.End),
                            mongoFilter.Gte(x => x.EndTime, interval.Start)),
                        mongoFilter.And(
                            mongoFilter.Gte(x => x.StartTime, interval.Start.ToUtc()),
                            mongoFilter.Lte(x => x.StartTime, interval.End.ToUtc())),
                        mongoFilter.And(
                            mongoFilter.Gte(x => x.EndTime, interval.Start.ToUtc()),
                            mongoFilter.Lte(x => x.EndTime, interval.End.ToUtc()))));
                }
                else
                {
                    filters.Add(mongoFilter.Gte(x => x.StartTime, interval.Start));
                    filters.Add(mongoFilter.Lte(x => x.EndTime, interval.End));
                }
            }

            // Add origin filter if provided
            if (origin != null)
            {
                // Regex.Escape turns the text into a literal pattern, and IgnoreCase makes the
                // test case-insensitive. The result is a substring match, so "porto" matches an
                // origin of "Porto Alegre".
                filters.Add(mongoFilter.Regex(x => x.Origin, 
                    new MongoDB.Bson.BsonRegularExpression(
                        new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(origin), System.Text.RegularExpressions.RegexOptions.IgnoreCase))));
            }

            // Add destination filter if provided
            if (destination != null)
            {
                filters.Add(mongoFilter.Regex(x => x.Destination, 
                    new MongoDB.Bson.BsonRegularExpression(
                        new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(destination), System.Text.RegularExpressions.RegexOptions.IgnoreCase))));
            }

            return MongoList(mongoFilter.And(filters));
        }

        /// <summary>
        /// Has no user filter and covers the whole collection. It returns running bookings plus
        /// finished ones that have an end message but no distance yet.
        /// </summary>
        public List<Carsharing> GetAllInProcess()
        {
            List<FilterDefinition<Carsharing>> filters = new List<FilterDefinition<Carsharing>>();
            filters.Add(mongoFilter.Or(
                mongoFilter.Eq(x => x.Status, EnumCarsharingStatus.IN_USE),
                mongoFilter.And(
                    mongoFilter.Eq(x => x.Status, EnumCarsharingStatus.FINISHED),
                    mongoFilter.Eq(x => x.Distance, null),
                    mongoFilter.Ne(x => x.EndMessageId, null))));

            return MongoList(mongoFilter.And(filters));
        }

        /// <summary>
        /// Counts with the same user and status rules as GetAll. A null or empty status list counts
        /// the user's bookings in every status.
        /// </summary>
        public long GetTotal(string userId, List<EnumCarsharingStatus> status)
        {
            List<FilterDefinition<Carsharing>> filters = new List<FilterDefinition<Carsharing>>();
            filters.Add(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));

            if (status != null && status.Count > 0)
            {
                filters.Add(mongoFilter.In(x => x.Status, status));
            }

            return MongoCount(mongoFilter.And(filters));
        }

        /// <summary>
        /// Sets both message ids, the status and the distance in one update. A call without a
        /// distance writes null, which puts the booking into GetAllInProcess until UpdateDistance
        /// runs.
        /// </summary>
        public void Finish(string id, string startMessageId, string endMessageId, double? distance = null)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.EndMessageId, endMessageId),
                    mongoUpdate.Set(x => x.StartMessageId, startMessageId),
                    mongoUpdate.Set(x => x.Status, EnumCarsharingStatus.FINISHED),
                    mongoUpdate.Set(x => x.Distance, distance)));
        }

        public void UpdateDeviceId(string id, string deviceId) =>
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceId)));
    }
}
