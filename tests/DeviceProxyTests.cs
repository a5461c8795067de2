using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.User;
using _torveRen.Data.Services;
using _torveRen.Data.Services.Devices;
using MongoDB.Bson;
using Xunit;
using static _torveRen.Common.Enumerator.Telemetry;
using static _torveRen.Tests.DataCoreTests;

namespace _torveRen.Tests;

/// <summary>
/// The device registry, GPS history, latest state and device message stores of Proxies/Device
/// against the local MongoDB and Redis, then the rules they rest on.
/// </summary>
public class DeviceProxyTests
{
    // 08:00 in Brasília (UTC-3).
    private static readonly DateTime T0 = new(2024, 3, 5, 11, 0, 0, DateTimeKind.Utc);

    private static string NewId() => ObjectId.GenerateNewId().ToString();

    private static DeviceGps Gps(ObjectId deviceId, int minute, double latitude, double odometer) => new()
    {
        ID = ObjectId.GenerateNewId(), ID_Device = deviceId, CreationTime = T0.AddMinutes(minute), Latitude = latitude, Longitude = -49.27,
        Speed = 40, DeviceInput = new DeviceInput { Ignition = EnumEventType.ON.ToInt() }, DeviceLinearInput = new DeviceLinearInput(),
        DeviceCanBus = new DeviceCanBus { Odometer = odometer },
    };

    private static DeviceMessageNew Message(ObjectId deviceId, int minute, double? hourmeter = null) => new()
    {
        Id = ObjectId.GenerateNewId(), DeviceId = deviceId, PositionDateTime = T0.AddMinutes(minute), TransmissionReason = TransmissionReason.POSITION_TIME_MOVING,
        Flag = new DeviceMessageNew.FlagData { Ignition = true }, Gps = new DeviceMessageNew.GpsData { Latitude = -25.43, Longitude = -49.27, Hourmeter = hourmeter },
        Telemetry = new DeviceMessageNew.TelemetryData(),
    };

    [Fact]
    public void A_device_is_registered_found_by_search_updated_and_listed_by_company()
    {
        var companyId = NewId();
        var tag = ObjectId.GenerateNewId().ToString()[^8..];
        var proxy = new DeviceProxy();

        var device = proxy.Add(companyId, EnumManufacturer._TORVEREN, 1, "SN" + tag, "(41) 99999-0000", "8955", "vivo", EnumDeviceStatus.ACTIVE, plate: "abc-1d23", name: "Caminhão " + tag);
        // A deleted unit with the same name is not found.
        proxy.Add(companyId, EnumManufacturer._TORVEREN, 1, "SX" + tag, "", "", "", name: "Caminhão " + tag);

        Assert.Equal(("ABC1D23", "41999990000"), (device.Plate, device.TelephoneNumber));
        Assert.Equal(device.ID, Assert.Single(proxy.Search("caminhao " + tag)).ID);

        proxy.UpdateMaxTimeUninterruptedDriving(device.ID_String, 330);

        Assert.Equal(330, proxy.Get(device.ID_String).MaxTimeInUninterruptedDriving);
        // The write waited for the cache, so the cached copy already holds the new value.
        Assert.Equal(330, DeviceCache.Get(device.ID_String).Result.MaxTimeInUninterruptedDriving);

        proxy.UpdateMaxRpmMoving(device.ID_String, 2500, NewId(), "Ana");
        proxy.UpdateMaxRpmStopped(device.ID_String, 1200, NewId(), "Ana");
        proxy.UpdateSetup(device.ID_String, 2.1, T0, 3.4, T0, T0, "35 1234", "7240");
        proxy.UpdateTracer(device.ID_String, "1.2", "G1", T0, null);
        // The seed factor goes into the stored tracer data and keeps its firmware version.
        proxy.UpdateTracer(device.ID_String, 0.5);
        var updated = proxy.Get(device.ID_String);
        Assert.Equal((2500, 1200, 3.4, "1.2", 0.5), (updated.MaxRpmMovingValue, updated.MaxRpmStoppedValue, updated.ModemVersion, updated.Tracer.FirmwareVersion, updated.Tracer.SeedFreqFactor));
        Assert.Equal(2, proxy.GetAllByCompany(companyId).Count);
        Assert.Equal(device.ID, Assert.Single(proxy.GetAllByCompany(companyId, EnumDeviceStatus.ACTIVE)).ID);
    }

