using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Tracking.Command;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Proxies.Device;
using MongoDB.Bson;
using Xunit;

namespace _torveRen.Tests;

/// <summary>
/// Machine telemetry and macros, diagnostics and dashboards, trips, and device commands, alerts
/// and groups of Proxies/Device against the local MongoDB and Redis, then the rules they rest on.
/// </summary>
public class DeviceTelemetryTests
{
    static DeviceTelemetryTests() => CacheConnection.Environment = CacheConnection.CacheEnvironment.Development;

    // 08:00 in Brasília (UTC-3).
    private static readonly DateTime T0 = new(2024, 4, 2, 11, 0, 0, DateTimeKind.Utc);
    private static readonly Interval Hour = new(T0, T0.AddHours(1));

    private static string NewId() => ObjectId.GenerateNewId().ToString();

    private static DeviceMetricTelemetryParameter Reading(int minute, int hourmeter, double odometer, double fuel, EnumPositionStatus status) => new()
    {
        DateTime = T0.AddMinutes(minute), Hourmeter = hourmeter, Odometer = odometer, FuelConsumptionRelative = fuel, TotalArea = 1000, TimeElapsed = 600, Status = status,
    };

    [Fact]
    public void Telemetry_readings_are_summed_per_device_and_their_parameters_cut_to_a_window()
    {
        var deviceId = ObjectId.GenerateNewId();
        var proxy = new DeviceMetricTelemetryProxy();
        proxy.Insert(
        [
            new DeviceMetricTelemetry { DeviceId = deviceId, DateTime = T0, HourmeterManeuver = 4, Parameters = [Reading(0, 600, 1000, 2, EnumPositionStatus.OPERATION), Reading(10, 610, 3000, 3, EnumPositionStatus.DISPLACEMENT)] },
            // The same reading twice and one past the window.
            new DeviceMetricTelemetry { DeviceId = deviceId, DateTime = T0.AddMinutes(20), HourmeterManeuver = 6, Parameters = [Reading(55, 690, 9000, 1, EnumPositionStatus.STOPPED), Reading(55, 690, 9000, 1, EnumPositionStatus.STOPPED)] },
        ]);

        var total = Assert.Single(proxy.GetTotals([deviceId.ToString()], [], Hour));
        Assert.Equal((deviceId, 10d, 11.5d, 1d, 9d, 7d, 4000d), (total.Id, total.HourmeterInitial, total.HourmeterFinal, total.OdometerInitial, total.OdometerFinal, total.TotalFuelConsumption, total.TotalArea));
        Assert.Null(proxy.GetTotals([], [], Hour));
        Assert.Equal(10d, Assert.Single(proxy.GetAllGroupedByArea(deviceId.ToString(), Hour)).HourmeterManeuver);

        // A record's readings past the window's end are left out of the resume.
        var resume = Assert.Single(proxy.GetResume([deviceId.ToString()], new Interval(T0, T0.AddMinutes(5))));
        Assert.Equal((600d, 0d, 2d), (resume.Times.WorkedTotal, resume.Times.DisplacementTotal, resume.FuelConsumptionTotal));

        var window = proxy.GetAllParametersIn(deviceId, new Interval(T0, T0.AddMinutes(58)));
        Assert.Equal([T0, T0.AddMinutes(10), T0.AddMinutes(55)], window.Select(x => x.DateTime));
        // The last value ends at the window's end.
        Assert.Equal(180d, window.Last().TimeElapsed);
        // Fields that leave out TimeElapsed still give the window's values.
        Assert.Equal([T0, T0.AddMinutes(10), T0.AddMinutes(55)], proxy.GetAllParametersIn(deviceId, new Interval(T0, T0.AddMinutes(58)), [x => x.DateTime, x => x.Path, x => x.Hourmeter]).Select(x => x.DateTime));

        // Without parameter selectors the distance and area totals still come from the readings;
        // a record without readings adds nothing.
        var (other, area) = (ObjectId.GenerateNewId(), ObjectId.GenerateNewId());
        proxy.Insert([new DeviceMetricTelemetry { DeviceId = other, DateTime = T0, AreaId = area, AreaName = "Talhão 3", Parameters = [new() { DateTime = T0, OdometerRelative = 2.5, TotalArea = 5000 }, new() { DateTime = T0.AddMinutes(1), OdometerRelative = 1.5, TotalArea = 3000 }] },
            new DeviceMetricTelemetry { DeviceId = other, DateTime = T0.AddMinutes(2) }]);
        var summed = proxy.Get(other.ToString(), null, Hour);
        Assert.Equal((4d, 0.8, area, "Talhão 3"), (summed.Odometer, summed.TotalArea, summed.AreaId, summed.AreaName));
    }

