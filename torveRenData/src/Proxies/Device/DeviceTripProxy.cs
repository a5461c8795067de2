/*
 * Reads, updates, deletes and summarizes device trip documents in MongoDB, using the MongoBaseNew
 * helpers to run each filter, projection or pipeline. Most queries follow one pattern: device and
 * driver id strings are parsed into ObjectIds and turned into $in filters, then ANDed with an
 * inclusive time window on StartTime or EndTime, with an optional exclusion or inclusion
 * projection. The aggregation methods build raw BSON pipelines that group trips by device, driver,
 * month or calendar day and map the rows into view types. The calculators at the end take trips
 * already loaded by these queries and convert millisecond durations and hourmeter readings into
 * hours. GetTelemetriesStatistics chains both layers.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Domain.View;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Helpers.Telemetry;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using System.Linq.Expressions;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceTripProxy : MongoBaseNew<DeviceTrip>, IDeviceTrip
    {
        public DeviceTripProxy() : base(true, true, true, true, false)
        {
            this.doUseTempCollection = true;
            this.doUseTempCollection48Hr = true;
        }

        /// <summary>
        /// ObjectId.Parse throws a FormatException for any string that is not a valid ObjectId,
        /// before the database is queried. The same applies to every id string this class parses.
        /// </summary>
        public DeviceTrip Get(string id)
        {
            return this.MongoFirstOrDefault(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public void Insert(List<DeviceTrip> trips)
        {
            this.MongoInsert(trips, null);
        }

        /// <summary>
        /// The filter matches every trip of the device whose StartTime lies in the inclusive range
        /// [start, end], so one call can stamp the short id on many trips. The range is on
        /// StartTime only, so a trip that starts before start is left unchanged even if it runs
        /// into the range.
        /// </summary>
        public void UpdateShortId(string deviceId, DateTime start, DateTime end, uint deviceShortId)
        {
            this.MongoUpdate(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.Lte(x => x.StartTime, end),
                    mongoFilter.Gte(x => x.StartTime, start)
                ),
                mongoUpdate.Set(x => x.DeviceShortId, deviceShortId)
            );
        }

        /// <summary>
        /// Both fields are written in one combined update, so the fine count and the score cannot
        /// drift apart for this trip. Passing a null score stores null rather than leaving the old
        /// score in place. The And around a single Eq is equivalent to that Eq alone.
        /// </summary>
        public void UpdateFineScore(string id, int trafficFineQuantity, double? score)
        {
            this.MongoUpdateOne(
                mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id))),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.TrafficFineQuantity, trafficFineQuantity),
                    mongoUpdate.Set(x => x.Score, score)
                )
            );
        }

        /// <summary>
        /// Every id in the list is parsed before the query runs, so one malformed id makes the
        /// whole call throw and nothing is updated. The all-positional operator $[] sets
        /// Justification on every element of the Areas array in each matched trip, not only on
        /// matching areas.
        /// </summary>
        public void UpdateJustifications(List<string> ids, string justification)
        {
            this.MongoUpdate(
                mongoFilter.In(x => x.Id, ids.Select(ObjectId.Parse)),
                mongoUpdate.Set("Areas.$[].Justification", justification)
            );
        }

        /// <summary>
        /// The whole CommentsList array is replaced by the given list, so callers must pass the
        /// full set of comments, including any existing ones they want to keep.
        /// </summary>
        public void UpdateTripJustification(string id, List<DeviceTrip.Comment> comments)
        {
            this.MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.CommentsList, comments)
            );
        }

        /// <summary>
        /// The parameter is used as the trip's own Id. Only the Location.Start subdocument is
        /// overwritten, so any other parts of Location stay untouched.
        /// </summary>
        public void UpdateLocation(string messageId, LocationNew start)
        {
            this.MongoUpdateOne(
                mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(messageId))),
                mongoUpdate.Set(x => x.Location.Start, start)
            );
        }

        /// <summary>
        /// DriverId and DriverName are written together from the same Driver object, which keeps
        /// the denormalized name consistent with the id on this trip.
        /// </summary>
        public void UpdateDriver(string messageId, Driver driver)
        {
            this.MongoUpdateOne(
                mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(messageId))),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.DriverId, driver.ID),
                    mongoUpdate.Set(x => x.DriverName, driver.Name)
                )
            );
        }

        /// <summary>
        /// Both the group id and its display name are set in one update. groupId must be a valid
        /// ObjectId string, otherwise Parse throws before anything is written.
        /// </summary>
        public void UpdateGroup(string id, string groupId, string groupname)
        {
            this.MongoUpdateOne(
                mongoFilter.And(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id))),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.DeviceGroupId, ObjectId.Parse(groupId)),
                    mongoUpdate.Set(x => x.DeviceGroupName, groupname)
                )
            );
        }

        /// <summary>
        /// Deletes every trip of the device whose StartTime falls in the inclusive interval. A trip
        /// that started before interval.Start is kept even if it ends inside the interval.
        /// </summary>
        public void Delete(string deviceId, Interval interval)
        {
            this.MongoDelete(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.Gte(x => x.StartTime, interval.Start),
                    mongoFilter.Lte(x => x.StartTime, interval.End)
                )
            );
        }

        /// <summary>
        /// The ids are already ObjectIds, so no parsing happens here. An empty list gives an $in
        /// with no values, which matches no documents.
        /// </summary>
        public void DeleteAll(List<ObjectId> ids)
        {
            this.MongoDelete(
                mongoFilter.In(x => x.Id, ids)
            );
        }

        /// <summary>
        /// Only finished trips that ended strictly before the given time are considered. Sorting
        /// EndTime descending and taking the first one gives the most recent such end time. The
        /// null-conditional returns null when no trip qualifies.
        /// </summary>
        public DateTime? GetLastTimeBefore(string deviceId, DateTime before)
        {
            return this.MongoFirstOrDefault(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lt(x => x.EndTime, before),
                mongoFilter.Eq(x => x.Finished, true)
            ),
            mongoSort.Descending(x => x.EndTime)
                     ,false
                     ,true
            )?.EndTime;
        }

        /// <summary>
        /// Uses the same filter and sort as GetLastTimeBefore, but returns the whole trip document
        /// instead of just its EndTime.
        /// </summary>
        public DeviceTrip GetLastBefore(string deviceId, DateTime before)
        {
            return this.MongoFirstOrDefault(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lt(x => x.EndTime, before),
                mongoFilter.Eq(x => x.Finished, true)
            ),
                mongoSort.Descending(x => x.EndTime)
                         , false
                         , true
            );
        }

        /// <summary>
        /// Returns every finished trip that ended before the given time for all of the listed
        /// devices, not one trip per device. The rows are sorted by DeviceId descending, so each
        /// device's trips are contiguous. Their order within a device is not set by this sort.
        /// </summary>
        public List<DeviceTrip> GetLastsBefore(List<string> deviceIds, DateTime before)
        {
            return this.MongoList(mongoFilter.And(
                mongoFilter.In(x => x.DeviceId, deviceIds.Select(x => ObjectId.Parse(x))),
                mongoFilter.Lt(x => x.EndTime, before),
                mongoFilter.Eq(x => x.Finished, true)
                ),
                mongoSort.Descending(x => x.DeviceId)
            );
        }

        /// <summary>
        /// Matches a trip whose [StartTime, EndTime] span contains the date, inclusive at both
        /// ends. No sort is applied, so if spans overlap or touch, which matching trip comes back
        /// is not determined here.
        /// </summary>
        public DeviceTrip GetByDate(string deviceId, DateTime date)
        {
            return this.MongoFirstOrDefault(mongoFilter.And(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Lte(x => x.StartTime, date),
                mongoFilter.Gte(x => x.EndTime, date)
            ));
        }

        /// <summary>
        /// Each expression in exclude becomes an Exclude projection and they are combined into one.
        /// For example, passing x =&gt; x.Areas leaves that field out of every returned trip. With
        /// no expressions the projection stays null and is passed to MongoList like that.
        /// </summary>
        public List<DeviceTrip> GetByDevice(string deviceId, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude)
        {
            ProjectionDefinition<DeviceTrip> projection = null;

            if (exclude != null && exclude.Length > 0)
            {
                projection = mongoProjection.Combine(exclude.Select(expression => mongoProjection.Exclude(expression)));
            }

            // Trips are selected by StartTime inside the inclusive interval, so a trip that began
            // inside the window but ends after it is still returned.
            return this.MongoList(this.mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    this.mongoFilter.Gte(x => x.StartTime, interval.Start),
                    this.mongoFilter.Lte(x => x.StartTime, interval.End)
                ),
                projection
            );
        }

        /// <summary>
        /// Same shape as GetByDevice, except the key is DriverId. A driver can therefore have trips
        /// from several devices in the result.
        /// </summary>
        public List<DeviceTrip> GetByDriver(string driverId, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude)
        {
            ProjectionDefinition<DeviceTrip> projection = null;

            if (exclude != null && exclude.Length > 0)
            {
                projection = mongoProjection.Combine(exclude.Select(expression => mongoProjection.Exclude(expression)));
            }

            return this.MongoList(this.mongoFilter.And(
                    mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(driverId)),
                    this.mongoFilter.Gte(x => x.StartTime, interval.Start),
                    this.mongoFilter.Lte(x => x.StartTime, interval.End)
                ),
                projection
            );
        }

        /// <summary>
        /// Filters that are present are ANDed, so when both device ids and driver ids are given, a
        /// trip must match a listed device and a listed driver. The interval applies to StartTime,
        /// inclusive at both ends.
        /// </summary>
        public List<DeviceTrip> GetAll(List<string> deviceIds, List<string> driverIds, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude)
        {
            // The exception is raised only when both lists are non-null and empty. If one list is
            // null and the other empty, nothing is thrown, no id filter is added, and only the
            // time window restricts the query.
            if (deviceIds != null && deviceIds.Count == 0 && driverIds != null && driverIds.Count == 0)
            {
                throw new Exception("One of the parameters must not be null: deviceIds | driverIds");
            }

            List<FilterDefinition<DeviceTrip>> filters = new List<FilterDefinition<DeviceTrip>>();

            if (deviceIds != null && deviceIds.Count > 0)
            {
                filters.Add(this.mongoFilter.In(x => x.DeviceId, deviceIds.Select(x => ObjectId.Parse(x))));
            }

            if (driverIds != null && driverIds.Count > 0)
            {
                // The driver filter refers to the field by its string name "DriverId" rather than
                // a lambda. A rename of the DeviceTrip property would therefore not update this
                // filter.
                filters.Add(this.mongoFilter.In("DriverId", driverIds.Select(x => ObjectId.Parse(x))));
            }

            filters.Add(
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.StartTime, interval.Start),
                        this.mongoFilter.Lte(x => x.StartTime, interval.End)
                    )
            );

            ProjectionDefinition<DeviceTrip> projection = null;

            if (exclude != null && exclude.Length > 0)
            {
                projection = mongoProjection.Combine(exclude.Select(expression => mongoProjection.Exclude(expression)));
            }

            return this.MongoList(mongoFilter.And(filters), projection);
        }

        /// <summary>
        /// Identical to GetAll except that the window is applied to EndTime. This selects trips
        /// that finished inside the interval, whenever they started.
        /// </summary>
        public List<DeviceTrip> GetAllByEndTime(List<string> deviceIds, List<string> driverIds, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude)
        {
            if (deviceIds != null && deviceIds.Count == 0 && driverIds != null && driverIds.Count == 0)
            {
                throw new Exception("One of the parameters must not be null: deviceIds | driverIds");
            }

            List<FilterDefinition<DeviceTrip>> filters = new List<FilterDefinition<DeviceTrip>>();

            if (deviceIds != null && deviceIds.Count > 0)
            {
                filters.Add(this.mongoFilter.In(x => x.DeviceId, deviceIds.Select(x => ObjectId.Parse(x))));
            }

            if (driverIds != null && driverIds.Count > 0)
            {
                filters.Add(this.mongoFilter.In("DriverId", driverIds.Select(x => ObjectId.Parse(x))));
            }

            filters.Add(
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.EndTime, interval.Start),
                        this.mongoFilter.Lte(x => x.EndTime, interval.End)
                    )
            );

            ProjectionDefinition<DeviceTrip> projection = null;

            if (exclude != null && exclude.Length > 0)
            {
                projection = mongoProjection.Combine(exclude.Select(expression => mongoProjection.Exclude(expression)));
            }

            return this.MongoList(mongoFilter.And(filters), projection);
        }

        /// <summary>
        /// Produces one row per device, driver, year and month. Trips are selected by EndTime in
        /// the window, but bucketed by the year and month of their StartTime. A trip that starts on
        /// the last evening of a month and ends the next day can land in the earlier month.
        /// </summary>
        public List<DeviceTripYearly> GetAggregateByDevice(List<string> deviceIds, List<string> driverIds, Interval interval)
        {
            if (deviceIds != null && deviceIds.Count == 0 && driverIds != null && driverIds.Count == 0)
            {
                throw new Exception("One of the parameters must not be null: deviceIds | driverIds");
            }

            // Every condition goes into a single $match document, so the id conditions added below
            // are ANDed with the EndTime range.
            BsonDocument _matches = new BsonDocument { { "EndTime", new BsonDocument { { "$gte", interval.Start }, { "$lte", interval.End } } } };
            if (deviceIds != null && deviceIds.Count > 0)
            {
                _matches.AddRange(new BsonDocument { { "DeviceId", new BsonDocument { { "$in", BsonValue.Create(deviceIds.Select(x => ObjectId.Parse(x))) } } } });
            }
            if (driverIds != null && driverIds.Count > 0)
            {
                _matches.AddRange(new BsonDocument { { "DriverId", new BsonDocument { { "$in", BsonValue.Create(driverIds.Select(x => ObjectId.Parse(x))) } } } });
            }

            // The group key combines the device, driver and the UTC year and month of StartTime,
            // since $year and $month are given no timezone. No sort comes before $group, so $first
            // takes the names from whichever trip the group meets first. Distance.Total and
            // Common.Co2Emission are summed across the trips in each group.
            BsonDocument _grp = new BsonDocument
            {
                {
                    "_id", new BsonDocument
                    {
                        { "DeviceId", "$DeviceId" },
                        { "DriverId", "$DriverId" },
                        { "Year", new BsonDocument { { "$year", "$StartTime" } } },
                        { "Month", new BsonDocument { { "$month", "$StartTime" } } }
                    }
                },
                { "DeviceName", new BsonDocument { { "$first", "$DeviceName" } } },
                { "DriverName", new BsonDocument { { "$first", "$DriverName" } } },
                { "TotalDistance", new BsonDocument { { "$sum", "$Distance.Total" } } },
                { "TotalCo2", new BsonDocument { { "$sum", "$Common.Co2Emission" } } }
            };

            // Moves the compound _id parts out to top-level fields and drops _id, so the rows line
            // up with the property names of DeviceTripYearly during deserialization.
            BsonDocument _prj = new BsonDocument
            {
                { "_id", 0 },
                { "DeviceId", "$_id.DeviceId" },
                { "DriverId", "$_id.DriverId" },
                { "Year", "$_id.Year" },
                { "Month", "$_id.Month" },
                { "DeviceName", 1 },
                { "DriverName", 1 },
                { "TotalDistance", 1 },
                { "TotalCo2", 1 }
            };

            PipelineDefinition<DeviceTrip, DeviceTripYearly> pipeline = new[] { new BsonDocument("$match", _matches), new BsonDocument("$group", _grp), new BsonDocument("$project", _prj) };
            return MongoAggregate(pipeline).ToList();
        }

        /// <summary>
        /// Unlike GetAll, the window applies StartTime &gt;= Start and EndTime &lt;= End. Only
        /// trips that lie entirely inside the interval are returned. A trip that crosses either
        /// bound is left out.
        /// </summary>
        public List<DeviceTrip> GetAllTelemetry(List<string> deviceIds, List<string> driverIds, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude)
        {
            if (deviceIds != null && deviceIds.Count == 0 && driverIds != null && driverIds.Count == 0)
            {
                throw new Exception("One of the parameters must not be null: deviceIds | driverIds");
            }

            List<FilterDefinition<DeviceTrip>> filters = new List<FilterDefinition<DeviceTrip>>();

            if (deviceIds != null && deviceIds.Count > 0)
            {
                filters.Add(
                    this.mongoFilter.In(x => x.DeviceId, deviceIds.Select(x => ObjectId.Parse(x)))
                );
            }

            if (driverIds != null && driverIds.Count > 0)
            {
                filters.Add(
                    this.mongoFilter.In("DriverId", driverIds.Select(x => ObjectId.Parse(x)))
                );
            }

            filters.Add(
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.StartTime, interval.Start),
                        this.mongoFilter.Lte(x => x.EndTime, interval.End)
                    )
            );

            ProjectionDefinition<DeviceTrip> projection = null;

            if (exclude != null && exclude.Length > 0)
            {
                projection = mongoProjection.Combine(exclude.Select(expression => mongoProjection.Exclude(expression)));
            }

            return this.MongoList(mongoFilter.And(filters), projection);
        }

        /// <summary>
        /// Asynchronous counterpart with the same guard and id filters, but its window checks
        /// StartTime at both bounds. It therefore returns trips that start inside the interval even
        /// if they end after it, as GetAll does.
        /// </summary>
        public async Task<List<DeviceTrip>> GetAllTelemetryAsync(List<string> deviceIds, List<string> driverIds, Interval interval, params Expression<Func<DeviceTrip, object>>[] exclude)
        {
            if (deviceIds != null && deviceIds.Count == 0 && driverIds != null && driverIds.Count == 0)
            {
                throw new Exception("One of the parameters must not be null: deviceIds | driverIds");
            }

            List<FilterDefinition<DeviceTrip>> filters = new List<FilterDefinition<DeviceTrip>>();

            if (deviceIds != null && deviceIds.Count > 0)
            {
                filters.Add(
                    this.mongoFilter.In(x => x.DeviceId, deviceIds.Select(x => ObjectId.Parse(x)))
                );
            }

            if (driverIds != null && driverIds.Count > 0)
            {
                filters.Add(
                    this.mongoFilter.In("DriverId", driverIds.Select(x => ObjectId.Parse(x)))
                );
            }

            filters.Add(
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.StartTime, interval.Start),
                        this.mongoFilter.Lte(x => x.StartTime, interval.End)
                    )
            );

            ProjectionDefinition<DeviceTrip> projection = null;

            if (exclude != null && exclude.Length > 0)
            {
                projection = mongoProjection.Combine(exclude.Select(expression => mongoProjection.Exclude(expression)));
            }

            return await this.MongoListAsync(mongoFilter.And(filters), projection);
        }

        /// <summary>
        /// The caller builds the projection from the projection builder, which allows inclusion
        /// lists instead of only exclusions. setProjection is invoked unconditionally and so must
        /// be supplied. The window is the same fully-inside check as the other synchronous
        /// GetAllTelemetry.
        /// </summary>
        public List<DeviceTrip> GetAllTelemetry(List<string> deviceIds, List<string> driverIds, Interval interval, Func<ProjectionDefinitionBuilder<DeviceTrip>, ProjectionDefinition<DeviceTrip>> setProjection)
        {
            if (deviceIds != null && deviceIds.Count == 0 && driverIds != null && driverIds.Count == 0)
            {
                throw new Exception("One of the parameters must not be null: deviceIds | driverIds");
            }

            List<FilterDefinition<DeviceTrip>> filters = new List<FilterDefinition<DeviceTrip>>();

            if (deviceIds != null && deviceIds.Count > 0)
            {
                filters.Add(
                    this.mongoFilter.In(x => x.DeviceId, deviceIds.Select(x => ObjectId.Parse(x)))
                );
            }

            if (driverIds != null && driverIds.Count > 0)
            {
                filters.Add(
                    this.mongoFilter.In("DriverId", driverIds.Select(x => ObjectId.Parse(x)))
                );
            }

            filters.Add(
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.StartTime, interval.Start),
                        this.mongoFilter.Lte(x => x.EndTime, interval.End)
                    )
            );

            ProjectionDefinition<DeviceTrip> projection = setProjection(mongoProjection);

            return this.MongoList(mongoFilter.And(filters), projection);
        }

        /// <summary>
        /// Areas._id uses dot notation on an array, so a trip matches when any element of its Areas
        /// array has that id. The trip must also start inside the inclusive interval.
        /// </summary>
        public List<DeviceTrip> GetAreaTrip(string areaId, Interval interval)
        {
            if (areaId == null)
            {
                throw new Exception("One of the parameters must not be null: deviceIds | area");
            }

            List<FilterDefinition<DeviceTrip>> filters = new List<FilterDefinition<DeviceTrip>>();

            filters.Add(
                this.mongoFilter.Eq("Areas._id", ObjectId.Parse(areaId))
            );

            filters.Add(
                    this.mongoFilter.And(
                        this.mongoFilter.Gte(x => x.StartTime, interval.Start),
                        this.mongoFilter.Lte(x => x.StartTime, interval.End)
                    )
            );
            return this.MongoList(mongoFilter.And(filters));
        }

        /// <summary>
        /// Gives one status per calendar day across all trips of the device, with no time limit.
        /// Days are formatted as dd/mm/yyyy in UTC, since $dateToString receives no timezone here.
        /// </summary>
        public List<DeviceWorkingMovingDay> GetWorkingAndMovingDays(string deviceId)
        {
            // The $match keeps trips where Working or Moving exists and is not null. A trip with
            // both durations at zero still passes and gets the status "unknown".
            var bsonDocuments = new[]
            {
                    new BsonDocument("$match", new BsonDocument()
                        .Add("DeviceId", new BsonObjectId(new ObjectId(deviceId ?? "")))
                        .Add("$or", new BsonArray
                        {
                            new BsonDocument("Duration.Working", new BsonDocument("$ne", BsonNull.Value)),
                            new BsonDocument("Duration.Moving", new BsonDocument("$ne", BsonNull.Value))
                        })
                    ),
                    new BsonDocument("$addFields", new BsonDocument()
                        .Add("FormattedStartTime", new BsonDocument("$dateToString", new BsonDocument
                        {
                            { "format", "%d/%m/%Y" },
                            { "date", "$StartTime" },
                        }))
                        .Add("status", new BsonDocument("$cond", new BsonArray
                        {
                            new BsonDocument("$gt", new BsonArray { "$Duration.Working", 0 }),
                            "working",
                            new BsonDocument("$cond", new BsonArray
                            {
                                new BsonDocument("$gt", new BsonArray { "$Duration.Moving", 0 }),
                                "moving",
                                "unknown"
                            })
                        }))
                        .Add("statusRank", new BsonDocument("$cond", new BsonArray
                        {
                            new BsonDocument("$gt", new BsonArray { "$Duration.Working", 0 }),
                            2,
                            new BsonDocument("$cond", new BsonArray
                            {
                                new BsonDocument("$gt", new BsonArray { "$Duration.Moving", 0 }),
                                1,
                                0
                            })
                        }))),
                    new BsonDocument("$sort", new BsonDocument()
                        .Add("FormattedStartTime", 1)
                        .Add("statusRank", -1)),
                    new BsonDocument("$group", new BsonDocument()
                        .Add("_id", "$FormattedStartTime")
                        .Add("status", new BsonDocument("$first", "$status"))
                    ),
                    new BsonDocument("$project", new BsonDocument()
                        .Add("FormattedStartTime", "$_id")
                        .Add("Status", "$status"))
            };

            PipelineDefinition<DeviceTrip, DeviceWorkingMovingDay> pipeline = bsonDocuments;

            return MongoAggregate(pipeline).ToList();
        }

        /// <summary>
        /// Restricts trips to StartTime in [startDate, endDate] and formats each day in the
        /// resolved calendar time zone. A trip starting late at night in UTC can therefore count
        /// toward the next or the previous local day.
        /// </summary>
        public async Task<List<DeviceWorkingMovingDay>> GetWorkingAndMovingDaysAsync(string deviceId, DateTime startDate, DateTime endDate, string timeZoneId = null)
        {
            var calendarTimeZone = DeviceTripCalendarTimeZoneHelper.Resolve(timeZoneId);

            var bsonDocuments = new[]
            {
                    new BsonDocument("$match", new BsonDocument{
                        { "DeviceId" , new BsonObjectId(new ObjectId(deviceId))},{ "StartTime" , new BsonDocument
                            {
                                {"$gte", startDate},
                                {"$lte", endDate}
                            }}
                        }
                        .Add("$or", new BsonArray
                        {
                            new BsonDocument("Duration.Working", new BsonDocument("$gt", 0)),
                            new BsonDocument("Duration.Moving", new BsonDocument("$gt", 0))
                        })
                    ),
                    // Campo calculado "FormattedStartTime" no fuso da unidade na data de calendário operacional.
                    new BsonDocument("$addFields", new BsonDocument()
                        .Add("FormattedStartTime", new BsonDocument("$dateToString", new BsonDocument
                        {
                            { "format", "%d/%m/%Y" },
                            { "date", "$StartTime" },
                            { "timezone", calendarTimeZone }
                        }))
                        .Add("status", new BsonDocument("$cond", new BsonArray
                        {
                            new BsonDocument("$gt", new BsonArray { "$Duration.Working", 0 }),
                            "working",
                            new BsonDocument("$cond", new BsonArray
                            {
                                new BsonDocument("$gt", new BsonArray { "$Duration.Moving", 0 }),
                                "moving",
                                "unknown"
                            })
                        }))),
                    new BsonDocument("$sort", new BsonDocument()
                        .Add("FormattedStartTime", 1)
                        .Add("status", -1)),
                    new BsonDocument("$group", new BsonDocument()
                        .Add("_id", "$FormattedStartTime")
                        .Add("status", new BsonDocument("$first", "$status"))
                    ),
                    new BsonDocument("$project", new BsonDocument()
                        .Add("FormattedStartTime", "$_id")
                        .Add("Status", "$status"))
            };

            PipelineDefinition<DeviceTrip, DeviceWorkingMovingDay> pipeline = bsonDocuments;

            var aggregateResult = await MongoAggregate(pipeline).ToListAsync();

            // $group returns groups in no particular order, so the rows are sorted in memory by
            // the result type's Key before being returned.
            return aggregateResult.OrderBy(x => x.Key).ToList();
        }

        /// <summary>
        /// Bulk form of the time-zoned method. deviceIds must be non-null, and each id must be
        /// valid, since new ObjectId throws on a malformed string. The ids are converted once and
        /// reused inside the $in array.
        /// </summary>
        public async Task<List<DeviceWorkingMovingDayBulk>> GetWorkingAndMovingDaysAsync(List<string> deviceIds, DateTime startDate, DateTime endDate, string timeZoneId = null)
        {
            var calendarTimeZone = DeviceTripCalendarTimeZoneHelper.Resolve(timeZoneId);
            var ids = deviceIds.Select(id => new ObjectId(id)).ToList();

            var bsonDocuments = new[]
            {
                    new BsonDocument("$match", new BsonDocument{
                        { "DeviceId" , new BsonDocument { { "$in", new BsonArray(ids.Select(id => new BsonObjectId(id))) } }},
                        { "StartTime" , new BsonDocument
                            {
                                {"$gte", startDate},
                                {"$lte", endDate}
                            }}
                        }
                        .Add("$or", new BsonArray
                        {
                            new BsonDocument("Duration.Working", new BsonDocument("$gt", 0)),
                            new BsonDocument("Duration.Moving", new BsonDocument("$gt", 0))
                        })
                    ),
                    // Campo calculado "FormattedStartTime" no fuso da unidade na data de calendário operacional.
                    new BsonDocument("$addFields", new BsonDocument()
                        .Add("FormattedStartTime", new BsonDocument("$dateToString", new BsonDocument
                        {
                            { "format", "%d/%m/%Y" },
                            { "date", "$StartTime" },
                            { "timezone", calendarTimeZone }
                        }))
                        .Add("status", new BsonDocument("$cond", new BsonArray
                        {
                            new BsonDocument("$gt", new BsonArray { "$Duration.Working", 0 }),
                            "working",
                            new BsonDocument("$cond", new BsonArray
                            {
                                new BsonDocument("$gt", new BsonArray { "$Duration.Moving", 0 }),
                                "moving",
                                "unknown"
                            })
                        }))),
                    new BsonDocument("$sort", new BsonDocument()
                        .Add("DeviceId", 1)
                        .Add("FormattedStartTime", 1)
                        .Add("status", -1)),
                    new BsonDocument("$group", new BsonDocument()
                        .Add("_id", new BsonDocument()
                            .Add("DeviceId", "$DeviceId")
                            .Add("FormattedStartTime", "$FormattedStartTime"))
                        .Add("status", new BsonDocument("$first", "$status"))
                    ),
                    new BsonDocument("$project", new BsonDocument()
                        .Add("DeviceId", new BsonDocument("$toString", "$_id.DeviceId"))
                        .Add("FormattedStartTime", "$_id.FormattedStartTime")
                        .Add("Status", "$status"))
            };

            PipelineDefinition<DeviceTrip, DeviceWorkingMovingDayBulk> pipeline = bsonDocuments;

            var aggregateResult = await MongoAggregate(pipeline).ToListAsync();

            return aggregateResult
                .OrderBy(x => x.DeviceId)
                .ThenBy(x => x.Key)
                .ToList();
        }

        /// <summary>
        /// Same windowed query as the time-zoned async method, but dates are formatted in UTC and
        /// the $match uses $ne null instead of $gt 0. Trips with zero durations therefore get
        /// through as "unknown".
        /// </summary>
        public List<DeviceWorkingMovingDay> GetWorkingAndMovingDays(string deviceId, DateTime startDate, DateTime endDate)
        {
            var bsonDocuments = new[]
            {
                    new BsonDocument("$match", new BsonDocument
                        {
                            { "DeviceId", new BsonObjectId(new ObjectId(deviceId)) },
                            { "StartTime", new BsonDocument
                                {
                                    { "$gte", startDate },
                                    { "$lte", endDate }
                                }
                            }
                        }
                        .Add("$or", new BsonArray
                        {
                            new BsonDocument("Duration.Working", new BsonDocument("$ne", BsonNull.Value)),
                            new BsonDocument("Duration.Moving", new BsonDocument("$ne", BsonNull.Value))
                        })
                    ),
                    new BsonDocument("$addFields", new BsonDocument()
                        .Add("FormattedStartTime", new BsonDocument("$dateToString", new BsonDocument
                        {
                            { "format", "%d/%m/%Y" },
                            { "date", "$StartTime" }
                        }))
                        .Add("status", new BsonDocument("$cond", new BsonArray
                        {
                            new BsonDocument("$gt", new BsonArray { "$Duration.Working", 0 }),
                            "working",
                            new BsonDocument("$cond", new BsonArray
                            {
                                new BsonDocument("$gt", new BsonArray { "$Duration.Moving", 0 }),
                                "moving",
                                "unknown"
                            })
                        }))),
                    new BsonDocument("$sort", new BsonDocument()
                        .Add("FormattedStartTime", 1)
                        .Add("status", -1)),
                    new BsonDocument("$group", new BsonDocument()
                        .Add("_id", "$FormattedStartTime")
                        .Add("status", new BsonDocument("$first", "$status"))
                    ),
                    new BsonDocument("$project", new BsonDocument()
                        .Add("FormattedStartTime", "$_id")
                        .Add("Status", "$status"))
            };

            PipelineDefinition<DeviceTrip, DeviceWorkingMovingDay> pipeline = bsonDocuments;

            var result = MongoAggregate(pipeline).ToList();

            return result.OrderBy(x => x.Key).ToList();
        }

        /// <summary>
        /// Trips of all the listed devices are matched together, and the $group key is the
        /// formatted day alone. The result is one combined status per UTC day across every device,
        /// not one per device. No ordering is applied to the returned rows.
        /// </summary>
        public List<DeviceWorkingMovingDay> GetWorkingAndMovingDaysInBulk(List<string> deviceIds)
        {
            var ids = deviceIds.Select(id => new ObjectId(id)).ToList();

            var bsonDocuments = new[]
                {
                    new BsonDocument("$match", new BsonDocument { { "DeviceId", new BsonDocument { { "$in", new BsonArray(ids.Select(id => new BsonObjectId(id))) } } } }
                        .Add("$or", new BsonArray
                        {
                            new BsonDocument("Duration.Working", new BsonDocument("$ne", BsonNull.Value)),
                            new BsonDocument("Duration.Moving", new BsonDocument("$ne", BsonNull.Value))
                        })
                    ),
                    new BsonDocument("$addFields", new BsonDocument()
                        .Add("FormattedStartTime", new BsonDocument("$dateToString", new BsonDocument
                        {
                            { "format", "%d/%m/%Y" },
                            { "date", "$StartTime" }
                        }))
                        .Add("status", new BsonDocument("$cond", new BsonArray
                        {
                            new BsonDocument("$gt", new BsonArray { "$Duration.Working", 0 }),
                            "working",
                            new BsonDocument("$cond", new BsonArray
                            {
                                new BsonDocument("$gt", new BsonArray { "$Duration.Moving", 0 }),
                                "moving",
                                "unknown"
                            })
                        }))),
                    new BsonDocument("$sort", new BsonDocument()
                        .Add("FormattedStartTime", 1)
                        .Add("status", -1)),
                    new BsonDocument("$group", new BsonDocument()
                        .Add("_id", "$FormattedStartTime")
                        .Add("status", new BsonDocument("$first", "$status"))
                    ),
                    new BsonDocument("$project", new BsonDocument()
                        .Add("FormattedStartTime", "$_id")
                        .Add("Status", "$status"))
                };

            PipelineDefinition<DeviceTrip, DeviceWorkingMovingDay> pipeline = bsonDocuments;

            var result = MongoAggregate(pipeline).ToList();

            return result;
        }

        /// <summary>
        /// Runs in two phases. An aggregation first sums distance, fuel, ignition, working time,
        /// application volume and area per device for trips starting in the window. A second query
        /// then replaces HourmeterEngine with an hourmeter-based figure wherever both hourmeter
        /// readings are available.
        /// </summary>
        public List<DeviceTripMetricView1> GetTelemetriesStatistics(List<string> devicesId, Interval interval)
        {
            BsonDocument match1 = new BsonDocument
                {
                    {
                        "DeviceId", new BsonDocument
                        {
                            {"$in", BsonValue.Create(devicesId.Select(x => ObjectId.Parse(x)))}
                        }
                    },
                    {"StartTime", new BsonDocument
                        {
                            {"$gte", interval.Start},
                            {"$lte", interval.End}
                        }
                    }
                };

            // Each accumulator sums one trip field per device, keyed by _id = DeviceId. At this
            // stage HourmeterEngine holds the total Duration.Ignition, presumably in milliseconds,
            // as the conversion further down suggests.
            BsonDocument group = new BsonDocument
            {
                {"_id", "$DeviceId"},
                { "Odometer", new BsonDocument { { "$sum", "$Distance.Total" } } },
                { "FuelConsumption", new BsonDocument { { "$sum", "$Common.FuelConsumption" } } },
                { "HourmeterEngine", new BsonDocument { { "$sum", "$Duration.Ignition" } } },
                { "HourmeterWorked", new BsonDocument { { "$sum", "$Duration.Working" } } },
                { "ApplicationTotal", new BsonDocument { { "$sum", "$Agri.ApplicationVolume" } } },
                { "TotalArea", new BsonDocument { { "$sum", "$Agri.WorkingArea" } } }
            };

            // The aggregation output is serialized to JSON and read back as DeviceTripMetricView1,
            // mapping the grouped document fields into that type.
            List<DeviceTripMetricView1> aggregatedTelemetries = BsonSerializer.Deserialize<List<DeviceTripMetricView1>>(
                this.MongoAggregate(match1).Group(group).ToList().ToJson()
            );

            try
            {
                // Only the id, times and hourmeter fields are loaded. This query keeps trips lying
                // wholly inside the interval, which can be fewer than the StartTime-only match
                // used by the aggregation above.
                foreach (var tripsForDeviceId in GetAllTelemetry(devicesId, null, new Interval(interval.Start, interval.End),
                    builder => builder.
                        Include(t => t.Id).
                        Include(t => t.DeviceId).
                        Include(t => t.StartMessageId).
                        Include(t => t.EndMessageId).
                        Include(t => t.StartTime).
                        Include(t => t.EndTime).
                        Include(t => t.Duration.StartHourmeter).
                        Include(t => t.Duration.EndHourmeter)
                    ).GroupBy(x => x.DeviceId)
                )
                {
                    var deviceTrip = aggregatedTelemetries.FirstOrDefault(d => d.DeviceId == tripsForDeviceId.Key);

                    if (deviceTrip != null)
                    {
                        // The first trip with a StartHourmeter and the last trip with an
                        // EndHourmeter are taken in the order the query returns them. Their
                        // difference in hours is rounded to two decimals.
                        var startHourmeter = tripsForDeviceId.FirstOrDefault(x => x.Duration?.StartHourmeter != null)?.Duration.StartHourmeter;
                        var endHourmeter = tripsForDeviceId.LastOrDefault(x => x.Duration?.EndHourmeter != null)?.Duration.EndHourmeter;

                        double? time = endHourmeter != null ? (double?)Math.Round(endHourmeter.GetValueOrDefault() - startHourmeter.Value, 2) : null;

                        if (time != null)
                        {
                            // Hours are converted to milliseconds to match the aggregated unit.
                            // For example, readings of 1200.50 and 1210.75 give 10.25 hours, which
                            // is stored as 36,900,000.
                            deviceTrip.HourmeterEngine = ((double)time.GetValueOrDefault() * 3600000);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }

            // If anything in the refinement loop throws, the exception is swallowed and the summed
            // values from the aggregation are returned unchanged.
            return aggregatedTelemetries;
        }

        /// <summary>
        /// Loads the device's trips that start inside the window, sorted by StartTime, and returns
        /// them through the out parameter. They are also reduced to one summary of hours, fuel,
        /// speeds, RPM, application and area.
        /// </summary>
        public DeviceTripMetricView2 GetDataForMobileApi(string deviceId, Interval interval, out List<DeviceTrip> trips)
        {
            trips = this.MongoList(mongoFilter.And(
                    mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                    mongoFilter.And(
                        this.mongoFilter.Gte(x => x.StartTime, interval.Start),
                        this.mongoFilter.Lte(x => x.StartTime, interval.End)
                    )
                )
            ).OrderBy(x => x.StartTime).ToList();

            // Durations are divided by 3,600,000 to go from milliseconds to hours. For example, a
            // Working value of 5,400,000 becomes 1.5 hours. Nullable Sum skips trips where the
            // value is null and yields 0 when every value is null.
            DeviceTripMetricView2 data = new DeviceTripMetricView2
            {
                HourWorkWorked = trips.Sum(x => x.Duration?.Working / (double)3600000),
                HourWorkManeuver = trips.Sum(x => x.Duration?.Maneuvering / (double)3600000),
                HourWorkDisplacement = trips.Sum(x => x.Duration?.Dislocating / (double)3600000),
                HourWorkStoppedOff = trips.Sum(x => (x.TotalTime - x.Duration?.Ignition) / (double)3600000),
                HourWorkSyrupSupply = trips.Sum(x => 0),
                HourEngineMoving = trips.Sum(x => (double?)x.Duration?.Moving / (double)3600000),
                HourEngineStopped = trips.Sum(x => (double?)x.Duration?.Idling / (double)3600000),
                HourEngineSyrupSupply = trips.Sum(x => 0),
                FuelConsumptionOperation = trips.Sum(x => x.Common.WorkingFuelConsumption),
                FuelConsumptionStopped = trips.Sum(x => x.Common.IdlingFuelConsumption),
                FuelConsumptionDisplacement = trips.Sum(x => x.Common.DislocatingFuelConsumption),
                AvgSpeed = trips.Average(x => x.Common.AverageSpeed),
                AvgSpeedWorked = trips.Average(x => x.Common.AverageWorkingSpeed),
                AvgSpeedManeuver = null,
                AvgSpeedDisplacement = trips.Average(x => x.Common.AverageDislocatingSpeed),
                AvgRpm = (int?)(trips.Average(x => x.Common.AverageRpm)),
                AvgRpmWorked = (int?)(trips.Average(x => x.Common.AverageWorkingRpm)),
                AvgRpmManeuver = null,
                AvgRpmDisplacement = null,
                AvgRpmStopped = null,
                AvgRpmSyrupSupply = null,
                Spray = trips.Sum(x => x.Agri?.ApplicationVolume),
                TotalArea = trips.Sum(x => x.Agri?.WorkingArea),
                TotalAreaOperation = trips.Sum(x => x.Agri?.WorkingArea),
                TotalOdometer = trips.Sum(x => (x.Distance?.EndOdometer) - (x.Distance?.StartOdometer)),
                TotalWeight = null,
            };

            // A single NaN among the ApplicationVolume values makes the whole Sum NaN. In that
            // case the total is replaced by null, so callers never receive NaN.
            if (double.IsNaN(data.Spray.GetValueOrDefault()))
            {
                data.Spray = null;
            }

            return data;
        }

        /// <summary>
        /// Prefers hourmeter readings: the EndHourmeter of the last qualifying trip minus the
        /// StartHourmeter of the first, in the list's order. For example, 100.0 and 104.5 give 4.5
        /// hours. Only if either reading is missing does it fall back to summed ignition time.
        /// </summary>
        public double? CalculateHourmeter(List<DeviceTrip> trips)
        {
            var firstTelemetry = trips.FirstOrDefault(x => x.Duration != null && x.Duration.StartHourmeter != null);
            var lastTelemetry = trips.LastOrDefault(x => x.Duration != null && x.Duration.EndHourmeter != null);

            double? diffBetweenHours =
                lastTelemetry?.Duration.EndHourmeter != null && firstTelemetry?.Duration.StartHourmeter != null ?
                    lastTelemetry.Duration.EndHourmeter - firstTelemetry.Duration.StartHourmeter : null;

            var time = diffBetweenHours ?? CalculateEngineOnTime(trips);

            // A negative difference is clamped to 0 and does not trigger the fallback. Because
            // Math.Max returns a double, the nullable result here is never null.
            return Math.Max(time ?? 0, 0);
        }

        public double? CalculateEngineOnTime(List<DeviceTrip> trips)
        {
            // Only positive Ignition values are counted. Sum over nullable longs returns 0 when no
            // trip qualifies, so an empty list gives 0 hours. For example, 7,200,000 ms of
            // ignition becomes 2.0 hours.
            var timeEngineOn = trips.Where(x => x.Duration?.Ignition != null && x.Duration.Ignition > 0).Sum(x => (long?)x.Duration.Ignition);
            var time = (timeEngineOn != null) ? (timeEngineOn / (double)3600000) : null;

            return Math.Max(time ?? 0, 0);
        }

        /// <summary>
        /// Builds two parallel lists where the same index refers to the same device: its id string
        /// and its hourmeter hours rounded to two decimals. The device order follows HashSet
        /// enumeration, not the order of the trips.
        /// </summary>
        public object CalculateDevicesHourmeter(List<DeviceTrip> trips)
        {
            var deviceIds = trips.Select(x => x.DeviceId).ToHashSet();
            var devices = new List<string>();
            var hourmeters = new List<double>();

            foreach (var deviceId in deviceIds)
            {
                devices.Add(deviceId.ToString());

                // The Where keeps the original order of the trips. That order decides which trips
                // CalculateHourmeter treats as first and last.
                var tripsForDeviceId = trips.Where(x => x.DeviceId == deviceId).ToList();

                var time = CalculateHourmeter(tripsForDeviceId) ?? 0;

                hourmeters.Add(Math.Round(Math.Max(time, 0), 2));
            }

            return new
            {
                Devices = devices,
                Hourmeters = hourmeters
            };
        }

        /// <summary>
        /// Returns the recorded Idling hours unless they differ by more than five percent from a
        /// derived figure, in which case the derived figure is returned. The derived figure is
        /// ignition hours minus the working, dislocating and maneuvering hours.
        /// </summary>
        public double? CalculateIdleHourmeter(List<DeviceTrip> trips)
        {
            var timeEngineOn = trips.Where(x => x.Duration?.Idling != null).Sum(x => (long?)x.Duration.Idling);
            var idleHours = (timeEngineOn != null) ? (timeEngineOn / (double)3600000) : null;

            if (idleHours == null) return null;

            // CalculateEngineOnTime always returns a number, which makes this cast to double safe
            // from null. It counts only positive ignition durations.
            double engineOnTime = (double)CalculateEngineOnTime(trips);

            timeEngineOn = trips.Where(x => x.Duration?.Working != null).Sum(x => (long?)x.Duration.Working);
            double timeWorking = (timeEngineOn != null) ? (timeEngineOn.Value / (double)3600000) : 0;

            timeEngineOn = trips.Where(x => x.Duration?.Dislocating != null).Sum(x => (long?)x.Duration.Dislocating);
            double timeManeuvering = (timeEngineOn != null) ? (timeEngineOn.Value / (double)3600000) : 0;

            timeEngineOn = trips.Where(x => x.Duration?.Maneuvering != null).Sum(x => (long?)x.Duration.Maneuvering);
            double timeDislocationg = (timeEngineOn != null) ? (timeEngineOn.Value / (double)3600000) : 0;

            // The derived engine-busy time adds the three summed durations. Each of those sums is
            // 0 when no trip carries that field.
            var engineOnTimeManual = timeWorking + timeManeuvering + timeDislocationg;

            var idleHoursManual = engineOnTime - engineOnTimeManual;

            var idleHoursValue = (double)idleHours;
            var idleHoursManualValue = (double)idleHoursManual;

            var difference = Math.Abs(idleHoursValue - idleHoursManualValue);
            var minimum = Math.Min(idleHoursValue, idleHoursManualValue);
            // The gap is measured against the smaller of the two values. For example, recorded 2.0
            // and derived 2.08 give 0.08 / 2.0 = 4 percent, so 2.0 is returned. Derived 1.5 gives
            // 0.5 / 1.5 = about 33 percent, so 1.5 is returned.
            var percentage = (difference / minimum) * 100;

            // When the smaller value is zero, the division yields infinity or NaN. Both fail the
            // <= 5 test, so the derived value is returned.
            return percentage <= 5 ? idleHours : idleHoursManual;
        }

        /// <summary>
        /// Works like CalculateDevicesHourmeter, but fills the list with idle hours. The values are
        /// only rounded to two decimals and are not clamped at zero, so a negative derived idle
        /// time is passed through.
        /// </summary>
        public object CalculateDevicesIdleHourmeter(List<DeviceTrip> trips)
        {
            var deviceIds = trips.Select(x => x.DeviceId).ToHashSet();
            var devices = new List<string>();
            var hourmeters = new List<double>();

            foreach (var deviceId in deviceIds)
            {
                devices.Add(deviceId.ToString());

                var tripsForDeviceId = trips.Where(x => x.DeviceId == deviceId).ToList();

                var time = CalculateIdleHourmeter(tripsForDeviceId) ?? 0;

                hourmeters.Add(Math.Round(time, 2));
            }

            return new
            {
                Devices = devices,
                Hourmeters = hourmeters
            };
        }
    }
}
