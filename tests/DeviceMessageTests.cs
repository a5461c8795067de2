using _torveRen.Common.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Proxies.Device;
using MongoDB.Bson;
using Xunit;
using static _torveRen.Common.Enumerator.Telemetry;
using static _torveRen.Tests.DataCoreTests;

namespace _torveRen.Tests;

public class DeviceMessageTests
{
    private static readonly Device device = new() { ID = ObjectId.GenerateNewId(), Manufacturer = 5, SerialNumber = "907000001", MaxSpeed = 80, MaxSpeedTolerance = 10 };

    private static DeviceMessage Old(TransmissionReason reason, float? canSpeed, bool working, bool maneuvering) => new()
    {
        Id = ObjectId.GenerateNewId(), DeviceId = device.ID, PositionDateTime = new DateTime(2024, 3, 4, 8, 0, 0, DateTimeKind.Utc), Events = [reason],
        Gps = new DeviceMessageGps { Latitude = -25.43, Longitude = -49.27, Speed = 10, Odometer = 5000 },
        Flag = new DeviceMessageFlag { Ignition = true, Moving = true, Working = working, Maneuvering = maneuvering },
        Info = new DeviceMessageInfo { DeviceBattery = 80 },
        Network = new DeviceMessageNetwork { Online = true, Gsm = new DeviceMessageGsm { CellMcc = 724, CellMnc = 5 } },
        Telemetry = new DeviceMessageTelemetry { Speed = 70 },
        CanOne = canSpeed == null ? null : new DeviceMessageCanOne { Speed = canSpeed },
    };

    [Fact]
    public void A_device_message_is_translated_and_its_alert_logged_once()
    {
        var message = Old(TransmissionReason.JAMMING_ON, 90, false, false).TranslateToNew();

        var log = Gateway.VerifyAlerts(device, new User(), null, ref message);

        Assert.Equal((EnumEventLogType.JAMMER, device.ID, 90d, true, message.PositionDateTime), (log.Type, log.DeviceId, log.Speed, log.IgnitionOn, log.CreationTime));
        var repeat = Old(TransmissionReason.JAMMING_ON, 90, false, false).TranslateToNew();
        Assert.Null(Gateway.VerifyAlerts(device, new User(), null, ref repeat, message));
    }

    [Theory]
    [InlineData(95f, false, false, 95d, false, true)]
    [InlineData(null, true, true, 70d, false, false)]
    [InlineData(null, false, true, 70d, true, false)]
    public void Translation_prefers_bus_speed_and_splits_moving_into_working_maneuvering_or_dislocating(float? canSpeed, bool working, bool maneuvering, double speed, bool isManeuvering, bool isDislocating)
    {
        var message = Old(TransmissionReason.NONE, canSpeed, working, maneuvering).TranslateToNew();

        Assert.Equal((speed, isManeuvering, isDislocating, 5000d), (message.Telemetry.Speed, message.Flag.Maneuvering, message.Flag.Dislocating, message.Telemetry.Odometer));
    }

    [Theory]
    [InlineData(TransmissionReason.MAX_SPEED_EXCEEDED, 5_000ul, 80d, null)]
    [InlineData(TransmissionReason.MAX_SPEED_EXCEEDED, 20_000ul, 80d, EnumEventLogType.SPEED_EXCEED)]
    [InlineData(TransmissionReason.JAMMING_ON, null, 15d, EnumEventLogType.BATTERY_INTERNAL_LOW)]
    public void Overspeed_under_the_device_tolerance_is_dropped_and_a_low_internal_battery_wins(TransmissionReason reason, ulong? durationMs, double battery, EnumEventLogType? expected)
    {
        var message = Old(reason, null, false, false).TranslateToNew();
        message.Info.Battery = battery;
        message.Flag.OverSpeed = true;
        if (durationMs != null)
            message.EventDetail = new DeviceMessageNew.EventDetailData { Type = EnumEventLogType.SPEED_EXCEED, Duration = durationMs, MaximumValue = 97 };

        var log = Gateway.VerifyAlerts(device, new User(), null, ref message);

        Assert.Equal(expected, log?.Type);
        if (expected == EnumEventLogType.SPEED_EXCEED) Assert.Equal((97d, 20, 80), (log.Speed, log.TotalTime, log.DeviceMaxSpeed));
        Assert.Equal(expected != null || durationMs == null, message.Flag.OverSpeed);
    }

