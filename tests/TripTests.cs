using _torveRen.Common.Device.Trip;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using Xunit;

namespace _torveRen.Tests;

public class TripTests
{
    private static readonly DateTime start = new(2024, 3, 4, 8, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// One report a minute; odometer null leaves the reading out.
    /// </summary>
    private static DeviceMessageNew Report(ObjectId deviceId, int minute, bool ignition, double speed, double? odometer, int? fuel = null) => new()
    {
        Id = ObjectId.GenerateNewId(),
        DeviceId = deviceId,
        PositionDateTime = start.AddMinutes(minute),
        Flag = new DeviceMessageNew.FlagData { Ignition = ignition, Engine = ignition, Moving = speed > 0, Dislocating = speed > 0 },
        Gps = new DeviceMessageNew.GpsData { Latitude = -25.43 - minute / 1000.0, Longitude = -49.27, Speed = speed, Odometer = odometer },
        Telemetry = new DeviceMessageNew.TelemetryData { Speed = speed, Odometer = odometer, FuelLevelOne = fuel },
    };

    private static (User, Device) Owner() =>
        (new User { ID = ObjectId.GenerateNewId() }, new Device { ID = ObjectId.GenerateNewId(), Manufacturer = 5, SerialNumber = "907000001" });

    [Fact]
    public void A_gps_track_splits_into_trips_at_ignition_off_with_distance_and_duration()
    {
        var (user, device) = Owner();
        (device.FuelType, device.FuelCapacity) = (3, 200);
        var track = new List<DeviceMessageNew>
        {
            Report(device.ID, 0, false, 0, 1000),
            // Trip 1: 10 minutes with the odometer from 1000 to 1012 km; the tank of 200 L from 80 % to 65 %.
            Report(device.ID, 1, true, 72, 1000, 80), Report(device.ID, 6, true, 72, 1006), Report(device.ID, 11, true, 72, 1012, 65),
            Report(device.ID, 12, false, 0, 1012),
            // Trip 2: no odometer; 30 minutes at 36 km/h make 18 km.
            Report(device.ID, 40, true, 36, null), Report(device.ID, 55, true, 36, null), Report(device.ID, 70, true, 36, null),
            Report(device.ID, 71, false, 0, null),
        };
        // Reports may come in any order.
        track.Reverse();

        var trips = new Compute(user, device, track, new List<DeviceEventLog>()).Run();

        Assert.Equal(2, trips.Count);
        Assert.Equal((start.AddMinutes(1), start.AddMinutes(12), 11 * 60000d, 12d, true), (trips[0].StartTime, trips[0].EndTime, trips[0].TotalTime, trips[0].Distance.Total, trips[0].Finished));
        Assert.Equal((start.AddMinutes(40), start.AddMinutes(71), 18d), (trips[1].StartTime, trips[1].EndTime, Math.Round(trips[1].Distance.Total.Value, 6)));
        Assert.Equal(trips[0].Distance.EndOdometer, trips[1].Distance.StartOdometer);
        // Without a fuel counter the tank drop gives 30 L, so 12 km at 0.4 km/l emit 30 L × 3.45 of diesel CO2.
        Assert.Equal((30d, 103.5), (trips[0].Common.FuelConsumption, Math.Round(trips[0].Common.Co2Emission.Value, 6)));
        Assert.All(trips, t => Assert.Equal(device.ID, t.DeviceId));
    }

    [Fact]
    public void A_trip_still_running_is_unfinished_one_over_three_days_is_dropped_and_mixed_devices_throw()
    {
        var (user, device) = Owner();
        var running = new List<DeviceMessageNew> { Report(device.ID, 0, true, 50, 10), Report(device.ID, 30, true, 50, 35) };
        var trip = Assert.Single(new Compute(user, device, running, new()).Run());
        Assert.False(trip.Finished);
        Assert.Equal(25d, trip.Distance.Total);

        // Galileo head packs are left out, so a track of head packs only gives no trip.
        var galileo = new Device { ID = device.ID, Manufacturer = 14, SerialNumber = device.SerialNumber };
        var headPacks = running.Select(x => { x.TransmissionReason = _torveRen.Common.Enumerator.Telemetry.TransmissionReason.GALILEO_HEAD_PACK_EVENT; return x; }).ToList();
        Assert.Empty(new Compute(user, galileo, headPacks, new()).Run());

        var long_ = new List<DeviceMessageNew> { Report(device.ID, 0, true, 50, 10), Report(device.ID, 4 * 24 * 60, false, 0, 900) };
        Assert.Empty(new Compute(user, device, long_, new()).Run());

        var mixed = new List<DeviceMessageNew> { Report(device.ID, 0, true, 50, 10), Report(ObjectId.GenerateNewId(), 1, true, 50, 11) };
        Assert.Throws<Exception>(() => new Compute(user, device, mixed, new()));
        Assert.Throws<Exception>(() => new Compute(user, device, running.Take(1).ToList(), new()));
    }

    [Fact]
    public void Time_outside_the_movement_period_runs_to_the_next_inside_hour_or_the_interval_end()
    {
        // Movement allowed 08:00-17:59 every day; the points are hourly in local time.
        var device = new Device { PeriodOfMovement = Enum.GetValues<DayOfWeek>().Select(d => new Period { DayOfWeek = d, Enabled = true, Start = 8, End = 18 }).ToList() };
        var day = new DateTime(2024, 3, 4, 0, 0, 0, DateTimeKind.Local);
        Interval Local(double from, double to) => new(day.AddHours(from).ToUniversalTime(), day.AddHours(to).ToUniversalTime());
        // 07:00 is outside and 08:00 inside: one hour. 18:00-18:30 is wholly outside: half an hour.
        Assert.Equal(TimeSpan.FromHours(1), Extend.GetOutsidePeriod(Local(7, 9), device));
        Assert.Equal(TimeSpan.FromMinutes(30), Extend.GetOutsidePeriod(Local(18, 18.5), device));
    }
}
