/*
 * Stores and queries records of a device's visits to a point or area in MongoDB, each with entry
 * and exit times, distances, speeds, driver and an optional justification. Write methods add
 * records, delete them by id or by time window, patch one record's measured fields through an
 * upsert, or save a whole record after setting its justification. Read methods build legacy-driver
 * query builders from property names and filter by device, driver, point, area type, time window
 * and minimum stay in seconds, then order the results by TimeIn. GetAllSummary runs fetched rows
 * through GroupSameAreasOccurrences, which folds back-to-back visits to the same point before they
 * are summarised. Two aggregation pipelines give per-area totals and per-day dashboard data, and
 * CreateIndexes builds compound indexes shaped like these filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Common.Data;
using _torveRen.Common.Data.General;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Data.Framework.Context;

namespace _torveRen.Data.Proxies.Device
{
    public class DevicePointMetricProxy : MongoBase<DevicePointMetric, MongoSecondary>, IDevicePointMetric
    {
        public DevicePointMetricProxy() : base(true)
        {
            doUseTempCollection = true;
            // Both fields live on the base class and are set in the constructor, so every later
            // call made through this instance sees them.
            tempCollectionStarTimeUtc = new DateTime(2017, 3, 21, 12, 0, 0).ToUtc();
        }

        public void Add(DevicePointMetric metric)
        {
            MongoAdd(metric);
        }

        /// <summary>
        /// Each id goes through ObjectId.Parse while the $in array is built, so a malformed id
        /// throws before any delete is sent; an empty list gives an empty $in, which matches
        /// nothing.
        /// </summary>
        public void RemoveAll(List<string> metricsId)
        {
            MongoDelete(Query.In(PropertyName<DevicePointMetric>(x => x.Id, false), metricsId.Select(x => BsonValue.Create(ObjectId.Parse(x)))));
        }

        /// <summary>
        /// Deletes the device's records whose TimeIn or TimeOut falls inside the interval, bounds
        /// included. With an interval of 10:00–12:00, a visit from 09:00 to 10:30 is deleted
        /// because its TimeOut is inside, but a visit from 09:00 to 13:00 is kept because neither
        /// end is inside even though it spans the whole window.
        /// </summary>
        public void RemoveTimeInInterval(string deviceId, Interval interval)
        {
            MongoDelete(
            Query.And(
                Query.EQ(PropertyName<DevicePointMetric>(x => x.DeviceId), ObjectId.Parse(deviceId)),
                Query.Or(
                    Query.And(Query.GTE(PropertyName<DevicePointMetric>(x => x.TimeIn), interval.Start), Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeIn), interval.End)),
                    Query.And(Query.GTE(PropertyName<DevicePointMetric>(x => x.TimeOut), interval.Start), Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeOut), interval.End))
                )
             )
            );
        }

        /// <summary>
        /// Returns at once when both TimeIn and TimeOut match, so a change to distance, speed or
        /// any other field alone is not written. Otherwise the new record's values overwrite those
        /// fields on the document with current.Id.
        /// </summary>
        public void Update(DevicePointMetric current, DevicePointMetric metric)
        {
            if (current.TimeIn == metric.TimeIn && current.TimeOut == metric.TimeOut) return;

            // Upsert creates a document with current.Id and these fields when none exists yet.
            // With an unacknowledged write concern the call returns without waiting for the
            // server, so a failed write raises no error here.
            MongoUpdate(
                Query.EQ(PropertyName<DevicePointMetric>(x => x.Id), current.Id),
                MongoDB.Driver.Builders.Update.Combine(
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.TimeIn), metric.TimeIn),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.TimeOut), metric.TimeOut),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.DistanceIn), metric.DistanceIn),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.DistanceOut), metric.DistanceOut),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.DriverId), metric.DriverId),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.MaxAllowedTimeIn), metric.MaxAllowedTimeIn),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.MaxSpeedIn), metric.MaxSpeedIn),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.MaxSpeedOut), metric.MaxSpeedOut),
                     MongoDB.Driver.Builders.Update.SetWrapped<PointData>(PropertyName<DevicePointMetric>(x => x.Point), metric.Point),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.AreaTypeId), metric.AreaTypeId),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.TotalIn), metric.TotalIn),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.TravelTimeIn), metric.TravelTimeIn),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.TravelTimeOut), metric.TravelTimeOut),
                     MongoDB.Driver.Builders.Update.Set(PropertyName<DevicePointMetric>(x => x.DoNeedJustifyVisit), metric.DoNeedJustifyVisit)
                ),
                UpdateFlags.Upsert,
                WriteConcern.Unacknowledged
            );
        }

        /// <summary>
        /// Writes the whole record through MongoSave under its Id, replacing every stored field
        /// with the values in memory.
        /// </summary>
        public void Update(DevicePointMetric item)
        {
            Get(item.Id.ToString());
            MongoSave(item);
        }

        /// <summary>
        /// Loads the record, attaches the observation and macros, and clears DoNeedJustifyVisit.
        /// Both GetAllForJustification methods match only records where that flag is true, so a
        /// justified visit drops out of their results.
        /// </summary>
        public void Update(string metricId, HashSet<KeyValueData<int, string>> macros, string observation)
        {
            var metric = Get(metricId);

            // A record with no justification yet gets an empty one first, so the two assignments
            // below have an object to write to.
            metric.Justification ??= new AreaControlJustification();

            metric.DoNeedJustifyVisit = false;
            metric.Justification.Observation = observation;
            metric.Justification.Macros = macros;
            MongoSave(metric);
        }

        /// <summary>
        /// The minimum stay is given in minutes and compared with TotalIn in seconds, so 5 minutes
        /// becomes TotalIn &gt;= 300. A visit matches only if it starts at or after Start and ends
        /// at or before End, so visits that cross either boundary are left out.
        /// </summary>
        public List<DevicePointMetricApi> GetAll(List<string> devicesId, Interval interval, double minimunMinutes)
        {
            var query = new List<IMongoQuery>
            {
                Query.In(PropertyName<DevicePointMetric>(x => x.DeviceId), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Query.GTE(PropertyName<DevicePointMetric>(x => x.TimeIn),  interval.Start),
                Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeOut), interval.End),
                Query.GTE(PropertyName<DevicePointMetric>(x => x.TotalIn), minimunMinutes * 60)
            };

            // Results are ordered by device and then by entry time, and the point fields are
            // copied to the Area* names of the API type.
            var list = MongoSelect(Query.And(query)).OrderBy(x=> x.DeviceId).ThenBy(x => x.TimeIn).Select( x=> new DevicePointMetricApi
            {
                Id = x.Id,
                DeviceId = x.DeviceId,
                DriverId = x.DriverId,
                AreaId = x.PointId,
                AreaName = x.PointName,
                AreaCode = x.PointCode,
                AreaTypeId = x.AreaTypeId,
                Point = x.Point,
                UtcTimeIn = x.TimeIn,
                UtcTimeOut = x.TimeOut,
                TotalInSeconds = x.TotalIn
            }).ToList();

            return list;
        }

        /// <summary>
        /// Every filter here is joined with AND, so a record must meet the minimum stay, the time
        /// window and each non-empty list filter. The points list pairs a point id with a limit in
        /// minutes, and that limit is used only when onlyMaxTimeExceed is set.
        /// </summary>
        public List<DevicePointMetric> GetAll(List<KeyValueData<string, int>> points, List<string> areasType, List<string> devicesId, Interval interval, double minimunMinutes, bool onlyMaxTimeExceed, bool anyExclude = false)
        {
            var query = new List<IMongoQuery>();

            // Leaves out records whose DeviceId is the empty ObjectId, even when devicesId is
            // empty and no device filter is added.
            query.Add(Query.NE(PropertyName<DevicePointMetric>(x => x.DeviceId), MongoDB.Bson.ObjectId.Empty));
            query.Add(Query.GTE(PropertyName<DevicePointMetric>(x => x.TimeIn), interval.Start));
            query.Add(Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeOut), interval.End));
            // This minimum applies on top of the per-point limit below. With minimunMinutes 5 and
            // a point limit of 30, a record needs TotalIn >= 300 and also TotalIn > 1800.
            query.Add(Query.GTE(PropertyName<DevicePointMetric>(x => x.TotalIn), minimunMinutes * 60));

            var queryOpId = new List<IMongoQuery>();
            foreach (var point in points)
            {
                // With onlyMaxTimeExceed, a point matches only when the stay is strictly longer
                // than its limit: a limit of 30 minutes needs TotalIn > 1800 seconds, so exactly
                // 1800 does not match. Otherwise any stay at the point matches.
                queryOpId.Add(onlyMaxTimeExceed
                        ? Query.And(Query.EQ(PropertyName<DevicePointMetric>(x => x.PointId), ObjectId.Parse(point.Key)), Query.GT(PropertyName<DevicePointMetric>(x => x.TotalIn), point.Value * 60))
                        : Query.EQ(PropertyName<DevicePointMetric>(x => x.PointId), ObjectId.Parse(point.Key))
                 );

            }

            // The point conditions are ORed into one clause. An empty points list adds no clause
            // at all, so records at every point are returned instead of none.
            if (queryOpId.Count > 0)
                query.Insert(0, Query.Or(queryOpId));

            // An empty device list adds no device filter, so every device with a non-empty
            // DeviceId matches.
            if (devicesId.Count > 0)
                query.Add(Query.In(PropertyName<DevicePointMetric>(x => x.DeviceId), devicesId.Select(x => BsonValue.Create(MongoDB.Bson.ObjectId.Parse(x)))));

            // An empty area-type list likewise adds no filter. Each entry must parse as an
            // ObjectId.
            if (areasType.Count > 0)
                query.Add(Query.In(PropertyName<DevicePointMetric>(x => x.AreaTypeId), areasType.Select(x => BsonValue.Create(MongoDB.Bson.ObjectId.Parse(x)))));

            return MongoSelect(Query.And(query)).OrderBy(x => x.TimeIn).ToList();
        }

        /// <summary>
        /// Uses the same window and minimum-stay filter as the API GetAll, but reads only the
        /// fields the summary needs.
        /// </summary>
        public List<DevicePointMetricSummary> GetAllSummary(List<string> devicesId, Interval interval, double minimunMinutes)
        {
            var query = new List<IMongoQuery>
            {
                Query.In(PropertyName<DevicePointMetric>(x => x.DeviceId), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Query.GTE(PropertyName<DevicePointMetric>(x => x.TimeIn), interval.Start),
                Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeOut), interval.End),
                Query.GTE(PropertyName<DevicePointMetric>(x => x.TotalIn), minimunMinutes * 60)
            };

            // The projection fetches only these fields, so any other property of the returned
            // records keeps its default value.
            var metrics = MongoSelect(Query.And(query), Fields
                .Include(
                    PropertyName<DevicePointMetric>(x => x.DeviceId),
                    PropertyName<DevicePointMetric>(x => x.TotalIn),
                    PropertyName<DevicePointMetric>(x => x.PointId),
                    PropertyName<DevicePointMetric>(x => x.PointName),
                    PropertyName<DevicePointMetric>(x => x.Point),
                    PropertyName<DevicePointMetric>(x => x.IsPolygon),
                    PropertyName<DevicePointMetric>(x => x.TimeIn),
                    PropertyName<DevicePointMetric>(x => x.TimeOut),
                    PropertyName<DevicePointMetric>(x => x.DoNeedJustifyVisit),
                    PropertyName<DevicePointMetric>(x => x.Justification)

                )).ToList();

            // Folds back-to-back visits to the same point before the results are cut to the
            // interval and summarised.
            metrics = GroupSameAreasOccurrences(metrics);

            // Por el orden de los out lo movemos al día siguiente, como la presentación es por día lo capturaba tanto el día de entrada como el de salida
            metrics?.RemoveAll(x => x.TimeIn < interval.Start);


            // MaterializeSummary also receives the device list and interval along with the grouped
            // records.
            return metrics.MaterializeSummary(devicesId, interval);
        }

        /// <summary>
        /// Works per device on the list order as given, merges each record into the one before it
        /// when it is a close repeat of the same point, recomputes TotalIn, and drops the absorbed
        /// records from the list it was given. The merged records are the same objects held in the
        /// input list, so their extended TimeOut shows in the list that is returned.
        /// </summary>
        public List<DevicePointMetric> GroupSameAreasOccurrences(List<DevicePointMetric> list)
        {
            var groupedToRemove = new List<string>();

            foreach (var device in list.Select(x => x.DeviceId).Distinct())
            {
                var metrics = list.Where(x => x.DeviceId == device).ToList() ?? new List<DevicePointMetric>();

                for (var i = 0; i < metrics.Count; i++)
                {
                    var current = metrics[i];
                    var next = i == metrics.Count - 1 ? null : metrics[i + 1];

                    // Merge only when the next record is at the same point, its TimeIn as a local
                    // date is not the day after current's TimeIn date, and it starts no later than
                    // 10 minutes after current's TimeOut. For example, 08:00–08:20 followed by
                    // 08:25–09:00 at the same point becomes 08:00–09:00, since 08:30 >= 08:25; a
                    // next visit starting at 08:31 stays separate.
                    if (current.PointId == next?.PointId
                        && next?.TimeIn.ToLocal(EnumTimeZone.Utc).Date != current.TimeIn.AddDays(1).Date
                        && current.TimeOut.AddMinutes(10) >= next?.TimeIn)
                    {
                        // The merged visit keeps the earlier TimeIn and takes the later TimeOut.
                        // The merged record takes the following record's place, so the next step
                        // keeps extending it and a run of short visits folds into one record.
                        current.TimeOut = next.TimeOut;
                        // Ids are collected here and removed from the original list only after
                        // every device has been walked, so the loops never change the list they
                        // read from.
                        groupedToRemove.Add(next.Id.ToString());
                        metrics[i + 1] = current;
                    }

                    // Runs for every record, merged or not, so TotalIn always equals TimeOut minus
                    // TimeIn in seconds: 08:00–09:00 gives 3600, whatever value was stored.
                    current.TotalIn = current.TimeOut.Subtract(current.TimeIn).TotalSeconds;


                    // Sino hay una macro se establece la observaciones de un equivalente a una macro.
                    if (current.Justification != null && current.Justification.Observation == "")
                    {
                        current.Justification.Observation = current.Justification.MacrosFormatted;
                    }
                }
            }

            // Ids are compared as strings, which matches how they were collected above.
            list.RemoveAll(x => groupedToRemove.Contains(x.Id.ToString()));

            // Ordered by device and local entry time, so the output order does not depend on the
            // input order.
            return list.OrderBy(x => x.DeviceId).ThenBy(x => x.LocalTimeIn).ToList();
        }

        /// <summary>
        /// Merges every run of consecutive same-point records per device, with no day check and no
        /// 10-minute gap check. Unlike GroupSameAreasOccurrences, it recomputes TotalIn only on
        /// records that absorb another.
        /// </summary>
        public List<DevicePointMetric> GroupSameAreasOccurrencesNew(List<DevicePointMetric> list)
        {
            var groupedToRemove = new List<string>();

            foreach (var devicePointMetric in list.Select(x => x.DeviceId).Distinct())
            {
                var metrics = list.Where(x => x.DeviceId == devicePointMetric).ToList() ?? new List<DevicePointMetric>();

                // Holds the first record of the current same-point run, so later records in the
                // run extend that one instead of each other.
                DevicePointMetric current = null;

                for (var i = 0; i < metrics.Count; i++)
                {
                    var currentElement = metrics[i];
                    var next = i == metrics.Count - 1 ? null : metrics[i + 1];

                    if (currentElement.PointId == next?.PointId)
                    {
                        // For three same-point visits A, B and C, A is taken at i = 0 and gets B's
                        // TimeOut. At i = 1, current is still A, so A gets C's TimeOut. B and C
                        // are both queued for removal, leaving one record from A's TimeIn to C's
                        // TimeOut.
                        current ??= currentElement;
                        current.TimeOut = next.TimeOut;
                        current.TotalIn = current.TimeOut.Subtract(current.TimeIn).TotalSeconds;
                        groupedToRemove.Add(next.Id.ToString());
                    }
                    else
                    {
                        // A change of point, or the last record, ends the run, so the next match
                        // starts a new one.
                        current = null;
                    }

                    // Sino hay una macro se establece la observaciones de un equivalente a una macro.
                    if (currentElement.Justification != null && currentElement.Justification.Observation == "")
                    {
                        // Same empty-observation fill-in as in GroupSameAreasOccurrences, done for
                        // every record whether it merged or not.
                        currentElement.Justification.Observation = currentElement.Justification.MacrosFormatted;
                    }
                }
            }

            list.RemoveAll(x => groupedToRemove.Contains(x.Id.ToString()));

            return list.OrderBy(x => x.DeviceId).ThenBy(x => x.LocalTimeIn).ToList();
        }

        /// <summary>
        /// Returns a driver's visits that still need a justification, in entry-time order. The
        /// Exists and EQ true pair matches only records where the flag is stored as true; the
        /// Update overload that saves a justification clears it.
        /// </summary>
        public List<DevicePointMetricJustification> GetAllForJustification(string driverId)
        {
            // The last argument is an assignment expression: it sets doUseTempCollection to true
            // on this instance and passes true to MongoSelect.
            var data = MongoSelect(Query.And(
                    Query.EQ(PropertyName<DevicePointMetric>(x => x.DriverId), MongoDB.Bson.ObjectId.Parse(driverId)),
                    Query.Exists(PropertyName<DevicePointMetric>(x => x.DoNeedJustifyVisit)),
                    Query.EQ(PropertyName<DevicePointMetric>(x => x.DoNeedJustifyVisit), true)),
                Fields
                .Include(PropertyName<DevicePointMetric>(x => x.TimeIn),
                    PropertyName<DevicePointMetric>(x => x.TimeOut),
                    PropertyName<DevicePointMetric>(x => x.TotalIn),
                    PropertyName<DevicePointMetric>(x => x.Id),
                    PropertyName<DevicePointMetric>(x => x.DeviceId),
                    PropertyName<DevicePointMetric>(x => x.PointName),
                    PropertyName<DevicePointMetric>(x => x.PointId),
                    PropertyName<DevicePointMetric>(x => x.Point),
                    PropertyName<DevicePointMetric>(x => x.IsPolygon)
                ),
                doUseTempCollection = true)
              .Select(x => new DevicePointMetricJustification
              {
                  TimeIn = x.TimeIn,
                  TimeOut = x.TimeOut,
                  TotalIn = x.TotalIn,
                  Id = x.Id,
                  DeviceId = x.DeviceId,
                  PointName = x.PointName
              }
              ).OrderBy(x => x.TimeIn).ToList();

            return data;
        }

        /// <summary>
        /// Same as the driver overload, but for any of the given devices. Each id must parse as an
        /// ObjectId, and an empty list matches nothing.
        /// </summary>
        public List<DevicePointMetricJustification> GetAllForJustification(List<string> devicesId)
        {
            var data = MongoSelect(Query.And(
                    Query.In(PropertyName<DevicePointMetric>(x => x.DeviceId), devicesId.Select(x => BsonValue.Create(MongoDB.Bson.ObjectId.Parse(x)))),
                    Query.Exists(PropertyName<DevicePointMetric>(x => x.DoNeedJustifyVisit)),
                    Query.EQ(PropertyName<DevicePointMetric>(x => x.DoNeedJustifyVisit), true)),
                    Fields.Include(
                        PropertyName<DevicePointMetric>(x => x.TimeIn),
                        PropertyName<DevicePointMetric>(x => x.TimeOut),
                        PropertyName<DevicePointMetric>(x => x.TotalIn),
                        PropertyName<DevicePointMetric>(x => x.Id),
                        PropertyName<DevicePointMetric>(x => x.DeviceId),
                        PropertyName<DevicePointMetric>(x => x.PointName),
                        PropertyName<DevicePointMetric>(x => x.PointId),
                        PropertyName<DevicePointMetric>(x => x.Point),
                        PropertyName<DevicePointMetric>(x => x.IsPolygon)
                ),
                doUseTempCollection = true
              )
              .Select(x => new DevicePointMetricJustification
              {
                  TimeIn = x.TimeIn,
                  TimeOut = x.TimeOut,
                  TotalIn = x.TotalIn,
                  Id = x.Id,
                  DeviceId = x.DeviceId,
                  PointName = x.PointName
              }
              ).OrderBy(x => x.TimeIn).ToList();

            return data;
        }

        /// <summary>
        /// Single-device form of the window query: the visit must lie wholly inside the interval
        /// and last at least minutes * 60 seconds.
        /// </summary>
        public List<DevicePointMetric> GetAll(string deviceId, Interval interval, double minutes)
        {
            return MongoSelect(Query.And(
                     Query.EQ(PropertyName<DevicePointMetric>(x => x.DeviceId), MongoDB.Bson.ObjectId.Parse(deviceId)),
                     Query.GTE(PropertyName<DevicePointMetric>(x => x.TimeIn), interval.Start),
                     Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeOut), interval.End),
                     Query.GTE(PropertyName<DevicePointMetric>(x => x.TotalIn), minutes * 60)
                 )).OrderBy(x => x.TimeIn).ToList();
        }

        /// <summary>
        /// Same filter as the single-device GetAll, applied to several devices through $in.
        /// </summary>
        public List<DevicePointMetric> GetAllForMetrics(List<string> devicesId, Interval interval, double minutes)
        {
            return MongoSelect(Query.And(
                     Query.In(PropertyName<DevicePointMetric>(x => x.DeviceId), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                     Query.GTE(PropertyName<DevicePointMetric>(x => x.TimeIn), interval.Start),
                     Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeOut), interval.End),
                     Query.GTE(PropertyName<DevicePointMetric>(x => x.TotalIn), minutes * 60)
                 )).OrderBy(x => x.TimeIn).ToList();
        }

        /// <summary>
        /// Returns the device's latest visit that ended strictly before the given time: it sorts by
        /// TimeOut descending and takes the first match. With exits at 09:00, 10:00 and 11:00 and
        /// an argument of 10:00, it returns the 09:00 record.
        /// </summary>
        public DevicePointMetric GetLessThanTimeOut(string deviceId, DateTime dateTimeOut)
        {
            var query = new List<IMongoQuery>();

            query.Add(Query.EQ(PropertyName<DevicePointMetric>(x => x.DeviceId), ObjectId.Parse(deviceId)));
            query.Add(Query.LT(PropertyName<DevicePointMetric>(x => x.TimeOut), dateTimeOut));

            var result = MongoSingle(Query.And(query), MongoDB.Driver.Builders.SortBy.Descending(PropertyName<DevicePointMetric>(x => x.TimeOut)), false);

            return result;
        }

        /// <summary>
        /// Like GetLessThanTimeOut, but the bound is inclusive, so with the same data and 10:00 it
        /// returns the visit that ended at 10:00.
        /// </summary>
        public DevicePointMetric GetLessThanEqualTimeOut(string deviceId, DateTime dateTimeIn)
        {
            var query = new List<IMongoQuery>();

            query.Add(Query.EQ(PropertyName<DevicePointMetric>(x => x.DeviceId), ObjectId.Parse(deviceId)));
            query.Add(Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeOut), dateTimeIn));

            var result = MongoSingle(Query.And(query), MongoDB.Driver.Builders.SortBy.Descending(PropertyName<DevicePointMetric>(x => x.TimeOut)), false);

            return result;
        }

        /// <summary>
        /// Returns the device's latest visit that started strictly before the given time, sorting
        /// by TimeIn descending.
        /// </summary>
        public DevicePointMetric GetLessThanTimeIn(string deviceId, DateTime dateTimeIn)
        {
            var query = new List<IMongoQuery>();

            query.Add(Query.EQ(PropertyName<DevicePointMetric>(x => x.DeviceId), ObjectId.Parse(deviceId)));
            query.Add(Query.LT(PropertyName<DevicePointMetric>(x => x.TimeIn), dateTimeIn));

            var result = MongoSingle(Query.And(query), MongoDB.Driver.Builders.SortBy.Descending(PropertyName<DevicePointMetric>(x => x.TimeIn)), false);

            return result;
        }

        /// <summary>
        /// Inclusive form of GetLessThanTimeIn, so a visit that started exactly at the given time
        /// is returned.
        /// </summary>
        public DevicePointMetric GetLessThanEqualTimeIn(string deviceId, DateTime dateTimeIn)
        {
            var query = new List<IMongoQuery>();

            query.Add(Query.EQ(PropertyName<DevicePointMetric>(x => x.DeviceId), ObjectId.Parse(deviceId)));
            query.Add(Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeIn), dateTimeIn));

            var result = MongoSingle(Query.And(query), MongoDB.Driver.Builders.SortBy.Descending(PropertyName<DevicePointMetric>(x => x.TimeIn)), false);

            return result;
        }

        /// <summary>
        /// The driver filter is optional: a null or empty driversId leaves it out, while the device
        /// list is always applied.
        /// </summary>
        public List<DevicePointMetric> GetAllPointMetric(List<string> devicesId, List<string> driversId, Interval interval, double minutes)
        {
            var query = new List<IMongoQuery>();

            query.Add(Query.In(PropertyName<DevicePointMetric>(x => x.DeviceId), devicesId.Select(x => BsonValue.Create(MongoDB.Bson.ObjectId.Parse(x)))));
            query.Add(Query.GTE(PropertyName<DevicePointMetric>(x => x.TimeIn), interval.Start));
            query.Add(Query.LTE(PropertyName<DevicePointMetric>(x => x.TimeOut), interval.End));
            query.Add(Query.GTE(PropertyName<DevicePointMetric>(x => x.TotalIn), minutes * 60));

            if (driversId != null && driversId.Any())
                query.Add(Query.In(PropertyName<DevicePointMetric>(x => x.DriverId), driversId.Select(x => BsonValue.Create(MongoDB.Bson.ObjectId.Parse(x)))));

            return MongoSelect(Query.And(query)).OrderBy(x => x.TimeIn).ToList();
        }

        /// <summary>
        /// Looks up one record by id. A string that is not a valid ObjectId throws from
        /// ObjectId.Parse before any query runs.
        /// </summary>
        public DevicePointMetric Get(string metricId)
        {
            return MongoSingle(Query.EQ(PropertyName<DevicePointMetric>(x => x.Id), MongoDB.Bson.ObjectId.Parse(metricId)), true);
        }

        /// <summary>
        /// Aggregates visits per point: the match keeps visits in the devices with TimeIn inside
        /// the interval and at least the minimum stay, the project narrows the fields, and the
        /// group builds one entry per PointId.
        /// </summary>
        public IEnumerable<DeviceAreaStatisticData> GetAllGroupedByArea(List<string> devicesId, Interval interval, double minutes)
        {
            var project = new BsonDocument {
                {
                    "$project", new BsonDocument {
                        { "DeviceId", "$DeviceId" },
                        { "PointId", "$PointId" },
                        { "PointName", "$PointName" },
                        { "AreaTypeId", "$AreaTypeId" },
                        { "TotalIn", "$TotalIn" },
                    }
                }
            };

            // Both window bounds apply to TimeIn here, while the find queries bound TimeOut by
            // End. A visit that starts inside the window and ends after it is therefore counted
            // here but left out by GetAll.
            var match = new BsonDocument {
                {
                    "$match",
                    new BsonDocument
                    {
                        { "DeviceId", new BsonDocument {
                                { "$in", BsonArray.Create(devicesId.Select(ObjectId.Parse)) }
                            }
                        },
                        { "TimeIn", new BsonDocument {
                                { "$gte", interval.Start },
                                { "$lte", interval.End },
                            }
                        }, {"TotalIn", new BsonDocument {
                                    { "$gte", minutes * 60 }
                                }
                            }
                    }
                }
            };

            // name and areaTypeId take $max across the group, so a point with differing stored
            // names reports the greatest one. For visits of 600, 900 and 300 seconds,
            // numberOfVisits is 3 and totalTimeIn is 1800.
            BsonDocument groupBy = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                    {
                        { "_id", "$PointId" },

                        { "name", new BsonDocument {
                                { "$max", "$PointName" }
                            }
                        },

                        { "areaTypeId", new BsonDocument {
                                { "$max", "$AreaTypeId" }
                            }
                        },

                        { "numberOfVisits", new BsonDocument {
                                { "$sum", 1 }
                            }
                        },
                        { "totalTimeIn", new BsonDocument {
                                { "$sum", "$TotalIn" }
                            }
                        }
                    }
                }
            };

            // The aggregate result is written out as JSON and read back into the statistics type,
            // so the group's output field names are what this mapping uses.
            return BsonSerializer.Deserialize<List<DeviceAreaStatisticData>>(MongoAggregate(match, project, groupBy).ToJson());
        }

        public IEnumerable<DeviceAreaGroupDashboardData> GetDashboard(List<string> devices, Interval interval)
        {
            // The offset is converted from hours to milliseconds, because $add on a date
            // takes a number in milliseconds. One hour is 3,600,000.
            var utcOffset = DateTimeUtil.GetUtcOffSet(interval.Start) * 1000 * 60 * 60;
            // The offset comes from interval.Start alone, so every visit in the window is shifted
            // by that one offset, even where the zone's offset changes inside the window.
            object[] subList = new object[] { "$TimeIn", utcOffset };

            // TimeIn is shifted by the offset so the $year, $month and $dayOfMonth operators,
            // which read dates in UTC, give the local day. With an offset of -3 hours, a visit at
            // 01:00 UTC falls on the previous day.
            var project = new BsonDocument {
                {
                    "$project", new BsonDocument {
                        { "DeviceId", "$DeviceId" },
                        { "PointId", "$PointId" },
                        { "PointName", "$PointName" },
                        { "AreaTypeId", "$AreaTypeId" },
                        { "TotalIn", "$TotalIn" },
                        { "TravelTimeOut", "$TravelTimeOut" },
                        { "TimeIn", new BsonDocument { { "$add", BsonValue.Create(subList) } } }
                    }
                }
            };

            // There is no minimum-stay filter here, unlike the other window queries, so visits of
            // any length are included.
            var match = new BsonDocument {
                {
                    "$match",
                    new BsonDocument
                    {
                        { "DeviceId", new BsonDocument {
                                { "$in", BsonArray.Create(devices.Select(ObjectId.Parse)) }
                            }
                        },
                        { "TimeIn", new BsonDocument {
                            { "$exists", true },
                            { "$gte", interval.Start },
                            { "$lte", interval.End }
                        }
                        }
                    }
                }
            };


            // Produces one entry per local day. Each visit pushes its device, area type, stay and
            // travel time, and days with no visits produce no entry.
            BsonDocument groupBy = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                    {
                        { "_id" , new BsonDocument
                            {
                                { "Year" , new BsonDocument{ {"$year", "$TimeIn" } } },
                                { "Month" , new BsonDocument{ {"$month", "$TimeIn" } } },
                                { "Day" , new BsonDocument{ {"$dayOfMonth", "$TimeIn" } } }
                            }
                        },
                        { "areas" , new BsonDocument{
                                { "$push", new BsonDocument {
                                        { "DeviceId" , "$DeviceId" },
                                        { "AreaTypeId" , "$AreaTypeId" },
                                        { "TimeIn" , "$TotalIn" },
                                        { "TravelTime" , new BsonDocument{ { "$sum", "$TravelTimeOut" } } }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // Deserialized in the same way as GetAllGroupedByArea: the aggregate output goes
            // through JSON into the dashboard type.
            return BsonSerializer.Deserialize<List<DeviceAreaGroupDashboardData>>(MongoAggregate(match, project, groupBy).ToJson());
        }

        /// <summary>
        /// Each compound index leads with one equality filter used above, followed by the TimeIn,
        /// TimeOut and TotalIn range fields that the window and minimum-stay queries filter on.
        /// </summary>
        internal void CreateIndexes()
        {
            MongoCreateIndex(false, true, false,
                x => x.DeviceId,
                x => x.TimeIn,
                x => x.TimeOut,
                x => x.TotalIn
            );

            // Serves the driver filter in GetAllPointMetric and the driver lookup in
            // GetAllForJustification.
            MongoCreateIndex(false, true, false,
                x => x.DriverId,
                x => x.TimeIn,
                x => x.TimeOut,
                x => x.TotalIn
            );

            // Serves the device plus DoNeedJustifyVisit filter in the device-list
            // GetAllForJustification.
            MongoCreateIndex(false, true, false,
                x => x.DeviceId,
                x => x.DoNeedJustifyVisit
            );

            // Serves the per-point OR clauses that the filtered GetAll builds from its points
            // list.
            MongoCreateIndex(false, true, false,
                x => x.PointId,
                x => x.TimeIn,
                x => x.TimeOut,
                x => x.TotalIn
            );

            // Serves the AreaTypeId $in filter in the same GetAll.
            MongoCreateIndex(false, true, false,
                x => x.AreaTypeId,
                x => x.TimeIn,
                x => x.TimeOut,
                x => x.TotalIn
            );
        }
    }
}
