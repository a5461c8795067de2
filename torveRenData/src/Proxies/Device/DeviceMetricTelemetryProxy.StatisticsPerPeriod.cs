/*
 * Computes per-device telemetry statistics from MongoDB and defines a flat result shape for a
 * mobile API. The three query methods each build the same four stages: match documents by device
 * and document DateTime, unwind the Parameters array, project per-parameter fields, and group them
 * by a time bucket plus Status. The result of MongoAggregate is turned into JSON text and read
 * back into a typed list. The nested DTO holds nullable values, and its computed totals and
 * averages are worked out on each read. CreateIndexes builds an index over the two fields that
 * every match filters on.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Helpers;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using Newtonsoft.Json;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceMetricTelemetryProxy : MongoBase<DeviceMetricTelemetry, MongoSecondary>, IDeviceMetricTelemetry
    {
        /// <summary>
        /// Settable properties are filled by calling code, and the getter-only ones are derived on
        /// read. Json.NET serializes both kinds, and NullValueHandling.Ignore leaves out any
        /// property whose value is null. C# lifted arithmetic on double? gives null when any
        /// operand is null, so one missing input removes every total and average built on it from
        /// the JSON.
        /// </summary>
        public class DtoMobileApi
        {
            /// <summary>
            /// Of the work-hour values, only HourWorkWorked feeds TotalHourWork, while
            /// TotalHourWorkInOp uses all four.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? HourWorkWorked { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? HourWorkManeuver { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? HourWorkDisplacement { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? HourWorkStoppedOff { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? HourWorkSyrupSupply { get; set; }

            /// <summary>
            /// These three engine-hour values are summed into TotalHourEngine.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? HourEngineMoving { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? HourEngineStopped { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? HourEngineSyrupSupply { get; set; }

            /// <summary>
            /// These three fuel values are summed into TotalFuelConsumption, which every fuel
            /// average below divides.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? FuelConsumptionOperation { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? FuelConsumptionStopped { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? FuelConsumptionDisplacement { get; set; }
            /// <summary>
            /// The divisor is clamped to at least 1, so a zero, small or null area never causes a
            /// division by zero. Fuel 30 with area 12 gives 2.5. With area 0.5 or a null area, the
            /// divisor becomes 1 and the result is 30.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? AvgFuelConsumptionPerArea => TotalFuelConsumption / Math.Max(TotalArea ?? 1, 1);
            /// <summary>
            /// Uses the same clamp on TotalOdometer. Fuel 30 over odometer 60 gives 0.5, and an
            /// odometer of 0 or null gives 30.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? AvgFuelConsumptionPerDistance => TotalFuelConsumption / Math.Max(TotalOdometer ?? 1, 1);
            /// <summary>
            /// The hours come from TotalHourWorkInOp. If any of its four parts is null, the divisor
            /// falls back to 1 and the result equals total fuel. Fuel 30 over 2 + 0.5 + 1 + 0.5 = 4
            /// hours gives 7.5.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? AvgFuelConsumptionPerHour => TotalFuelConsumption / Math.Max(TotalHourWorkInOp ?? 1, 1);

            /// <summary>
            /// Speed averages are passed through exactly as set, with nothing derived from them
            /// here.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? AvgSpeed { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? AvgSpeedWorked { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? AvgSpeedManeuver { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? AvgSpeedDisplacement { get; set; }

            /// <summary>
            /// The RPM averages are int?, so they appear in the JSON as whole numbers.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? AvgRpm { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? AvgRpmWorked { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? AvgRpmManeuver { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? AvgRpmDisplacement { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? AvgRpmStopped { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? AvgRpmSyrupSupply { get; set; }

            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? Spray { get; set; }
            /// <summary>
            /// Spray is divided by the same clamped area. Spray 200 over area 8 gives 25, and a
            /// null Spray gives null, so the key is left out.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? SprayPerArea => Spray / Math.Max(TotalArea ?? 1, 1);

            /// <summary>
            /// Null unless all three engine-hour values are set.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? TotalHourEngine => HourEngineMoving + HourEngineStopped + HourEngineSyrupSupply;
            /// <summary>
            /// Counts only HourWorkWorked, unlike TotalHourWorkInOp, so the two totals differ
            /// whenever the other work hours are non-zero.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? TotalHourWork => HourWorkWorked;
            /// <summary>
            /// Time in operation adds HourWorkSyrupSupply to the three work hours. It is null if
            /// any of those four values is null.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? TotalHourWorkInOp => HourWorkWorked + HourWorkManeuver + HourWorkDisplacement + HourWorkSyrupSupply;
            /// <summary>
            /// If any of the three fuel parts is null, this is null, and so are all three fuel
            /// averages that divide it.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? TotalFuelConsumption => FuelConsumptionOperation + FuelConsumptionStopped + FuelConsumptionDisplacement;
            /// <summary>
            /// TotalArea and TotalOdometer are set directly and also serve as the clamped divisors
            /// above.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? TotalArea { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? TotalAreaOperation { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? TotalOdometer { get; set; }
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public double? TotalWeight { get; set; }
        }

        /// <summary>
        /// Returns one row per pair of UTC hour and Status for the device within the interval. Each
        /// row sums distance, elapsed time, fuel and area, and averages speed, RPM and weather.
        /// </summary>
        public List<DeviceStatisticsByHourStatus> GetStatisticsPerHour(string deviceId, Interval interval)
        {
            // $unwind emits one document per element of Parameters, and documents where Parameters
            // is missing or empty produce no rows.
            var unwinPipe =
                new BsonDocument
                    {
                { "$unwind",  "$Parameters" }
                    };

            // The filter tests the top-level DeviceId and DateTime, and both interval bounds are
            // inclusive. ObjectId.Parse throws a FormatException for a string that is not a valid
            // ObjectId, before any query runs.
            var matchPipe = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        { "DeviceId", new BsonDocument { { "$eq", ObjectId.Parse(deviceId) } } },
                        { "DateTime", new BsonDocument
                            {
                                { "$gte", interval.Start },
                                { "$lte", interval.End }
                            }
                        }
                    }
                }
            };

            // The hour key is a string, not a date. $dateToString with no timezone uses UTC and
            // keeps only the hour, so a parameter stamped 14:37:12 falls under T14:00:00Z. The
            // weather fields come from the enclosing document, so every unwound parameter carries
            // the same weather values.
            var projectPipeline = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                    {
                        { "DateTime", new BsonDocument
                            {
                                { "$dateToString", new BsonDocument
                                    {
                                        { "format", "%Y-%m-%dT%H:00:00Z" }, // ISO format by hour
                                        { "date", "$Parameters.DateTime" }  // Use Parameters.DateTime for grouping
                                    }
                                }
                            }
                        },
                        { "Status", "$Parameters.Status" },
                        { "TimeElapsed", "$Parameters.TimeElapsed" },
                        { "OdometerRelative", "$Parameters.OdometerRelative" },
                        { "Speed", "$Parameters.Speed" },
                        { "Rpm", "$Parameters.Rpm" },
                        { "FuelConsumption", "$Parameters.FuelConsumptionRelative" },
                        { "AreaTotal", "$Parameters.TotalArea" },
                        { "Temperature", "$Weather.Temperature" },
                        { "WindVelocity", "$Weather.WindVelocity" },
                        { "Humidity", "$Weather.Humidity" }
                    }
                }
            };

            // The weather averages run over parameters, not documents, so each document counts
            // once per Parameters entry. Take one document with 3 entries at 20 degrees and
            // another with 1 entry at 24 in the same group: the average is (20 * 3 + 24) / 4 = 21,
            // not 22.
            var groupPipeline = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                    {
                        { "_id", new BsonDocument
                            {
                                { "DateTime", "$DateTime" },
                                { "Status", "$Status" }
                            }
                        },
                        { "OdometerRelative", new BsonDocument { { "$sum", "$OdometerRelative" } } },
                        { "TimeElapsed", new BsonDocument { { "$sum", "$TimeElapsed" } } },
                        { "SpeedAverage", new BsonDocument { { "$avg", "$Speed" } } },
                        { "SpeedMax", new BsonDocument { { "$max", "$Speed" } } },
                        { "RpmAverage", new BsonDocument { { "$avg", "$Rpm" } } },
                        { "RpmMax", new BsonDocument { { "$max", "$Rpm" } } },
                        { "FuelConsumption", new BsonDocument { { "$sum", "$FuelConsumption" } } },
                        { "AreaTotal", new BsonDocument { { "$sum", "$AreaTotal" } } },
                        { "Temperature", new BsonDocument { { "$avg", "$Temperature" } } },
                        { "WindVelocity", new BsonDocument { { "$avg", "$WindVelocity" } } },
                        { "Humidity", new BsonDocument { { "$avg", "$Humidity" } } }
                    }
                }
            };

            // The stages are passed in the order match, unwind, project, group. No $sort stage is
            // included, so the order of rows in the list is not fixed by this pipeline.
            var result = BsonSerializer.Deserialize<List<DeviceStatisticsByHourStatus>>(
                MongoAggregate(matchPipe, unwinPipe, projectPipeline, groupPipeline).ToJson());
            return result;
        }

        /// <summary>
        /// Matches and unwinds in the same way as the hourly query, but buckets by UTC calendar
        /// day. For weather it reports minimum and maximum values instead of averages, and it also
        /// returns one station id per group.
        /// </summary>
        public List<DeviceStatisticsByDateStatus> GetStatisticsPerDay(string deviceId, Interval interval)
        {
            var unwinPipe =
                new BsonDocument
                    {
                { "$unwind",  "$Parameters" }
                    };

            var matchPipe = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        { "DeviceId", new BsonDocument { { "$eq", ObjectId.Parse(deviceId) } } },
                        { "DateTime", new BsonDocument
                            {
                                { "$gte", interval.Start },
                                { "$lte", interval.End }
                            }
                        }
                    }
                }
            };

            // With "%Y-%m-%d" and no timezone, a parameter stamped 23:30 UTC counts toward that
            // UTC day, even when the local date has already moved on.
            var projectPipeline = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                    {
                        { "Date", new BsonDocument
                            {
                                { "$dateToString", new BsonDocument
                                    {
                                        { "format", "%Y-%m-%d" }, // Date without time
                                        { "date", "$Parameters.DateTime" }  // Use Parameters.DateTime for grouping
                                    }
                                }
                            }
                        },
                        { "Status", "$Parameters.Status" },
                        { "TimeElapsed", "$Parameters.TimeElapsed" },
                        { "OdometerRelative", "$Parameters.OdometerRelative" },
                        { "Speed", "$Parameters.Speed" },
                        { "Rpm", "$Parameters.Rpm" },
                        { "FuelConsumption", "$Parameters.FuelConsumptionRelative" },
                        { "AreaTotal", "$Parameters.TotalArea" },
                        { "Temperature", "$Weather.Temperature" },
                        { "WindVelocity", "$Weather.WindVelocity" },
                        { "Humidity", "$Weather.Humidity" },
                        { "WeatherStationId", "$Weather.WeatherStationId" }
                    }
                }
            };

            // WeatherStationId uses $min, so a day and status fed by more than one station reports
            // only the lowest id. Missing weather values are skipped by $min and $max.
            var groupPipeline = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                    {
                        { "_id", new BsonDocument
                            {
                                { "Date", "$Date" },
                                { "Status", "$Status" }
                            }
                        },
                        { "OdometerRelative", new BsonDocument { { "$sum", "$OdometerRelative" } } },
                        { "TimeElapsed", new BsonDocument { { "$sum", "$TimeElapsed" } } },
                        { "SpeedAverage", new BsonDocument { { "$avg", "$Speed" } } },
                        { "SpeedMax", new BsonDocument { { "$max", "$Speed" } } },
                        { "RpmAverage", new BsonDocument { { "$avg", "$Rpm" } } },
                        { "RpmMax", new BsonDocument { { "$max", "$Rpm" } } },
                        { "FuelConsumption", new BsonDocument { { "$sum", "$FuelConsumption" } } },
                        { "AreaTotal", new BsonDocument { { "$sum", "$AreaTotal" } } },
                        { "TemperatureMin", new BsonDocument { { "$min", "$Temperature" } } },
                        { "TemperatureMax", new BsonDocument { { "$max", "$Temperature" } } },
                        { "WindVelocityMin", new BsonDocument { { "$min", "$WindVelocity" } } },
                        { "WindVelocityMax", new BsonDocument { { "$max", "$WindVelocity" } } },
                        { "HumidityMin", new BsonDocument { { "$min", "$Humidity" } } },
                        { "HumidityMax", new BsonDocument { { "$max", "$Humidity" } } },
                        { "WeatherStationId", new BsonDocument { { "$min", "$WeatherStationId" } } }
                    }
                }
            };

            // The JSON round trip is the same as in the hourly query, and the rows are again in no
            // fixed order.
            var result = BsonSerializer.Deserialize<List<DeviceStatisticsByDateStatus>>(
                MongoAggregate(matchPipe, unwinPipe, projectPipeline, groupPipeline).ToJson());
            return result;
        }

        /// <summary>
        /// Returns one row per week number and Status, with the same sums and speed and RPM figures
        /// as the daily query, and weather min and max but no station id.
        /// </summary>
        public List<DeviceStatisticsByWeekStatus> GetStatisticsPerWeek(string deviceId, Interval interval)
        {
            var unwinPipe =
                new BsonDocument
                    {
                { "$unwind",  "$Parameters" }
                    };

            var matchPipe = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                    {
                        { "DeviceId", new BsonDocument { { "$eq", ObjectId.Parse(deviceId) } } },
                        { "DateTime", new BsonDocument
                            {
                                { "$gte", interval.Start },
                                { "$lte", interval.End }
                            }
                        }
                    }
                }
            };

            // $week reads the top-level DateTime, not Parameters.DateTime, so every parameter in a
            // document falls in that document's week. $week returns 0 to 53, with weeks starting
            // on Sunday, and days before the year's first Sunday are week 0.
            var projectPipeline = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                    {
                        { "WeekOfYear", new BsonDocument
                            {
                                { "$week", "$DateTime" }
                            }
                        },
                        { "Status", "$Parameters.Status" },
                        { "TimeElapsed", "$Parameters.TimeElapsed" },
                        { "OdometerRelative", "$Parameters.OdometerRelative" },
                        { "Speed", "$Parameters.Speed" },
                        { "Rpm", "$Parameters.Rpm" },
                        { "FuelConsumption", "$Parameters.FuelConsumptionRelative" },
                        { "AreaTotal", "$Parameters.TotalArea" },
                        { "Temperature", "$Weather.Temperature" },
                        { "WindVelocity", "$Weather.WindVelocity" },
                        { "Humidity", "$Weather.Humidity" }
                    }
                }
            };

            // The key holds a week number but no year. An interval that covers more than one year
            // therefore puts the same week number from different years into a single group.
            var groupPipeline = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                    {
                        { "_id", new BsonDocument
                            {
                                { "WeekOfYear", "$WeekOfYear" },
                                { "Status", "$Status" }
                            }
                        },
                        { "OdometerRelative", new BsonDocument { { "$sum", "$OdometerRelative" } } },
                        { "TimeElapsed", new BsonDocument { { "$sum", "$TimeElapsed" } } },
                        { "SpeedAverage", new BsonDocument { { "$avg", "$Speed" } } },
                        { "SpeedMax", new BsonDocument { { "$max", "$Speed" } } },
                        { "RpmAverage", new BsonDocument { { "$avg", "$Rpm" } } },
                        { "RpmMax", new BsonDocument { { "$max", "$Rpm" } } },
                        { "FuelConsumption", new BsonDocument { { "$sum", "$FuelConsumption" } } },
                        { "AreaTotal", new BsonDocument { { "$sum", "$AreaTotal" } } },
                        { "TemperatureMin", new BsonDocument { { "$min", "$Temperature" } } },
                        { "TemperatureMax", new BsonDocument { { "$max", "$Temperature" } } },
                        { "WindVelocityMin", new BsonDocument { { "$min", "$WindVelocity" } } },
                        { "WindVelocityMax", new BsonDocument { { "$max", "$WindVelocity" } } },
                        { "HumidityMin", new BsonDocument { { "$min", "$Humidity" } } },
                        { "HumidityMax", new BsonDocument { { "$max", "$Humidity" } } },
                    }
                }
            };

            // The list is built from the aggregate output through JSON text, as in the other two
            // queries.
            var result = BsonSerializer.Deserialize<List<DeviceStatisticsByWeekStatus>>(
                MongoAggregate(matchPipe, unwinPipe, projectPipeline, groupPipeline).ToJson());
            return result;
        }

        /// <summary>
        /// Builds an index over DateTime and DeviceId, the two fields that every $match in this
        /// class filters on. The three boolean flags are passed as they stand to MongoCreateIndex.
        /// </summary>
        public void CreateIndexes()
        {
            MongoCreateIndex(false, true, false, x => x.DateTime, x => x.DeviceId);
        }
    }
}