    [Fact]
    public void A_Rendavio_device_of_the_Signal_user_given_to_a_client_changes_owner_and_is_replicated_to_Signal()
    {
        const string signalUserId = "5b040d92151d810d70d6181d";
        var users = new UserProxy();
        User NewUser(string name, bool? allDevices = null) => users.Add(NewId(), name, false, "123", "", Guid.NewGuid().ToString("N") + "@example.com", "", "secret1", [], null, null, null,
            userId: allDevices == null ? null : signalUserId, hasPermissionForAllDevices: allDevices);
        var (acting, client, withAll, withoutAll) = (NewUser("Ana"), NewUser("Cliente"), NewUser("Todos", true), NewUser("Alguns", false));
        var devices = new DeviceProxy();
        var device = devices.Add("5e6bc2b87fbbec3c117687a7", EnumManufacturer._TORVEREN, 1, "RS" + NewId()[^8..], "", "", "", EnumDeviceStatus.ACTIVE, name: "Plantadeira");
        devices.AssignToUser(signalUserId, device.ID_String, acting.ID_String, acting.Name);
        devices.AddSubUser(device.ID_String, withAll.ID_String);
        devices.AddSubUser(device.ID_String, withoutAll.ID_String);
        var replications = new DeviceReplicationProxy();

        new DeviceManagerService(devices, users, replications).AssignToUserAndSetAutoReplication(client.ID_String, device.ID_String, acting.ID_String, acting.Name, out var usersChanged);

        Assert.Equal((client.ID, acting.ID_String), (devices.Get(device.ID_String).ID_User.Value, devices.Get(device.ID_String).UpdateUserID));
        // The Signal sub-user with all devices gets the device back; the other one does not.
        Assert.Equal([withAll.ID_String], usersChanged);
        Assert.Equal([withAll.ID_String], devices.Get(device.ID_String).SubUserdId.Keys);
        var replication = replications.GetByDevice(device.ID_String);
        Assert.Equal((client.ID, signalUserId), (replication.ID_Owner, Assert.Single(replication.Users).ID_User.ToString()));
    }

    [Fact]
    public void A_licence_update_replaces_the_stored_licence()
    {
        var proxy = new DeviceLicensesProxy();
        var license = new DeviceLicenses
        {
            _id = ObjectId.GenerateNewId(), DeviceId = ObjectId.GenerateNewId(), SerialNumber = "LC" + NewId()[^8..], RequestUserId = null, Type = EnumLicenseType.TEST,
            PayMode = EnumPaymentMode.Tef, DueDate = T0.AddDays(30), PayDay = null,
        };
        proxy.Insert(license);

        license.Type = EnumLicenseType.ANNUAL;
        license.DueDate = T0.AddDays(365);
        proxy.Update(license);

        var stored = proxy.Get(license._id.ToString());
        Assert.Equal((EnumLicenseType.ANNUAL, T0.AddDays(365)), (stored.Type, stored.DueDate.Value));
    }

    [Fact]
    public void Gps_history_lists_one_devices_positions_in_an_interval()
    {
        ObjectId first = ObjectId.GenerateNewId(), second = ObjectId.GenerateNewId();
        var proxy = new DeviceGpsProxy();
        proxy.Add([Gps(first, 30, -25.43, 1030), Gps(first, 0, -25.40, 1000), Gps(first, 10, -25.41, 1010), Gps(second, 10, -23.55, 7000), Gps(first, 20, -25.42, 1020)]);

        var positions = proxy.GetAll(first.ToString(), true, new Interval(T0.AddMinutes(5), T0.AddMinutes(20)));

        Assert.Equal([1010d, 1020d], positions.OrderBy(x => x.CreationTime).Select(x => x.Odometer));
        Assert.All(positions, x => Assert.Equal(first.ToString(), x.ID_Device));
    }

