/*
 * Records weather readings per station and reads them back as the newest reading, the newest per
 * station for a set of stations, or the readings inside a time range. Insert writes the reading to
 * Mongo and then passes the same object to WeatherCache, blocking until that finishes. The
 * constructor sets doUseTempCollection48Hr on the base class. CreateIndexes defines the
 * station/time index that these reads filter and sort on.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;

using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.General
{
    public class WeatherHistoryProxy : MongoBaseNew<WeatherHistory>, IWeatherHistory
    {
        public WeatherHistoryProxy() : base(true, false, true, true)
        {
            doUseTempCollection48Hr = true;
        }

        public void Insert(string weatherStationId, double temperature, double windVelocity, string windDirection,
            double humidity, string icon, DateTime dateTime)
        {
            // Temperature is rounded with Math.Round's default banker's rounding, so 21.5 becomes
            // 22 and 22.5 also becomes 22. The other readings are stored as given, and dateTime
            // passes through ToUtc.
            var weather = new WeatherHistory()
            {
                WeatherStationId = ObjectId.Parse(weatherStationId),
                DateTime = dateTime.ToUtc(),
                Temperature = Math.Round(temperature),
                WindVelocity = windVelocity,
                WindDirection = windDirection,
                Humidity = humidity,
                Icon = icon
            };

            MongoInsert(weather);
            
            // The cache call runs on the thread pool and Wait blocks until it completes. If it
            // fails, an AggregateException is thrown after the Mongo insert has already been
            // written.
            Task.Run(async () => await WeatherCache.InputWeatherHistory(weather)).Wait();
        }

        public WeatherHistory GetLast(string weatherStationId)
        {
            // Sorting DateTime descending makes the first match the station's newest reading.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.WeatherStationId, ObjectId.Parse(weatherStationId)), mongoSort.Descending(x => x.DateTime), false, true);
        }

        public List<WeatherHistory> NewGetLastByStationIds(List<string> weatherStationIds)
        {
            // Null or empty input returns an empty list without querying.
            if (weatherStationIds == null || weatherStationIds.Count == 0)
            {
                return new List<WeatherHistory>();
            }
            
            // The ids are parsed and de-duplicated, then matched, then sorted by station and
            // newest time. $group takes $first per station, which after that sort is the newest
            // document, and $replaceRoot turns it back into a WeatherHistory. Example: readings at
            // 10:00 and 11:00 for one station yield only the 11:00 one.
            var aggregate = MongoAggregate(
                    mongoFilter.In(x => x.WeatherStationId, weatherStationIds.Select(ObjectId.Parse).Distinct())
                )
                .Sort(mongoSort.Ascending(x => x.WeatherStationId)
                    .Descending(x => x.DateTime))
                .Group(new BsonDocument
                {
                    { "_id", "$WeatherStationId" },
                    { "history", new BsonDocument("$first", "$$ROOT") }
                })
                .AppendStage<WeatherHistory>(new BsonDocument("$replaceRoot", new BsonDocument("newRoot", "$history")));
            return aggregate.ToList();
        }
        
        public List<WeatherHistory> GetLast(string weatherStationId, DateTime from)
        {
            // Returns readings at or after from, newest first. Here from is converted with ToUtc,
            // unlike the bounds in Get.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.WeatherStationId, ObjectId.Parse(weatherStationId)),
                    mongoFilter.Gte(x => x.DateTime, from.ToUtc())
                ),
                mongoSort.Descending(x => x.DateTime));
        }

        public List<WeatherHistory> Get(string weatherStationId, Interval date)
        {
            // Both bounds are inclusive and are compared as given, without ToUtc, against DateTime
            // values that Insert stored after ToUtc.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.WeatherStationId, ObjectId.Parse(weatherStationId)),
                    mongoFilter.Gte(x => x.DateTime, date.Start),
                    mongoFilter.Lte(x => x.DateTime, date.End)
                )
            );
        }

        internal void CreateIndexes()
        {
            // The compound index puts the station ascending and time descending, the same shape as
            // the station filters and newest-first sorts above.
            MongoIndex(mongoIndexKeys.Ascending(x => x.WeatherStationId)
                .Descending(x => x.DateTime));
            
            // A second index on DateTime alone, for filters on time without a station.
            MongoIndex(mongoIndexKeys.Ascending(x => x.DateTime), null, true);
        }
    }
}