    private static DeviceMacro Macro(ObjectId deviceId, int minute, int code, string group) => new()
    {
        DeviceId = deviceId, DateTime = T0.AddMinutes(minute), Code = code, Name = "Macro " + code, GroupId = group == null ? null : ObjectId.GenerateNewId(), GroupName = group,
    };

    [Fact]
    public void Macros_of_a_device_are_timed_filtered_by_group_and_summed_by_group_overview()
    {
        var device = new DeviceProxy().Add(NewId(), EnumManufacturer._TORVEREN, 1, "MC" + NewId()[^8..], "", "", "", EnumDeviceStatus.ACTIVE, name: "Trator 7");
        var other = ObjectId.GenerateNewId();
        var proxy = new DeviceMacroProxy();
        proxy.Insert([Macro(device.ID, -30, 1, "Plantio"), Macro(device.ID, 10, 2, "Parada"), Macro(device.ID, 40, 3, "Plantio"), Macro(device.ID, 90, 4, "Parada"),
            Macro(other, 5, 1, "Plantio"), new DeviceMacro { DeviceId = other, DateTime = T0.AddMinutes(6), Code = 9, Name = "Alerta", IsAlert = true }]);

        var timed = proxy.GetAllIn(device.ID_String, Hour);
        // The macro running before the window opens it; the next one after the window closes it.
        Assert.Equal([(1, 10d), (2, 30d), (3, 20d), (3, 0d)], timed.Select(x => (x.Code, x.ActivatedTime.TotalMinutes)));
        Assert.All(timed, x => Assert.Equal("Trator 7", x.DeviceName));

        Assert.Equal([(other, 1), (device.ID, 3)], proxy.GetAll([device.ID_String, other.ToString()], Hour, "Plantio").Select(x => (x.DeviceId, x.Code)));

        var overview = proxy.GetAllOverview([device.ID_String, other.ToString()], Hour).OrderBy(x => x.Macros.Count).ToList();
        Assert.Equal([(other, 1), (device.ID, 2)], overview.Select(x => (x.DeviceId, x.Macros.Count)));
        // The macro running before the window counts from the window's start.
        Assert.Equal(115d, proxy.GetAllOverview([device.ID_String, other.ToString()], Hour).Overview([device.ID_String, other.ToString()], Hour, []).Sum(x => x.Time.TotalMinutes));
    }

    private static DeviceReportStatisticsData Day(int idlingAlerts, int speedExceed) => new() { Points = [], NumberIdlingTimeAlerts = idlingAlerts, NumberOfSpeedExceed = speedExceed };