    [Fact]
    public void Positions_by_city_and_map_points_keep_to_the_ignition_state_asked_for()
    {
        var deviceId = ObjectId.GenerateNewId();
        var (on, off) = (Gps(deviceId, 0, -25.40, 1000), Gps(deviceId, 10, -25.41, 1010));
        off.DeviceInput.Ignition = EnumEventType.OFF.ToInt();
        on.Location = off.Location = new LocationNew { City = "Curitiba" };
        var proxy = new DeviceGpsProxy();
        proxy.Add([on, off]);
        var interval = new Interval(T0, T0.AddMinutes(20));

        Assert.Equal(-25.40, Assert.Single(proxy.GetAllByAddress(deviceId.ToString(), true, "curitiba", interval)).Latitude);
        Assert.Equal(-25.41, Assert.Single(proxy.GetAllByAddress(deviceId.ToString(), false, "curitiba", interval)).Latitude);
        // The map points at any hour with the ignition off, then on.
        Assert.Equal([-25.41], System.Text.Json.JsonSerializer.Deserialize<List<LatLngData>>(proxy.GetLatLngJson([deviceId.ToString()], interval, null, 0, 24, true)).Select(x => x.Lat));
        Assert.Equal([-25.40], System.Text.Json.JsonSerializer.Deserialize<List<LatLngData>>(proxy.GetLatLngJson([deviceId.ToString()], interval, null, 0, 24, false)).Select(x => x.Lat));
    }

    [Fact]
    public void The_blocker_report_lists_a_device_that_moved_with_its_blocker_on_in_the_interval()
    {
        var deviceId = ObjectId.GenerateNewId();
        var blocked = Gps(deviceId, 10, -25.41, 1010);
        (blocked.IsMoving, blocked.DeviceOutput) = (true, new DeviceOutput { Blocker = EnumEventType.ON.ToInt() });
        var proxy = new DeviceGpsProxy();
        proxy.Add([blocked]);

        var report = proxy.GetBlockerReport([deviceId.ToString()], new Interval(T0, T0.AddMinutes(20)));

        Assert.Equal(deviceId, Assert.Single(report).DeviceId);
    }

    [Fact]
    public void A_device_is_in_a_trip_until_its_latest_trip_event_ends_it()
    {
        string userId = NewId(), deviceId = NewId(), lineId = NewId();
        var proxy = new MonitriipProxy();

        proxy.AddStartEndTrip(userId, deviceId, "ABC1D23", "3520", T0, lineId, EnumMonitriipEventType.START);
        Assert.True(proxy.InTrip(deviceId));
        // The end is created a little later, so it is the latest trip event.
        Thread.Sleep(20);
        proxy.AddStartEndTrip(userId, deviceId, "ABC1D23", "3520", T0.AddHours(1), lineId, EnumMonitriipEventType.END);

        Assert.False(proxy.InTrip(deviceId));
    }

    [Fact]
    public void The_latest_position_of_a_device_replaces_the_older_one()
    {
        var deviceId = ObjectId.GenerateNewId();
        var proxy = new DeviceGpsSingleProxy();

        proxy.Save(deviceId.ToString(), Gps(deviceId, 0, -25.40, 1000));
        Until(() => proxy.Get(deviceId.ToString()), x => x != null);
        proxy.Save(deviceId.ToString(), Gps(deviceId, 10, -25.41, 1010));
        proxy.UpdateObservation(deviceId.ToString(), "pneu furado");

        var last = Until(() => proxy.Get(deviceId.ToString()), x => x?.Observation != null && x.CreationTime == T0.AddMinutes(10));
        Assert.Equal((-25.41, 1010d, "pneu furado"), (last.Latitude, last.DeviceCanBus.Odometer.Value, last.Observation));
        Assert.Equal(-25.41, Assert.Single(proxy.GetSimple([deviceId.ToString()])).Latitude);
    }

