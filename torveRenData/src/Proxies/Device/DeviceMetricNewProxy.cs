/*
 * Reads and writes per-device metric records in a MongoDB collection through the MongoBaseNew base
 * class, whose filter, sort and projection builders and insert, delete, list and aggregate helpers
 * do the database work. Every query selects by device id and an inclusive DateTime range taken
 * from an Interval. GetAllDevices trims fields by projection and groups rows per device in memory,
 * optionally collapsing each group into totals. GetEvents runs an aggregation that gathers
 * parameter entries carrying requested event types into DeviceMetricNewAlert records per device.
 * Device ids arrive as strings and go through ObjectId.Parse, which throws on malformed input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Linq;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMetricNewProxy : MongoBaseNew<DeviceMetricNew>, IDeviceMetricNew
    {
        public DeviceMetricNewProxy()
            : base(true, true, true, false, false)
        {
            doUseTempCollection = true;
            doUseTempCollection48Hr = true;
        }

        public void Insert(List<DeviceMetricNew> data)
        {
            // An unordered insert lets MongoDB keep inserting the remaining documents after one
            // fails, such as on a duplicate key, instead of stopping at the first error.
            MongoInsert(data, new InsertManyOptions() { IsOrdered = false });
        }

        public void Remove(string deviceId, Interval interval)
        {
            // Both interval bounds are inclusive, so a record stamped exactly at Start or End is
            // deleted.
            MongoDelete(mongoFilter.And
                (
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.Gte(x => x.DateTime, interval.Start),
                    mongoFilter.Lte(x => x.DateTime, interval.End)
                ));
        }

        public List<DeviceMetricNew> GetAll(string deviceId, Interval interval)
        {
            // Uses the same inclusive filter as Remove and returns rows oldest first.
            return MongoList(mongoFilter.And
                                (
                                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                                    mongoFilter.Gte(x => x.DateTime, interval.Start),
                                    mongoFilter.Lte(x => x.DateTime, interval.End)
                                ),
                                mongoSort.Ascending(x => x.DateTime)).ToList();
        }

        public List<object> GetAllDevices(List<string> devicesId, Interval interval, bool doSumHourData, params System.Linq.Expressions.Expression<Func<DeviceMetricParameter, object>>[] parameters)
        {
            // These fields are always returned; the definitions are merged by Combine before the
            // query.
            HashSet<ProjectionDefinition<DeviceMetricNew>> projection = new HashSet<ProjectionDefinition<DeviceMetricNew>>();

            projection.Add(mongoProjection.Include(x => x.DeviceId));
            projection.Add(mongoProjection.Include(x => x.DateTime));
            projection.Add(mongoProjection.Include(x => x.AverageSpeed));
            projection.Add(mongoProjection.Include(x => x.MaxSpeed));
            projection.Add(mongoProjection.Include(x => x.Odometer));
            projection.Add(mongoProjection.Include(x => x.OdometerPeriodNotAllowed));
            projection.Add(mongoProjection.Include(x => x.IgnitionTime));
            projection.Add(mongoProjection.Include(x => x.EngineTime));
            projection.Add(mongoProjection.Include(x => x.IdlingTime));
            projection.Add(mongoProjection.Include(x => x.MovingTime));
            projection.Add(mongoProjection.Include(x => x.EngineTimePeriodNotAllowed));

            List<string> standardParameters = new List<string>() { "DateTime", "Position", "IgnitionOn" };
            // The standard Parameters sub-fields are added only when at least one parameter is
            // requested; with none, Parameters is not projected at all.
            if (parameters.Any())
            {
                foreach (string x in standardParameters)
                {
                    projection.Add(mongoProjection.Include("Parameters." + x));
                }
            }
            foreach (var lambda in parameters)
            {
                var parameterName = MemberExtractor.GetMemberName(lambda);
                // Skips names already covered by the standard list, so x => x.DateTime adds
                // nothing while x => x.Rpm adds "Parameters.Rpm".
                if (!standardParameters.Contains(parameterName))
                {
                    projection.Add(mongoProjection.Include("Parameters." + parameterName));
                }
            }

            //fetching from database
            var dbQuery = MongoList(mongoFilter.And
                (
                    mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                    mongoFilter.Gte(x => x.DateTime, interval.Start),
                    mongoFilter.Lte(x => x.DateTime, interval.End)
                ),
                mongoProjection.Combine(projection)).GroupBy(x => x.DeviceId);

            // Grouping by DeviceId happens in memory after the fetch, and no sort is applied, so
            // rows within a group keep the order the query returned.
            List<object> returnOb = new List<object>();
            foreach (var group in dbQuery)
            {
                // AverageSpeed is the plain mean of the row averages, MaxSpeed the largest, and
                // the other totals are sums. For example, rows with AverageSpeed 40 and 60 and
                // Odometer 10 and 15 give 50 and 25. EngineTimePeriodNotAllowed is fetched but
                // left out of this summary. Parameters is a deferred flattening over the rows that
                // have any, or null when none do.
                if (doSumHourData)
                {
                    returnOb.Add(new
                    {
                        Id = group.Key,
                        AverageSpeed = group.Average(x => x.AverageSpeed),
                        MaxSpeed = group.Max(x => x.MaxSpeed),
                        Odometer = group.Sum(x => x.Odometer),
                        OdometerPeriodNotAllowed = group.Sum(x => x.OdometerPeriodNotAllowed),
                        IgnitionTime = group.Sum(x => x.IgnitionTime),
                        EngineTime = group.Sum(x => x.EngineTime),
                        IdlingTime = group.Sum(x => x.IdlingTime),
                        MovingTime = group.Sum(x => x.MovingTime),
                        Parameters = group.Any(x => x.Parameters != null) ? group.Where(x => x.Parameters != null).SelectMany(x => x.Parameters) : null
                    });
                }
                else
                {
                    // Adds the raw grouping, whose Key is the device id and whose elements are the
                    // projected records.
                    returnOb.Add(group);
                }
            }

            return returnOb;
        }

        public List<DeviceMetricNewAlert> GetEvents(List<string> devices, List<EnumEventLogType> types, Interval interval)
        {
            // On an array field, $in matches a document when any Parameters entry has any of the
            // requested event values. This lets the first match stage drop unrelated documents
            // before the unwind.
            var filter = mongoFilter.And
            (
                mongoFilter.In(x => x.DeviceId, devices.Select(ObjectId.Parse)),
                mongoFilter.Gte(x => x.DateTime, interval.Start),
                mongoFilter.Lte(x => x.DateTime, interval.End),
                mongoFilter.In("Parameters.Events", types.Select(x => x.ToInt()))
            );
            // Applied again after the unwind, this filter keeps only the single parameter entries
            // that carry a requested event.
            var filter2 = mongoFilter.In("Parameters.Events", types.Select(x => x.ToInt()));
            // The group stage keys on DeviceId. Each kept entry pushes its own parameter fields
            // together with the enclosing document's driver and area fields.
            var project = new BsonDocument
            {
                {"_id", "$DeviceId"},
                {
                    "Positions", new BsonDocument
                    {
                        {
                            "$push", new BsonDocument
                            {
                                {"DateTime", "$Parameters.DateTime"},
                                {"IgnitionOn", "$Parameters.IgnitionOn"},
                                {"Events", "$Parameters.Events"},
                                {"Speed", "$Parameters.Speed"},
                                {"Rpm", "$Parameters.Rpm"},
                                {"Position", "$Parameters.Position"},
                                {"DriverId", "$DriverId"},
                                {"DriverName", "$DriverName"},
                                {"AreaId", "$AreaId"},
                                {"AreaName", "$AreaName"}
                            }
                        }
                    }
                }
            };

            // Stage order is match, unwind into one document per parameter entry, match again,
            // then group.
            var results = MongoAggregate(filter)
                         .Unwind(i => i.Parameters)
                         .Match(filter2.RenderToBsonDocument())
                         .Group(project)
                         .ToList();

            // The grouped BSON is round-tripped through JSON so it can be deserialized into the
            // typed result list.
            return BsonSerializer.Deserialize<List<DeviceMetricNewAlert>>(results.ToJson());
        }

        internal void CreateIndexes()
        {
        }
    }

    public class DeviceMetricNewAlert
    {
        /// <summary>
        /// Maps the group stage's _id, which holds DeviceId, onto this property.
        /// </summary>
        [BsonElement("_id")]
        public ObjectId DeviceId { get; set; }

        public List<DeviceMetricNewAlertPosition> Positions { get; set; }
    }

    public class DeviceMetricNewAlertPosition
    {
        /// <summary>
        /// These ObjectId properties are nullable, so a position can carry no driver or area id.
        /// </summary>
        public ObjectId? DriverId { get; set; }
        public string DriverName { get; set; }
        public ObjectId? AreaId { get; set; }
        public string AreaName { get; set; }
        public DateTime DateTime { get; set; }
        public bool IgnitionOn { get; set; }
        public double Speed { get; set; }
        public int Rpm { get; set; }
        public DeviceMetricPosition Position { get; set; }
        /// <summary>
        /// Holds the integer event values pushed from Parameters.Events, the same values the filter
        /// builds with ToInt.
        /// </summary>
        public List<EnumEventLogType> Events { get; set; }
    }
}
