/*
 * Holds one weather reading as plain serializable data: station and city, station distance,
 * temperature, humidity, wind speed and direction, and the reading time.
 */
using System;

namespace _torveRen.Common.Domain
{
    [Serializable]
    public class DeviceMetricTelemetryWeather
    {
        public string WeatherStationId { get; set; }
        public string City { get; set; }
        public double StationDistance { get; set; }
        public double Temperature { get; set; }
        public double Humidity { get; set; }
        public double WindVelocity { get; set; }
        public string WindDirection { get; set; }
        public DateTime DateTime { get; set; }
    }
}
