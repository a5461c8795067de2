/*
 * Keeps one MongoDB document per driver and date holding journey-hour totals, using the MongoBase
 * helpers for update, delete, select and aggregate. Save writes or replaces the document for a
 * driver and date. Delete removes a driver's documents in a date window. The two read methods
 * filter a list of drivers by the same inclusive date window: one sums the totals per driver, the
 * other counts qualifying days per driver. Every driver and user id arrives as a string and goes
 * through ObjectId.Parse, so a malformed id throws before any query runs.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class DriverJourneySummaryProxy : MongoBase<DriverJourneySummary, MongoSecondary>, IDriverJourneySummary
    {
        public DriverJourneySummaryProxy() : base(true, true, true, false)
        {
        }

        /// <summary>
        /// Each negative total is stored as zero; for example, totalJourney of -2.5 becomes 0 and 8
        /// stays 8. NaN also becomes 0, because NaN &gt; 0 is false.
        /// </summary>
        public void Save(string userId, string driverId, double totalJourney, double totalExtraThirty, double totalExtraFifty, double totalExtraHundred, double totalDirection, double totalMeal, double totalOvernight, double totalNightTrip, double totalBankOfHours, double totalCompensationHours, DateTime date)
        {
            var update = new UpdateBuilder();
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalJourney), totalJourney > 0 ? totalJourney : 0);
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalExtraThirty), totalExtraThirty > 0 ? totalExtraThirty : 0);
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalExtraFifty), totalExtraFifty > 0 ? totalExtraFifty : 0);
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalExtraHundred), totalExtraHundred > 0 ? totalExtraHundred : 0);
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalMeal), totalMeal > 0 ? totalMeal : 0);
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalDirection), totalDirection > 0 ? totalDirection : 0);
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalOvernight), totalOvernight > 0 ? totalOvernight : 0);
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalNightTrip), totalNightTrip > 0 ? totalNightTrip : 0);
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalBankOfHours), totalBankOfHours > 0 ? totalBankOfHours : 0);
            update.Set(PropertyName<DriverJourneySummary>(x => x.TotalCompensationHours), totalCompensationHours > 0 ? totalCompensationHours : 0);
            // Date, DriverId and UserId are set along with the totals, so a newly inserted
            // document carries them.
            update.Set(PropertyName<DriverJourneySummary>(x => x.Date), date);
            update.Set(PropertyName<DriverJourneySummary>(x => x.DriverId), ObjectId.Parse(driverId));
            update.Set(PropertyName<DriverJourneySummary>(x => x.UserId), ObjectId.Parse(userId));

            // With the upsert flag, a document matching this exact driver and DateTime has its
            // fields overwritten, not added to, and a new document is inserted when none matches.
            // Two calls on the same day with different times of day therefore create two
            // documents.
            this.MongoUpdate(Query.And(Query.EQ(PropertyName<DriverJourneySummary>(x => x.DriverId), ObjectId.Parse(driverId)), Query.EQ(PropertyName<DriverJourneySummary>(x => x.Date), date)), update, UpdateFlags.Upsert);
        }
        public void Delete(string driverId, DateTime start, DateTime end)
        {
            // Both ends of the range are inclusive, matching the GetSummary and GetNumberOfTrips
            // filters.
            this.MongoDelete(Query.And(Query.EQ(PropertyName<DriverJourneySummary>(x => x.DriverId), ObjectId.Parse(driverId)), Query.GTE(PropertyName<DriverJourneySummary>(x => x.Date), start), Query.LTE(PropertyName<DriverJourneySummary>(x => x.Date), end)));
        }
        public List<DriverJourneySummaryData> GetSummary(List<string> driversId, DateTime start, DateTime end)
        {
            // The match stage keeps documents whose DriverId is in the parsed list and whose Date
            // lies within start and end inclusive. An empty list matches nothing.
            var match = new BsonDocument 
            {
                {
                    "$match", new BsonDocument
                    {
                        { "DriverId", new BsonDocument { { "$in", BsonValue.Create(driversId.Select(ObjectId.Parse)) } } },
                        { "Date", new BsonDocument { { "$gte", start }, { "$lte", end } }}
                    }
                }
            };
            // The group stage emits one document per driver, with _id set to the DriverId. It sums
            // the listed totals and records the latest Date as MaxDate.
            var group = new BsonDocument
            {
                { 
                    "$group", new BsonDocument 
                    { 
                        { "_id", "$DriverId" },
                        { "TotalJourney", new BsonDocument { { "$sum", "$TotalJourney" } } },
                        { "TotalExtraThirty", new BsonDocument { { "$sum", "$TotalExtraThirty" } } },
                        { "TotalExtraFifty", new BsonDocument { { "$sum", "$TotalExtraFifty" } } },
                        { "TotalExtraHundred", new BsonDocument { { "$sum", "$TotalExtraHundred" } } },
                        { "TotalMeal", new BsonDocument { { "$sum", "$TotalMeal" } } },
                        { "TotalNightTrip", new BsonDocument { { "$sum", "$TotalNightTrip" } } },
                        { "TotalOvernight", new BsonDocument { { "$sum", "$TotalOvernight" } } },
                        { "TotalBankOfHours", new BsonDocument { { "$sum", "$TotalBankOfHours" } } },
                        { "TotalCompensationHours", new BsonDocument { { "$sum", "$TotalCompensationHours" } } },
                        { "MaxDate", new BsonDocument { { "$max", "$Date" } } },
                    } 
                }
            };

            // The aggregate result is round-tripped through JSON into DriverJourneySummaryData. It
            // is then sorted in descending order by NormalHour, with ties broken by
            // ExtraHourThirty, then ExtraHourFifty, then ExtraHourHundred.
            return MongoDB.Bson.Serialization.BsonSerializer.Deserialize<List<DriverJourneySummaryData>>(MongoAggregate(match, group).ToJson()).OrderByDescending(x=>x.NormalHour).ThenByDescending(x=>x.ExtraHourThirty).ThenByDescending(x=>x.ExtraHourFifty).ThenByDescending(x=>x.ExtraHourHundred).ToList();
        }
        public List<DriverTotalJourneyTripSummaryData> GetNumberOfTrips(List<string> driversId, DateTime start, DateTime end)
        {
            var queries = new List<IMongoQuery> { Query.In(PropertyName<DriverJourneySummary>(x => x.DriverId), driversId.Select(x => BsonValue.Create(ObjectId.Parse(x))))
                                                , Query.GTE(PropertyName<DriverJourneySummary>(x=>x.Date), start)
                                                , Query.LTE(PropertyName<DriverJourneySummary>(x => x.Date), end) };

            // All matching documents for every requested driver are loaded at once and then
            // filtered in memory per driver.
            var summaries = MongoSelect(Query.And(queries)).ToList();
            var result = new List<DriverTotalJourneyTripSummaryData>();
            foreach (var driverId in driversId)
            {
                // Only days whose TotalJourney is strictly greater than 1 count as a trip, so a
                // day with 1 is skipped and a day with 1.5 is counted.
                var searchResult = summaries.Where(x => x.DriverId.ToString() == driverId && x.TotalJourney > 1).ToList();

                // Every requested id gets an entry, with a count of zero when nothing matched, and
                // an id repeated in the input gets repeated entries.
                result.Add(new DriverTotalJourneyTripSummaryData { DriverId = driverId, TotalTrip = searchResult != null ? searchResult.Count() : 0 });
            }
            return result;
        }

        internal void CreateIndexes() { }
    }
}