    [Fact]
    public void The_fleet_dashboard_adds_the_devices_days_and_red_lamp_faults_are_listed()
    {
        var (a, b) = (NewId(), NewId());
        var day = new DateTime(2024, 4, 2);
        var metrics = new DeviceMetricProxy();
        metrics.Save(a, Day(120, 2), null, day, null, null);
        metrics.Save(b, Day(30, 1), null, day, null, null);
        // A second save of the same day replaces the first.
        metrics.Save(b, Day(80, 3), null, day, null, null);
        metrics.Save(a, Day(50, 0), null, day.AddDays(1), null, null);

        var dashboard = metrics.GetDashboard([a, b], new Interval(day.ToUtc(), day.AddDays(2).ToUtc())).ToList();
        Assert.Equal([(day.ToUtc(), 200, 5), (day.AddDays(1).ToUtc(), 50, 0)], dashboard.Select(x => (x.Date, x.NumberIdlingTimeAlerts, x.NumberOfSpeedExceed)));

        var errors = new DeviceErrorCodeProxy();
        var gpsId = NewId();
        errors.Insert(a, gpsId, 100, new DeviceErrorCodeDm1 { Spn = 110, Fmi = 0, Source = 1, RedLampOn = true }, T0);
        errors.Insert(a, gpsId, 101, new DeviceErrorCodeDm1 { Spn = 110, Fmi = 0, Source = 2, AmberLampOn = true }, T0.AddMinutes(5));
        Assert.Equal(100, Assert.Single(errors.GetAllWithRedStopOn(Hour), x => x.DeviceId.ToString() == a).Hourmeter);
        Assert.Equal(101, errors.GetLastForCharacteristics(a, 0, 110, 0).Hourmeter);
    }

    [Fact]
    public void Travelled_miles_give_one_row_per_device_and_day_with_its_figures()
    {
        var (a, b) = (NewId(), NewId());
        var day = new DateTime(2024, 4, 2);
        var metrics = new DeviceMetricProxy();
        metrics.Save(a, Day(120, 2), null, day, null, null);
        metrics.Save(a, Day(50, 0), null, day.AddDays(1), null, null);
        metrics.Save(b, Day(30, 1), null, day, null, null);

        var rows = metrics.GetDevicesTravelledMiles([a], new Interval(day.ToUtc(), day.AddDays(2).ToUtc())).ToList();
        Assert.Equal([(a, day.ToUtc(), 120, 2), (a, day.AddDays(1).ToUtc(), 50, 0)], rows.Select(x => (x.DeviceId.ToString(), x.Date, x.NumberIdlingTimeAlerts, x.NumberOfSpeedExceed)));
    }

    private static DeviceCanBusTrip CanTrip(ObjectId deviceId, ObjectId? driverId, int minute, double km, double liters, double engineOn = 30) => new()
    {
        DeviceId = deviceId, DriverId = driverId, CreationTime = T0.AddMinutes(minute), StartOdometer = 1000, EndOdometer = 1000 + km, TotalConsumption = liters, EngineOn = engineOn,
    };

    [Fact]
    public void Bus_trips_give_kilometres_per_litre_per_device_and_per_driver_and_trips_give_engine_hours()
    {
        var (truck, van, driver) = (ObjectId.GenerateNewId(), ObjectId.GenerateNewId(), ObjectId.GenerateNewId());
        var canBus = new DeviceCanBusTripProxy();
        // A trip under 20 minutes of engine is too short to count.
        canBus.Insert([CanTrip(truck, driver, 0, 120, 10), CanTrip(truck, null, 10, 80, 6), CanTrip(van, driver, 20, 60, 12), CanTrip(van, driver, 30, 500, 40, engineOn: 10)]);

        var byDevice = DataCoreTests.Until(() => canBus.GetDeviceAverageKilometersPerLiters([truck.ToString(), van.ToString()], Hour), x => x.Count == 2).OrderByDescending(x => x.KilometersPerLiter).ToList();
        Assert.Equal([(truck, 12.5), (van, 5d)], byDevice.Select(x => (x.Id, x.KilometersPerLiter.Value)));
        var byDriver = Assert.Single(canBus.GetDriverAverageKilometersPerLiters([driver.ToString()], Hour));
        Assert.Equal((driver, 180d, 22d), (byDriver.Id, byDriver.Distance, byDriver.Consumption));

        var trips = new DeviceTripProxy();
        trips.Insert(
        [
            new DeviceTrip { DeviceId = truck, StartTime = T0, EndTime = T0.AddMinutes(30), Duration = new DeviceTrip.DurationData { Ignition = 1_800_000, StartHourmeter = 1200.5 } },
            new DeviceTrip { DeviceId = truck, StartTime = T0.AddMinutes(40), EndTime = T0.AddMinutes(55), Duration = new DeviceTrip.DurationData { Ignition = 900_000, EndHourmeter = 1201.5 } },
            new DeviceTrip { DeviceId = van, StartTime = T0, EndTime = T0.AddMinutes(90), Duration = new DeviceTrip.DurationData { Ignition = 5_400_000 } },
        ]);
        var stored = trips.GetAll([truck.ToString(), van.ToString()], null, Hour).OrderBy(x => x.StartTime).ToList();

        // The hourmeter difference wins; without readings the ignition time counts.
        Assert.Equal(1d, trips.CalculateHourmeter(stored.Where(x => x.DeviceId == truck).ToList()));
        Assert.Equal(1.5, trips.CalculateHourmeter(stored.Where(x => x.DeviceId == van).ToList()));
        Assert.Throws<Exception>(() => trips.GetAll([], [], Hour));
    }

