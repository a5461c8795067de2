/*
 * Reads device metric telemetry from MongoDB for a time window and condenses it three ways:
 * per-area figures aggregated in memory after a projected query, per-device totals computed on the
 * server by an aggregation pipeline, and a filtered projection of caller-chosen telemetry and
 * parameter fields. Each method bounds DateTime inclusively at both ends with the interval's Start
 * and End. Each method parses identifiers with ObjectId.Parse, so a malformed id string throws
 * instead of being ignored. The methods do not call one another; each builds its own query and
 * hands it to the inherited MongoSelect or MongoAggregate helper.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using MongoDB.Driver.Linq;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Linq;
using System.Linq.Expressions;
using _torveRen.Data.Framework.Context;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
    {
        /// <summary>
        /// Loads one device's records in the interval and folds them into one entry per area. Speed
        /// and rpm are averaged, every other metric is summed, and DateTime becomes the latest
        /// timestamp in the group. For example, two records in one area with SpeedWorking 10 and 20
        /// and FuelConsumption 3 and 5 yield one entry with 15 and 8. DeviceId is not copied onto
        /// the grouped entries.
        /// </summary>
        public List<DeviceMetricTelemetry> GetAllGroupedByArea(string deviceId, Interval interval)
        {
            // Only these fields are loaded, so any property aggregated below must be listed here.
            // Otherwise it arrives at its default value and silently skews the sums.
            List<string> nonGroupedFields = new List<string>
            {
                DeviceMetricTelemetry.Fields.DeviceId, DeviceMetricTelemetry.Fields.AreaId, DeviceMetricTelemetry.Fields.AreaName, DeviceMetricTelemetry.Fields.DateTime,
                DeviceMetricTelemetry.Fields.SpeedWorking, DeviceMetricTelemetry.Fields.RpmWorking, DeviceMetricTelemetry.Fields.Odometer, DeviceMetricTelemetry.Fields.FuelConsumption,
                DeviceMetricTelemetry.Fields.HourmeterEngine, DeviceMetricTelemetry.Fields.HourmeterWorked, DeviceMetricTelemetry.Fields.HourmeterEngineMoving, DeviceMetricTelemetry.Fields.HourmeterEngineStopped,
                DeviceMetricTelemetry.Fields.WeightTotal, DeviceMetricTelemetry.Fields.SprayTotal, DeviceMetricTelemetry.Fields.TotalArea,
                PropertyName(x => x.HourmeterStoppedOff), PropertyName(x => x.HourmeterManeuver), PropertyName(x => x.HourmeterDisplacement)
            };

            List<IMongoQuery> queries = new List<IMongoQuery>();
            // The stored DeviceId is compared as an ObjectId, so the string must parse; a
            // malformed id throws here.
            queries.Add(Query.EQ(PropertyName(x => x.DeviceId), ObjectId.Parse(deviceId)));
            queries.Add(Query.GTE(PropertyName(x => x.DateTime), interval.Start));
            queries.Add(Query.LTE(PropertyName(x => x.DateTime), interval.End));

            var list = MongoSelect(Query.And(queries), Fields.Include(nonGroupedFields.ToArray())).ToList();
            // Callers receive null here, not an empty list.
            if (list.Count == 0)
            {
                return null; // No data found for the specified device and interval
            }
            var groupedData = new List<DeviceMetricTelemetry>();
            // The anonymous key compares AreaId and AreaName by value, so one AreaId seen with two
            // different names produces two separate groups.
            foreach (var group in list
                .GroupBy(x => new { x.AreaId, x.AreaName })
                .ToList())
            {
                groupedData.Add(new DeviceMetricTelemetry
                {
                    AreaId = group.Key.AreaId,
                    AreaName = group.Key.AreaName,
                    SpeedWorking = group.Average(x => x.SpeedWorking),
                    RpmWorking = group.Average(x => x.RpmWorking),
                    Odometer = group.Sum(x => x.Odometer),
                    FuelConsumption = group.Sum(x => x.FuelConsumption),
                    HourmeterStoppedOff = group.Sum(x => x.HourmeterStoppedOff),
                    HourmeterEngineMoving = group.Sum(x => x.HourmeterEngineMoving),
                    HourmeterEngine = group.Sum(x => x.HourmeterEngine),
                    HourmeterWorked = group.Sum(x => x.HourmeterWorked),
                    HourmeterManeuver = group.Sum(x => x.HourmeterManeuver),
                    HourmeterDisplacement = group.Sum(x => x.HourmeterDisplacement),
                    HourmeterEngineStopped = group.Sum(x => x.HourmeterEngineStopped),
                    WeightTotal = group.Sum(x => x.WeightTotal),
                    SprayTotal = group.Sum(x => x.SprayTotal),
                    TotalArea = group.Sum(x => x.TotalArea),
                    DateTime = group.Max(x => x.DateTime),
                });
            }

            // Areas are ordered by their latest record time, ascending.
            return groupedData.OrderBy(x => x.DateTime).ToList();
        }

        /// <summary>
        /// Runs the per-device totals on the server as a match, project and group pipeline, in that
        /// order. $match has to come first because the projection drops DateTime. With $project
        /// first, the date filter would match nothing.
        /// </summary>
        public List<DeviceMetricTelemetryStat> GetStats(List<string> devicesId, Interval interval)
        {
            // Keeps only DeviceId and the summed metrics so the group stage receives small
            // documents; _id passes through by default.
            var project = new BsonDocument
            {
                {
                    "$project",
                    new BsonDocument
                    {
                        { "DeviceId", "$DeviceId" },
                        { "Odometer", "$Odometer" },
                        { "FuelConsumption", "$FuelConsumption" },
                        { "HourmeterEngine", "$HourmeterEngine" },
                        { "HourmeterWorked", "$HourmeterWorked" },
                        { "WeightTotal", "$WeightTotal" },
                        { "SprayTotal", "$SprayTotal" },
                        { "TotalArea", "$TotalArea" },
                    }
                }
            };

            // An empty devicesId list gives an empty $in, which matches no documents and yields an
            // empty result. A null list throws from Select.
            var match = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        {
                            "DeviceId", new BsonDocument
                            {
                                { "$in", BsonValue.Create(devicesId.Select(ObjectId.Parse)) }
                            }
                        },
                        {
                            "DateTime", new BsonDocument
                            {
                                { "$gte", interval.Start },
                                { "$lte", interval.End }
                            }
                        }
                    }
                }
            };

            // Groups on DeviceId as _id and emits lower-case total names. MongoDB's $sum treats
            // missing or non-numeric values as zero. Devices with no matching records produce no
            // output row.
            var group = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                    {
                        {"_id", "$DeviceId"},
                        {
                            "odometer", new BsonDocument
                            {
                                { "$sum", "$Odometer" }
                            }
                        },
                        {
                            "fuelConsumption", new BsonDocument
                            {
                                { "$sum", "$FuelConsumption" }
                            }
                        },
                        {
                            "hourmeterEngine", new BsonDocument
                            {
                                {
                                    "$sum", "$HourmeterEngine"
                                }
                            }
                        },
                        {
                            "hourmeterWorked", new BsonDocument
                            {
                                {
                                    "$sum", "$HourmeterWorked"
                                }
                            }
                        },
                        {
                            "weightTotal", new BsonDocument
                            {
                                {
                                    "$sum", "$WeightTotal"
                                }
                            }
                        },
                        {
                            "sprayTotal", new BsonDocument
                            {
                                {
                                    "$sum", "$SprayTotal"
                                }
                            }
                        },
                        {
                            "totalArea", new BsonDocument
                            {
                                {
                                    "$sum", "$TotalArea"
                                }
                            }
                        },
                    }
                }
            };

            var aggregation = MongoAggregate(match, project, group);
            // Round-trips the pipeline output through JSON so the driver's class mapping turns
            // each group document into a DeviceMetricTelemetryStat.
            return BsonSerializer.Deserialize<List<DeviceMetricTelemetryStat>>(aggregation.ToJson());
        }

        /// <summary>
        /// Returns the chosen fields of records in the interval, filtered by device and,
        /// optionally, by area. A null devicesList returns null. An empty list, or one holding only
        /// empty strings, adds no device filter, so records from every device in the interval come
        /// back. A null or all-empty areasList likewise adds no area filter.
        /// </summary>
        public List<DeviceMetricTelemetry> GetMetricTelemetry(List<string> devicesList, List<string> areasList, EnumPositionStatus? status, Interval interval,
            List<Expression<Func<DeviceMetricTelemetry, object>>> telemetriesFields, List<Expression<Func<DeviceMetricTelemetryParameter, object>>> parametersFields)
        {
            List<string> fields = new();

            if (telemetriesFields != null)
            {
                foreach (var expression in telemetriesFields)
                {
                    // A member name that resolves to null is still added, as an empty string.
                    fields.Add(expression.GetMemberName() ?? "");
                }
            }

            if (parametersFields != null)
            {
                foreach (var expression in parametersFields)
                {
                    // Parameter properties are projected through dot notation under the Parameters
                    // subdocument, giving a path of the form Parameters.Name.
                    fields.Add(DeviceMetricTelemetry.Fields.Parameters + "." + expression.GetMemberName());
                }
            }

            var queries = new List<IMongoQuery>();
            var ids = new List<BsonValue>();

            // The date range is the only condition always present; the device and area filters are
            // appended only when they have ids.
            queries.Add(Query.And(
                    Query.GTE(PropertyName(x => x.DateTime), interval.Start),
                    Query.LTE(PropertyName(x => x.DateTime), interval.End)
                )
            );

            if (devicesList != null)
            {
                // One ids list serves both filters, so it is cleared before each is filled; empty
                // strings are skipped rather than parsed.
                ids.Clear();
                foreach (var deviceId in devicesList)
                {
                    if (deviceId != "")
                    {
                        ids.Add(ObjectId.Parse(deviceId));
                    }
                }
                if (ids.Count > 0)
                {
                    queries.Add(Query.In(PropertyName(x => x.DeviceId), ids));
                }
            }
            else
            {
                // Only a null list takes this branch, and it returns before any query runs.
                return null;
            }

            if (areasList != null)
            {
                // Clearing drops the device ids gathered above, so only area ids feed the area
                // filter.
                ids.Clear();
                foreach (var areaId in areasList)
                {
                    if (areaId != "")
                    {
                        ids.Add(ObjectId.Parse(areaId));
                    }
                }
                if (ids.Count > 0)
                {
                    queries.Add(Query.In(PropertyName(x => x.AreaId), ids));
                }
            }

            // All collected conditions are combined with AND, and only the requested fields are
            // included in the results.
            return MongoSelect(Query.And(queries), Fields.Include(fields.ToArray())).ToList();
        }
    }
}
