/*
 * Reads stored GPS position records from MongoDB for device reports: connection-validity
 * percentages over a time window, filtered or paged position lists, a JSON list of coordinates,
 * and lookups by record id. The percentage methods build a $match stage and a $project stage, run
 * them through MongoAggregate, and turn the result into typed lists by serializing it to JSON and
 * deserializing it again, then count or group in memory. The other methods build legacy Query
 * filters and field exclusions for MongoSelect or MongoSingle. String ids go through
 * ObjectId.Parse, which throws on a malformed id.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.Device;

using System;
using System.Collections.Generic;
using System.Linq;

public partial class DeviceGpsProxy : MongoBase<DeviceGps, MongoSecondary>, IDeviceGps
{
    /// <summary>
    /// Returns one "TODAS" row for all matched positions, then one row per CellProviceName group,
    /// ordered by position count, largest first. Rows come only from groups in the valid set, so a
    /// provider whose positions are all invalid gets no row of its own but still counts in TODAS.
    /// </summary>
    public List<DeviceGpsOnlineAverage> GetSincardOnlineAverage(List<string> devicesId, Interval interval)
    {
        // Keeps positions of the given devices whose CreationTime lies in the interval, both ends
        // inclusive.
        var match = new BsonDocument
        {
            {
                "$match",
                new BsonDocument
                {
                    {
                        "ID_Device",
                        new BsonDocument { { "$in", BsonValue.Create(devicesId.Select(ObjectId.Parse)) } }
                    },
                    {
                        "CreationTime",
                        new BsonDocument
                        {
                            { "$gte", interval.Start },
                            { "$lte", interval.End }
                        }
                    }
                }
            }
        };

        BsonDocument project = new BsonDocument
        {
            {
                "$project",
                new BsonDocument
                {
                    { "Valid", "$DeviceEvent.IsGprsConnectionValid" },
                    { "CellMcc", "$CellMcc" },
                    { "CellMnc", "$CellMnc" }
                }
            }
        };

        // The JSON round trip maps the aggregation output onto DeviceGpsOnline so that Valid and
        // the provider name can be read as typed properties.
        List<DeviceGpsOnline> sincard = MongoDB.Bson.Serialization.BsonSerializer
            .Deserialize<List<DeviceGpsOnline>>(MongoAggregate(match, project).ToJson());

        var valid = sincard.Where(x => x.Valid).ToList();
        var invalid = sincard.Where(x => !x.Valid).ToList();
        // sincardTotalCount keeps the overall total, because totalSincard is overwritten for each
        // group in the loop below and the group shares are taken against this total.
        double valSincard = valid.Count, invalSincard = invalid.Count,
            totalSincard = valSincard + invalSincard, sincardTotalCount = totalSincard;
        // For example, 30 valid and 10 invalid positions give 75. With no matched positions the
        // result is 0/0, so NaN, and Math.Round leaves NaN unchanged.
        var sincardPorcentual = Math.Round((valSincard / (valSincard + invalSincard)) * 100, 2);
        var totalSincardPorcentual = 100d;
        var allAverageSincar =
            new List<DeviceGpsOnlineAverage>
            {
                new DeviceGpsOnlineAverage
                {
                    Name = "TODAS", OnlineAverage = sincardPorcentual, Positions = (int)totalSincard,
                    PositionsAverage = totalSincardPorcentual
                }
            };


        var dVal = valid.GroupBy(x => x.CellProviceName).Select(group => new
        {
            Name = group.Key,
            Count = group.Count()
        });
        var dInval = invalid.GroupBy(x => x.CellProviceName).Select(group => new
        {
            Name = group.Key,
            Count = group.Count()
        });

        foreach (var item in dVal)
        {
            valSincard = item.Count;
            // Looks up the invalid count for the same provider, comparing names without regard to
            // case. A group with a null name never matches, so it counts 0 invalid positions.
            invalSincard =
                dInval?.FirstOrDefault(def => def.Name?.Equals(item.Name, StringComparison.OrdinalIgnoreCase) ?? false)
                    ?.Count ?? 0;
            totalSincard = valSincard + invalSincard;
            // Every group holds at least one valid position, so the divisor here is never zero.
            // For example, 6 valid and 2 invalid out of 40 overall give OnlineAverage 75 and
            // PositionsAverage 20.
            sincardPorcentual = Math.Round((valSincard / (valSincard + invalSincard)) * 100, 2);
            totalSincardPorcentual = Math.Round((totalSincard / sincardTotalCount) * 100, 2);
            allAverageSincar.Add(new DeviceGpsOnlineAverage
            {
                Name = item.Name?.ToUpper() ?? "", OnlineAverage = sincardPorcentual, Positions = (int)totalSincard,
                PositionsAverage = totalSincardPorcentual
            });
        }

        return allAverageSincar.OrderByDescending(x => x.Positions).ToList();
    }

    /// <summary>
    /// Counts valid and invalid LoRa positions with two separate aggregations and returns the valid
    /// share as an unrounded percentage. Records that lack IsLoRaConnectionValid match neither
    /// query. If neither query matches anything, the result is NaN.
    /// </summary>
    public double GetLoRaOnlineAverage(string deviceId, Interval interval)
    {
        var match = new BsonDocument
        {
            {
                "$match",
                new BsonDocument
                {
                    { "ID_Device", new BsonDocument { { "$eq", ObjectId.Parse(deviceId) } } },
                    {
                        "CreationTime",
                        new BsonDocument
                        {
                            { "$gte", interval.Start },
                            { "$lte", interval.End }
                        }
                    },
                    { "DeviceEvent.IsLoRaConnectionValid", new BsonDocument { { "$eq", true } } }
                }
            }
        };

        BsonDocument project = new BsonDocument
        {
            {
                "$project",
                new BsonDocument
                {
                    { "Valid", "$DeviceEvent.IsLoRaConnectionValid" }
                }
            }
        };

        // Records are deserialized only to count them, so their fields are never read.
        double val = MongoDB.Bson.Serialization.BsonSerializer
            .Deserialize<List<object>>(MongoAggregate(match, project).ToJson()).Count;

        match = new BsonDocument
        {
            {
                "$match",
                new BsonDocument
                {
                    { "ID_Device", new BsonDocument { { "$eq", ObjectId.Parse(deviceId) } } },
                    {
                        "CreationTime",
                        new BsonDocument
                        {
                            { "$gte", interval.Start },
                            { "$lte", interval.End }
                        }
                    },
                    { "DeviceEvent.IsLoRaConnectionValid", new BsonDocument { { "$eq", false } } }
                }
            }
        };

        project = new BsonDocument
        {
            {
                "$project",
                new BsonDocument
                {
                    { "Valid", "$DeviceEvent.IsLoRaConnectionValid" }
                }
            }
        };


        double invalid = MongoDB.Bson.Serialization.BsonSerializer
            .Deserialize<List<object>>(MongoAggregate(match, project).ToJson()).Count;


        // For example, 9 valid and 3 invalid positions give 75.
        return (val / (val + invalid)) * 100;
    }

    /// <summary>
    /// Returns one page of the device's positions after a fixed cutoff date, newest first, mapped
    /// to DeviceGpsData. When DeviceInput is missing, Ignition is reported as the OFF code.
    /// </summary>
    public List<DeviceGpsData> GetAllInvalidPositions(string deviceId, Paging paging)
    {
        return MongoSelect(x => x.ID_Device == ObjectId.Parse(deviceId) && x.CreationTime > new DateTime(2000, 1, 1)
            , paging, new Sorting<DeviceGps>(x => x.CreationTime, EnumSortOrder.DESC))
            .Select(x => new DeviceGpsData
            {
                ID = x.ID.ToString(), ID_Device = x.ID_Device.ToString(), Blocker = x.DeviceOutput.Blocker,
                Buzzer = x.DeviceOutput.Buzzer, Speed = x.Speed, IsMobile = x.IsMobile, CreationTime = x.CreationTime,
                Ignition = x.DeviceInput == null ? EnumEventType.OFF.ToInt() : x.DeviceInput.Ignition

            })
            .ToList();
    }

    /// <summary>
    /// Returns all positions of the given devices within the inclusive interval, without the
    /// excluded heavy fields, sorted oldest first in memory.
    /// </summary>
    public List<DeviceGps> GetPositionsSoftLog(List<string> devicesId, Interval interval)
    {
        return MongoSelect(Query.And(Query.In(PropertyName<DeviceGps>(x => x.ID_Device), devicesId.Select(x =>
                (BsonValue)BsonValue.Create(ObjectId.Parse(x)))),
                Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End)), Fields
                .Exclude(PropertyName<DeviceGps>(x => x.Altitude),
                    PropertyName<DeviceGps>(x => x.CableStatus),
                    PropertyName<DeviceGps>(x => x.DeviceComm),
                    PropertyName<DeviceGps>(x => x.DeviceEvent),
                    PropertyName<DeviceGps>(x => x.DeviceOutput),
                    PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                    PropertyName<DeviceGps>(x => x.IsEventOnly),
                    PropertyName<DeviceGps>(x => x.LastEventId), PropertyName<DeviceGps>(x => x.LastRouteId),
                    PropertyName<DeviceGps>(x => x.Location), PropertyName<DeviceGps>(x => x.NorthAngle),
                    PropertyName<DeviceGps>(x => x.SatNum), PropertyName<DeviceGps>(x => x.SpeedRatioOd)))
            .OrderBy(x => x.CreationTime)
            .ToList();
    }

    /// <summary>
    /// Builds an AND of device, interval and either event-type or ignition filters, then serializes
    /// the kept positions as JSON objects holding latitude, longitude and city.
    /// </summary>
    public string GetLatLngJson(List<string> devicesId, Interval interval,
        List<EnumEventLogType> types, int? startHour, int? endHour, bool? ignitionOff)
    {
        var queries = new List<IMongoQuery>
        {
            Query.In(PropertyName<DeviceGps>(x => x.ID_Device), devicesId.Select(x => (BsonValue)BsonValue.Create(ObjectId.Parse(x)))),
            Query.GTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.Start),
            Query.LTE(PropertyName<DeviceGps>(x => x.CreationTime), interval.End)
        };
        // Any value of ignitionOff, true or false, replaces the event-type filter with the
        // ignition filter below (true: ignition off, false: ignition on), so types is ignored
        // whenever ignitionOff is set.
        if (types?.Count > 0 && !ignitionOff.HasValue)
            queries.Add(Query.In(PropertyName<DeviceGps>(x => x.EventsType), types.Select(x => (BsonValue)BsonValue.Create(x))));
        if (ignitionOff.HasValue)
            queries.Add(Query.EQ(PropertyName<DeviceGps>(x => x.DeviceInput.Ignition), ignitionOff.Value ? EnumEventType.OFF.ToInt() : EnumEventType.ON.ToInt()));
      

        // Location, Latitude, Longitude and LocalCreationTime stay included because the filter and
        // the projection below read them.
        var fields = Fields
            .Exclude(PropertyName<DeviceGps>(x => x.Altitude),
                PropertyName<DeviceGps>(x => x.CableStatus),
                PropertyName<DeviceGps>(x => x.DeviceComm),
                PropertyName<DeviceGps>(x => x.DeviceEvent),
                PropertyName<DeviceGps>(x => x.DeviceLinearInput),
                PropertyName<DeviceGps>(x => x.DeviceOutput),
                PropertyName<DeviceGps>(x => x.ID),
                PropertyName<DeviceGps>(x => x.ID_Manufacturer),
                PropertyName<DeviceGps>(x => x.IsEventOnly),
                PropertyName<DeviceGps>(x => x.LastEventId), PropertyName<DeviceGps>(x => x.LastRouteId),
                PropertyName<DeviceGps>(x => x.NorthAngle),
                PropertyName<DeviceGps>(x => x.SatNum), PropertyName<DeviceGps>(x => x.Speed),
                PropertyName<DeviceGps>(x => x.SpeedRatioOd));


        // The hour window is applied in memory on LocalCreationTime with an exclusive end:
        // startHour 8 and endHour 18 keep hours 8 to 17. A null startHour or endHour makes every
        // comparison false, which gives an empty array. A window where start is greater than end
        // does not wrap past midnight, so it keeps nothing.
        return MongoSelect(Query.And(queries), SortBy.Ascending(PropertyName<DeviceGps>(x => x.CreationTime)), fields)
            .Where(w => w.LocalCreationTime.Hour >= startHour && w.LocalCreationTime.Hour < endHour)
            .Select(x => new LatLngData { Lat = x.Latitude, Lng = x.Longitude, City = x.Location.City}).ToJson();
    }    

    /// <summary>
    /// Fetches a single position record by its own id, not by device id.
    /// </summary>
    public DeviceGps Get(string deviceGpsId)
    {
        return MongoSingle(Query.EQ(PropertyName<DeviceGps>(x => x.ID),
            ObjectId.Parse(deviceGpsId)), true);
    }

    /// <summary>
    /// Fetches the records whose ids are in the list in one $in query. Ids that match nothing are
    /// simply missing from the result, and the result does not follow the order of the input list.
    /// </summary>
    public List<DeviceGps> GetAllById(List<string> deviceGpsId)
    {
        return MongoSelect(Query.In(PropertyName<DeviceGps>(x => x.ID),
            deviceGpsId.Select(x =>
                (BsonValue)BsonValue.Create(ObjectId.Parse(x))
            ))).ToList();
    }

}