    [Fact]
    public void A_command_waits_is_sent_and_confirmed_and_serial_commands_go_one_at_a_time()
    {
        var (userId, serial) = (NewId(), "CMD" + NewId()[^8..]);
        var commands = new DeviceCommandProxy();
        commands.Add(userId, EnumManufacturer.SUNTECH, "c1", serial, 1, "", "", new CommandPacket { Type = CommandType.SET_ODOMETER });
        commands.Add(userId, EnumManufacturer.SUNTECH, "c2", serial, 1, "", "", null);

        Assert.Equal(["c2", "c1"], commands.GetAllWaiting(EnumManufacturer.SUNTECH, serial).Select(x => x.CommandId));
        Assert.Equal("c1", commands.GetFirstWaiting(EnumManufacturer.SUNTECH, serial, DateTime.UtcNow.AddMinutes(-1)).CommandId);

        commands.Update(EnumManufacturer.SUNTECH, serial, "c1", EnumCommandStatus.COMMAND_SENT, 1, new CommandPacket { Type = CommandType.SET_ODOMETER });
        Assert.Equal("c1", Assert.Single(commands.GetAllToBeConfirmed(EnumManufacturer.SUNTECH, serial)).CommandId);
        commands.ConfirmCommand(EnumManufacturer.SUNTECH, serial, "c1", 2, new CommandPacket { Type = CommandType.SET_ODOMETER });

        Assert.Equal("c2", Assert.Single(commands.GetAllPedingsCommands(EnumManufacturer.SUNTECH, serial)).CommandId);
        var confirmed = Assert.Single(commands.GetAllConfirmedSetOdometer(EnumManufacturer.SUNTECH, serial, new Interval(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1))));
        Assert.Equal((EnumCommandStatus.COMMAND_CONFIRMED, 2L, false), (confirmed.Status, confirmed.Attempts, confirmed.IsWaitingToProcessed));

