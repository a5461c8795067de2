/*
 * Stores users' weather station records in MongoDB through the MongoBaseNew base class and clears
 * a per-user station cache in WeatherCache whenever stations change. Both insert methods write a
 * new active station, then block until that user's cached station list is removed. Delete is a
 * soft delete that clears IsActive, then reloads the record to find whose cache to remove. Queries
 * filter by user, active flag and station type, where a stored record with no Type field counts as
 * a cloud station.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.General;

public class WeatherStationProxy : MongoBaseNew<WeatherStation>, IWeatherStation
{
    /// <summary>
    /// Every station created by InsertOpenWeather gets this value as its CityId.
    /// </summary>
    public const int OpenWeatherDefaultCityId = -1;

    public WeatherStationProxy()
        :base()
    {
    }
    #region  CRUD
    /// <summary>
    /// ObjectId.Parse throws if userId is null or not a valid ObjectId string, which happens before
    /// anything is written.
    /// </summary>
    public WeatherStation Insert(string userId, int cityId, string city, string state,float latitude,float longitude, EWeatherStationType type = EWeatherStationType.CLOUD)
    {
        var weatherStation = new WeatherStation
        {

            UserId = ObjectId.Parse(userId),
            CreationTime = DateTimeUtil.UtcNow,
            IsActive = true,
            Location = new WeatherLocation
            {
                State = state,
                City = city,
                CityId = cityId,
                Longitude = longitude,
                Latitude=latitude,
            },
            Type = type
        };
        base.MongoInsert(weatherStation);
        // The cache removal runs on the thread pool, and Wait blocks the caller until it
        // completes, so the method returns only after the user's cache entry is gone; a failure
        // there surfaces as an AggregateException after the insert has already succeeded.
        Task.Run(async () => { await WeatherCache.RemoveWeatherStationsForUser(userId);}).Wait();
        return weatherStation;
    }
    public WeatherStation InsertOpenWeather(string userId, string  city, string state, float latitude, float longitude)
    {
        var weatherStation = new WeatherStation
        {

            UserId = ObjectId.Parse(userId),
            CreationTime = DateTimeUtil.UtcNow,
            IsActive = true,
            Location = new WeatherLocation
            {
                State = state,
                City = city,
                CityId=OpenWeatherDefaultCityId,
                Longitude = longitude,
                Latitude = latitude,
            },
            Type = EWeatherStationType.CLOUD
        };
        base.MongoInsert(weatherStation);
        Task.Run(async () => { await WeatherCache.RemoveWeatherStationsForUser(userId); }).Wait();
        return weatherStation;
    }
    public void Delete(string weatherStationId)
    {
        if (weatherStationId == null)
            return;
        // The document stays in the collection with IsActive set to false, so GetAll with isActive
        // false still returns it; an id that matches nothing updates nothing.
        MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(weatherStationId)), mongoUpdate.Set(x => x.IsActive, false));
        // The record must be read after the update because only the id is known here, and its
        // UserId decides which cache entry to clear; Get does not filter on IsActive, so the
        // deactivated station is still found.
        var wStation=Get(weatherStationId);
        if (wStation == null)
            return;
        Task.Run(async () => { await WeatherCache.RemoveWeatherStationsForUser(wStation.UserId.ToString()); }).Wait();
    }
    public List<WeatherStation> GetAll(string userId,bool isActive=true,EWeatherStationType? type=EWeatherStationType.CLOUD )
    {
        if(string.IsNullOrEmpty(userId))
            return new List<WeatherStation>();
        // The type filter has three cases: null ignores Type entirely, CLOUD also matches
        // documents lacking a Type field, and any other value requires the field to exist and
        // equal it.
        if (type == null)
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.IsActive, isActive)));
        else if (type == EWeatherStationType.CLOUD)
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.IsActive, isActive),mongoFilter.Or(mongoFilter.Not(mongoFilter.Exists(x=>x.Type)),mongoFilter.Eq(x=>x.Type,EWeatherStationType.CLOUD))));
        else
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.IsActive, isActive), mongoFilter.Exists(x => x.Type), mongoFilter.Eq(x => x.Type, type.Value)));
    }
    /// <summary>
    /// Unlike the other overload, there is no empty check here, so a null userId throws; only
    /// active stations whose city and state match exactly are returned.
    /// </summary>
    public List<WeatherStation> GetAll(string userId, string city,string state)
    {
        return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
            mongoFilter.Eq(x => x.Location.City, city),
            mongoFilter.Eq(x => x.Location.State, state),
            mongoFilter.Eq(x => x.IsActive, true)));
    }
    /// <summary>
    /// Matches stations across all users, using the same three type cases as GetAll.
    /// </summary>
    public List<WeatherStation> GetAllActive(EWeatherStationType? type=null )
    {
        if (type == null)
            return MongoList(mongoFilter.Eq(x => x.IsActive, true));
        else if(type==EWeatherStationType.CLOUD)
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.IsActive, true), mongoFilter.Or(mongoFilter.Not(mongoFilter.Exists(x => x.Type)), mongoFilter.Eq(x => x.Type, EWeatherStationType.CLOUD))));
        else
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.IsActive, true), mongoFilter.Exists(x => x.Type), mongoFilter.Eq(x => x.Type, type.Value)));
    }

    /// <summary>
    /// Returns null for a null id or when no document matches, whether or not the station is
    /// active.
    /// </summary>
    public WeatherStation Get(string weatherStationId)
    {
        if (weatherStationId == null)
            return null;
        return MongoFirstOrDefault(MongoDB.Driver.Builders<WeatherStation>.Filter.Eq(x=>x.Id,ObjectId.Parse(weatherStationId)));
    }
    #endregion
    #region Db
    internal void CreateIndexes()
    {
        // Supports the per-user filters used by both GetAll overloads.
        MongoIndex(mongoIndexKeys.Ascending(x=>x.UserId));
    }
    #endregion
}
