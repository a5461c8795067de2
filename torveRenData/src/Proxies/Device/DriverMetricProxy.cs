/*
 * Keeps one metric document per driver per calendar day in a MongoDB collection, and reads those
 * documents back either raw or rolled up. Save upserts a day's document, matched by driver id and
 * a window over that day, and RemoveAll deletes every document of a driver. GetAll and
 * GetAllMultiple filter with LINQ predicates through MongoSelect and sort by Date, and
 * GetAllDriverYearlySummary builds monthly per-device distances on top of GetAllMultiple. The
 * aggregate readers pass match, project and group stages to MongoAggregate and turn the result
 * into typed lists through a JSON round trip. Driver ids arrive as strings and go through
 * ObjectId.Parse, which throws on text that is not a valid ObjectId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Save and RemoveAll name fields through PropertyName lambdas, but the aggregation pipelines
    /// spell the same fields as string literals such as "$Distance". Renaming a DriverMetric
    /// property therefore means updating those strings as well, or the stages will read missing
    /// fields.
    /// </summary>
    public class DriverMetricProxy : MongoBase<DriverMetric, MongoSecondary>, IDriverMetric
    {
        /// <summary>
        /// The arguments are positional and many adjacent ones are ints, so a swapped pair still
        /// compiles and stores counts under the wrong field. A few names differ from their targets:
        /// totalTimeOnInSeconds goes to TotalTimeInSeconds, totalTimeEngineInSeconds to
        /// TotalTimeEngineOnInSeconds, and totalOnOutOfAllowedPeriodInSeconds to
        /// TotalOnOutOfAllowedPeriod. Calling Save twice for the same driver and day replaces the
        /// earlier values instead of adding to them.
        /// </summary>
        public void Save(string driverId, double maxSpeed, double averageSpeed, double distance, double distanceOutOfAllowedPeriod, double distanceTraveledOverMaximumSpeed, int totalOnPercentage, int totalOffPercentage, int totalTimeOnInSeconds, int totalTimeEngineInSeconds, int totalTimOnMovingInSeconds, int totalOnOutOfAllowedPeriodInSeconds, int totalTimeOverMaximumSpeed, int numberOfStopsOn
          , int numberOfSpeedExceed, int numberOfRpmMovingExceed, int numberOfRpmStoppedExceed, int numberOfSpeedRpmExceed, int numberOfSpeedExceed0Percent, int numberOfSpeedExceed10Percent, int numberOfSpeedExceed20Percent, int numberOfSpeedExceed50Percent, int numberOfSpeedRoadExceed, int numberOfSpeedRoadExceed10Percent, int numberOfSpeedRoadExceed20Percent, int numberOfSpeedRoadExceed50Percent, int numberOfMovingOutsideAllowedPeriod, int numberOfAccelerationExceed, int numberOfDecelerationExceed, int numberOfCurveExceed, int numberOfAccelerationExceedDangerous, int numberOfDecelerationExceedDangerous, int numberOfCurveExceedDangerous, int numberOfIdlingTimeExceed, int numberOfUninterruptedDrivingExceeded,
            List<DeviceDirection> directions, DateTime date, DateTime startTime, DateTime endTime)
        {
            // The filter takes the year, month and day of date and spans 00:00:00 to 23:59:59 of
            // that day. With UpdateFlags.Upsert, a matching document is overwritten field by
            // field, and when none matches a new one is inserted. DriverId is also set explicitly
            // in the update, so an inserted document always carries it.
            this.MongoUpdate(Query.And(new[]
            {
                Query.EQ(this.PropertyName<DriverMetric>(x => x.DriverId), ObjectId.Parse(driverId)),
                Query.GTE(this.PropertyName<DriverMetric>(x => x.Date), new DateTime(date.Year, date.Month, date.Day)),
                Query.LTE(this.PropertyName<DriverMetric>(x => x.Date), new DateTime(date.Year, date.Month, date.Day, 23, 59, 59))
            }), Update.Combine(
                    Update.Set(this.PropertyName<DriverMetric>(x => x.DriverId), ObjectId.Parse(driverId)),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.AverageSpeed), averageSpeed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.Distance), distance),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.DistanceOutOfAllowedPeriod), distanceOutOfAllowedPeriod),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.MaxSpeed), maxSpeed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.TotalOffPercentage), totalOffPercentage),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.TotalOnPercentage), totalOnPercentage),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.TotalTimeInSeconds), totalTimeOnInSeconds),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.TotalTimeEngineOnInSeconds), totalTimeEngineInSeconds),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.TotalTimOnMovingInSeconds), totalTimOnMovingInSeconds),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.TotalOnOutOfAllowedPeriod), totalOnOutOfAllowedPeriodInSeconds),

                    Update.Set(this.PropertyName<DriverMetric>(x => x.Date), date.ToUtc()),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.StartTime), startTime),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.EndTime), endTime),

                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfStopsOn), numberOfStopsOn),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedExceed), numberOfSpeedExceed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedExceed0Percent), numberOfSpeedExceed0Percent),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedExceed10Percent), numberOfSpeedExceed10Percent),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedExceed20Percent), numberOfSpeedExceed20Percent),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedExceed50Percent), numberOfSpeedExceed50Percent),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedRoadExceed), numberOfSpeedRoadExceed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedRoadExceed10Percent), numberOfSpeedRoadExceed10Percent),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedRoadExceed20Percent), numberOfSpeedRoadExceed20Percent),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedRoadExceed50Percent), numberOfSpeedRoadExceed50Percent),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfRpmMovingExceed), numberOfRpmMovingExceed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfRpmStoppedExceed), numberOfRpmStoppedExceed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfSpeedRpmExceed), numberOfSpeedRpmExceed),

                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfAccelerationExceed), numberOfAccelerationExceed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfDecelerationExceed), numberOfDecelerationExceed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfCurveExceed), numberOfCurveExceed),

                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfAccelerationExceedDangerous), numberOfAccelerationExceedDangerous),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfDecelerationExceedDangerous), numberOfDecelerationExceedDangerous),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfCurveExceedDangerous), numberOfCurveExceedDangerous),

                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfIdlingTimeExceed), numberOfIdlingTimeExceed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfMovingOutsideAllowedPeriod), numberOfMovingOutsideAllowedPeriod),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.NumberOfUninterruptedDrivingExceeded), numberOfUninterruptedDrivingExceeded),

                    Update.Set(this.PropertyName<DriverMetric>(x => x.DistanceTraveledOverMaximumSpeed), distanceTraveledOverMaximumSpeed),
                    Update.Set(this.PropertyName<DriverMetric>(x => x.TotalTimeOverMaximumSpeed), totalTimeOverMaximumSpeed),

                    Update.SetWrapped<List<DeviceDirection>>(this.PropertyName<DriverMetric>(x => x.Directions), directions)
                ), UpdateFlags.Upsert);
        }

        /// <summary>
        /// Deletes every metric document of the driver across all dates, with no date limit.
        /// </summary>
        public void RemoveAll(string driverId)
        {
            this.MongoDelete(Query.EQ(this.PropertyName<DriverMetric>(x => x.DriverId), ObjectId.Parse(driverId)));
        }

        /// <summary>
        /// Both interval bounds are inclusive, and the returned list is ordered by Date ascending.
        /// </summary>
        public List<DriverMetric> GetAll(string driverId, Interval interval)
        {
            return this.MongoSelect(x => x.DriverId == ObjectId.Parse(driverId) && x.Date >= interval.Start && x.Date <= interval.End).OrderBy(x => x.Date).ToList();
        }

        public List<DriverMetric> GetAllMultiple(List<string> driversId, Interval interval)
        {
            // The ids are parsed once, outside the predicate, so the Contains test compares
            // ObjectId values. An empty id list matches nothing and yields an empty result.
            var drivers = driversId.Select(ObjectId.Parse).ToList();
            return this.MongoSelect(x => drivers.Contains(x.DriverId) && x.Date >= interval.Start && x.Date <= interval.End).OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// Returns one entry per driver and device that covered any distance in the year, each with
        /// twelve monthly odometer values. A driver with no metrics in the year adds nothing to the
        /// result.
        /// </summary>
        public List<DriverDataSummary> GetAllDriverYearlySummary(List<string> driversId, int year)
        {
            var result = new List<DriverDataSummary>();


            // The fetch window runs from 1 January of year to one tick before 1 January of the
            // next year, so records on 31 December are included.
            var startDate = new DateTime(year, 1, 1).ToUtc();
            var dateNow = DateTimeUtil.Now.ToUtc();
            var numberOfMonthsInYear = 12;

            var allDevicesDriverMetrics = this.GetAllMultiple(driversId, new Interval(startDate, new DateTime(year + 1, 1, 1).AddTicks(-1).ToUtc()));
            // Moving startDate back one month lets the loop below use AddMonths(month) directly.
            // For month 1 the start is 1 January, and the end is the tick before 1 February.
            startDate = startDate.AddMonths(-1);

            foreach (var driverId in driversId)
            {
                // The match compares the string form of each stored ObjectId with the caller's id,
                // so an id is only found when it is given in the exact form ObjectId.ToString
                // produces.
                var driversMetrics = allDevicesDriverMetrics.Where(x => x.DriverId.ToString() == driverId).ToList();
                // Each distinct value gathered from DirectionsDeviceList across this driver's
                // metrics gets its own twelve-month summary.
                foreach (var deviceId in driversMetrics.SelectMany(x => x.DirectionsDeviceList).Distinct().ToList())
                {
                    // The capacity of 12 matches the one entry added per month below, including
                    // months with zero distance.
                    var monthSummary = new List<DeviceGpsDataYearlySummary.MonthSummary>(12);

                    for (int month = 1; month <= numberOfMonthsInYear; month++)
                    {
                        // Both month bounds are converted with ToLocal before they are compared
                        // with each record's Date.
                        var start = startDate.AddMonths(month).ToLocal();
                        // The end bound is the last instant of the month, so every record dated
                        // on its last day falls within this month.
                        var end = startDate.AddMonths(month + 1).AddTicks(-1).ToLocal();

                        // A day's Distance is split among devices in proportion to how many of its
                        // Directions entries name each device. For example, 120 of distance with
                        // four directions, one of them for this device, adds 120 × 1/4 = 30. Only
                        // records whose directions include the device pass the filter, so the
                        // divisor is at least 1.
                        var odometer = driversMetrics
                            .Where(x => x.Directions.Select(a => a.DeviceId).Contains(deviceId.ToString()) && x.Date >= start && x.Date <= end)
                            .Sum(x => x.Distance * ((double)x.Directions.Count(a => a.DeviceId == deviceId.ToString()) / x.Directions.Count));

                        monthSummary.Add(new DeviceGpsDataYearlySummary.MonthSummary
                        {
                            Month = month,
                            Odometer = odometer
                        });
                    }

                    // A device is added only if at least one month has a positive odometer, so
                    // devices with all-zero months are left out.
                    if (monthSummary.FirstOrDefault(x => x.Odometer > 0) != null)
                        result.Add(new DriverDataSummary
                        {
                            DeviceId = deviceId.ToString(),
                            DriverId = driverId,
                            SummaryMonthly = monthSummary
                        });
                }
            }


            return result;
        }

        /// <summary>
        /// Rolls up all matching days into one DriverMetric per driver. AverageSpeed is the plain
        /// mean of the daily averages, not weighted by distance or time, and MaxSpeed is the
        /// highest daily maximum. Distance, the exceed counters and both time totals are sums.
        /// Fields that are not grouped keep their default values after deserialization.
        /// </summary>
        public List<DriverMetric> GetAll(List<string> drivers, Interval interval)
        {
            var project = new BsonDocument { { "$project",
                new BsonDocument
                   {
                                { "DriverId", "$DriverId" },
                                { "ID_Device",  "$ID_Device"}, {"AverageSpeed",  "$AverageSpeed"},  { "MaxSpeed", "$MaxSpeed" } ,
                                { "Distance", "$Distance" }, { "NumberOfSpeedExceed",  "$NumberOfSpeedExceed"}  ,{ "NumberOfRpmMovingExceed", "$NumberOfRpmMovingExceed" }  ,
                                { "NumberOfRpmStoppedExceed",  "$NumberOfRpmStoppedExceed" }, {"NumberOfSpeedRpmExceed", "$NumberOfSpeedRpmExceed" } ,
                                { "TotalTimeInSeconds", "$TotalTimeInSeconds" }, { "TotalTimOnMovingInSeconds", "$TotalTimOnMovingInSeconds" },{ "Date", "$Date" }
                   }
            } };
            // DriverId must be in the given list, and Date must lie within the interval, with both
            // bounds inclusive. An empty drivers list gives an empty $in and therefore no results.
            var match = new BsonDocument { { "$match",
              new BsonDocument{ { "DriverId",  new BsonDocument{ { "$in", BsonValue.Create(drivers.Select(ObjectId.Parse)) } } }, {"Date",  new BsonDocument{ { "$gte", interval.Start }, { "$lte", interval.End } } }}
            } };

            // Grouping on DriverId puts the id in _id, so the $max over DriverId copies it back
            // into a DriverId field for the DriverMetric mapping.
            var group = new BsonDocument { { "$group", new BsonDocument{
                { "_id", "$DriverId" },
                { "DriverId", new BsonDocument{ { "$max", "$DriverId" } } },
                { "AverageSpeed", new BsonDocument { { "$avg", "$AverageSpeed" }}},
                { "MaxSpeed", new BsonDocument{ { "$max", "$MaxSpeed"} } },
                 { "Distance", new BsonDocument{ { "$sum", "$Distance" } } },
                { "NumberOfSpeedExceed", new BsonDocument{ { "$sum", "$NumberOfSpeedExceed" } }  },
                { "NumberOfRpmMovingExceed", new BsonDocument{ { "$sum", "$NumberOfRpmMovingExceed" } }  },
                { "NumberOfRpmStoppedExceed", new BsonDocument{ { "$sum", "$NumberOfRpmStoppedExceed" } }  },
                { "NumberOfSpeedRpmExceed", new BsonDocument{ { "$sum", "$NumberOfSpeedRpmExceed" } }  },
                { "TotalTimeInSeconds", new BsonDocument{{ "$sum", "$TotalTimeInSeconds" } } },
                { "TotalTimOnMovingInSeconds", new BsonDocument{{ "$sum", "$TotalTimOnMovingInSeconds" } } }
            }
            } };


            // The stages run in the order passed, so documents are filtered by the match stage
            // before projection and grouping.
            var result = this.MongoAggregate(match, project, group);

            // The aggregate output is serialized to JSON and deserialized as a list, so each
            // grouped field name must match a DriverMetric member.
            return BsonSerializer.Deserialize<List<DriverMetric>>(result.ToJson());
        }

        /// <summary>
        /// Produces per-day totals over all the given drivers together, so the grouping key is the
        /// calendar day and never the driver. Distance, speed-exceed count and both time totals are
        /// summed for each day.
        /// </summary>
        public IEnumerable<DriverMetricDashboardData> GetDashboard(List<string> drivers, Interval interval)
        {
            var match = new BsonDocument { { "$match",
              new BsonDocument{ { "DriverId",  new BsonDocument{ { "$in", BsonValue.Create(drivers.Select(ObjectId.Parse)) } } }, {"Date",  new BsonDocument{ { "$gte", interval.Start }, { "$lte", interval.End } } }}
            } };
            // The projected Date is shifted by the UTC offset of interval.Start, converted from
            // hours to milliseconds, so that the later $year, $month and $dayOfMonth operators
            // fall on the offset day. For an offset of -3, the stage subtracts -10,800,000 ms,
            // which moves each Date three hours later. A single offset is used for the whole
            // interval.
            var project = new BsonDocument { { "$project",
                new BsonDocument
                   {
                                {"Distance", "$Distance"}  ,{ "NumberOfSpeedExceed",  "$NumberOfSpeedExceed"}  ,{ "NumberOfRpmMovingExceed", "$NumberOfRpmMovingExceed" }  ,
                                { "NumberOfRpmStoppedExceed",  "$NumberOfRpmStoppedExceed" }, {"NumberOfSpeedRpmExceed", "$NumberOfSpeedRpmExceed" },
                                { "TotalTimeInSeconds", "$TotalTimeInSeconds" }, { "TotalTimOnMovingInSeconds", "$TotalTimOnMovingInSeconds" },
                                {"Date",  new BsonDocument{ { "$subtract", BsonValue.Create(new object[] { "$Date", DateTimeUtil.GetUtcOffSet(interval.Start) * 1000 * 60 * 60 })}} }
                   }
            } };

            // The _id is a compound of the year, month and day of the shifted Date, so each
            // distinct day in the range yields one output row.
            var group = new BsonDocument { { "$group", new BsonDocument{
                { "_id", new BsonDocument{{"Year", new BsonDocument {{ "$year",  "$Date" }}},{"Month", new BsonDocument {{ "$month",  "$Date" }}}, {"Day", new BsonDocument {{ "$dayOfMonth",  "$Date" }}}}},
                 { "distance", new BsonDocument{ { "$sum", "$Distance" } } },
                { "numberOfSpeedExceed", new BsonDocument{ { "$sum", "$NumberOfSpeedExceed" } }  },
                { "totalTimeInSeconds", new BsonDocument{{ "$sum", "$TotalTimeInSeconds" } } },
                { "totalTimOnMovingInSeconds", new BsonDocument{{ "$sum", "$TotalTimOnMovingInSeconds" } } }
            }
            } };


            var temp = this.MongoAggregate(match, project, group);
            // The day parts of each group key become a DateTime passed through ToUtc. The OrderBy
            // is deferred, so mapping and sorting happen when the caller enumerates the result.
            var result = BsonSerializer.Deserialize<List<DriverMetricDashboard>>(temp.ToJson()).Select(x => new DriverMetricDashboardData
            {
                Date = new DateTime(x.Key.Year, x.Key.Month, x.Key.Day).ToUtc(),
                Distance = x.Distance,
                NumberOfSpeedExceed = x.NumberOfSpeedExceed,
                TotalTimOnMovingInSeconds = x.TotalTimOnMovingInSeconds,
                TotalTimeInSeconds = x.TotalTimeInSeconds
            }).OrderBy(x => x.Date);

            return result;
        }

        /// <summary>
        /// Totals each driver's metrics over the interval for ranking. MaxSpeed is the highest
        /// daily value, and every counter and time total is a sum. Date is projected with the same
        /// offset shift as in GetDashboard, but the group stage does not read it.
        /// </summary>
        public IEnumerable<DriverRankData> GetRanking(List<string> drivers, Interval interval)
        {
            var project = new BsonDocument { { "$project",
                new BsonDocument
                   {
                        {"DriverId", "$DriverId" }
                        , { "MaxSpeed", "$MaxSpeed" }, { "Distance", "$Distance" } ,
                        { "NumberOfSpeedExceed", "$NumberOfSpeedExceed" },
                        { "NumberOfSpeedExceed0Percent", "$NumberOfSpeedExceed0Percent" },
                        { "NumberOfSpeedExceed10Percent", "$NumberOfSpeedExceed10Percent" },
                        { "NumberOfSpeedExceed20Percent", "$NumberOfSpeedExceed20Percent" },
                        { "NumberOfSpeedExceed50Percent", "$NumberOfSpeedExceed50Percent" },
                        { "NumberOfSpeedRoadExceed", "$NumberOfSpeedRoadExceed" },
                        { "NumberOfSpeedRoadExceed10Percent", "$NumberOfSpeedRoadExceed10Percent" },
                        { "NumberOfSpeedRoadExceed20Percent", "$NumberOfSpeedRoadExceed20Percent" },
                        { "NumberOfSpeedRoadExceed50Percent", "$NumberOfSpeedRoadExceed50Percent" },

                        { "NumberOfRpmMovingExceed","$NumberOfRpmMovingExceed" }  ,
                        { "NumberOfRpmStoppedExceed",  "$NumberOfRpmStoppedExceed" }
                        , {"NumberOfSpeedRpmExceed", "$NumberOfSpeedRpmExceed" } ,

                        { "NumberOfAccelerationExceed", "$NumberOfAccelerationExceed" }  ,
                        { "NumberOfDecelerationExceed", "$NumberOfDecelerationExceed" }  ,
                        { "NumberOfCurveExceed", "$NumberOfCurveExceed" }  ,

                        { "NumberOfAccelerationExceedDangerous", "$NumberOfAccelerationExceedDangerous" }  ,
                        { "NumberOfDecelerationExceedDangerous", "$NumberOfDecelerationExceedDangerous" }  ,
                        { "NumberOfCurveExceedDangerous", "$NumberOfCurveExceedDangerous" }  ,

                        { "NumberOfIdlingTimeExceed", "$NumberOfIdlingTimeExceed" },
                        { "NumberOfUninterruptedDrivingExceeded", "$NumberOfUninterruptedDrivingExceeded" },

                         { "TotalTimeInSeconds","$TotalTimeInSeconds" },
                         { "TotalTimOnMovingInSeconds", "$TotalTimOnMovingInSeconds" },
                         { "NumberOfMovingOutsideAllowedPeriod", "$NumberOfMovingOutsideAllowedPeriod" } ,


                        {"Date",  new BsonDocument{ { "$subtract", BsonValue.Create(new object[] { "$Date", DateTimeUtil.GetUtcOffSet(interval.Start) * 1000 * 60 * 60 })}} }
                   }
            } };
            var match = new BsonDocument { { "$match",
              new BsonDocument{ { "DriverId",  new BsonDocument{ { "$in", BsonValue.Create(drivers.Select(ObjectId.Parse)) } } }, {"Date",  new BsonDocument{ { "$gte", interval.Start }, { "$lte", interval.End } } }}
            } };

            // Grouped field names start with a lowercase letter, unlike the stored fields.
            // Deserializing them into DriverRankData therefore depends on how that type maps these
            // names.
            var group = new BsonDocument { { "$group", new BsonDocument{
                { "_id", "$DriverId" },
                 { "maxSpeed", new BsonDocument{ { "$max", "$MaxSpeed"} } },
                 { "distance", new BsonDocument{ { "$sum", "$Distance" } } },

                 { "numberOfSpeedExceed", new BsonDocument{ { "$sum", "$NumberOfSpeedExceed" } }  },
                 { "numberOfSpeedExceed0Percent", new BsonDocument{ { "$sum", "$NumberOfSpeedExceed0Percent" } }  },
                 { "numberOfSpeedExceed10Percent", new BsonDocument{ { "$sum", "$NumberOfSpeedExceed10Percent" } }  },
                 { "numberOfSpeedExceed20Percent", new BsonDocument{ { "$sum", "$NumberOfSpeedExceed20Percent" } }  },
                 { "numberOfSpeedExceed50Percent", new BsonDocument{ { "$sum", "$NumberOfSpeedExceed50Percent" } }  },
                 { "numberOfSpeedRoadExceed", new BsonDocument{ { "$sum", "$NumberOfSpeedRoadExceed" } }  },
                 { "numberOfSpeedRoadExceed10Percent", new BsonDocument{ { "$sum", "$NumberOfSpeedRoadExceed10Percent" } }  },
                 { "numberOfSpeedRoadExceed20Percent", new BsonDocument{ { "$sum", "$NumberOfSpeedRoadExceed20Percent" } }  },
                 { "numberOfSpeedRoadExceed50Percent", new BsonDocument{ { "$sum", "$NumberOfSpeedRoadExceed50Percent" } }  },


                 { "numberOfRpmMovingExceed", new BsonDocument{ { "$sum", "$NumberOfRpmMovingExceed" } }  },
                 { "numberOfRpmStoppedExceed", new BsonDocument{ { "$sum", "$NumberOfRpmStoppedExceed" } }  },
                 { "numberOfSpeedRpmExceed", new BsonDocument{ { "$sum", "$NumberOfSpeedRpmExceed" } }  },

                { "numberOfAccelerationExceed", new BsonDocument{ { "$sum", "$NumberOfAccelerationExceed" } }  },
                 { "numberOfDecelerationExceed", new BsonDocument{ { "$sum", "$NumberOfDecelerationExceed" } }  },
                 { "numberOfCurveExceed", new BsonDocument{ { "$sum", "$NumberOfCurveExceed" } }  },

                 { "numberOfAccelerationExceedDangerous", new BsonDocument{ { "$sum", "$NumberOfAccelerationExceedDangerous" } }  },
                 { "numberOfDecelerationExceedDangerous", new BsonDocument{ { "$sum", "$NumberOfDecelerationExceedDangerous" } }  },
                 { "numberOfCurveExceedDangerous", new BsonDocument{ { "$sum", "$NumberOfCurveExceedDangerous" } }  },

                 { "numberOfIdlingTimeExceed", new BsonDocument{ { "$sum", "$NumberOfIdlingTimeExceed" } }  },
                 { "numberOfUninterruptedDrivingExceeded", new BsonDocument{ { "$sum", "$NumberOfUninterruptedDrivingExceeded" } }  },

                 { "totalTimeInSeconds", new BsonDocument{{ "$sum", "$TotalTimeInSeconds" } } },
                { "totalTimOnMovingInSeconds", new BsonDocument{{ "$sum", "$TotalTimOnMovingInSeconds" } } },
                { "numberOfMovingOutsideAllowedPeriod", new BsonDocument{{ "$sum", "$NumberOfMovingOutsideAllowedPeriod" } } }
            }
            } };


            // As in the other pipelines, the match stage is passed first, so only the requested
            // drivers and dates reach the projection.
            var ranking = this.MongoAggregate(match, project, group);

            // Drivers with more total time come first. Ties are broken by more moving time, then
            // higher maximum speed, then more speed exceedances, all in descending order. For
            // example, two drivers with 3,600 s total each are ordered by whichever has more
            // moving seconds.
            return BsonSerializer.Deserialize<List<DriverRankData>>(ranking.ToJson()).OrderByDescending(x => x.TotalTimeInSeconds).ThenByDescending(x => x.TotalTimOnMovingInSeconds).ThenByDescending(x => x.MaxSpeed).ThenByDescending(x => x.NumberOfSpeedExceed);
        }

        internal void CreateIndexes()
        {
        }

        public DriverMetricProxy() : base(true, true, true, false)
        {
        }
    }
}
