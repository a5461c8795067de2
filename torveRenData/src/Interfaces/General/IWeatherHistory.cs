/*
 * Stores weather readings per station and reads them back. GetLast has two overloads: one returns
 * a nullable single reading for one station, the other a list of readings from a given time.
 * NewGetLastByStationIds takes several station ids at once.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.General;

public interface IWeatherHistory
{
    public void Insert(string weatherStationId, double temperature, double windVelocity,
        string windDirection, double humidity, string icon, DateTime dateTime);

    public WeatherHistory? GetLast(string weatherStationId);
    public List<WeatherHistory> NewGetLastByStationIds(List<string> weatherStationIds);

    public List<WeatherHistory> GetLast(string weatherStationId, DateTime from);

    public List<WeatherHistory> Get(string weatherStationId, Interval date);
}
