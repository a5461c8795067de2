/*
 * Runs MongoDB reporting queries over the stored GPS positions. The aggregate methods build
 * BsonDocument stages and pass them to MongoAggregate from the base class. Each result is turned
 * into JSON text and deserialized into a typed list: 15-minute productivity slots, per-device
 * event counts, or the moving times while the blocker output was on. The last-event lookups share
 * a filter on the device id and on DoNeedCheckEvent being false, sort by CreationTime descending,
 * and copy the single entity found into a data object, returning null when nothing matches.
 * GetAllByAddress returns the positions themselves, filtered by ignition state and city.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Common.Utilities;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;

namespace _torveRen.Data.Proxies.Device
{
    /// <inheritdoc cref="MongoBase{TEntity,TContextProvider}" />
    /// <inheritdoc cref="IDeviceGps" />
    public partial class DeviceGpsProxy: MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
    {
        #region Public

        #region Public Methods

        /// <inheritdoc cref="IDeviceGps.GetProductivity(List{string},Interval)" />
        public IEnumerable<DeviceGpsProductivity> GetProductivity(List<string> devices, Interval interval)
        {
            // The $match stage keeps only the listed devices, with CreationTime inside the
            // interval and both ends included, and only points where the ignition input equals the
            // ON value. ObjectId.Parse runs on every id while the stage is built, so one malformed
            // id throws before any query is sent. An empty devices list becomes $in with an empty
            // array, which matches no documents.
            var firstMatch = new BsonDocument { { "$match", new BsonDocument { { "ID_Device", new BsonDocument { { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) } } }, { "CreationTime", new BsonDocument { { "$gte", interval.Start }, { "$lte", interval.End } } }, { "DeviceInput.Ignition", EnumEventType.ON.ToInt() } } } };
            // Despite its name this is a $project stage. It keeps the device and time and turns
            // IsMoving into 1 or 0 so the next $group can add it up. Any value other than exactly
            // true, including a missing field, counts as 0.
            var groupAndProject = new BsonDocument
            {
                { "$project", new BsonDocument
                {
                    { "ID_Device", "$ID_Device" },
                    { "CreationTime", "$CreationTime" },
                    {
                        "Moving",
                        new BsonDocument
                        {
                            {
                                "$cond",
                                new BsonDocument
                                {
                                    { "if", new BsonDocument("$eq", BsonValue.Create(new object[] { "$IsMoving", true })) },
                                    { "then", 1 },
                                    { "else", 0 }
                                }
                            }
                        }
                    }
                } }
            };

            // The first grouping is per device and per 15-minute slot. Interval is the minute
            // minus the minute mod 15, so 10:37 gives 37 - 7 = 30 and 10:14 gives 0. Slots
            // therefore start at minutes 0, 15, 30 and 45. Total counts the points in the slot and
            // Moving adds up the 1/0 flags from the stage above.
            var group = new BsonDocument
            {
                {
                    "$group",
                    new BsonDocument
                    {
                        {
                            "_id",
                            new BsonDocument
                            {
                                { "ID_Device", "$ID_Device" },
                                { "Year", new BsonDocument { { "$year", "$CreationTime" } } },
                                { "Month", new BsonDocument { { "$month", "$CreationTime" } } },
                                { "Day", new BsonDocument { { "$dayOfMonth", "$CreationTime" } } },
                                { "Hour", new BsonDocument { { "$hour", "$CreationTime" } } },
                                {
                                    "Interval",
                                    new BsonDocument
                                    {
                                        {
                                            "$subtract",
                                            BsonValue.Create(new object[]
                                            {
                                                new BsonDocument { { "$minute", "$CreationTime" } },
                                                new BsonDocument
                                                {
                                                    { "$mod", BsonValue.Create(new object[] { new BsonDocument { { "$minute", "$CreationTime" } }, 15 }) }
                                                }
                                            })
                                        }
                                    }
                                }
                            }
                        },
                        {
                            "Total",
                            new BsonDocument
                            {
                                { "$sum", 1 }
                            }
                        },
                        {
                            "Moving",
                            new BsonDocument
                            {
                                { "$sum", "$Moving" }
                            }
                        }
                    }
                }
            };

            // The second grouping drops the device from the key, so each time slot adds up Total
            // and Moving across all devices. $addToSet collects the distinct device ids that
            // reported in that slot, which means a device counts once per slot however many points
            // it sent.
            var groupDevices = new BsonDocument { { "$group", new BsonDocument { { "_id", new BsonDocument { { "Year", "$_id.Year" }, { "Month", "$_id.Month" }, { "Day", "$_id.Day" }, { "Hour", "$_id.Hour" }, { "Interval", "$_id.Interval" } } }, { "Total", new BsonDocument { { "$sum", "$Total" } } }, { "Moving", new BsonDocument { { "$sum", "$Moving" } } }, { "Devices", new BsonDocument { { "$addToSet", "$_id.ID_Device" } } } } } };

            // The stages run in the order given, because each one reads fields made by the one
            // before it. The slot key is rebuilt as a UTC DateTime with Interval used as the
            // minute, so Hour 14 with Interval 45 becomes 14:45:00. The sort by DateTime puts the
            // slots in time order, since $group output has no set order. The Select and OrderBy
            // are deferred and only run when the caller enumerates the result.
            return BsonSerializer.Deserialize<List<DeviceGpsProductivityData>>(MongoAggregate(firstMatch, groupAndProject, group, groupDevices).ToJson())
                .Select(x => new DeviceGpsProductivity
                {
                    DateTime = DateTime.SpecifyKind(new DateTime(x.Key.Year, x.Key.Month, x.Key.Day, x.Key.Hour, x.Key.Interval, 0), DateTimeKind.Utc),
                    Total = x.Total,
                    Moving = x.Moving,
                    Devices = x.Devices
                }).OrderBy(x => x.DateTime);
        }

        /// <inheritdoc cref="IDeviceGps.GetStat(Interval)" />
        public List<DeviceEventStatData> GetStat(Interval interval)
        {
            // Only the lower bound filters here: every record from interval.Start onward counts,
            // with no end limit.
            var firstMatch = new BsonDocument { { "$match", new BsonDocument { { "CreationTime", new BsonDocument { { "$gte", interval.Start } } } } } };
            var group = new BsonDocument { { "$group", new BsonDocument { { "_id", "$ID_Device" }, { "Total", new BsonDocument { { "$sum", 1 } } } } } };
            // $limit comes after $group and no $sort stage is present. It keeps the first ten
            // device groups in whatever order $group emits them, each with its record count in
            // Total.
            var limit = new BsonDocument("$limit", 10);

            return BsonSerializer.Deserialize<List<DeviceEventStatData>>(MongoAggregate(firstMatch, group, limit).ToJson());
        }

        /// <inheritdoc cref="IDeviceGps.GetBlockerReport(List{string},Interval)" />
        public List<DeviceBlockerData> GetBlockerReport(List<string> devices, Interval interval)
        {
            // The first stage matches the listed devices inside the inclusive interval, but only
            // points where the device was moving and the Blocker output was ON. The second stage
            // groups by device and collects those CreationTime values in "times". $addToSet merges
            // equal timestamps and gives no order. Devices without a matching point do not appear
            // in the list at all.
            BsonDocument[] pipeline =
            {
                new BsonDocument { { "$match", new BsonDocument
                {
                    { "ID_Device", new BsonDocument
                    {
                        { "$in", BsonValue.Create(devices.Select(ObjectId.Parse)) }
                    } },
                    { "CreationTime", new BsonDocument
                    {
                        { "$gte", interval.Start },
                        { "$lte", interval.End }
                    } },
                    { "IsMoving", true }, { "DeviceOutput.Blocker", EnumEventType.ON.ToInt() }
                } } },

                new BsonDocument { { "$group", new BsonDocument
                {
                    { "_id", "$ID_Device" },
                    { "times", new BsonDocument
                    {
                        { "$addToSet", "$CreationTime" }
                    } }
                }}}
            };

            return BsonSerializer.Deserialize<List<DeviceBlockerData>>(MongoAggregate(pipeline).ToJson());
        }

        /// <inheritdoc cref="IDeviceGps.GetLastEvent(string,DateTime,bool)" />
        public DeviceGpsEventData GetLastEvent(string deviceId, DateTime before, bool withDriver = false)
        {
            // Mongo DB Query
            var queryParams = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.LT(PropertyName<DeviceGps>(x => x.CreationTime), before.ToUtc()),
                Query.EQ(PropertyName<DeviceGps>(x => x.DoNeedCheckEvent), false)
            };

            // With withDriver set, records whose DriverId equals ObjectId.Empty are left out, so
            // the newest event found is one that has a driver.
            if (withDriver)
                queryParams.Add(Query.NE(PropertyName<DeviceGps>(x => x.DriverId), ObjectId.Empty)); // Don't Use Empty String

            // The filter keeps CreationTime strictly before the given moment, converted with
            // ToUtc, so an event at exactly that time is left out. It also keeps only records with
            // DoNeedCheckEvent false. Sorting by CreationTime descending makes the single record
            // returned the latest one that qualifies.
            var entity = NewMongoSingle(Query.And(queryParams), MongoDB.Driver.Builders.SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)));


            if (entity == null)
                return null;

            // Object ids become strings here: the record's own id comes through ID_String, and the
            // device and driver ids through ToString. A missing MemoryIndex becomes 0.
            return new DeviceGpsEventData
            {
                Id = entity.ID_String,
                CreationTime = entity.CreationTime,
                DeviceComm = entity.DeviceComm,
                DeviceEvent = entity.DeviceEvent,
                DeviceId = entity.ID_Device.ToString(),
                DeviceInput = entity.DeviceInput,
                DeviceLinearInput = entity.DeviceLinearInput,
                DeviceOutput = entity.DeviceOutput,
                Latitude = entity.Latitude,
                Longitude = entity.Longitude,
                Speed = entity.Speed,
                DevicePointOfInterest = entity.PointOfInterest,
                DeviceGeoFence = entity.GeoFence,
                DeviceCanBus = entity.DeviceCanBus,
                MemoryIndex = entity.MemoryIndex.GetValueOrDefault(),
                DriverId = entity.DriverId.ToString(),
                EngineRunning = entity.EngineRunning,
                IsReconstruction = entity.IsReconstruction,
                IsLoraMessage = entity.IsLoraMessage,
                IsMoving = entity.IsMoving,
                IsRunningOutsidePeriod = entity.IsRunningOutsidePeriod
            };
        }

        /// <inheritdoc cref="IDeviceGps.GetLastSubmittedEvent(string,DateTime,bool)" />
        public DeviceGpsSubmittedEvent GetLastSubmittedEvent(string deviceId, DateTime before, bool withDriver = false)
        {
            // The filter is the same as in the DateTime overload of GetLastEvent: the device,
            // strictly before the given time, DoNeedCheckEvent false, and optionally a driver. The
            // lookup here goes through MongoSingle with a third argument of true rather than
            // through NewMongoSingle.
            var queryParams = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.LT(PropertyName<DeviceGps>(x => x.CreationTime), before.ToUtc()),
                Query.EQ(PropertyName<DeviceGps>(x => x.DoNeedCheckEvent), false)
            };

            if (withDriver)
                queryParams.Add(Query.NE(PropertyName<DeviceGps>(x => x.DriverId), ObjectId.Empty)); // Don't Use Empty String

            var entity = MongoSingle(Query.And(queryParams), MongoDB.Driver.Builders.SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)), true);


            if (entity == null)
                return null;

            // Id is a newly generated ObjectId, not the id of the stored record, so each call
            // gives a different Id for the same event. DeviceId and DriverId stay as ObjectId
            // values, and a missing MemoryIndex becomes 0.
            return new DeviceGpsSubmittedEvent
            {
                Id = ObjectId.GenerateNewId(),
                CreationTime = entity.CreationTime,
                DeviceComm = entity.DeviceComm,
                DeviceEvent = entity.DeviceEvent,
                DeviceId = entity.ID_Device,
                DeviceInput = entity.DeviceInput,
                DeviceLinearInput = entity.DeviceLinearInput,
                DeviceOutput = entity.DeviceOutput,
                Latitude = entity.Latitude,
                Longitude = entity.Longitude,
                Speed = entity.Speed,
                DevicePointOfInterest = entity.PointOfInterest,
                DeviceGeoFence = entity.GeoFence,
                DeviceCanBus = entity.DeviceCanBus,
                Memoryindex = entity.MemoryIndex.GetValueOrDefault(),
                DriverId = entity.DriverId,
                EngineRunning = entity.EngineRunning,
                IsReconstruction = entity.IsReconstruction,
                IsLoraMessage = entity.IsLoraMessage,
                IsRunningOutsidePeriod = entity.IsRunningOutsidePeriod
            };
        }

        /// <inheritdoc cref="IDeviceGps.GetLastEvent(string,Nullable{long})" />
        public DeviceGpsEventData GetLastEvent(string deviceId, long? memoryIndex = null)
        {
            // There is no time bound in this overload. Without a memory index it returns the
            // newest record for the device that has DoNeedCheckEvent set to false.
            var queryParams = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.EQ(PropertyName<DeviceGps>(x => x.DoNeedCheckEvent), false)
            };
            // With a memory index, the record must carry exactly that MemoryIndex and must not be
            // a reconstruction. Records with IsReconstruction set that share the index are never
            // returned by this call.
            if (memoryIndex.HasValue)
                queryParams.Add(Query.And(Query.EQ(PropertyName<DeviceGps>(gps => gps.MemoryIndex), memoryIndex),
                    Query.EQ(PropertyName<DeviceGps>(gps => gps.IsReconstruction), false)));

            // The field exclusion cuts down what the server sends back. Excluded fields keep their
            // default values in the entity that this method maps from.
            var entity = NewMongoSingle(Query.And(queryParams), MongoDB.Driver.Builders.SortBy.Descending(PropertyName<DeviceGps>(x => x.CreationTime)), 
                MongoDB.Driver.Builders.Fields.Exclude(
                    PropertyName<DeviceGps>(x => x.CableStatus),
                    PropertyName<DeviceGps>(x => x.PointOfInterest),
                    PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                    PropertyName<DeviceGps>(x => x.PositionNotValid),
                    PropertyName<DeviceGps>(x => x.IsEventOnly),
                    PropertyName<DeviceGps>(x => x.LastEventId),
                    PropertyName<DeviceGps>(x => x.LastRouteId),
                    PropertyName<DeviceGps>(x => x.Location),
                    PropertyName<DeviceGps>(x => x.NorthAngle),
                    PropertyName<DeviceGps>(x => x.SatNum),
                    PropertyName<DeviceGps>(x => x.Type),
                    PropertyName<DeviceGps>(x => x.GprsQuality),
                    PropertyName<DeviceGps>(x => x.Hdop),
                    PropertyName<DeviceGps>(x => x.IsLastPosition),
                    PropertyName<DeviceGps>(x => x.SpeedRatioOd)));

            if (entity == null)
                return null;

            // The data object is built the same way as in the other GetLastEvent overload. The
            // record id comes from ID_String, device and driver ids are turned into strings, and a
            // missing MemoryIndex becomes 0.
            return new DeviceGpsEventData
            {
                Id = entity.ID_String,
                CreationTime = entity.CreationTime,
                DeviceComm = entity.DeviceComm,
                DeviceEvent = entity.DeviceEvent,
                DeviceId = entity.ID_Device.ToString(),
                DeviceInput = entity.DeviceInput,
                DeviceLinearInput = entity.DeviceLinearInput,
                DeviceOutput = entity.DeviceOutput,
                Latitude = entity.Latitude,
                Longitude = entity.Longitude,
                Speed = entity.Speed,
                DevicePointOfInterest = entity.PointOfInterest,
                DeviceGeoFence = entity.GeoFence,
                DeviceCanBus = entity.DeviceCanBus,
                MemoryIndex = entity.MemoryIndex.GetValueOrDefault(),
                DriverId = entity.DriverId.ToString(),
                EngineRunning = entity.EngineRunning,
                IsReconstruction = entity.IsReconstruction,
                IsLoraMessage = entity.IsLoraMessage
            };
        }

        /// <inheritdoc cref="IDeviceGps.GetAllByAddress(string,bool,string,Interval)" />
        public List<DeviceGps> GetAllByAddress(string deviceId, bool ignitionOn, string city, Interval interval)
        {
            // Mongo DB Query
            var queryParams = new List<IMongoQuery>
            {
                Query.EQ(PropertyName<DeviceGps>(x => x.ID_Device), ObjectId.Parse(deviceId)),
                Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End),
                Query.EQ(PropertyName<DeviceGps>(x => x.DeviceInput.Ignition), ignitionOn ? EnumEventType.ON.ToInt() : EnumEventType.OFF.ToInt()),
                Query.Matches(PropertyName<DeviceGps>(x => x.Location.City), BsonRegularExpression.Create(new Regex(Text.MapCharsForRegex(city, false), RegexOptions.IgnoreCase)))
            };
            
            // Every condition must hold. CreationTime must lie within the interval with both ends
            // included. The ignition input must equal ON or OFF, as ignitionOn chooses. The city
            // must match a case-insensitive regex built from the text that Text.MapCharsForRegex
            // returns for it. Query.Matches finds the pattern anywhere in Location.City, since the
            // code adds no anchors. The projection leaves out many fields, ID among them, and
            // MongoSelect is called with false as its third argument.
            var entity = MongoSelect(
                Query.And(queryParams),
                MongoDB.Driver.Builders.Fields.Exclude(
                    PropertyName<DeviceGps>(x => x.Altitude),
                    PropertyName<DeviceGps>(x => x.CableStatus),
                    PropertyName<DeviceGps>(x => x.DeviceComm),
                    PropertyName<DeviceGps>(x => x.DeviceEvent),
                    PropertyName<DeviceGps>(x => x.DeviceInput),
                    PropertyName<DeviceGps>(x => x.DeviceLinearInput),
                    PropertyName<DeviceGps>(x => x.DeviceOutput),
                    PropertyName<DeviceGps>(x => x.ID),
                    PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                    PropertyName<DeviceGps>(x => x.IsEventOnly),
                    PropertyName<DeviceGps>(x => x.LastEventId),
                    PropertyName<DeviceGps>(x => x.LastRouteId),
                    PropertyName<DeviceGps>(x => x.NorthAngle),
                    PropertyName<DeviceGps>(x => x.SatNum),
                    PropertyName<DeviceGps>(x => x.Speed),
                    PropertyName<DeviceGps>(x => x.SpeedRatioOd)
                    ),
                false
                ).ToList();

            // ToList has already loaded every matching position, so the caller gets a full list,
            // empty when nothing matches.
            return entity;
        }

        #endregion Public Methods

        #endregion Public
    }
}