        var serials = new DeviceCommandSerialProxy();
        serials.Add(NewId(), "first", serial, EnumCommandStatus.WAITING_IGNITION);
        serials.Add(NewId(), "second", serial, EnumCommandStatus.WAITING_IGNITION);
        Assert.True(serials.IsThereACommandSerialSentOrReadyToBeSentOrWaitingForIgnition(serial));
        // The head waiting for ignition is dropped and the next one is marked ready.
        var next = serials.GetCommandSerialAndDoTheLogic(serial);
        Assert.Equal(("second", EnumCommandStatus.READY_TO_BE_SENT), (next.Command, next.Status));
        Assert.Null(serials.GetCommandSerialAndDoTheLogic(serial));
        Assert.False(serials.IsThereACommandSerialSentOrReadyToBeSentOrWaitingForIgnition(serial));
    }

    [Fact]
    public void A_device_joins_an_alert_and_a_group_and_leaving_one_user_clears_both()
    {
        var userId = NewId();
        var device = new DeviceProxy().Add(NewId(), EnumManufacturer._TORVEREN, 1, "GR" + NewId()[^8..], "", "", "", EnumDeviceStatus.ACTIVE, name: "Van 3");
        var alerts = new DeviceAlertProxy();
        alerts.Add(userId, "Velocidade", null, [device.ID_String], [], [], [EnumEventLogType.SPEED_EXCEED]);
        Assert.Equal("Velocidade", Assert.Single(alerts.GetAllWithSelectedEvents([device.ID_String], [EnumEventLogType.SPEED_EXCEED])).Name);
        Assert.Empty(alerts.GetAllWithSelectedEvents([device.ID_String], [EnumEventLogType.JAMMER]));
        Assert.Throws<ArgumentException>(() => alerts.Add(userId, "", null, [], [], [], []));

        var groups = new DeviceGroupProxy();
        var group = groups.Add(userId, " Frota Sul ", "#fff", [device.ID_String], NewId(), "Ana");
        Assert.Equal(("Frota Sul", group.ID, "Frota Sul"), (group.Name, new DeviceProxy().Get(device.ID_String).DeviceGroupId, new DeviceProxy().Get(device.ID_String).DeviceGroupName));
        Assert.True(groups.DoesDeviceBelongToAnyGroup(userId, device.ID_String));

        groups.DeleteFromAnyGroup(device.ID_String, userId, NewId(), "Ana");
        alerts.CleanDevice(device.ID_String, userId);
        Assert.Empty(groups.Get(group.ID_String).Devices);
        Assert.Equal(ObjectId.Empty, new DeviceProxy().Get(device.ID_String).DeviceGroupId);
        Assert.Empty(alerts.GetAll(device.ID_String));

        // A device dropped from a group on update, and those of a deleted group, are left with no group.
        var other = new DeviceProxy().Add(NewId(), EnumManufacturer._TORVEREN, 1, "GR" + NewId()[^8..], "", "", "", EnumDeviceStatus.ACTIVE);
        var north = groups.Add(userId, "Frota Norte", "#000", [device.ID_String, other.ID_String], NewId(), "Ana");
        groups.Update(north.ID_String, "Frota Norte", "#000", [other.ID_String], NewId(), "Ana");
        Assert.Equal(ObjectId.Empty, new DeviceProxy().Get(device.ID_String).DeviceGroupId);
        groups.Delete(north.ID_String, NewId(), "Ana");
        Assert.Equal(ObjectId.Empty, new DeviceProxy().Get(other.ID_String).DeviceGroupId);
    }
}

/// <summary>
/// The rules the telemetry, macro, point, event file and terminal jobs rest on.
/// </summary>
public class DeviceTelemetryRuleTests
{
    // 08:00 in Brasília (UTC-3).
    private static readonly DateTime T0 = new(2024, 4, 2, 11, 0, 0, DateTimeKind.Utc);

    private static DeviceMetricTelemetryParameter P(EnumPositionStatus? status, double minutes, double fuel, double? rpm = 1500) => new()
    {
        DateTime = T0.AddMinutes(fuel), Status = status, TimeElapsed = minutes * 60, FuelConsumptionRelative = fuel, Rpm = rpm, Speed = 10,
    };

