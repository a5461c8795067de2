/*
 * Stores and queries daily online-percentage records, one per device and state, in a MongoDB
 * collection, using the filter and update builders inherited from the base class. Writes insert
 * whole records, overwrite a fixed set of fields by Id, or set the short id on records that match
 * a device. Reads fetch single records or lists for a user or a set of devices, and compute
 * averages either in memory or with a server-side group stage. Record, device and user ids arrive
 * as strings and are parsed to ObjectId on each call, so a malformed id throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class PercentageOnlineByStateProxy : MongoBaseNew<PercentageOnlineByState>, IPercentageOnlineByState
    {
        public PercentageOnlineByStateProxy() : base(true, true, true, true, false)
        {
        }

        public void Add(PercentageOnlineByState percentageOnlineByState)
        {
            MongoInsert(percentageOnlineByState);
        }

        public void Update(PercentageOnlineByState percentageOnlineByState)
        {
            // A null record is ignored, so no update is sent.
            if (percentageOnlineByState == null)
            {
                return;
            }

            // Only the fields listed here are overwritten; DeviceId, UserId and DeviceShortId keep
            // their stored values.
            MongoUpdate(mongoFilter.Eq(x => x.Id, percentageOnlineByState.Id),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Date, percentageOnlineByState.Date),
                    mongoUpdate.Set(x => x.PercentagemOnline, percentageOnlineByState.PercentagemOnline),
                    mongoUpdate.Set(x => x.State, percentageOnlineByState.State),
                    mongoUpdate.Set(x => x.TotalOnlinePositions, percentageOnlineByState.TotalOnlinePositions),
                    mongoUpdate.Set(x => x.TotalPositions, percentageOnlineByState.TotalPositions),
                    mongoUpdate.Set(x => x.DateLastTrip, percentageOnlineByState.DateLastTrip),
                    mongoUpdate.Set(x => x.CurrentTripTotalPositions, percentageOnlineByState.CurrentTripTotalPositions),
                    mongoUpdate.Set(x => x.CurrentTripTotalOnlinePositions,
                        percentageOnlineByState.CurrentTripTotalOnlinePositions)
                ));
        }

        public void UpdateShortId(string deviceId, uint deviceShortId)
        {
            // Matches on DeviceId rather than record Id, so the short id goes to the records for
            // that device.
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.Set(x => x.DeviceShortId, deviceShortId));
        }

        public PercentageOnlineByState Get(string deviceId, string state, DateTime date)
        {
            // date.Date drops the time of day, so a call with 14:30 searches for records stored at
            // 00:00 on that day.
            return MongoFirstOrDefault(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoFilter.Eq(x => x.Date, date.Date),
                mongoFilter.Eq(x => x.State, state)));
        }

        public PercentageOnlineByState Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<PercentageOnlineByState> GetAll(string userId)
        {
            // The sort by state runs in memory after the whole list is fetched.
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))).OrderBy(x => x.State).ToList();
        }

        public List<PercentageOnlineByState> GetAllByDevice(List<string> devicesId, Interval interval)
        {
            return MongoList(mongoFilter.And(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                    mongoFilter.Gte(x => x.Date, interval.Start.AddHours(-3)),
                    mongoFilter.Lte(x => x.Date, interval.End)))
                .OrderBy(x => x.State).ToList();
        }

        public List<PercentageOnlineByState> GetAllGroupedByState(List<string> devicesId, Interval interval)
        {
            var filters = new List<FilterDefinition<PercentageOnlineByState>>
            {
                mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                mongoFilter.Gte(x => x.Date, interval.Start.Date),
                mongoFilter.Lte(x => x.Date, interval.End.Date)
            };

            // Records at zero or below are dropped before grouping, so a state with only zero
            // records yields no entry. Each group becomes a new record holding the average
            // percentage, with Date and UserId taken from the group's first record. Other fields
            // keep their defaults. Example: values 80, 0 and 60 for one state average to 70.
            return MongoList(mongoFilter.And(filters)).ToList()
                .Where(x => x.PercentagemOnline > 0).GroupBy(x => x.State)
                .Select(p => new PercentageOnlineByState
                {
                    State = p.First().State,
                    PercentagemOnline = p.Average(x => x.PercentagemOnline),
                    Date = p.First().Date,
                    UserId = p.First().UserId
                }).ToList();
        }

        public List<PercentageSummary> GetAllSummaryYearly(List<string> devicesId)
        {
            // The first day of the current month, converted to UTC.
            var now = DateTimeUtil.ToUtc(new DateTime(DateTimeUtil.UtcNow.Year, DateTimeUtil.UtcNow.Month, 1));
            var next = now.AddMonths(1);
            // Runs from five months before this month to the start of next month, which covers six
            // calendar months.
            var interval = new Interval(now.AddMonths(-5), next);

            var filters = new[]
            {
                mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                mongoFilter.Gt(x => x.PercentagemOnline, 0),
                mongoFilter.Gte(x => x.Date, interval.Start.Date),
                mongoFilter.Lte(x => x.Date, interval.End.Date)
            };

            // Groups on the year and month of Date and averages the stored PercentagemOnline
            // field. The names after "$" must match the stored element names.
            var aggregation = new BsonDocument
            {
                {
                    "_id", new BsonDocument
                    {
                        {"Year", new BsonDocument {{"$year", "$Date"}}},
                        {"Month", new BsonDocument {{"$month", "$Date"}}}
                    }
                },
                {"PercentageOnline", new BsonDocument {{"$avg", "$PercentagemOnline"}}}
            };

            // The group output is written to JSON and read back as PercentageSummary objects.
            // PercentageSummary must match the shape of _id and PercentageOnline.
            var list = MongoAggregate(mongoFilter.And(filters)).Group(aggregation).ToList().ToJson();

            var percentageSummaries = BsonSerializer.Deserialize<List<PercentageSummary>>(list);

            if (percentageSummaries == null)
            {
                return null;
            }

            // Null entries are dropped, and the rest are sorted by year and then by month.
            return percentageSummaries.Where(x => x != null)
                .OrderBy(x => x.Year).ThenBy(x => x.Month).ToList();
        }

        public PercentageSummary GetAllSummary(List<string> devicesId, Interval interval)
        {
            var filters = new[]
            {
                mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                mongoFilter.Gt(x => x.PercentagemOnline, 0),
                mongoFilter.Gte(x => x.Date, interval.Start.Date),
                mongoFilter.Lte(x => x.Date, interval.End.Date)
            };

            // The average runs in memory over the fetched records. The zero check is needed
            // because Average throws on an empty sequence.
            var records = MongoList(mongoFilter.And(filters));

            // One summary for the whole interval, keyed by the month and year it starts in.
            return new PercentageSummary
            {
                Id = new _torveRen.Common.Data.Device.KeyData { Year = interval.Start.Year, Month = interval.Start.Month },
                PercentageOnline = records.Count > 0 ? records.Average(x => x.PercentagemOnline) : 0
            };
        }

        public List<PercentageDeviceSummary> GetAllSummaryByDevice(List<string> devicesId, Interval interval)
        {
            return null;
        }
    }
}
