/*
 * Stores and queries one MongoDB document per device per calendar day of driving statistics, built
 * from a DeviceReportStatisticsData by Save and read back in raw, grouped or summed form. Save
 * upserts by device id plus day window, Remove, RemoveAll and Replace delete or reassign whole
 * sets of documents, and every read filters by device id(s) and an inclusive Date interval. The
 * aggregate readers build their $match, $project, $unwind and $group stages as BsonDocuments, run
 * them through the inherited MongoAggregate, then turn the result into JSON and deserialize it
 * into a result type. Stage fields are named with nameof on DeviceMetric, so they only resolve
 * while those property names are also the stored element names. Device ids arrive as hex strings
 * and go through ObjectId.Parse, which throws FormatException on a malformed id before any query
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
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
    /// Data proxy for DeviceMetric documents, inheriting its collection access helpers
    /// (MongoSelect, MongoUpdate, MongoDelete, MongoAggregate, MongoMapReduce, index creation) from
    /// MongoBase, which is typed here with MongoSecondary. Each method builds a query, update or
    /// pipeline and passes it to one of those helpers, and the class keeps no state of its own
    /// apart from the flags set in the constructor.
    /// </summary>
    public class DeviceMetricProxy : MongoBase<DeviceMetric, MongoSecondary>, IDeviceMetric
    {
        /// <summary>
        /// Runs the base constructor first and then sets three inherited settings that the base
        /// class reads. Their effect lives entirely in MongoBase, so the proxy itself only supplies
        /// the values.
        /// </summary>
        public DeviceMetricProxy() : base()
        {
            // Turns on both temp collection flags of the base class and gives the 48-hour variant
            // its start time. The start value goes through the same ToUtc helper that Save uses
            // for Date, so both are converted the same way.
            this.doUseTempCollection = true;
            this.doUseTempCollection48Hr = true;
            this.tempCollectionStarTimeUtc48Hr = new DateTime(2017, 12, 14).ToUtc();
        }

        /// <summary>
        /// Writes the metrics of one device for the calendar day of date. It builds a filter for
        /// that device and day, builds one update that overwrites every stored field, and upserts.
        /// Calling it twice for the same day replaces the earlier values instead of adding a second
        /// document. Null summary objects fall back to 0, while data and data.Points must be
        /// non-null because they are dereferenced directly.
        /// </summary>
        public void Save(string deviceId, DeviceReportStatisticsData data, Period period, DateTime date, DateTime? startTime, DateTime? endTime)
        {
            // Matches the device's document for the day of date, from 00:00:00 through 23:59:59,
            // built from the year, month and day alone. For example, a date at 14:30 selects any
            // document whose Date falls inside that same day. The time of day passed in therefore
            // never decides which document is replaced.
            var query = Query.And(
                Query.EQ(PropertyName(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName(x => x.Date), new DateTime(date.Year, date.Month, date.Day)),
                Query.LTE(PropertyName(x => x.Date), new DateTime(date.Year, date.Month, date.Day, 23, 59, 59))
            );

            // Every field is written with $set, so existing values are overwritten and never
            // merged. ID_Device and Date are set explicitly because the Date range conditions in
            // the filter give a newly inserted document no Date value. Odometer and distance
            // values come from the idleness summary, and each falls back to 0 when
            // DeviceIdlenessSummary or its nested period object is null. NumberOfVisits is the
            // count of Points, so a null Points list throws here. The engine-on and moving
            // durations are cast from TotalSeconds to int, which truncates, so 90.7 seconds is
            // stored as 90. Directions, Stops, PeriodOfMovement and Points go through SetWrapped
            // so whole objects and lists are serialized as embedded BSON.
            var update = Update
                .Set(PropertyName(x => x.ID_Device), ObjectId.Parse(deviceId))
                .Set(PropertyName(x => x.AverageSpeed), data.AverageSpeed)
                .Set(PropertyName(x => x.AverageSpeedExceeded), data.AverageSpeedExceeded)
                .Set(PropertyName(x => x.StartOdometer), data.DeviceIdlenessSummary?.DeviceMetricIdlenessAllPeriods?.StartOdometer ?? 0)
                .Set(PropertyName(x => x.EndOdometer), data.DeviceIdlenessSummary?.DeviceMetricIdlenessAllPeriods?.EndOdometer ?? 0)
                .Set(PropertyName(x => x.Distance), data.DeviceIdlenessSummary?.DeviceMetricIdlenessAllPeriods?.TotalDistance ?? 0)
                .Set(PropertyName(x => x.DistanceOutOfAllowedPeriod), data.DeviceIdlenessSummary?.OutsideWorkingPeriod?.TotalDistance ?? 0)
                .Set(PropertyName(x => x.MaxSpeed), data.MaxSpeed)
                .Set(PropertyName(x => x.NumberOfStopsOn), data.NumberOfStops)
                .Set(PropertyName(x => x.NumberOfVisits), data.Points.Count)
                .Set(PropertyName(x => x.TotalOffPercentage), data.TotalOffPercentage)
                .Set(PropertyName(x => x.TotalOnPercentage), data.TotalOnPercentage)
                .Set(PropertyName(x => x.TotalTimeInSeconds), data.TotalTimeOnInSeconds)
                .Set(PropertyName(x => x.TotalIdlingTimeWithToleranceInSeconds), data.TotalIdlingTimeWithToleranceInSeconds)
                .Set(PropertyName(x => x.Date), date.ToUtc())
                .Set(PropertyName(x => x.StartTime), startTime)
                .Set(PropertyName(x => x.EndTime), endTime)
                .Set(PropertyName(x => x.NumberOfRpmMovingExceed), data.NumberOfRpmMovingExceed)
                .Set(PropertyName(x => x.NumberOfRpmStoppedExceed), data.NumberOfRpmStoppedExceed)
                .Set(PropertyName(x => x.NumberOfSpeedExceed), data.NumberOfSpeedExceed)
                .Set(PropertyName(x => x.NumberOfSpeedRpmExceed), data.NumberOfSpeedRpmExceed)
                .Set(PropertyName(x => x.NumberIdlingTimeAlerts), data.NumberIdlingTimeAlerts)
                .Set(PropertyName(x => x.TotalOnOutOfAllowedPeriod), data.TotalTimeOnOutOfAllowedTimeInSeconds)

                
                .Set(PropertyName(x => x.TotalTimeEngineOnInSeconds), (int)(data.DeviceIdlenessSummary?.DeviceMetricIdlenessAllPeriods?.TotalEngineOnDuration.TotalSeconds ?? 0))
                .Set(PropertyName(x => x.TotalTimOnMovingInSeconds), (int)(data.DeviceIdlenessSummary?.DeviceMetricIdlenessAllPeriods?.TotalMovingDuration.TotalSeconds ?? 0))

                .Set(PropertyName(x => x.DistanceTraveledOverMaximumSpeed), data.DistanceTraveledOverMaximumSpeed)
                .Set(PropertyName(x => x.TotalTimeOverMaximumSpeed), data.TotalTimeTraveledOverMaximumSpeed)
                .Set(PropertyName(x => x.TotalFuelConsumption), data.TotalFuelConsumption)
                .Set(PropertyName(x => x.DistanceTraveledOnSlowRunning), data.DistanceTraveledOnSlowRunning)
                .Set(PropertyName(x => x.TotalTimeOnSlowRunningInSeconds), data.TotalTimeOnSlowRunningInSeconds)
                .Set(PropertyName(x => x.TotalIdlingTimeOnlyOverToleranceInSeconds), data.TotalIdlingOnlyOverTolerance)
                .SetWrapped(PropertyName(x => x.Directions), data.Directions)
                .SetWrapped(PropertyName(x => x.Stops), data.Stops)
                .SetWrapped(PropertyName(x => x.PeriodOfMovement), period)
                .SetWrapped(PropertyName(x => x.Points), data.Points)
                ;

            // Upsert updates the matching document, or inserts a new one when none matches.
            // Without this flag, the first Save for a new day would change nothing.
            MongoUpdate(query, update, UpdateFlags.Upsert);
        }

        /// <summary>
        /// Deletes every metric document of the device, whatever its date.
        /// </summary>
        public void RemoveAll(string deviceId)
        {
            // Equality on the parsed ObjectId, so a document is only matched when its ID_Device is
            // stored as an ObjectId and not as a string.
            var query = Query.EQ(PropertyName(x => x.ID_Device), ObjectId.Parse(deviceId));
            MongoDelete(query);
        }

        /// <summary>
        /// Deletes the device's documents whose Date lies inside the interval. Both ends are
        /// inclusive, so a document dated exactly interval.End is removed too.
        /// </summary>
        public void Remove(string deviceId, Interval interval)
        {
            // GTE and LTE make the range closed on both sides. The same inclusive bounds are used
            // by every reader in this class.
            var query = Query.And(
                    Query.EQ(PropertyName(x => x.ID_Device), ObjectId.Parse(deviceId)),
                    Query.GTE(PropertyName(x => x.Date), interval.Start),
                    Query.LTE(PropertyName(x => x.Date), interval.End)
                );

            MongoDelete(query);
        }

        /// <summary>
        /// Moves all metric history from one device id to another by rewriting ID_Device in place.
        /// No other field changes, so each document keeps its date and statistics. Both ids are
        /// parsed up front, and a malformed one throws before anything is written.
        /// </summary>
        public void Replace(string oldDeviceId, string newDeviceId)
        {
            // Query.And around a single EQ condition matches the same documents as that condition
            // alone.
            var query = Query.And(
                Query.EQ(PropertyName(x => x.ID_Device), ObjectId.Parse(oldDeviceId))
            );

            // Only ID_Device is set. Documents that already belong to newDeviceId are not touched
            // or merged.
            var update = Update
                .Set(PropertyName(x => x.ID_Device), ObjectId.Parse(newDeviceId))
                ;

            // Multi makes the update apply to every matching document. Without it, only the first
            // document of the old device would move.
            MongoUpdate(query, update, UpdateFlags.Multi);
        }

        /// <summary>
        /// Returns the device's daily documents within the inclusive interval, sorted by Date
        /// ascending. If nothing matches, the result is an empty list and not null.
        /// </summary>
        public List<DeviceMetric> GetAll(string deviceId, Interval interval)
        {
            // The device id and interval bounds are checked in one predicate handed to
            // MongoSelect. The ordering is applied to what MongoSelect returns before the list is
            // made.
            return MongoSelect(x => x.ID_Device == ObjectId.Parse(deviceId) && x.Date >= interval.Start && x.Date <= interval.End)
                .OrderBy(x => x.Date)
                .ToList();
        }

        /// <summary>
        /// Returns the raw daily documents of several devices in the inclusive interval, with no
        /// sorting, so the order is whatever MongoSelect yields. An empty id list gives an empty
        /// $in, which matches nothing.
        /// </summary>
        public List<DeviceMetric> GetAll(List<string> devicesId, Interval interval)
        {
            // Each id string is parsed and wrapped as a BsonValue for Query.In. One malformed id
            // throws FormatException for the whole call.
            IMongoQuery query = Query.And(
                Query.In(PropertyName(x => x.ID_Device), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Query.GTE(PropertyName(x => x.Date), interval.Start),
                Query.LTE(PropertyName(x => x.Date), interval.End)
            );

            // Materializes the matching documents into a list with no grouping or paging, so a
            // long interval over many devices loads every full document, including its Points,
            // Stops and Directions arrays.
            return MongoSelect(query).ToList();
        }

        /// <summary>
        /// Collapses each device's daily documents in the interval into one DeviceMetric per
        /// device. The pipeline runs match, project, group. Counters, times and distances are
        /// summed, speeds are averaged or maximized, and the odometer range spans the earliest
        /// start to the latest end. Fields that are not grouped, such as Stops, Points and
        /// Directions, are missing from the result and keep whatever value deserialization gives a
        /// missing field.
        /// </summary>
        public List<DeviceMetric> GetAllGrouped(List<string> devices, Interval interval)
        {
            // Defined first but run second, after the match. It keeps only the listed scalar
            // fields plus _id, so the large embedded arrays are dropped before documents reach the
            // group stage. A field must be projected here before $group can use it.
            BsonDocument projectAggregateOperation = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                        {
                            { nameof(DeviceMetric.ID_Device), $"${nameof(DeviceMetric.ID_Device)}" },
                            { nameof(DeviceMetric.AverageSpeed), $"${nameof(DeviceMetric.AverageSpeed)}" },
                            { nameof(DeviceMetric.AverageSpeedExceeded), $"${nameof(DeviceMetric.AverageSpeedExceeded)}" },
                            { nameof(DeviceMetric.MaxSpeed), $"${nameof(DeviceMetric.MaxSpeed)}" },
                            { nameof(DeviceMetric.Distance), $"${nameof(DeviceMetric.Distance)}" },
                            { nameof(DeviceMetric.StartOdometer), $"${nameof(DeviceMetric.StartOdometer)}" },
                            { nameof(DeviceMetric.EndOdometer), $"${nameof(DeviceMetric.EndOdometer)}" },
                            { nameof(DeviceMetric.DistanceOutOfAllowedPeriod), $"${nameof(DeviceMetric.DistanceOutOfAllowedPeriod)}" },
                            { nameof(DeviceMetric.DistanceTraveledOverMaximumSpeed), $"${nameof(DeviceMetric.DistanceTraveledOverMaximumSpeed)}" },
                            { nameof(DeviceMetric.NumberOfVisits), $"${nameof(DeviceMetric.NumberOfVisits)}" },
                            { nameof(DeviceMetric.NumberOfSpeedExceed), $"${nameof(DeviceMetric.NumberOfSpeedExceed)}" },
                            { nameof(DeviceMetric.NumberOfRpmMovingExceed), $"${nameof(DeviceMetric.NumberOfRpmMovingExceed)}" },
                            { nameof(DeviceMetric.NumberOfRpmStoppedExceed), $"${nameof(DeviceMetric.NumberOfRpmStoppedExceed)}" },
                            { nameof(DeviceMetric.NumberOfSpeedRpmExceed), $"${nameof(DeviceMetric.NumberOfSpeedRpmExceed)}" },
                            { nameof(DeviceMetric.TotalTimeInSeconds), $"${nameof(DeviceMetric.TotalTimeInSeconds)}" },
                            { nameof(DeviceMetric.TotalTimOnMovingInSeconds), $"${nameof(DeviceMetric.TotalTimOnMovingInSeconds)}" },
                            { nameof(DeviceMetric.TotalIdlingTimeWithToleranceInSeconds), $"${nameof(DeviceMetric.TotalIdlingTimeWithToleranceInSeconds)}" },
                            { nameof(DeviceMetric.TotalTimeEngineOnInSeconds), $"${nameof(DeviceMetric.TotalTimeEngineOnInSeconds)}" },
                            { nameof(DeviceMetric.TotalTimeOverMaximumSpeed), $"${nameof(DeviceMetric.TotalTimeOverMaximumSpeed)}" },
                            { nameof(DeviceMetric.NumberIdlingTimeAlerts), $"${nameof(DeviceMetric.NumberIdlingTimeAlerts)}" },

                            { nameof(DeviceMetric.PeriodOfMovement), $"${nameof(DeviceMetric.PeriodOfMovement)}" },

                            { nameof(DeviceMetric.Date), $"${nameof(DeviceMetric.Date)}" },
                        }
                }
            };

            // Keeps documents of the requested devices inside the inclusive Date range, and only
            // those whose TotalTimeInSeconds is strictly greater than 60. A day with exactly 60
            // seconds is dropped and 61 is kept, so near-empty days do not lower the averages
            // below. A device with no qualifying day produces no output row at all.
            BsonDocument matchAggregateOperation = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                        {
                            {
                                nameof(DeviceMetric.ID_Device), new BsonDocument
                                    {
                                        { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) }
                                    }
                            },
                            {
                                nameof(DeviceMetric.Date), new BsonDocument
                                    {
                                        { "$gte", BsonValue.Create(interval.Start) },
                                        { "$lte", BsonValue.Create(interval.End) }
                                    }
                            },
                            {
                                nameof(DeviceMetric.TotalTimeInSeconds), new BsonDocument
                                    {
                                        { "$gt", BsonValue.Create(60) },
                                    }
                            }
                        }
                }
            };

            // Makes one output document per device, keyed by ID_Device in _id. $max on ID_Device
            // inside a group that is already keyed by that id just copies the id back into the
            // ID_Device field. Date and PeriodOfMovement take the group minimum, so the result
            // carries the earliest day. StartOdometer takes the minimum and EndOdometer the
            // maximum. AverageSpeed and AverageSpeedExceeded are unweighted means of the daily
            // values, so days at 40 and 60 give 50 whatever distance each day covered. MaxSpeed
            // takes the maximum and every other field is summed.
            BsonDocument groupByDeviceId = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                        {
                            { "_id", $"${nameof(DeviceMetric.ID_Device)}" },
                            {
                                nameof(DeviceMetric.ID_Device), new BsonDocument
                                    {
                                        { "$max", $"${nameof(DeviceMetric.ID_Device)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.Date), new BsonDocument
                                    {
                                        { "$min", $"${nameof(DeviceMetric.Date)}" }
                                    }
                            },


                            {
                                nameof(DeviceMetric.PeriodOfMovement), new BsonDocument
                                    {
                                        { "$min", $"${nameof(DeviceMetric.PeriodOfMovement)}" }
                                    }
                            },


                            {
                                nameof(DeviceMetric.StartOdometer), new BsonDocument
                                    {
                                        { "$min", $"${nameof(DeviceMetric.StartOdometer)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.EndOdometer), new BsonDocument
                                    {
                                        { "$max", $"${nameof(DeviceMetric.EndOdometer)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.AverageSpeed), new BsonDocument
                                    {
                                        { "$avg", $"${nameof(DeviceMetric.AverageSpeed)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.AverageSpeedExceeded), new BsonDocument
                                    {
                                        { "$avg", $"${nameof(DeviceMetric.AverageSpeedExceeded)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.MaxSpeed), new BsonDocument
                                    {
                                        { "$max", $"${nameof(DeviceMetric.MaxSpeed)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.Distance), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.Distance)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.DistanceOutOfAllowedPeriod), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.DistanceOutOfAllowedPeriod)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.DistanceTraveledOverMaximumSpeed), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.DistanceTraveledOverMaximumSpeed)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.NumberOfVisits), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfVisits)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.NumberOfSpeedExceed), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfSpeedExceed)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.NumberOfRpmMovingExceed), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfRpmMovingExceed)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.NumberOfRpmStoppedExceed), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfRpmStoppedExceed)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.NumberOfSpeedRpmExceed), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfSpeedRpmExceed)}" }
                                    }
                            },

                            {
                                nameof(DeviceMetric.NumberIdlingTimeAlerts), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberIdlingTimeAlerts)}" }
                                    }
                            },

                            {
                                nameof(DeviceMetric.TotalTimeInSeconds), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimeInSeconds)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.TotalTimOnMovingInSeconds), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimOnMovingInSeconds)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.TotalTimeEngineOnInSeconds), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimeEngineOnInSeconds)}" }
                                    }
                            },
                            {
                                nameof(DeviceMetric.TotalIdlingTimeWithToleranceInSeconds), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalIdlingTimeWithToleranceInSeconds)}" }
                                    }
                            },

                            {
                                nameof(DeviceMetric.TotalTimeOverMaximumSpeed), new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimeOverMaximumSpeed)}" }
                                    }
                            }
                        }
                }
            };

            // The stages are passed as match, project, group. The aggregate result is turned into
            // JSON text and deserialized as a list of DeviceMetric, so each output field name must
            // match a DeviceMetric member.
            List<DeviceMetric> lst = BsonSerializer.Deserialize<List<DeviceMetric>>(MongoAggregate(matchAggregateOperation, projectAggregateOperation, groupByDeviceId).ToJson());

            // One entry per device with at least one qualifying day. The list is empty when no day
            // passes the match.
            return lst;
        }

        /// <summary>
        /// Returns the mean AverageSpeedExceeded over the device's days in the interval. Only days
        /// with a value above 0 count, so values 10, 0 and 20 average to 15, not 10. The filtering
        /// and averaging run in memory after MongoSelect returns the documents.
        /// </summary>
        public double GetAverageSpeedExceeded(string deviceId, Interval interval)
        {
            // The selector yields a nullable value, so Average returns null when no day qualifies,
            // and GetValueOrDefault turns that into 0. The OrderBy does not change the average.
            return MongoSelect(x => x.ID_Device == ObjectId.Parse(deviceId) && x.Date >= interval.Start && x.Date <= interval.End && x.AverageSpeedExceeded > 0)
                .OrderBy(x => x.Date)
                .ToList()
                .Average(x => x.AverageSpeedExceeded)
                .GetValueOrDefault();
        }

        /// <summary>
        /// Gathers every stop of the requested devices in the interval into one array per device.
        /// The pipeline runs match, unwind, group. Days without stops add nothing, and a device
        /// whose documents hold no stops has no output row.
        /// </summary>
        public List<DeviceMetricStop> GetAllStops(List<string> devices, Interval interval)
        {
            // Emits one document per element of the Stops array, each carrying that single stop in
            // Stops. A document whose Stops is missing, null or empty emits nothing. The field
            // path is written as a literal here and does not use nameof.
            BsonDocument unwindAggregateOperation = new BsonDocument
            {
                {
                    "$unwind", "$Stops"
                }
            };

            // Same device and inclusive Date filter as the other aggregations. It is passed before
            // the unwind so only matching documents are expanded.
            BsonDocument matchAggregateOperation = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                        {
                            {
                                nameof(DeviceMetric.ID_Device), new BsonDocument
                                    {
                                        { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) }
                                    }
                            },
                            {
                                nameof(DeviceMetric.Date), new BsonDocument
                                    {
                                        { "$gte", BsonValue.Create(interval.Start) },
                                        { "$lte", BsonValue.Create(interval.End) }
                                    }
                            }
                        }
                }
            };

            // Groups the unwound stops by device id and pushes each one into the stops array. No
            // sort stage runs, so the stops are in the order the documents reach the group.
            BsonDocument groupByDeviceId = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                        {
                            { "_id", $"${nameof(DeviceMetric.ID_Device)}" },
                            {
                                "stops", new BsonDocument
                                    {
                                        { "$push", "$Stops" }
                                    }
                            },
                        }
                }
            };

            // The stages are passed as match, unwind, group. Each grouped document, holding _id
            // and stops, is deserialized into a DeviceMetricStop.
            List<DeviceMetricStop> lst = BsonSerializer.Deserialize<List<DeviceMetricStop>>(MongoAggregate(matchAggregateOperation, unwindAggregateOperation, groupByDeviceId).ToJson());

            return lst;
        }

        /// <summary>
        /// Builds one dashboard row per calendar day of Date, summing the counters, distances and
        /// times of all requested devices together, so devices are not kept apart. Two devices
        /// driving 10 and 15 on the same day give one row with Distance 25. Rows come back sorted
        /// by date ascending.
        /// </summary>
        public IEnumerable<DeviceMetricDashboardData> GetDashboard(List<string> devices, Interval interval)
        {
            // Puts the device $in and the inclusive Date range inside an explicit $and array. This
            // matches the same documents as listing both fields in one match document.
            BsonDocument matchAggregateOperation = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                        {
                            {
                                "$and", new BsonArray
                                    {
                                        new BsonDocument(nameof(DeviceMetric.ID_Device), new BsonDocument()
                                        {
                                            { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) }
                                        }),

                                        new BsonDocument(nameof(DeviceMetric.Date), new BsonDocument
                                        {
                                            { "$gte", BsonValue.Create(interval.Start) },
                                            { "$lte", BsonValue.Create(interval.End) }
                                        })
                                    }
                            }
                        }
                }
            };

            // The group key is a subdocument of year, month and day taken from Date by $year,
            // $month and $dayOfMonth, which the server evaluates in UTC. Documents of any device
            // on the same day share a group. Each named accumulator sums one stored field, and the
            // lower-case names must match the members of DeviceMetricDashboard.
            BsonDocument groupByAggregateOperation = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                        {
                            {
                                "_id", new BsonDocument
                                    {
                                        {
                                            "Year", new BsonDocument
                                                {
                                                    {"$year", $"${nameof(DeviceMetric.Date)}"}
                                                }
                                        },
                                        {
                                            "Month", new BsonDocument
                                                {
                                                    {"$month", $"${nameof(DeviceMetric.Date)}"}
                                                }
                                        },
                                        {
                                            "Day", new BsonDocument
                                                {
                                                    {"$dayOfMonth", $"${nameof(DeviceMetric.Date)}"}
                                                }
                                        }
                                    }
                            },
                            {
                                "distance", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.Distance)}" }
                                    }
                            },
                            {
                                "distanceOutOfAllowedPeriod", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.DistanceOutOfAllowedPeriod)}" }
                                    }
                            },
                            {
                                "numberOfSpeedExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfSpeedExceed)}" }
                                    }
                            },
                            {
                                "numberOfRpmMovingExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfRpmMovingExceed)}" }
                                    }
                            },
                            {
                                "numberOfRpmStoppedExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfRpmStoppedExceed)}" }
                                    }
                            },
                            {
                                "numberOfSpeedRpmExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfSpeedRpmExceed)}" }
                                    }
                            },

                            {
                                "totalTimeInSeconds", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimeInSeconds)}" }
                                    }
                            },
                            {
                                "totalTimOnMovingInSeconds", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimOnMovingInSeconds)}" }
                                    }
                            },
                            {
                                "totalTimeEngineOnInSeconds", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimeEngineOnInSeconds)}" }
                                    }
                            },
                            {
                                "numberIdlingTimeAlerts", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberIdlingTimeAlerts)}" }
                                    }
                            },
                        }
                }
            };

            // Deserializes the grouped results, rebuilds Date from the key's year, month and day,
            // and passes it through ToUtc. Deserialization runs right away, while the Select and
            // OrderBy are deferred until the caller enumerates the result. DeviceId is not filled,
            // since the rows are not per device.
            return BsonSerializer.Deserialize<List<DeviceMetricDashboard>>(MongoAggregate(matchAggregateOperation, groupByAggregateOperation).ToJson()).Select(x => new DeviceMetricDashboardData
            {
                Date = new DateTime(x.Key.Year, x.Key.Month, x.Key.Day).ToUtc(),
                Distance = x.Distance,
                DistanceOutOfAllowedPeriod = x.DistanceOutOfAllowedPeriod,
                NumberOfSpeedExceed = x.NumberOfSpeedExceed,
                TotalTimOnMovingInSeconds = x.TotalTimOnMovingInSeconds,
                TotalTimeInSeconds = x.TotalTimeInSeconds,
                NumberOfRpmMovingExceed = x.NumberOfRpmMovingExceed,
                NumberOfRpmStoppedExceed = x.NumberOfRpmStoppedExceed,
                NumberOfSpeedRpmExceed = x.NumberOfSpeedRpmExceed,
                NumberIdlingTimeAlerts = x.NumberIdlingTimeAlerts
            }).OrderBy(x => x.Date);
        }

        /// <summary>
        /// Like GetDashboard but keyed by device instead of by day. Each row holds one device's
        /// sums over every day in the inclusive interval. The stages are passed as match, project,
        /// group, and rows are produced only for devices that have at least one document in range.
        /// </summary>
        public IEnumerable<DeviceMetricDashboardData> GetDashboardNew(List<string> devices, Interval interval)
        {
            // Keeps only the id, date and summed fields, so the embedded arrays are dropped before
            // grouping. Anything $group sums later must appear in this projection.
            BsonDocument projectAggregateOperation = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                    {
                        { nameof(DeviceMetric.ID_Device), $"${nameof(DeviceMetric.ID_Device)}" },
                        { nameof(DeviceMetric.Date), $"${nameof(DeviceMetric.Date)}" },
                        { nameof(DeviceMetric.Distance), $"${nameof(DeviceMetric.Distance)}" },
                        { nameof(DeviceMetric.DistanceOutOfAllowedPeriod), $"${nameof(DeviceMetric.DistanceOutOfAllowedPeriod)}" },
                        { nameof(DeviceMetric.NumberOfSpeedExceed), $"${nameof(DeviceMetric.NumberOfSpeedExceed)}" },
                        { nameof(DeviceMetric.NumberOfRpmMovingExceed), $"${nameof(DeviceMetric.NumberOfRpmMovingExceed)}" },
                        { nameof(DeviceMetric.NumberOfRpmStoppedExceed), $"${nameof(DeviceMetric.NumberOfRpmStoppedExceed)}" },
                        { nameof(DeviceMetric.NumberOfSpeedRpmExceed), $"${nameof(DeviceMetric.NumberOfSpeedRpmExceed)}" },
                        { nameof(DeviceMetric.NumberIdlingTimeAlerts), $"${nameof(DeviceMetric.NumberIdlingTimeAlerts)}" },
                        { nameof(DeviceMetric.TotalTimeInSeconds), $"${nameof(DeviceMetric.TotalTimeInSeconds)}" },
                        { nameof(DeviceMetric.TotalTimOnMovingInSeconds), $"${nameof(DeviceMetric.TotalTimOnMovingInSeconds)}" },
                        { nameof(DeviceMetric.TotalTimeEngineOnInSeconds), $"${nameof(DeviceMetric.TotalTimeEngineOnInSeconds)}" },
                    }
                }
            };

            // Selects the requested devices within the inclusive Date range, using the same form
            // as GetAllGrouped but without the more-than-60-seconds rule, so short days are
            // counted here.
            BsonDocument matchAggregateOperation = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                        {
                            {
                                nameof(DeviceMetric.ID_Device), new BsonDocument
                                    {
                                        { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) }
                                    }
                            },
                            {
                                nameof(DeviceMetric.Date), new BsonDocument
                                    {
                                        { "$gte", BsonValue.Create(interval.Start) },
                                        { "$lte", BsonValue.Create(interval.End) }
                                    }
                            }
                        }
                }
            };

            // Groups by ID_Device, so _id holds the device id. Every remaining field is a plain
            // $sum over that device's daily documents, and the lower-case output names must match
            // the members of DeviceMetricDashboardNew.
            BsonDocument groupByAggregateOperation = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                        {
                            {
                                "_id", $"${nameof(DeviceMetric.ID_Device)}"
                            },
                            {
                                "distance", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.Distance)}" }
                                    }
                            },
                            {
                                "distanceOutOfAllowedPeriod", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.DistanceOutOfAllowedPeriod)}" }
                                    }
                            },
                            {
                                "numberOfSpeedExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfSpeedExceed)}" }
                                    }
                            },
                            {
                                "numberOfRpmMovingExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfRpmMovingExceed)}" }
                                    }
                            },
                            {
                                "numberOfRpmStoppedExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfRpmStoppedExceed)}" }
                                    }
                            },
                            {
                                "numberOfSpeedRpmExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfSpeedRpmExceed)}" }
                                    }
                            },

                            {
                                "totalTimeInSeconds", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimeInSeconds)}" }
                                    }
                            },
                            {
                                "totalTimOnMovingInSeconds", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimOnMovingInSeconds)}" }
                                    }
                            },
                            {
                                "totalTimeEngineOnInSeconds", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimeEngineOnInSeconds)}" }
                                    }
                            },
                            {
                                "numberIdlingTimeAlerts", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberIdlingTimeAlerts)}" }
                                    }
                            },
                        }
                }
            };

            // Copies each device's sums into DeviceMetricDashboardData, taking DeviceId from the
            // deserialized result. The Select and OrderBy run lazily when the caller enumerates
            // the result.
            return BsonSerializer.Deserialize<List<DeviceMetricDashboardNew>>(MongoAggregate(matchAggregateOperation, projectAggregateOperation, groupByAggregateOperation).ToJson()).Select(x => new DeviceMetricDashboardData
            {
                DeviceId = x.DeviceId,
                Distance = x.Distance,
                DistanceOutOfAllowedPeriod = x.DistanceOutOfAllowedPeriod,
                NumberOfSpeedExceed = x.NumberOfSpeedExceed,
                TotalTimOnMovingInSeconds = x.TotalTimOnMovingInSeconds,
                TotalTimeInSeconds = x.TotalTimeInSeconds,
                NumberOfRpmMovingExceed = x.NumberOfRpmMovingExceed,
                NumberOfRpmStoppedExceed = x.NumberOfRpmStoppedExceed,
                NumberOfSpeedRpmExceed = x.NumberOfSpeedRpmExceed,
                NumberIdlingTimeAlerts = x.NumberIdlingTimeAlerts
            }).OrderBy(x => x.Date);
        }

        /// <summary>
        /// Returns the daily documents of the requested devices as dashboard rows, one row per
        /// stored day with no grouping, sorted by date ascending. The stages are passed as match,
        /// project, and the projection renames fields to the lower-case names that
        /// DeviceMetricTravelledMiles reads.
        /// </summary>
        public IEnumerable<DeviceMetricDashboardData> GetDevicesTravelledMiles(List<string> devices, Interval interval)
        {
            // Copies each stored field under a lower-case name such as id_device, distance and
            // date. Unlike the other projections, this one renames as well as trims.
            BsonDocument projectAggregateOperation = new BsonDocument
            {
                {
                    "$project", new BsonDocument
                        {
                            { "id_device", $"${nameof(DeviceMetric.ID_Device)}" },
                            { "distance", $"${nameof(DeviceMetric.Distance)}" },
                            { "distanceOutOfAllowedPeriod", $"${nameof(DeviceMetric.DistanceOutOfAllowedPeriod)}" },
                            { "numberOfSpeedExceed", $"${nameof(DeviceMetric.NumberOfSpeedExceed)}" },
                            { "numberOfRpmMovingExceed", $"${nameof(DeviceMetric.NumberOfRpmMovingExceed)}" },
                            { "numberOfRpmStoppedExceed", $"${nameof(DeviceMetric.NumberOfRpmStoppedExceed)}" },
                            { "numberOfSpeedRpmExceed", $"${nameof(DeviceMetric.NumberOfSpeedRpmExceed)}" },
                            { "numberIdlingTimeAlerts", $"${nameof(DeviceMetric.NumberIdlingTimeAlerts)}" },
                            { "totalTimeInSeconds", $"${nameof(DeviceMetric.TotalTimeInSeconds)}" },
                            { "totalTimOnMovingInSeconds", $"${nameof(DeviceMetric.TotalTimOnMovingInSeconds)}" },
                            { "totalTimeEngineOnInSeconds", $"${nameof(DeviceMetric.TotalTimeEngineOnInSeconds)}" },
                            { "date", $"${nameof(DeviceMetric.Date)}" }
                        }
                }
            };

            // Same explicit $and filter as GetDashboard: requested devices and an inclusive Date
            // range.
            BsonDocument matchAggregateOperation = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                        {
                            {
                                "$and", new BsonArray
                                    {
                                        new BsonDocument(nameof(DeviceMetric.ID_Device), new BsonDocument()
                                        {
                                            { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) }
                                        }),

                                        new BsonDocument(nameof(DeviceMetric.Date), new BsonDocument
                                        {
                                            { "$gte", BsonValue.Create(interval.Start) },
                                            { "$lte", BsonValue.Create(interval.End) }
                                        })
                                    }
                            }
                        }
                }
            };

            // Maps each projected day into DeviceMetricDashboardData, filling both DeviceId and
            // Date. The date goes through ToUtc before the in-memory ascending sort.
            return BsonSerializer.Deserialize<List<DeviceMetricTravelledMiles>>(MongoAggregate(matchAggregateOperation, projectAggregateOperation).ToJson()).Select(x => new DeviceMetricDashboardData
            {
                DeviceId = x.ID_Device,
                Date = x.Date.ToUtc(),
                Distance = x.Distance,
                DistanceOutOfAllowedPeriod = x.DistanceOutOfAllowedPeriod,
                NumberOfSpeedExceed = x.NumberOfSpeedExceed,
                TotalTimOnMovingInSeconds = x.TotalTimOnMovingInSeconds,
                TotalTimeInSeconds = x.TotalTimeInSeconds,
                NumberOfRpmMovingExceed = x.NumberOfRpmMovingExceed,
                NumberOfRpmStoppedExceed = x.NumberOfRpmStoppedExceed,
                NumberOfSpeedRpmExceed = x.NumberOfSpeedRpmExceed,
                NumberIdlingTimeAlerts = x.NumberIdlingTimeAlerts
            }).OrderBy(x => x.Date);
        }

        /// <summary>
        /// Per-device totals over the inclusive interval, deserialized directly into
        /// DeviceMetricUnit without any remapping. The stages are passed as match, project, group,
        /// so the output field names of the group stage must match DeviceMetricUnit.
        /// </summary>
        public IEnumerable<DeviceMetricUnit> GetUsage(List<string> devices, Interval interval)
        {
            // Keeps the device id and the summed fields, and drops Date along with every array
            // before the group stage.
            BsonDocument projectAggregateOperation = new BsonDocument()
            {
                {
                    "$project", new BsonDocument
                        {
                            { nameof(DeviceMetric.ID_Device), $"${nameof(DeviceMetric.ID_Device)}" },
                            { nameof(DeviceMetric.Distance), $"${nameof(DeviceMetric.Distance)}" },
                            { nameof(DeviceMetric.DistanceOutOfAllowedPeriod), $"${nameof(DeviceMetric.DistanceOutOfAllowedPeriod)}" },
                            { nameof(DeviceMetric.NumberOfSpeedExceed), $"${nameof(DeviceMetric.NumberOfSpeedExceed)}" },
                            { nameof(DeviceMetric.NumberOfRpmMovingExceed), $"${nameof(DeviceMetric.NumberOfRpmMovingExceed)}" },
                            { nameof(DeviceMetric.NumberOfRpmStoppedExceed), $"${nameof(DeviceMetric.NumberOfRpmStoppedExceed)}" },
                            { nameof(DeviceMetric.NumberOfSpeedRpmExceed), $"${nameof(DeviceMetric.NumberOfSpeedRpmExceed)}" },
                            { nameof(DeviceMetric.NumberIdlingTimeAlerts), $"${nameof(DeviceMetric.NumberIdlingTimeAlerts)}" },
                            { nameof(DeviceMetric.TotalTimeInSeconds), $"${nameof(DeviceMetric.TotalTimeInSeconds)}" },
                            { nameof(DeviceMetric.TotalTimOnMovingInSeconds), $"${nameof(DeviceMetric.TotalTimOnMovingInSeconds)}" },
                            { nameof(DeviceMetric.TotalTimeEngineOnInSeconds), $"${nameof(DeviceMetric.TotalTimeEngineOnInSeconds)}" }
                        }
                }
            };

            // Filters by the device list and the inclusive Date range. A trailing comma in the
            // initializer adds no condition.
            BsonDocument matchAggregateOperation = new BsonDocument()
            {
                {
                    "$match", new BsonDocument
                        {
                            {
                                nameof(DeviceMetric.ID_Device), new BsonDocument
                                    {
                                        { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) }
                                    }
                            },
                            {
                                nameof(DeviceMetric.Date), new BsonDocument
                                    {
                                        { "$gte", BsonValue.Create(interval.Start) },
                                        { "$lte", BsonValue.Create(interval.End) }
                                    }
                            },
                        }
                }
            };

            // One result per device, with _id set to ID_Device. Each lower-case field is the $sum
            // of its stored daily value over the interval.
            BsonDocument groupByAggregateOperation = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                        {
                            {
                                "_id", $"${nameof(DeviceMetric.ID_Device)}"
                            },
                            {
                                "distance", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.Distance)}" }
                                    }
                            },
                            {
                                "distanceOutOfAllowedPeriod", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.DistanceOutOfAllowedPeriod)}" }
                                    }
                            },
                            {
                                "numberOfSpeedExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfSpeedExceed)}" }
                                    }
                            },
                            {
                                "numberOfRpmMovingExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfRpmMovingExceed)}" }
                                    }
                            },
                            {
                                "numberOfRpmStoppedExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfRpmStoppedExceed)}" }
                                    }
                            },
                            {
                                "numberOfSpeedRpmExceed", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberOfSpeedRpmExceed)}" }
                                    }
                            },

                            {
                                "totalTimeInSeconds", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimeInSeconds)}" }
                                    }
                            },
                            {
                                "totalTimOnMovingInSeconds", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimOnMovingInSeconds)}" }
                                    }
                            },
                            {
                                "totalTimeEngineOnInSeconds", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.TotalTimeEngineOnInSeconds)}" }
                                    }
                            },
                            {
                                "numberIdlingTimeAlerts", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.NumberIdlingTimeAlerts)}" }
                                    }
                            },
                        }
                }
            };

            // The grouped results are deserialized straight into DeviceMetricUnit. Devices with no
            // documents in range do not appear.
            return BsonSerializer.Deserialize<List<DeviceMetricUnit>>(MongoAggregate(matchAggregateOperation, projectAggregateOperation, groupByAggregateOperation).ToJson());
        }

        /// <summary>
        /// Single-device variant that sums only distance. Because the match fixes one ID_Device,
        /// the group stage yields at most one element, and an empty list when the device has no
        /// documents in range. Other DeviceMetricUnit members are missing from the output and keep
        /// whatever value deserialization gives a missing field.
        /// </summary>
        public List<DeviceMetricUnit> GetUsage(string deviceId, Interval interval)
        {
            // Matches ID_Device by direct equality with the parsed ObjectId, not with $in,
            // together with the inclusive Date range.
            BsonDocument matchAggregateOperation = new BsonDocument
            {
                {
                    "$match", new BsonDocument
                        {
                            {
                                nameof(DeviceMetric.ID_Device), ObjectId.Parse(deviceId)
                            },
                            {
                                nameof(DeviceMetric.Date), new BsonDocument
                                    {
                                        { "$gte", BsonValue.Create(interval.Start) },
                                        { "$lte", BsonValue.Create(interval.End) }
                                    }
                            },
                        }
                }
            };

            // Groups by device id and sums only Distance into distance, the single total this
            // overload reports.
            BsonDocument groupByAggregateOperation = new BsonDocument
            {
                {
                    "$group", new BsonDocument
                        {
                            {
                                "_id", $"${nameof(DeviceMetric.ID_Device)}"
                            },
                            {
                                "distance", new BsonDocument
                                    {
                                        { "$sum", $"${nameof(DeviceMetric.Distance)}" }
                                    }
                            }
                        }
                }
            };

            // The stages are passed as match, group, and the result is deserialized the same way
            // as the list overload.
            return BsonSerializer.Deserialize<List<DeviceMetricUnit>>(MongoAggregate(matchAggregateOperation, groupByAggregateOperation).ToJson());
        }

        /// <summary>
        /// Lists, per device, the moments and positions where a direction entry was flagged as
        /// moving and blocked at once, using map-reduce over the device's daily documents in the
        /// inclusive interval. Only documents with at least one such entry contribute, so a device
        /// without any has no row in the result.
        /// </summary>
        public List<DeviceBlockerData> GetBlockerReport(List<string> devices, Interval interval)
        {
            // The map function walks the document's Directions array and collects CreationTime and
            // Point of each entry where both IsMoving and IsBlocked are true. When the list is not
            // empty, it emits it under the device id as the key. A document with no such entry
            // emits nothing.
            StringBuilder mapSb = new StringBuilder();
            mapSb.Append(" function() { ");
            mapSb.Append(" var list = []; ");
            mapSb.Append(" this.Directions.forEach(function (value) { ");
            mapSb.Append(" if(value.IsMoving && value.IsBlocked) { ");
            mapSb.Append(" list.push({ datetime: value.CreationTime, point: value.Point }) ");
            mapSb.Append(" } ");
            mapSb.Append(" }); ");
            mapSb.Append(" if(list.length > 0) { ");
            mapSb.Append(" emit(this.ID_Device, { deviceId: this.ID_Device, items: list }); ");
            mapSb.Append(" } ");
            mapSb.Append(" } ");

            // The reduce function concatenates the item lists of all values for one device into a
            // single list. It returns the same deviceId and items shape that map emits, because
            // MongoDB can feed reduce results back into reduce and passes a lone emitted value
            // through without calling reduce. If the shapes differed, the result would depend on
            // how many documents a device had.
            StringBuilder reduceSb = new StringBuilder();
            reduceSb.Append(" function(key, values) { ");
            reduceSb.Append(" var data = { deviceId: key, items: [] }; ");
            reduceSb.Append(" values.forEach(function (value) { ");
            reduceSb.Append(" value.items.forEach(function (item) { data.items.push({ datetime: item.datetime, point: item.point }); }); ");
            reduceSb.Append(" }); ");
            reduceSb.Append(" return data; ");
            reduceSb.Append(" } ");

            // Limits the map-reduce input to the requested devices and the inclusive Date range,
            // so the JavaScript runs only on those documents.
            IMongoQuery query = Query.And(
                Query.In(PropertyName(x => x.ID_Device), devices.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Query.GTE(PropertyName(x => x.Date), interval.Start),
                Query.LTE(PropertyName(x => x.Date), interval.End)
            );

            // Runs the map and reduce functions over the query, then deserializes each result
            // document, which holds _id and value, into DeviceBlockerData.
            return MongoMapReduce(new BsonJavaScript(mapSb.ToString()), new BsonJavaScript(reduceSb.ToString()), query)
                .GetResultsAs<DeviceBlockerData>()
                .ToList();
        }

        /// <summary>
        /// Creates the collection's indexes through the base helpers. Being internal, it is meant
        /// to be called from within this assembly.
        /// </summary>
        internal void CreateIndexes()
        {
            // Creates an index over ID_Device and Date together through the unique-index helper.
            // This pairs with Save, which keeps one document per device per day.
            MongoCreateUniqueIndexAndDropDups(true,
                 x => x.ID_Device, x => x.Date);

            // Adds a separate single-field index on ID_Device. The three booleans are options
            // defined by MongoBase.
            MongoCreateIndex(false, true, false,
                 x => x.ID_Device);

            // Adds a single-field index on Date, used by the range filters that every reader
            // applies.
            MongoCreateIndex(false, true, false,
                 x => x.Date);
        }
    }
}