    [Fact]
    public async Task Telemetry_read_with_an_include_list_comes_back_with_the_required_members()
    {
        var message = Old(TransmissionReason.NONE, 95, false, false).TranslateToNew();
        message.DeviceId = ObjectId.GenerateNewId();
        var proxy = new DeviceMessageNewProxy();
        proxy.Insert(message);
        var (deviceId, hour) = (message.DeviceId.ToString(), new Interval(message.PositionDateTime.AddMinutes(-30), message.PositionDateTime.AddMinutes(30)));

        var read = Assert.Single(proxy.GetAllTelemetry(deviceId, hour, x => x.Telemetry.Speed, x => x.DeviceName));
        Assert.Equal((message.PositionDateTime, 95d, -25.43, true), (read.PositionDateTime, read.Telemetry.Speed, read.Gps.Latitude, read.Network.Online));
        Assert.Equal(message.Id, Assert.Single(await proxy.GetAllTelemetryParallelAsync(deviceId, hour, 2, x => x.Telemetry.Speed)).Id);
    }

    [Fact]
    public void A_late_packet_leaves_the_latest_message_and_live_lead_time_reaches_every_listed_device()
    {
        var proxy = new DeviceMessageNewSingleProxy();
        var latest = Old(TransmissionReason.NONE, 95, false, false).TranslateToNew();
        latest.DeviceId = ObjectId.GenerateNewId();
        var late = Old(TransmissionReason.NONE, 40, false, false).TranslateToNew();
        (late.DeviceId, late.PositionDateTime, late.Gps.Latitude) = (latest.DeviceId, latest.PositionDateTime.AddMinutes(-5), -26.0);
        proxy.Merge(latest, 1);
        Until(() => proxy.Get(latest.DeviceId.ToString()), x => x?.PositionDateTime == latest.PositionDateTime);
        proxy.Merge(late, 1);

        var stored = proxy.Get(latest.DeviceId.ToString());
        Assert.Equal((latest.PositionDateTime, -25.43, 95d), (stored.PositionDateTime, stored.Gps.Latitude, stored.Telemetry.Speed));

        var other = ObjectId.GenerateNewId().ToString();
        proxy.GetOrAdd(other);
        Until(() => proxy.Get(other), x => x != null);
        proxy.UpdateLiveLeadTime([latest.DeviceId.ToString(), other], new DeviceSummaryLeadTime { Name = "Rota 1" });
        var listed = Until(() => proxy.GetList([latest.DeviceId.ToString(), other]), x => x.All(y => y.LiveLeadTime != null));
        Assert.Equal(["Rota 1", "Rota 1"], listed.Select(x => x.LiveLeadTime?.Name));
    }

    [Fact]
    public void A_message_without_a_driver_is_stored_as_a_position_without_one()
    {
        var message = Old(TransmissionReason.NONE, 95, false, false).TranslateToNew();
        message.Info.InputVoltage = 12.5;

        var gps = message.TranslateToGps(device);

        Assert.Equal((ObjectId.Empty, null, 95d), (gps.DriverId, gps.DeviceComm.IButton, gps.Speed));
    }

    [Fact]
    public void A_grouped_company_sprayer_counts_the_bus_area_gained_up_to_the_next_point()
    {
        var sprayer = new Device { ID = ObjectId.GenerateNewId(), CompanyId = ObjectId.Parse("588f2e77ba57d02cc837589e"), CanInformation = EnumCanInformation.PVVZ | EnumCanInformation.PVAT };
        DeviceGps Point(int second, double area) => new() { ID_Device = sprayer.ID, CreationTime = new DateTime(2024, 3, 4, 8, 0, second, DateTimeKind.Utc), DeviceCanBus = new() { TotalArea = area },
            DeviceEvent = new(), DeviceInput = new(), DeviceOutput = new(), DeviceLinearInput = new(), DeviceComm = new() };

        var message = Point(0, 12.40).TranslateToNew(sprayer, Point(30, 12.45));

        Assert.Equal(5d, Math.Round(message.Telemetry.WorkedArea.Value, 6));
    }
}
