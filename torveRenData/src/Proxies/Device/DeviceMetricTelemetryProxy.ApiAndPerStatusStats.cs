/*
 * Reads one device's telemetry records from MongoDB and returns them per record, summed over a
 * time window, or grouped by the status held in each record's Parameters entries. GetAllApi runs a
 * filtered find that loads only the listed fields. It then either folds the records into one
 * totals object or copies each record into a trimmed object. The per-status methods each build an
 * aggregation pipeline of BsonDocument stages in the order match, unwind, optional project, then
 * group. They deserialize the JSON of the result into typed lists. No state is shared between
 * calls; each method builds its own query from its arguments.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using _torveRen.Common.Domain;
using _torveRen.Common.Linq;
using _torveRen.Common.Utilities;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Framework.Context;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Newtonsoft.Json;
using IMongoQuery = MongoDB.Driver.IMongoQuery;

#endregion

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<Common.Domain.DeviceMetricTelemetry, Framework.Context.MongoSecondary>, IDeviceMetricTelemetry
    {
        /// <summary>
        /// Returns either one DeviceMetricTelemetry holding averages and sums (doSumData true) or a
        /// List&lt;dynamic&gt; of per-record copies, so callers must check the runtime type of the
        /// object they get back. The parameters expressions only decide which Parameters subfields
        /// are loaded and whether Parameters is copied into the result.
        /// </summary>
        public object GetAllApi(string deviceId, Interval interval, bool doSumData, params Expression<Func<DeviceMetricTelemetryParameter, object>>[] parameters)
        {
            // Only these fields are loaded from each record; properties not listed here keep their
            // default value on the loaded objects.
            List<string> listPropertyNames = new List<string>
            {
                "Id",
                "DeviceId",
                "DriverId",

                "AreaId",
                "AreaName",

                "DateTime",
                "SpeedWorking",
                "RpmWorking",
                "Odometer",
                "FuelConsumption",
                "HourmeterEngine",
                "HourmeterEngineMoving",
                "HourmeterEngineStopped",
                "HourmeterWorked",
                "WeightTotal",
                "SprayTotal",
                "TotalArea"
            };

            // Without any parameter expressions, no Parameters field is included, so Parameters is
            // not loaded at all and is left unset on both kinds of result.
            if (parameters != null && parameters.Length > 0)
            {
                // DateTime and Path are always loaded for each Parameters entry once any parameter
                // is requested, so entries keep their timestamp and path next to the selected
                // values.
                listPropertyNames.Add("Parameters.DateTime");
                listPropertyNames.Add("Parameters.Path");

                foreach (var parameter in parameters)
                {
                    // Each expression adds one dotted path under Parameters, built from the member
                    // name the extractor returns; requesting the same member twice adds a
                    // duplicate name to the list.
                    listPropertyNames.Add("Parameters." + MemberExtractor.GetMemberName(parameter));
                }
            }

            // The window is inclusive at both ends, and a deviceId that is not a valid ObjectId
            // string makes ObjectId.Parse throw before any query runs. ToList materializes the
            // records once, because the sum branch walks them again for each of its aggregates.
            var returnQuery = MongoSelect(
                Query.And(
                    Query.EQ(PropertyName((DeviceMetricTelemetry x) => x.DeviceId), ObjectId.Parse(deviceId)),
                    Query.GTE(PropertyName((DeviceMetricTelemetry x) => x.DateTime), interval.Start),
                    Query.LTE(PropertyName((DeviceMetricTelemetry x) => x.DateTime), interval.End)),
                Fields.Include(listPropertyNames.ToArray())).ToList();

            dynamic returnData = new ExpandoObject();

            // When no record matches, the averages are null and the sums 0 in this branch, while
            // the per-record branch returns an empty list.
            if (doSumData)
            {
                // Speed and RPM are averaged while the counters are summed; two records with
                // SpeedWorking 40 and 60 give 50, and Odometer 100 and 150 give 250. AreaId,
                // AreaName and DriverId are not carried into this totals object.
                var propertyValues = new DeviceMetricTelemetry
                {
                    DeviceId = ObjectId.Parse(deviceId),
                    SpeedWorking = returnQuery.Average(x => x.SpeedWorking),
                    RpmWorking = returnQuery.Average(x => x.RpmWorking),
                    Odometer = returnQuery.Sum(x => x.Odometer),
                    FuelConsumption = returnQuery.Sum(x => x.FuelConsumption),
                    HourmeterEngine = returnQuery.Sum(x => x.HourmeterEngine),
                    HourmeterWorked = returnQuery.Sum(x => x.HourmeterWorked),
                    HourmeterEngineMoving = returnQuery.Sum(x => x.HourmeterEngineMoving),
                    HourmeterEngineStopped = returnQuery.Sum(x => x.HourmeterEngineStopped),
                    WeightTotal = returnQuery.Sum(x => x.WeightTotal),
                    SprayTotal = returnQuery.Sum(x => x.SprayTotal),
                    TotalArea = returnQuery.Sum(x => x.TotalArea)
                };

                if (parameters != null && parameters.Length > 0)
                {
                    // Concatenates every record's Parameters entries into one flat list in record
                    // order, so the totals object carries all entries of the window.
                    propertyValues.Parameters = returnQuery.SelectMany(x => x.Parameters).ToList();
                }

                returnData = propertyValues;
            }
            else
            {
                // Each loaded record becomes a new object with DeviceId taken from the argument.
                // Id and DateTime are loaded but not copied, so those properties keep their
                // defaults in the output.
                var returnConcatData = new List<dynamic>();
                foreach (var item in returnQuery)
                {
                    var itemValues = new DeviceMetricTelemetry
                    {
                        DeviceId = ObjectId.Parse(deviceId),

                        AreaId = item.AreaId,
                        AreaName = item.AreaName,
                        DriverId = item.DriverId,

                        SpeedWorking = item.SpeedWorking,
                        RpmWorking = item.RpmWorking,
                        Odometer = item.Odometer,
                        FuelConsumption = item.FuelConsumption,
                        HourmeterEngine = item.HourmeterEngine,
                        HourmeterWorked = item.HourmeterWorked,
                        HourmeterEngineMoving = item.HourmeterEngineMoving,
                        HourmeterEngineStopped = item.HourmeterEngineStopped,
                        WeightTotal = item.WeightTotal,
                        SprayTotal = item.SprayTotal,
                        TotalArea = item.TotalArea
                    };

                    if (parameters != null && parameters.Length > 0)
                    {
                        // Assigns the loaded list itself, so the output object and the loaded
                        // record share one Parameters list instead of each having its own.
                        itemValues.Parameters = item.Parameters;
                    }

                    returnConcatData.Add(itemValues);
                }
                returnData = returnConcatData;
            }
           
            return returnData;
        }

        #region No Standard Method

        /// <summary>
        /// Sums TimeElapsed per Status over the last delay hours, e.g. delay 24 covers the day up
        /// to now. The cutoff is now as converted by DateTimeUtil.ToUtc for EnumTimeZone.Italy,
        /// minus delay hours, and no upper bound is set.
        /// </summary>
        public List<DeviceStatisticsPerStatus> GetTotalTimePerStatus(string deviceId, int delay)
        {
            // $unwind emits one document per element of the Parameters array; a record whose array
            // is missing or empty produces nothing and drops out of the totals.
            var unwind = new BsonDocument { { "$unwind", "$Parameters" } };

            // Matching runs first, on top-level record fields, so only this device's records in
            // the window are unwound.
            var match = new BsonDocument
            {
                {
                    "$match",
                    new BsonDocument
                    {
                        {
                            "DeviceId",
                            new BsonDocument
                            {
                                {
                                    "$eq",
                                    ObjectId.Parse(deviceId)
                                }
                            }
                        },
                        {
                            "DateTime",
                            new BsonDocument
                            {
                                {
                                    "$gte",
                                    DateTimeUtil.ToUtc(DateTimeUtil.Now, EnumTimeZone.Italy).AddHours(-delay)
                                }
                            }
                        }
                    }
                }
            };

            // Entries with Status 1 and TimeElapsed 30 and 45 plus one entry with Status 2 and
            // TimeElapsed 10 give two groups, 1 with Value 75 and 2 with Value 10. An entry
            // missing TimeElapsed adds 0 to its group.
            var group = new BsonDocument
            {
                {
                    "$group",
                    new BsonDocument
                    {
                        {"_id", "$Parameters.Status"},
                        {
                            "Value",
                            new BsonDocument
                            {
                                {"$sum", "$Parameters.TimeElapsed"}
                            }
                        }
                    }
                }
            };

            // The stages are passed as match, unwind, group; putting group before unwind would
            // leave the Parameters paths it reads still inside arrays.
            return BsonSerializer.Deserialize<List<DeviceStatisticsPerStatus>>(MongoAggregate(match, unwind, group).ToJson());
        }

        /// <summary>
        /// Uses the same delay-hour window and unwinding as the time total, but averages Speed per
        /// Status. Each Parameters entry counts equally whatever its TimeElapsed, and entries
        /// without a numeric Speed are ignored by $avg.
        /// </summary>
        public List<DeviceStatisticsPerStatus> GetAverageSpeedPerStatus(string deviceId, int delay)
        {
            var unwind = new BsonDocument { { "$unwind", "$Parameters" } };

            var match = new BsonDocument
            {
                {
                    "$match",
                    new BsonDocument
                    {
                        {
                            "DeviceId",
                            new BsonDocument
                            {
                                {
                                    "$eq",
                                    ObjectId.Parse(deviceId)
                                }
                            }
                        },
                        {
                            "DateTime",
                            new BsonDocument
                            {
                                {
                                    "$gte",
                                    DateTimeUtil.ToUtc(DateTimeUtil.Now, EnumTimeZone.Italy).AddHours(-delay)
                                }
                            }
                        }
                    }
                }
            };

            // Value is the plain mean of the grouped Speed values, e.g. speeds 20 and 40 under one
            // status give 30.
            var group = new BsonDocument
            {
                {
                    "$group",
                    new BsonDocument
                    {
                        {"_id", "$Parameters.Status"},
                        {
                            "Value",
                            new BsonDocument
                            {
                                {"$avg", "$Parameters.Speed"}
                            }
                        }
                    }
                }
            };

            return BsonSerializer.Deserialize<List<DeviceStatisticsPerStatus>>(MongoAggregate(match, unwind, group).ToJson());
        }

        /// <summary>
        /// Same per-status time total as the delay overload, but the window comes from the caller
        /// and is inclusive at both Start and End.
        /// </summary>
        public List<DeviceStatisticsPerStatus> GetTotalTimePerStatus(string deviceId, Interval interval)
        {
            var unwind = new BsonDocument { { "$unwind", "$Parameters" } };

            var match = new BsonDocument
            {
                {
                    "$match",
                    new BsonDocument
                    {
                        {
                            "DeviceId",
                            new BsonDocument
                            {
                                {
                                    "$eq",
                                    ObjectId.Parse(deviceId)
                                }
                            }
                        },
                        {
                            "DateTime",
                            new BsonDocument
                            {
                                {
                                    "$gte",
                                    interval.Start
                                },
                                {
                                    "$lte",
                                    interval.End
                                }
                            }
                        }
                    }
                }
            };

            // Groups by Parameters.Status after unwinding; statuses with no entry in the window do
            // not appear in the list.
            var group = new BsonDocument
            {
                {
                    "$group",
                    new BsonDocument
                    {
                        {"_id", "$Parameters.Status"},
                        {
                            "Value",
                            new BsonDocument
                            {
                                {"$sum", "$Parameters.TimeElapsed"}
                            }
                        }
                    }
                }
            };

            return BsonSerializer.Deserialize<List<DeviceStatisticsPerStatus>>(MongoAggregate(match, unwind, group).ToJson());
        }

        /// <summary>
        /// Splits each status's time into the share spent above 1850 RPM and the share at or below
        /// it, then sums both per status.
        /// </summary>
        public List<DeviceRpmPerformance> GetRpmPerformancePerStatus(string deviceId, Interval interval)
        {
            var unwind = new BsonDocument { { "$unwind", "$Parameters" } };

            var match = new BsonDocument
            {
                {
                    "$match",
                    new BsonDocument
                    {
                        {
                            "DeviceId",
                            new BsonDocument
                            {
                                {
                                    "$eq",
                                    ObjectId.Parse(deviceId)
                                }
                            }
                        },
                        {
                            "DateTime",
                            new BsonDocument
                            {
                                {
                                    "$gte",
                                    interval.Start
                                },
                                {
                                    "$lte",
                                    interval.End
                                }
                            }
                        }
                    }
                }
            };

            // The project stage keeps only Status and the two split times for each unwound entry.
            // Each entry's TimeElapsed goes wholly to one side: an entry at 2000 RPM for 60 adds
            // 60 to TimePerformance and 0 to TimeEconomic.
            var project = new BsonDocument
            {
                {
                    "$project",
                    new BsonDocument
                    {
                        {
                            "Status",
                            "$Parameters.Status"
                        },
                        {
                            "TimePerformance",
                            new BsonDocument
                            {
                                {
                                    "$cond",
                                    new BsonDocument
                                    {
                                        {"if", new BsonDocument("$gt", new BsonArray {"$Parameters.Rpm", 1850})},
                                        {
                                            "then",
                                            "$Parameters.TimeElapsed"
                                        },
                                        {"else", 0}
                                    }
                                }
                            }
                        },
                        {
                            "TimeEconomic",
                            new BsonDocument
                            {
                                {
                                    "$cond",
                                    new BsonDocument
                                    {
                                        {
                                            "if",
                                            new BsonDocument("$lte", new BsonArray { "$Parameters.Rpm", 1850 })
                                        },
                                        {
                                            "then",
                                            "$Parameters.TimeElapsed"
                                        },
                                        {"else", 0}
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // The group reads the projected names $Status, $TimePerformance and $TimeEconomic, so
            // it depends on the project stage running first. Entries at 2000 RPM for 60 and at
            // 1500 RPM for 40 under one status give TimePerformance 60 and TimeEconomic 40.
            var group = new BsonDocument
            {
                {
                    "$group",
                    new BsonDocument
                    {
                        {"_id", "$Status"},
                        {
                            "TimePerformance",
                            new BsonDocument
                            {
                                {"$sum", "$TimePerformance"}
                            }
                        },
                        {
                            "TimeEconomic",
                            new BsonDocument
                            {
                                {"$sum", "$TimeEconomic"}
                            }
                        }
                    }
                }
            };

            // The stage order is match, unwind, project, group; each stage reads fields shaped by
            // the stage before it.
            return BsonSerializer.Deserialize<List<DeviceRpmPerformance>>(MongoAggregate(match, unwind, project, group).ToJson());
        }


        #endregion
    }
}