    [Fact]
    public void The_latest_message_of_a_device_takes_status_driver_area_and_observation()
    {
        var deviceId = ObjectId.GenerateNewId();
        var proxy = new DeviceMessageSingleProxy();
        var message = new DeviceMessage
        {
            Id = ObjectId.GenerateNewId(), DeviceId = deviceId, PositionDateTime = T0, Events = [], Flag = new DeviceMessageFlag(),
            Gps = new DeviceMessageGps { Latitude = -25.43 }, Telemetry = new DeviceMessageTelemetry(), Driver = new DeviceMessageDriver(),
            Info = new DeviceMessageInfo(), Network = new DeviceMessageNetwork { Online = true },
        };

        proxy.Save(deviceId.ToString(), message);
        proxy.Save(deviceId.ToString(), new BelbeVikStatus { DateTime = T0.AddMinutes(5), Speed = 30, Igntion = true, Latitude = -25.5f, Network = EnumNetwork.WIFI });
        // A late report changes nothing and adds no second record.
        proxy.Save(deviceId.ToString(), message);
        proxy.UpdateDriver([message.Id.ToString()], NewId(), "00-AB12");
        proxy.UpdateLastPosition(message.Id.ToString(), new DevicePointOfInterest { Id = NewId(), Name = "Pátio" }, null, null, null, 7);
        proxy.UpdateObservation(deviceId.ToString(), "revisão");

        var single = proxy.Get(deviceId.ToString());
        Assert.Equal((T0.AddMinutes(5), 30f, -25.5, true, Network.WIFI), (single.PositionDateTime, single.Gps.Speed, single.Gps.Latitude, single.Flag.Ignition, single.Network.Source));
        Assert.Equal(("00AB12", "Pátio", 7u, "revisão"), (single.Driver.Code, Assert.Single(single.Area).Name, single.SequenceNumber, single.Observation));
        Assert.Equal(-25.5, Assert.Single(proxy.GetSimple([deviceId.ToString()])).Gps.Latitude);
    }

    [Fact]
    public void Device_messages_are_read_back_by_time_hourmeter_and_in_parallel_parts()
    {
        ObjectId deviceId = ObjectId.GenerateNewId(), other = ObjectId.GenerateNewId();
        var proxy = new DeviceMessageNewProxy(false);
        proxy.Insert([Message(deviceId, 0, hourmeter: 1200), Message(deviceId, 10), Message(deviceId, 20), Message(other, 10, hourmeter: 99)]);

        Assert.Equal(T0.AddMinutes(10), proxy.GetLast(deviceId.ToString(), T0.AddMinutes(20)).PositionDateTime);
        Assert.Equal(T0.AddMinutes(20), proxy.GetLast(deviceId.ToString(), T0.AddMinutes(20), includeTimeEqual: true).PositionDateTime);

        // The position service falls back to the last message that carries an hourmeter.
        var position = new DevicePositionService(proxy).GetDevicePositionWithHourmeter(deviceId.ToString(), null, T0.AddMinutes(30));
        Assert.Equal((1200d, T0), (position.Hourmeter.Value, position.PositionDateTime));

        var interval = new Interval(T0, T0.AddMinutes(20));
        var parts = proxy.GetAllParallelAsync([deviceId.ToString()], interval, 4).Result;
        Assert.Equal(proxy.GetAll([deviceId.ToString()], interval).Select(x => x.Id).Order(), parts.Select(x => x.Id).Order());
        Assert.Equal(3, parts.Count);

        proxy.UpdateOdometer(parts.Select(x => x.Id.ToString()).ToList(), 5000);
        proxy.DeleteByDevices([deviceId], new Interval(T0, T0.AddMinutes(10)));
        Assert.Equal(5000, Assert.Single(proxy.GetAll([deviceId.ToString()], interval)).Gps.Odometer);
    }

    [Fact]
    public void Unlicensed_messages_and_the_submitted_event_queue_keep_their_own_collections()
    {
        var deviceId = ObjectId.GenerateNewId();
        var noLicense = new DeviceMessageNewNoLicenseProxy();
        noLicense.Insert(new DeviceMessageNewNoLicense { Id = ObjectId.GenerateNewId(), DeviceId = deviceId, PositionDateTime = T0, TransmissionReason = TransmissionReason.IGNITION_ON, Flag = new(), Gps = new() });
        var queue = new DeviceMessageNewSubmittedEventProxy();
        queue.Insert([Message(deviceId, 5), Message(deviceId, 1)]);

        Assert.Equal(TransmissionReason.IGNITION_ON, noLicense.GetLast(deviceId.ToString(), T0.AddMinutes(1)).TransmissionReason);
        Assert.Null(new DeviceMessageNewProxy().GetLast(deviceId.ToString(), T0.AddMinutes(1)));

        var queued = queue.GetAll(int.MaxValue).Where(x => x.DeviceId == deviceId).ToList();
        Assert.Equal([T0.AddMinutes(1), T0.AddMinutes(5)], queued.Select(x => x.PositionDateTime));
        queue.Remove(queued.Select(x => x.Id.ToString()).ToList());
        Assert.DoesNotContain(queue.GetAll(int.MaxValue), x => x.DeviceId == deviceId);
    }