    [Fact]
    public void Telemetry_time_and_fuel_go_to_the_bucket_of_each_status_and_a_rewrite_keeps_the_reading()
    {
        var deviceId = ObjectId.GenerateNewId();
        var proxy = new DeviceMetricTelemetryProxy();
        proxy.Insert([new DeviceMetricTelemetry
        {
            DeviceId = deviceId, DateTime = T0,
            Parameters = [P(EnumPositionStatus.OPERATION, 60, 1), P(EnumPositionStatus.DISPLACEMENT, 30, 2), P(EnumPositionStatus.DISPLACEMENT, 90, 3),
                P(EnumPositionStatus.MANEUVER, 12, 4), P(EnumPositionStatus.STOPPED, 6, 5, rpm: 0), P(EnumPositionStatus.STOPPED_OFF, 120, 6), P(EnumPositionStatus.SYRUP_SUPPLY, 18, 7)],
        }]);
        var window = new Interval(T0, T0.AddHours(1));

        var summary = proxy.GetAllParameters(deviceId.ToString(), window);
        // Minutes; engine moving time leaves out stopped, stopped-off and supply time.
        Assert.Equal((192d, 6d, 120d, 12d, 120d, 18d), (summary.HourmeterEngineMoving, summary.HourmeterEngineStopped, summary.HourmeterDisplacement,
            summary.HourmeterManeuver, summary.HourmeterStoppedOff, summary.HourmeterSyrupSupply));

        var mobile = proxy.GetDataForMobileApi(deviceId.ToString(), window, out _);
        // Idling fuel is the engine-on stop; a zero rpm is no reading.
        Assert.Equal((1d, 5d, 5d, (int?)null), (mobile.FuelConsumptionOperation, mobile.FuelConsumptionStopped, mobile.FuelConsumptionDisplacement, mobile.AvgRpmStopped));

        var stored = proxy.GetAll(deviceId.ToString(), window).Single();
        stored.HourmeterWorked = 42;
        proxy.Update([stored]);
        var rewritten = proxy.GetAll(deviceId.ToString(), window).Single();
        Assert.Equal((stored.Id, 42d, 7), (rewritten.Id, rewritten.HourmeterWorked.Value, rewritten.Parameters.Count));
        Assert.Throws<Exception>(() => proxy.Update([new DeviceMetricTelemetry { DeviceId = deviceId, DateTime = DateTime.Now }]));
    }

    private static DeviceMacro M(int minute, string name, ObjectId? group) => new() { DateTime = T0.AddMinutes(minute), Name = name, Code = minute, GroupId = group, GroupName = group?.ToString() };

    [Fact]
    public void Macro_times_run_to_the_next_named_macro_and_the_overview_shares_time_by_group_without_excluded_codes()
    {
        var timed = new List<DeviceMacro> { M(30, "B", null), M(0, "A", null), M(10, null, null) }.ComputeElapsedTime(T0.AddMinutes(60), out var total);
        // A nameless entry is dropped and its time goes to the entry before it.
        Assert.Equal([("A", 30d, 50d), ("B", 30d, 50d)], timed.Select(x => (x.Name, x.ActivatedTime.TotalMinutes, x.ActivatedPercentage)));
        Assert.Equal((60d, 60d), (total.TotalMinutes, timed.Last().ActivatedHourMotorTime.TotalMinutes));
        // A single macro without a finish time lasts nothing, and so has no share.
        Assert.Equal(0d, Assert.Single(new List<DeviceMacro> { M(0, "A", null) }.ComputeElapsedTime(null, out _)).ActivatedPercentage);

        var (work, stop) = (ObjectId.GenerateNewId(), ObjectId.GenerateNewId());
        var deviceId = ObjectId.GenerateNewId();
        var items = new List<Common.Data.Device.DeviceMacroItems> { new() { DeviceId = deviceId, Macros =
        [
            new() { DateTime = T0, Code = 1, Name = "Plantio", GroupId = work },
            new() { DateTime = T0.AddMinutes(45), Code = 2, Name = "Almoço", GroupId = stop },
            new() { DateTime = T0.AddMinutes(60), Code = 3, Name = "Banheiro", GroupId = stop },
            new() { DateTime = T0.AddMinutes(75), Code = 1, Name = "Plantio", GroupId = work },
        ] } };
        var overview = items.Overview([deviceId.ToString()], new Interval(T0, T0.AddMinutes(120)), [3]);
        Assert.Equal([(work, 90d, 85.71), (stop, 15d, 14.29)], overview.Select(x => (x.GroupId.Value, x.Time.TotalMinutes, Math.Round(x.Total, 2))));

        // A device whose only macro falls on the window's end adds no time, and so no share.
        var lone = ObjectId.GenerateNewId();
        var edge = new List<Common.Data.Device.DeviceMacroItems> { new() { DeviceId = lone, Macros = [new() { DateTime = T0, Code = 1, Name = "Plantio", GroupId = work }] } }
            .Overview([lone.ToString()], new Interval(T0.AddMinutes(-60), T0), []);
        Assert.Equal((work, 0d, 0d), (Assert.Single(edge).GroupId.Value, edge[0].Time.TotalMinutes, edge[0].Total));
    }

