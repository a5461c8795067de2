using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.General;

public interface IWeatherStation
{
    /// <summary>
    /// Type defaults to CLOUD.
    /// </summary>
    public WeatherStation Insert(string userId, int cityId, string city, string state,
        float latitude, float longitude, EWeatherStationType type = EWeatherStationType.CLOUD);

    /// <summary>
    /// Separate insert for OpenWeather stations, taking no city id.
    /// </summary>
    public WeatherStation InsertOpenWeather(string userId, string city, string state,
        float latitude, float longitude);

    public void Delete(string weatherStationId);

    /// <summary>
    /// Defaults to active CLOUD stations; passing null as type drops the type filter.
    /// </summary>
    public List<WeatherStation> GetAll(string userId, bool isActive = true,
        EWeatherStationType? type = EWeatherStationType.CLOUD);

    public List<WeatherStation> GetAll(string userId, string city, string state);

    /// <summary>
    /// Null type, the default, returns active stations of all types.
    /// </summary>
    public List<WeatherStation> GetAllActive(EWeatherStationType? type = null);

    public WeatherStation? Get(string weatherStationId);
}
