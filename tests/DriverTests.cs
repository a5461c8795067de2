using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using Xunit;
using DriverStatistics = _torveRen.Common.Driver.Statistics;

namespace _torveRen.Tests;

public class DriverTests
{
    private static readonly DateTime start = new(2024, 3, 4, 11, 0, 0, DateTimeKind.Utc);

    private static DeviceGpsData Position(Device device, int minute, double speed, double odometer) => new()
    {
        ID_Device = device.ID_String, CreationTime = start.AddMinutes(minute), Ignition = EnumEventType.ON.ToInt(),
        EngineRunning = true, Speed = speed, Odometer = odometer, Latitude = -25.43, Longitude = -49.27,
    };

    private static DeviceEventLog SpeedEvent(Device device, double speed, int seconds) =>
        new() { DeviceId = device.ID, Type = EnumEventLogType.SPEED_EXCEED, Speed = speed, TotalTime = seconds, CreationTime = start };

    private static DeviceMetricRoadsSummaryData Roads(params int[] reached) => new()
    {
        RoadsSummary = [new DeviceMetricRoadData { Events = reached.Select(r => new DeviceMetricRoadEventInfo { MaximumSpeedAllowed = 60, MaximumSpeedReached = r }).ToList() }],
    };

    [Fact]
    public void A_drivers_positions_give_distance_time_and_speeds()
    {
        var device = new Device { ID = ObjectId.GenerateNewId(), MaxSpeed = 80 };
        var positions = new List<DeviceGpsData> { Position(device, 3, 40, 102.5), Position(device, 0, 30, 100), Position(device, 1, 50, 101), Position(device, 4, 60, 103) };

        var result = DriverStatistics.Get(new Driver { ID = ObjectId.GenerateNewId() }, [device], positions, [], new User(), []);

        // 4 minutes of a day on: the percentage shows at least 1.
        Assert.Equal((3d, 240, 1, 45d, 60d, 0), (Math.Round(result.Distance, 6), result.TotalEngineOnInSeconds, result.TotalOnPercentage, result.AverageSpeed, result.MaxSpeed, result.NumberOfStops));
        Assert.Equal(start, Assert.Single(result.DriverDirections).Start);
    }

    [Fact]
    public void Speed_excesses_fall_into_percentage_buckets_on_device_and_road_limits()
    {
        var device = new Device { ID = ObjectId.GenerateNewId(), MaxSpeed = 80 };
        // 84, 92, 100 and 130 km/h are 5, 15, 25 and 62.5% over 80; the 10 s event is under the
        // user's 30 s and counts only in the time.
        var events = new List<DeviceEventLog> { SpeedEvent(device, 84, 60), SpeedEvent(device, 92, 60), SpeedEvent(device, 100, 60), SpeedEvent(device, 130, 60), SpeedEvent(device, 130, 10) };
        var user = new User { NotificationSetting = new NotificationSetting { SecondsToConsiderSpeedExceeded = 30 } };

        // 63, 69, 75 and 95 km/h are 5, 15, 25 and 58% over the road's 60.
        var result = DriverStatistics.Get(new Driver(), [device], [], events, user, [Roads(63, 69), Roads(75, 95)]);

        Assert.Equal((4, 1, 1, 1, 1, 250), (result.NumberOfSpeedExceed, result.NumberOfSpeedExceed0Percent, result.NumberOfSpeedExceed10Percent, result.NumberOfSpeedExceed20Percent, result.NumberOfSpeedExceed50Percent, result.TotalTimeTraveledOverMaximumSpeed));
        Assert.Equal((3, 1, 1, 1), (result.NumberOfSpeedRoadExceed, result.NumberOfSpeedRoadExceed10Percent, result.NumberOfSpeedRoadExceed20Percent, result.NumberOfSpeedRoadExceed50Percent));
    }
}