    [Fact]
    public void A_stay_past_midnight_counts_on_each_day_and_weeks_start_on_mondays()
    {
        var device = new Device { ID = ObjectId.GenerateNewId(), Name = "Van" };
        DevicePointMetric Stay(DateTime inUtc, DateTime outUtc) => new()
        {
            DeviceId = device.ID, PointId = ObjectId.GenerateNewId(), AreaTypeId = ObjectId.GenerateNewId(), PointName = "Doca", TimeIn = inUtc, TimeOut = outUtc, TotalIn = (outUtc - inUtc).TotalSeconds,
        };
        // 23:00 to 02:00 local, and 17:00 to 20:00 local on the next day.
        var metrics = new List<DevicePointMetric> { Stay(new(2024, 4, 3, 2, 0, 0, DateTimeKind.Utc), new(2024, 4, 3, 5, 0, 0, DateTimeKind.Utc)), Stay(new(2024, 4, 3, 20, 0, 0, DateTimeKind.Utc), new(2024, 4, 3, 23, 0, 0, DateTimeKind.Utc)) };

        var rows = metrics.MaterializeNew([device], new DateTime(2024, 4, 2), new DateTime(2024, 4, 3), [], [], [], 8, 18, true, true, true);
        // The night stay ends after 18:00 of its first day, so only the next day counts it as inside.
        Assert.Equal([(new DateTime(2024, 4, 3), 10800d), (new DateTime(2024, 4, 3), 10800d)], rows.Select(x => (x.Date, x.TotalTime)));
        Assert.All(rows, x => Assert.Equal("Van", x.DeviceName));

        var weeks = DevicePointMetricExtension.GetWeeklyIntervals(new Interval(new DateTime(2024, 4, 1, 3, 0, 0, DateTimeKind.Utc), new DateTime(2024, 4, 21, 3, 0, 0, DateTimeKind.Utc)));
        Assert.Equal([1, 8, 15], weeks.Select(x => x.Start.ToLocal().Day));
        // A range that ends just after a Monday still counts that Monday's visit in its last week.
        var monday = new List<DevicePointMetric> { Stay(new(2024, 4, 15, 13, 0, 0, DateTimeKind.Utc), new(2024, 4, 15, 14, 0, 0, DateTimeKind.Utc)) }
            .MaterializeSummary([device.ID_String], new Interval(new DateTime(2024, 4, 8, 3, 0, 0, DateTimeKind.Utc), new DateTime(2024, 4, 16, 3, 0, 0, DateTimeKind.Utc)));
        Assert.Equal([0, 1], Assert.Single(monday).SummaryByWeek.Select(x => x.Visits));
    }

