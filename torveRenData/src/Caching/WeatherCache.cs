/*
 * Caches three things: weather station lists per user (WEATHER_STATION_TYPE), the latest weather
 * history per station (WEATHER_HISTORY), and per-user, per-day history lists
 * (WEATHER_HISTORY_FILTERED). Reads try the cache, fall back to WeatherStationProxy or
 * WeatherHistoryProxy on a miss, and store only non-empty results. GetAllActiveByLocation and
 * GetHistoriesByUserAndDay both get their stations through GetAllActive, so they share its
 * per-user cache entry. Exceptions are logged to the console rather than thrown, and the remove
 * methods invalidate entries for one user, a list of users, or a whole key type.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Proxies.General;

namespace _torveRen.Data.Caching;

public class WeatherCache
{
    public static async Task<List<WeatherStation>> GetAllActive(string userId)
    {
        var wStations = new List<WeatherStation>();
        try
        {
            wStations = await CacheBase<List<WeatherStation>>.GetAsync(EnumCacheType.WEATHER_STATION_TYPE, userId);
            // An empty cached list counts as a miss. An empty proxy result is not stored, so a
            // user without stations reaches the proxy on every call.
            if (wStations == null || wStations.Count == 0)
            {
                wStations = new WeatherStationProxy().GetAll(userId, true);
                if (wStations != null && wStations.Count > 0)
                    await CacheBase<List<WeatherStation>>.PutAsync(EnumCacheType.WEATHER_STATION_TYPE, userId, wStations);
                else
                    wStations = new List<WeatherStation>();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao acessar estações meteorológicas filtradas para user: {ex.Message}");
            Console.WriteLine($"Stack: {ex.StackTrace}");
        }

        return wStations;
    }


    public static async Task<List<WeatherStation>> GetAllActiveByLocation(string userId, string city, string state)
    {
        List<WeatherStation> filteredStations = new List<WeatherStation>();
        try
        {
            var wStations = await GetAllActive(userId);
            // Matches city and state by ordinal comparison that ignores case, so "campinas"
            // matches "Campinas". A station without a Location is compared as "" on both fields.
            // Any failure leaves the empty list from above.
            filteredStations = wStations.FindAll(x =>
                string.Equals(x.Location?.City ?? "", city, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(x.Location?.State ?? "", state, StringComparison.OrdinalIgnoreCase));
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao acessar estações meteorológicas filtradas para user e localização {userId}: {ex.Message}");
            Console.WriteLine($"Stack: {ex.StackTrace}");
        }

        return filteredStations;
    }

    public static async Task RemoveWeatherStationsForUser(string userId)
    {
        try
        {
            await CacheBase<List<WeatherStation>>.RemoveAsync(EnumCacheType.WEATHER_STATION_TYPE, userId);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de estação meteorológica do user {userId}: {ex.Message}");
        }
    }

    public static async Task RemoveWeatherStationsForUsers(List<string> usersId)
    {
        // A failure for one user is logged, and the loop goes on with the next user.
        foreach (var userId in usersId)
        {
            try
            {
                await CacheBase<List<WeatherStation>>.RemoveAsync(EnumCacheType.WEATHER_STATION_TYPE, userId);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Erro ao invalidar cache de estação meteorológica do user {userId}: {ex.Message}");
            }
        }
    }

    public static async Task RemoveAllWeatherStationsForAllUsers()
    {
        try
        {
            // Removes the station lists of every user. Per-day history lists under
            // WEATHER_HISTORY_FILTERED are kept, even though they were built from those lists.
            await CacheBase<List<WeatherStation>>.RemoveAllKeysOfType(EnumCacheType.WEATHER_STATION_TYPE);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de estações metorológicas para usuários: {ex.Message}");
        }
    }


    public static async Task InputWeatherHistory(WeatherHistory weather)
    {
        if (weather == null)
            return;

        try
        {
            // Keyed by station id, so each station holds one entry, the last one written.
            // GetLastWeatherHistory reads the same key.
            await CacheBase<WeatherHistory>.PutAsync(EnumCacheType.WEATHER_HISTORY, weather.WeatherStationId.ToString(), weather);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao inserir weather history: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }
    }

    public static async Task UpdateWeatherHistory(WeatherHistory weather)
    {
        if (weather == null)
            return;

        try
        {
            // An update is the same write as InputWeatherHistory.
            await InputWeatherHistory(weather);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao atualizar weather history: {ex.Message}");
            Console.WriteLine(ex.StackTrace);
        }
    }

    public static async Task<WeatherHistory> GetLastWeatherHistory(string weatherStationId)
    {
        WeatherHistory weather = null;
        try
        {
            weather = await CacheBase<WeatherHistory>.GetAsync(EnumCacheType.WEATHER_HISTORY, weatherStationId);

            if (weather == null)
            {
                // On a miss the proxy's latest record is loaded, and only a non-null result is
                // written back.
                weather = new WeatherHistoryProxy().GetLast(weatherStationId);
                if (weather != null)
                    await CacheBase<WeatherHistory>.PutAsync(EnumCacheType.WEATHER_HISTORY, weatherStationId, weather);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao acessar último histórico climático: {ex.Message}");
            Console.WriteLine($"Stack: {ex.StackTrace}");
        }
        return weather;
    }

    public static async Task<List<WeatherHistory>> GetHistoriesByUserAndDay(string userId, DateTime date)
    {
        List<WeatherHistory> allHistories = null;
        // The key is the user id and the date's own calendar day as yyyyMMdd. The time part is
        // ignored, so any time on the same day shares one entry.
        string key = $"{userId}:{date:yyyyMMdd}";
        try
        {
            allHistories = await CacheBase<List<WeatherHistory>>.GetAsync(EnumCacheType.WEATHER_HISTORY_FILTERED, key);
            // An empty cached list counts as a miss and is rebuilt.
            if (allHistories == null || allHistories.Count == 0)
            {
                allHistories = new List<WeatherHistory>();

                var wStations = await GetAllActive(userId);
                if (wStations == null || wStations.Count == 0)
                    return allHistories;

                var yesterday = date.AddDays(-1).Date;
                // The window runs from midnight of the day before to one second before the end of
                // the day after. For a date at 14:30 on day D: yesterday is D-1 00:00, tomorrow is
                // D+2 00:00, and end is D+1 23:59:59, three whole days.
                var tomorrow = date.AddDays(1).Date.AddDays(1);
                var end = tomorrow.AddSeconds(-1);
                var interval = new Interval(yesterday, end);
                // Each station is queried separately through a new proxy, with the same interval.
                foreach (var weatheStation in wStations)
                {
                    var weatherStationId = weatheStation.Id.ToString();
                    var city = weatheStation.Location?.City;
                    var state = weatheStation.Location?.State;
                    var latitude = weatheStation.Location?.Latitude ?? 0;
                    // A station without a Location gets 0 for latitude and longitude.
                    var longitude = weatheStation.Location?.Longitude ?? 0;

                    var histories = new WeatherHistoryProxy().Get(weatherStationId, interval);
                    foreach (var weatherHistory in histories)
                    {
                        if (weatherHistory == null) continue;

                        // Each record is copied with the station's city, state and coordinates
                        // added and Icon left empty.
                        WeatherHistory history = new()
                        {
                            WeatherStationId = weatherHistory.WeatherStationId,
                            Temperature = weatherHistory.Temperature,
                            Humidity = weatherHistory.Humidity,
                            WindVelocity = weatherHistory.WindVelocity,
                            WindDirection = weatherHistory.WindDirection,
                            Icon = "",
                            DateTime = weatherHistory.DateTime,
                            City = city,
                            State = state,
                            Latitude = latitude,
                            Longitude = longitude
                        };
                        allHistories.Add(history);
                    }
                }

                if (allHistories.Count > 0)
                    await CacheBase<List<WeatherHistory>>.PutAsync(EnumCacheType.WEATHER_HISTORY_FILTERED, key, allHistories, 30);
            }
            else
            {
                // On a hit the caller gets new objects built field by field, so only the fields
                // listed here are carried over.
                allHistories = allHistories.Select(h => new WeatherHistory
                {
                    WeatherStationId = h.WeatherStationId,
                    Temperature = h.Temperature,
                    Humidity = h.Humidity,
                    WindVelocity = h.WindVelocity,
                    WindDirection = h.WindDirection,
                    Icon = h.Icon,
                    DateTime = h.DateTime,
                    City = h.City,
                    State = h.State,
                    Latitude = h.Latitude,
                    Longitude = h.Longitude
                }).ToList();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro Redis ao acessar históricos climáticos do user {userId}: {ex.Message}");
            Console.WriteLine($"Stack: {ex.StackTrace}");
        }
        // A list that was never assigned, because the cache read threw, becomes empty.
        return allHistories ?? [];
    }
    public static async Task RemoveAllWeatherHistoriesForAllUsers()
    {
        try
        {
            // Clears only the per-day lists. Station lists and each station's latest history stay.
            await CacheBase<List<WeatherHistory>>.RemoveAllKeysOfType(EnumCacheType.WEATHER_HISTORY_FILTERED);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao invalidar cache de estações metorológicas para usuários: {ex.Message}");
        }
    }

}