    [Fact]
    public void The_latest_udp_tracer_logs_are_those_without_data()
    {
        var imei = (ulong)Random.Shared.NextInt64(1, long.MaxValue);
        var proxy = new BelbeVikTracerLogProxy();
        proxy.Add(new BelbeVikTracerLog { Id = ObjectId.GenerateNewId(), Imei = imei, DateTime = T0, Package = new BelbeVikPackage { Index = 1, Data = [new BelbeVikData { DateTime = T0 }] } });
        proxy.Add(new BelbeVikTracerLog { Id = ObjectId.GenerateNewId(), Imei = imei, DateTime = T0.AddMinutes(1), Package = new BelbeVikPackage() });

        Assert.Equal(T0.AddMinutes(1), Assert.Single(proxy.GetLatest(imei, 1, 10, "Udp")).DateTime);
    }

    [Fact]
    public void Odometer_and_consumption_normalising_drops_backward_runs_and_outliers()
    {
        DeviceGpsData Reading(double? odometer, int? fuel) => new() { ID = NewId(), DeviceCanBus = new DeviceCanBus { Odometer = odometer, FuelConsumption = fuel } };
        var proxy = new DeviceGpsProxy();

        // 90 and 95 fall back from 100 and take the next good reading; 900 is far off the pattern.
        var odometers = proxy.NormalizeOdometer([.. new double[] { 100, 90, 95, 101, 102, 103, 900 }.Select(x => Reading(x, null))]);
        Assert.Equal([100d, 101, 101, 101, 102, 103, 0], odometers.Select(x => x.Odometer.Value));

        var fuel = proxy.NormalizeConsumption([.. new int[] { 10, 12, 11, 14, 16, 50 }.Select(x => Reading(null, x))]);
        Assert.Equal([10, 12, 0, 14, 16, 0], fuel.Select(x => x.DeviceCanBus.FuelConsumption.Value));
    }

    [Fact]
    public void Trips_split_at_ignition_changes_and_hourmeter_sessions_skip_long_gaps()
    {
        DeviceGpsSimpleData Point(int minute, bool on, double speed, double latitude) => new()
        {
            Id = NewId(), CreationTime = T0.AddMinutes(minute), Ignition = (on ? EnumEventType.ON : EnumEventType.OFF).ToInt(), Speed = speed, Latitude = latitude, Longitude = -49.27,
        };
        var device = new Device { ID = ObjectId.GenerateNewId() };

        var trips = new[] { Point(0, false, 0, -25.40), Point(10, true, 0, -25.40), Point(12, true, 60, -25.41), Point(14, true, 80, -25.42), Point(16, false, 0, -25.42) }
            .Trip(device, false);

        // The opening stop reaches back to local midnight; each trip ends where the next begins.
        Assert.Equal([(false, "00:00", "08:10"), (true, "08:10", "08:16"), (false, "08:16", "08:16")], trips.Select(x => (x.IgnitionOn, x.Start.ToString("HH:mm"), x.End.ToString("HH:mm"))));
        Assert.Equal((80d, 35, 2.22), (trips[1].MaxSpeed, trips[1].AverageSpeed, trips[1].Distance));

        DeviceGpsData Position(int minute, bool on, double speed) => new()
        {
            CreationTime = T0.AddMinutes(minute), Ignition = (on ? EnumEventType.ON : EnumEventType.OFF).ToInt(), Speed = speed, Latitude = -25.43, Longitude = -49.27,
        };
        // The 16-minute gap between 11:04 and 11:20 is missing data and adds nothing.
        var session = Assert.Single(new[] { Position(0, true, 0), Position(2, true, 50), Position(4, true, 0), Position(20, true, 0), Position(22, false, 0) }.Materialize(device));
        Assert.Equal((T0, T0.AddMinutes(22), 6d, 2d, 50d), (session.StartTime, session.EndTime, session.TotalIgnitionOn.TotalMinutes, session.TotalMoving.TotalMinutes, session.AverageSpeed));
    }
}