    [Fact]
    public void The_area_dashboard_groups_stays_by_local_day_with_their_travel_time_and_short_revisits_fold_into_one_stay()
    {
        var (deviceId, areaType) = (ObjectId.GenerateNewId(), ObjectId.GenerateNewId());
        var proxy = new DevicePointMetricProxy();
        // 22:30 UTC is 19:30 in São Paulo (UTC-3): that stay belongs to the 2nd.
        foreach (var (timeIn, travel) in new[] { (new DateTime(2024, 4, 2, 12, 0, 0, DateTimeKind.Utc), 300), (new DateTime(2024, 4, 2, 22, 30, 0, DateTimeKind.Utc), 120), (new DateTime(2024, 4, 3, 12, 0, 0, DateTimeKind.Utc), 600) })
            proxy.Add(new DevicePointMetric { DeviceId = deviceId, PointId = ObjectId.GenerateNewId(), AreaTypeId = areaType, PointName = "Doca", TimeIn = timeIn, TimeOut = timeIn.AddHours(1), TotalIn = 3600, TravelTimeOut = travel });

        var days = proxy.GetDashboard([deviceId.ToString()], new Interval(new DateTime(2024, 4, 2, 3, 0, 0, DateTimeKind.Utc), new DateTime(2024, 4, 4, 3, 0, 0, DateTimeKind.Utc)));
        Assert.Equal([(2, 420), (3, 600)], days.OrderBy(x => x.Key.Day).Select(x => (x.Key.Day, x.Areas.Sum(a => a.TravelTime))));

        // Three visits of one area, each back within ten minutes, become one stay to the last exit.
        var point = ObjectId.GenerateNewId();
        DevicePointMetric Visit(int minuteIn, int minuteOut) => new() { Id = ObjectId.GenerateNewId(), DeviceId = deviceId, PointId = point, TimeIn = T0.AddMinutes(minuteIn), TimeOut = T0.AddMinutes(minuteOut) };
        var stay = Assert.Single(proxy.GroupSameAreasOccurrences([Visit(0, 30), Visit(35, 60), Visit(65, 90)]));
        Assert.Equal((T0, T0.AddMinutes(90), 5400d), (stay.TimeIn, stay.TimeOut, stay.TotalIn));
    }

    [Fact]
    public void Event_files_match_by_part_of_the_name_only_for_the_nano_and_terminal_messages_walk_their_statuses()
    {
        var deviceId = ObjectId.GenerateNewId();
        var events = new DeviceEventLogProxy();
        var log = new DeviceEventLog { Id = ObjectId.GenerateNewId(), DeviceId = deviceId, CreationTime = T0, Files = [new() { FileName = "CH1_a.MP4" }, new() { FileName = "ch2_b.mp4", Uploaded = true }] };
        events.Insert([log]);
        var (positron, nano) = ((int)EnumManufacturer.Positron, (int)EnumProductIdJimi.Nano);

        Assert.Equal(log.Id, events.GetByFile(deviceId.ToString(), positron, nano, "a.mp4", false).Id);
        Assert.Null(events.GetByFile(deviceId.ToString(), positron, 1, "a.mp4", false));
        Assert.Equal(log.Id, events.GetByFile(deviceId.ToString(), positron, 1, "CH1_a.MP4", false).Id);
        Assert.Null(events.GetByFile(deviceId.ToString(), (int)EnumManufacturer.JIMI, nano, "CH1_a.MP4", false));
        events.UpdateFileUploadStatus(log.Id.ToString(), "CH1_a.MP4", true);
        Assert.All(events.Get(log.Id.ToString()).Files, x => Assert.True(x.Uploaded));

        var terminal = new DeviceTerminalProxy();
        terminal.Add(deviceId.ToString(), ObjectId.GenerateNewId().ToString(), "Ana", 7, "Bom dia", false, false);
        Assert.Equal((EnumTerminalStatus.CREATED, EnumTerminalStatus.UNKNOWN), Status(terminal.GetByCommandId(deviceId.ToString(), 7)));
        terminal.Sent(deviceId.ToString(), 7);
        Assert.Equal((EnumTerminalStatus.SENT, EnumTerminalStatus.WAITING), Status(terminal.GetByCommandId(deviceId.ToString(), 7)));
        terminal.Answered(deviceId.ToString(), 7, T0, "Ok");
        // An answered message gives its command number free.
        Assert.Null(terminal.GetByCommandId(deviceId.ToString(), 7));
        var answered = Assert.Single(terminal.GetAll(deviceId.ToString()));
        Assert.Equal((EnumTerminalStatus.SUCCEEDED, EnumTerminalStatus.SUCCEEDED, "Ok"), (answered.RequisitionStatus, answered.AnswerStatus, answered.Answer));

        static (EnumTerminalStatus, EnumTerminalStatus) Status(DeviceTerminal t) => (t.RequisitionStatus, t.AnswerStatus);
    }
}
