/*
 * Averages temperature, humidity and wind speed over messages that carry climate data, and again
 * over the subset whose Working flag is true, treating a missing flag as false.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;

using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Device.Trip.Model;

internal class Climate
{
    internal static ClimateData Run(Dictionary<Compute.TripState, List<int>> indexes, List<DeviceMessageNew> messages, Domain.Device device)
    {
        var _messages = messages.Where(x => x.Telemetry.Climate != null);

        var _trueMessages = _messages.Where(x => x.Flag.Working.GetValueOrDefault());

        return new()
        {
            AverageTemperature = _messages.Where(x => x.Telemetry.Climate.Temperature is not null).Average(x => x.Telemetry.Climate.Temperature),
            AverageHumidity = _messages.Where(x => x.Telemetry.Climate.Humidity is not null).Average(x => (long?)x.Telemetry.Climate.Humidity),
            AverageWindSpeed = _messages.Where(x => x.Telemetry.Climate.WindSpeed is not null).Average(x => x.Telemetry.Climate.WindSpeed),
            AverageWorkingTemperature = _trueMessages.Where(x => x.Telemetry.Climate.Temperature is not null).Average(x => x.Telemetry.Climate.Temperature),
            AverageWorkingHumidity = _trueMessages.Where(x => x.Telemetry.Climate.Humidity is not null).Average(x => (long?)x.Telemetry.Climate.Humidity),
            AverageWorkingWindSpeed = _trueMessages.Where(x => x.Telemetry.Climate.WindSpeed is not null).Average(x => x.Telemetry.Climate.WindSpeed),
        };
    }
}
