using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.User;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Reflection;
using Xunit;
using static _torveRen.Tests.DataCoreTests;

namespace _torveRen.Tests;

/// <summary>
/// The fleet proxies of Proxies/Device (drivers, journeys, checklists, maintenance, tyres, documents,
/// alerts, areas, SIM cards, stock, TCU licences) against the local MongoDB and Redis.
/// </summary>
public class FleetProxyTests
{
    private static string NewId() => ObjectId.GenerateNewId().ToString();

    // 08:00 in Brasília (UTC-3) on a Tuesday.
    private static readonly DateTime Day = new(2024, 3, 5, 11, 0, 0, DateTimeKind.Utc);

    [Fact]
    public void A_drivers_journey_events_come_back_cleaned_and_computed_into_hours()
    {
        string userId = NewId(), driverId = NewId(), deviceId = NewId();
        var proxy = new DriverJourneyProxy();
        var events = new (EnumDriverJourneyType Type, double Hours)[]
        {
            (EnumDriverJourneyType.START_TRIP, 0), (EnumDriverJourneyType.START_DIRECTION, 0.25), (EnumDriverJourneyType.END_DIRECTION, 4),
            (EnumDriverJourneyType.START_MEAL, 4), (EnumDriverJourneyType.END_MEAL, 5), (EnumDriverJourneyType.START_DIRECTION, 5),
            (EnumDriverJourneyType.END_DIRECTION, 9.5), (EnumDriverJourneyType.END_TRIP, 10),
        };
        foreach (var (type, hours) in events)
            proxy.Add(userId, "tester", driverId, userId, deviceId, type, Day.AddHours(hours), false, null, null);

        // The local day (00:00 to 23:59:59 in Brasília).
        var interval = new Interval(Day.AddHours(-8), Day.AddHours(16).AddSeconds(-1));
        var driver = new Driver { ID = ObjectId.Parse(driverId) };
        var stored = Until(() => proxy.GetAll(driverId, interval, null, driver), x => x.Count == events.Length);
        Assert.Equal(events.Select(x => x.Type.ToInt()), stored.Select(x => x.Type));

        // Two automatic starts two hours apart with no end between make one journey: the second start
        // goes and no end is left between them.
        string twiceId = NewId(), twiceDeviceId = NewId();
        var twice = new (EnumDriverJourneyType Type, double Hours)[]
        {
            (EnumDriverJourneyType.START_TRIP, 0), (EnumDriverJourneyType.START_DIRECTION, 0.25), (EnumDriverJourneyType.END_DIRECTION, 1),
            (EnumDriverJourneyType.START_TRIP, 2), (EnumDriverJourneyType.START_DIRECTION, 2.25), (EnumDriverJourneyType.END_DIRECTION, 9.5),
            (EnumDriverJourneyType.END_TRIP, 10),
        };
        foreach (var (type, hours) in twice)
            proxy.Add(userId, "tester", twiceId, userId, twiceDeviceId, type, Day.AddHours(hours), false, null, null);
        Until(() => proxy.GetAllForDevice(twiceDeviceId, twice.Length), x => x.Count == twice.Length);
        Assert.Equal(twice.Where(x => x.Hours != 2).Select(x => x.Type.ToInt()),
            proxy.GetAll(twiceId, interval, null, new Driver { ID = ObjectId.Parse(twiceId) }).Select(x => x.Type));

        var day = Assert.Single(stored.MaterializeNew(driver, [], [], null, interval));
        Assert.Equal((TimeSpan.FromHours(8.25), TimeSpan.FromHours(1)), (day.DirectionHour, day.MealHour));
        // 10 h at work less the 1 h meal: 8 h normal and 1 h overtime (50% and 30%).
        Assert.Equal((TimeSpan.FromHours(8), TimeSpan.FromHours(1)), (day.NormalHour, day.ExtraHourFifty + day.ExtraHourThirty));

        // The day's totals are kept per driver and summed over a period.
        var summaries = new DriverJourneySummaryProxy();
        summaries.Save(userId, driverId, 480, 30, 30, 0, 495, 60, 0, 0, 0, 0, Day.Date);
        summaries.Save(userId, driverId, 420, 0, 0, 0, 400, 60, 0, 0, 0, 0, Day.Date.AddDays(1));
        summaries.Save(userId, driverId, 480, 0, -5, 0, 400, 60, 0, 0, 0, 0, Day.Date.AddDays(1));
        var summary = Assert.Single(summaries.GetSummary([driverId], Day.Date, Day.Date.AddDays(2)));
        Assert.Equal((960d, 30d, 30d), (summary.NormalHour, summary.ExtraHourThirty, summary.ExtraHourFifty));
    }

    [Fact]
    public void Drivers_are_registered_and_found_by_ibutton_and_listed_for_their_company()
    {
        string userId = NewId(), branchId = NewId();
        var proxy = new DriverProxy();
        var driver = proxy.Add(userId, null, null, branchId, "Ana", "ana@localhost", "123.456.789-00", "E1", null, null, null, null, null, null,
            "00012345678", null, [], false, EnumDriverIdentificationType.RFID, false, [], null, null, null, null, null, new DriverStatusByDate(),
            false, null, [], null, null, null, null, null, null);
        proxy.FastAdd(userId, "Bruno");

        Assert.Equal(("12345678", "12345678900", 1), (driver.iButton, driver.Document, driver.Code));
        Assert.Equal(driver.ID, proxy.GetByIButton("012345678", ObjectId.Parse(userId)).ID);
        Assert.Null(proxy.GetByIButton("12345678", ObjectId.GenerateNewId()));
        Assert.Equal(["Ana", "Bruno"], proxy.GetAll(userId).Select(x => x.Name));
        // A driver added without a code gets the next one when codes are handed out again.
        Assert.Equal(3, proxy.GetNextCodeAndUpdateInvalidCodes(userId));
        Assert.Equal([1, 2], proxy.GetAll(userId).Select(x => x.Code));

        var groups = new DriverGroupProxy();
        var group = groups.Add(userId, " Turno A ");
        groups.AddDriver(group.ID.ToString(), driver.ID.ToString());
        Assert.Equal("Turno A", groups.Get(group.ID.ToString()).Name);
        Assert.True(groups.DoesDriverBelongToAnyGroup(userId, driver.ID.ToString()));
        groups.DeleteFromAnyGroup(driver.ID.ToString(), userId);
        Assert.False(groups.DoesDriverBelongToAnyGroup(userId, driver.ID.ToString()));
    }

    [Fact]
    public void A_checklist_is_built_from_item_names_and_reordered()
    {
        var userId = NewId();
        var items = CheckListItemProxyExtension.UpdateListItems(userId, ["Pneus", " Freios ", "Luzes"], new CheckListItemProxy());
        var proxy = new CheckListProxy();
        var checkList = proxy.Add(new CheckList(userId, "Saída", "[]", "[]", items, 1, false, true, false, false,
            EnumChecklistPeriodicityType.DAILY, null, false, false, false, null, null, null));

        // New items are numbered in name order; the last one is then moved to the top and renamed.
        Assert.Equal(["Freios", "Luzes", "Pneus"], items.Select(x => x.Name));
        proxy.ReorderCheckList(checkList.Id.ToString(), items[2].Id, 1, "Faróis");

        Assert.Equal(["Faróis", "Freios", "Luzes"], proxy.Get(checkList.Id.ToString()).Items.Select(x => x.Name));
        Assert.Equal([1, 2, 3], proxy.Get(checkList.Id.ToString()).Items.Select(x => x.Order ?? 0));
        // The same names again reuse the stored items.
        Assert.Equal(items.Select(x => x.Id).OrderBy(x => x),
            CheckListItemProxyExtension.UpdateListItems(userId, ["Luzes", "Pneus", "Freios"], new CheckListItemProxy()).Select(x => x.Id).OrderBy(x => x));
    }

    private static void AddMaintenance(MaintenanceProxy proxy, string userId, string deviceId, EnumMaintenancePreventiveType type,
        long endValue, EnumMaintenanceStatus status) =>
        proxy.Add(userId, EnumMaintenanceType.PREVENTIVE, deviceId, 7, null, null, null, "Oficina", null, [], ["Óleo"], type,
            0, endValue, 0, 0, [], Day, "tester", [], status);

    [Fact]
    public void Maintenance_orders_tyres_and_documents_of_a_vehicle_are_kept_and_queried()
    {
        string userId = NewId(), deviceId = NewId();
        var maintenances = new MaintenanceProxy();
        AddMaintenance(maintenances, userId, deviceId, EnumMaintenancePreventiveType.KM, 15000, EnumMaintenanceStatus.PENDING);
        AddMaintenance(maintenances, userId, deviceId, EnumMaintenancePreventiveType.KM, 10000, EnumMaintenanceStatus.OPENED);
        AddMaintenance(maintenances, userId, deviceId, EnumMaintenancePreventiveType.KM, 5000, EnumMaintenanceStatus.FINISHED);
        AddMaintenance(maintenances, userId, deviceId, EnumMaintenancePreventiveType.DATE, 1, EnumMaintenanceStatus.IN_PROGRESS);

        Assert.Equal(1, maintenances.GetPending(deviceId));
        // Open KM orders: the finished one and the date one are left out.
        Assert.Equal([10000L, 15000L], maintenances.GetAllWithoutEndStatusAndOfPreventiveType([deviceId], EnumMaintenancePreventiveType.KM)
            .Select(x => x.EndValue).OrderBy(x => x));
        // Pending per device and type keeps the threshold reached first; executing orders are not pending.
        var pending = Assert.Single(maintenances.GetAllPending([deviceId]));
        Assert.Equal(10000, pending.EndValue);

        var tyres = new TyreProxy();
        var tyre = tyres.Add(userId, NewId(), "Pirelli", "FR85", "T-1", null, "", EnumTyreType.NEW);
        tyres.Update(tyre.Id.ToString(), deviceId, "Truck", tyre.BrandId.ToString(), "Pirelli", "FR85", "T-1", EnumTyrePosition.LEFT,
            EnumTyreAxle.FIRST, null, 1000, null, 16, null, Day, null, false, null, null, "", EnumTyreType.NEW, userId, "tester");
        Assert.Equal((EnumTyreStatus.IN_USE, EnumTyreAxle.FIRST), (tyres.Get(tyre.Id.ToString()).Status, tyres.Get(tyre.Id.ToString()).Axle));
        tyres.Update(tyre.Id.ToString(), deviceId, "Truck", tyre.BrandId.ToString(), "Pirelli", "FR85", "T-1", EnumTyrePosition.LEFT,
            EnumTyreAxle.FIRST, null, 1000, 9000, 16, 9, Day, Day.AddDays(90), true, null, null, "", EnumTyreType.NEW, userId, "tester");
        var unmounted = tyres.Get(tyre.Id.ToString());
        Assert.Equal((EnumTyreStatus.STOCK, EnumTyreAxle.NONE, (ObjectId?)null), (unmounted.Status, unmounted.Axle, unmounted.DeviceId));
        Assert.Equal(9000, Assert.Single(unmounted.History).EndKm);

        var documents = new DocumentProxy();
        var typeId = NewId();
        var now = DateTime.UtcNow;
        documents.Add(userId, userId, deviceId, "Truck", null, null, typeId, "CRLV", now.AddDays(30), 10, userId, "tester", []);
        documents.Add(userId, userId, deviceId, "Truck", null, null, typeId, "Seguro", now.AddDays(-1), 10, userId, "tester", []);
        Assert.Equal(["CRLV"], documents.GetAll(userId, [deviceId], null, null, "crl", null).Select(x => x.Name));
        Assert.Equal(["Seguro"], documents.GetAll(userId, null, null, [typeId], null,
            new Interval(now.AddDays(-2), now), EnumDocumentDateFilter.DUE_DATE).Select(x => x.Name));
        Assert.Equal(["Seguro"], documents.GetAll(userId, null, null, null, null, null, includeOnlyDue: true).Select(x => x.Name));
    }

    [Fact]
    public void Area_alerts_and_machine_alerts_are_recorded_and_the_monthly_quota_stops_them()
    {
        string userId = NewId(), areaId = NewId();
        var areaAlerts = new AreaAlertProxy();
        var alert = areaAlerts.Add(userId, "Pátio", "Entrada no pátio", [new AreaAlertType { Id = areaId, Name = "Pátio" }], [NewId()], true, false, ["ops@localhost"]);
        areaAlerts.Add(userId, "Outra", null, [new AreaAlertType { Id = NewId(), Name = "Outra" }], [], false, false, []);
        Assert.Equal(["Pátio", "Outra"], areaAlerts.GetAllByUser(userId).Select(x => x.Name));
        Assert.Equal(alert.Id, Assert.Single(areaAlerts.GetAllByArea(areaId)).Id);

        var deviceId = NewId();
        var machineAlerts = new MachineAlertProxy();
        var now = DateTime.UtcNow;
        Assert.True(machineAlerts.Create(EnumAlertTypes.Speed, now.AddMinutes(-5), now, deviceId, [NewId()], 45, 40, null));
        var created = Assert.Single(machineAlerts.GetAllByDeviceId(deviceId));
        Assert.False(machineAlerts.AlertQuotaHasBeenReached(deviceId, 2));
        machineAlerts.UpdateWhatsAppNotified(created.Id.ToString());
        machineAlerts.UpdateWhatsAppNotified(created.Id.ToString());
        Assert.Equal(2, machineAlerts.GetById(created.Id.ToString()).WhatsAppNotificationCount);
        // Two messages sent this month reach a quota of 2: a marker alert records it once.
        Assert.True(machineAlerts.AlertQuotaHasBeenReached(deviceId, 2));
        Assert.True(machineAlerts.AlertQuotaHasBeenReached(deviceId, 2));
        Assert.Single(machineAlerts.GetAllByDeviceId(deviceId), x => x.AlertType == EnumAlertTypes.MonthlyQuotaReached);
    }

    [Fact]
    public void Geofences_and_points_of_interest_are_drawn_found_nearby_and_soft_deleted()
    {
        var userId = NewId();
        var fences = new GeoFenceProxy();
        PointData At(double lat, double lng) => new() { Latitude = lat, Longitude = lng };
        var fence = fences.Add(userId, "F1", "Pátio", null, 30, [At(-25.40, -49.30), At(-25.40, -49.30), At(-25.40, -49.20), At(-25.50, -49.20)], [], []);
        Assert.Equal(3, fences.Get(fence.ID.ToString()).Points.Count);
        // A fence or point saved without an area type, as Add allows, can be edited.
        fences.Update(fence.ID.ToString(), "F1", "Pátio", null, 45, [At(-25.40, -49.30), At(-25.40, -49.20), At(-25.50, -49.20)], [], []);
        Assert.Equal(45, fences.Get(fence.ID.ToString()).MaxTimeInMinutes);
        Assert.Throws<ArgumentException>(() => fences.Add(userId, "F2", "Linha", null, 30, [At(-25.4, -49.3), At(-25.5, -49.3)], [], []));
        fences.Delete(fence.ID.ToString());
        fences.Delete(fence.ID.ToString());
        var deleted = Assert.Single(fences.GetAll(userId));
        Assert.Equal(("Pátio (Deletada)", true), (deleted.Name, deleted.IsHistoryOnly == true));

        var points = new PointOfInterestProxy();
        var near = points.Add(userId, "P1", "Cliente", "", 200, At(-25.43, -49.27), null, 15, [], []);
        points.Add(userId, "P2", "Longe", "", 200, At(-23.55, -46.63), null, 15, [], []);
        var gone = points.Add(userId, "P3", "Antigo", "", 200, At(-25.431, -49.271), null, 15, [], []);
        points.Update(near.ID.ToString(), "P1", "Cliente", "", 300, null, 15, -25.43, -49.27, [], []);
        Assert.Equal(300, points.Get(near.ID.ToString()).Radius);
        points.Delete(gone.ID.ToString());
        Assert.Equal([near.ID], points.GetAllInRange(userId, At(-25.44, -49.28), 5).Select(x => x.ID));
        Assert.Equal(3, points.GetAll(userId).Count);
    }

    [Fact]
    public void A_car_booking_that_overlaps_another_of_the_device_clashes_with_it()
    {
        string userId = NewId(), deviceId = NewId();
        var bookings = new CarsharingProxy();
        bookings.Add(userId, deviceId, NewId(), Day, Day.AddHours(2), "", [], null, "", "", "Ana");
        // IsAvailable answers true when a clashing booking exists.
        Assert.True(bookings.IsAvailable(userId, deviceId, Day.AddHours(1), Day.AddHours(3)));
        Assert.False(bookings.IsAvailable(userId, deviceId, Day.AddHours(3), Day.AddHours(4)));
    }

    [Fact]
    public void Sim_cards_and_stock_move_between_devices_stock_and_cancellation()
    {
        var iccids = new[] { "8955170000200" + Random.Shared.NextInt64(1_000_000, 9_999_999), "8955170000200" + Random.Shared.NextInt64(1_000_000, 9_999_999) }.ToList();
        var simcards = new SimcardProxy();
        simcards.Insert(iccids.Select(x => new Simcard { Iccid = x, Msisdn = x[^11..], Imsi = x[^15..], Status = EnumSimcardStatus.SCREENING, Company = EnumSimcardCompany.ESEYE }).ToList());
        var deviceId = NewId();
        Assert.True(simcards.Save(iccids[0], EnumSimcardStatus.ACTIVE, deviceId, "Truck", false, true, NewId(), "Cliente", "c1", false, null, "SN1", null));
        simcards.MoveToStock(iccids);
        Assert.All(simcards.GetAll(iccids), x => Assert.True(x.InStock && x.StockTime != null));
        simcards.RemoveDevices([iccids[0]], EnumSimcardStatus.SUSPENSION);
        var removed = simcards.Get(iccids[0]);
        Assert.Equal((null, null, EnumSimcardStatus.SUSPENSION), (removed.DeviceId, removed.DeviceName, removed.Status));
        simcards.MoveToActive([iccids[1]]);
        Assert.False(simcards.Get(iccids[1]).InStock);
        simcards.Cancel([iccids[1]], Day);
        Assert.Equal((EnumSimcardStatus.CANCEL_ADVANCE, Day.Date.AddHours(12)), (simcards.Get(iccids[1]).Status, simcards.Get(iccids[1]).AskedCancelledTime));

        string companyId = NewId(), userId = NewId();
        var stock = new StockProxy();
        var item = stock.Insert(companyId, userId, "tester", EnumStockStatus.AVAILABLE, EnumStockState.NEW, null, "Rastreador", "R1",
            EnumProductType.MAIN, null, null, "NF-1", Day, Day, 0, 500, null, "SN-" + NewId());
        stock.SendEquipment([item.Id.ToString()], userId, "tester", EnumStockStatus.INSTALLER, NewId(), "Técnico", NewId(), "Cliente", Day);
        stock.ReturnEquipment([item.Id.ToString()], userId, "tester", Day.AddDays(1));
        var returned = stock.Get(item.Id.ToString());
        Assert.Equal((EnumStockStatus.RETURNED, EnumStockState.RETURNED, 3), (returned.Status, returned.State, returned.History.Count));
        Assert.Equal([item.Id], stock.GetAll(companyId, EnumStockStatus.RETURNED, null).Select(x => x.Id));
    }

    [Fact]
    public void Sim_cards_in_stock_are_told_apart_by_whether_a_device_holds_them()
    {
        string companyId = NewId(), iccid = "8955170000201" + Random.Shared.NextInt64(1_000_000, 9_999_999);
        var simcards = new SimcardProxy();
        var cards = new[] { iccid, iccid + "1", iccid + "2" };
        simcards.Insert(cards.Select(x => new Simcard { Iccid = x, Msisdn = x, Imsi = x, Status = EnumSimcardStatus.ACTIVE, Company = EnumSimcardCompany.ESEYE, ActivationTime = Day }).ToList());
        simcards.Save(cards[0], EnumSimcardStatus.ACTIVE, NewId(), "Truck", false, true, null, null, companyId, false, true, "SN", null);
        simcards.Save(cards[1], EnumSimcardStatus.ACTIVE, null, null, false, false, null, null, companyId, false, true, null, null);
        simcards.Save(cards[2], EnumSimcardStatus.ACTIVE, null, null, false, false, null, null, companyId, false, false, null, null);

        List<string> Situation(EnumFilterSimcardSituation situation) =>
            simcards.GetAll(null, null, situation, companyId, null, null).Select(x => x.Iccid).ToList();
        Assert.Equal([cards[1]], Situation(EnumFilterSimcardSituation.STOCK));
        Assert.Equal([cards[0]], Situation(EnumFilterSimcardSituation.STOCK_DEVICE));
        Assert.Equal(3, simcards.Count(EnumSimcardStatus.ACTIVE, EnumSimcardCompany.ESEYE, null, companyId, null));
    }

    [Fact]
    public void Sim_cards_created_without_msisdn_or_imsi_do_not_clash_on_the_proxys_indexes()
    {
        // The proxy works on a collection of its own here, so its indexes touch no other test.
        var name = "Simcard" + Guid.NewGuid().ToString("N");
        var simcards = new SimcardProxy();
        typeof(MongoBaseNew<Simcard>).GetField("mongoCollection", BindingFlags.Instance | BindingFlags.NonPublic)!
            .SetValue(simcards, MongoStandInTests.Database.GetCollection<Simcard>(name));
        typeof(SimcardProxy).GetMethod("CreateIndexes", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)!.Invoke(simcards, null);

        var iccids = new[] { "8955170000202" + Random.Shared.NextInt64(1_000_000, 9_999_999), "8955170000203" + Random.Shared.NextInt64(1_000_000, 9_999_999) };
        foreach (var iccid in iccids) simcards.Update(iccid, EnumSimcardStatus.ACTIVE, EnumSimcardCompany.ESEYE);
        Assert.Equal(2, simcards.GetAll(iccids.ToList()).Count);
        MongoStandInTests.Database.DropCollection(name);
    }

    [Fact]
    public void A_tcu_licence_is_activated_on_its_owners_machine_refused_elsewhere_and_revoked()
    {
        string companyId = NewId(), userId = NewId(), imei = Random.Shared.NextInt64(100_000_000_000_000, 999_999_999_999_999).ToString();
        var device = new DeviceProxy().Add(companyId, EnumManufacturer.JIMI, 1, imei, "", "", "", EnumDeviceStatus.ACTIVE);
        var tcus = new TcuManagementProxy();
        Assert.True(tcus.Create(imei, Day, "NF-1", userId, companyId));
        Assert.False(tcus.Create(imei, Day, "NF-2", userId, companyId));
        Assert.True(tcus.BindTcuToMachine(imei, device.ID_String, device.Manufacturer, Day, false));
        Assert.True(tcus.UpdateAlertSettings(imei, EnumAlertTypes.Speed, 80, null, 30, true));
        Assert.Equal((80, 30), (tcus.GetByImei(imei).Alerts[EnumAlertTypes.Speed].MaxValue, tcus.GetByImei(imei).Alerts[EnumAlertTypes.Speed].Timer));

        var licences = new TcuLicensingProxy();
        var foreign = licences.Create(userId, NewId(), 12, false, false);
        var key = licences.Create(userId, companyId, 12, false, false);
        Assert.Matches("^[A-Z0-9]{5}-[A-Z0-9]{5}-[A-Z0-9]{5}$", key.KeyNumber);
        // Refused: the key belongs to another company.
        Assert.False(licences.Activate(foreign.KeyNumber, companyId, userId, device, false));
        Assert.True(licences.Activate(key.KeyNumber, companyId, userId, device, false));
        // Refused: the machine already holds an active licence.
        Assert.False(licences.Activate(licences.Create(userId, companyId, 12, false, false).KeyNumber, companyId, userId, device, false));

        var active = licences.GetActiveByTcu(imei);
        Assert.Equal((key.KeyNumber, Day.Year > 0), (active.KeyNumber, active.ExpirationDateTime > DateTime.UtcNow.AddMonths(11)));
        Assert.Equal((EnumTcuManagementStatus.ACTIVATED, key.KeyNumber), (tcus.GetByImei(imei).Status, tcus.GetByImei(imei).LastLicenseKey));
        Assert.True(new DeviceProxy().Get(device.ID_String).IsWithAnActiveLicense);

        Assert.True(licences.Revoke(key.KeyNumber, userId, "Contrato encerrado"));
        Assert.False(licences.Revoke(key.KeyNumber, userId, "Contrato encerrado"));
        var revoked = licences.GetByKey(key.KeyNumber);
        Assert.Equal((EnumTcuLicensingStatus.REVOKED, "Contrato encerrado"), (revoked.Status, revoked.RevokeReason));
        Assert.False(new DeviceProxy().Get(device.ID_String).IsWithAnActiveLicense);
        Assert.False(licences.ReturnLicense(imei));
    }

    private static List<DriverJourney> Events(DateTime start, params (EnumDriverJourneyType Type, double Hours)[] events) =>
        events.Select(x => new DriverJourney { ID = ObjectId.GenerateNewId(), Type = x.Type.ToInt(), CreationTime = start.AddHours(x.Hours) }).ToList();

    private static DriverJourneyDataNew Workday(DateTime start, BankOfHourSetting bank = null, List<Holiday> holidays = null) =>
        Assert.Single(Events(start, (EnumDriverJourneyType.START_TRIP, 0), (EnumDriverJourneyType.START_DIRECTION, 0.25),
                (EnumDriverJourneyType.END_DIRECTION, 4), (EnumDriverJourneyType.START_MEAL, 4), (EnumDriverJourneyType.END_MEAL, 5),
                (EnumDriverJourneyType.START_DIRECTION, 5), (EnumDriverJourneyType.END_DIRECTION, 10.5), (EnumDriverJourneyType.END_TRIP, 11))
            .MaterializeNew(new Driver(), holidays ?? [], [], bank, new Interval(start.AddHours(-8), start.AddHours(16).AddSeconds(-1))));

    [Fact]
    public void Journey_rules_split_overtime_into_the_bank_of_hours_and_pay_sundays_holidays_and_absences_apart()
    {
        // 08:00 to 19:00 less a 1 h meal: 8 h normal, 30 min of 30% and 1 h 30 of 50%.
        var plain = Workday(Day);
        Assert.Equal((8d, 0.5, 1.5), (plain.NormalHour.TotalHours, plain.ExtraHourThirty.TotalHours, plain.ExtraHourFifty.TotalHours));
        // The bank takes the first 30 min of the 50%, or everything past them.
        var first = Workday(Day, new BankOfHourSetting { Enabled = true, Type = EnumBankOfHoursType.CONSIDER_FIRST_HOURS, Value = 30 });
        var after = Workday(Day, new BankOfHourSetting { Enabled = true, Type = EnumBankOfHoursType.CONSIDER_AFTER_SOME_HOURS, Value = 30 });
        Assert.Equal((0.5, 1d), (first.BankOfHours.TotalHours, first.ExtraHourFifty.TotalHours));
        Assert.Equal((1d, 0.5), (after.BankOfHours.TotalHours, after.ExtraHourFifty.TotalHours));
        // A Sunday, or a holiday (matched by day and month), is paid at 100% in full.
        var sunday = Workday(new DateTime(2024, 3, 10, 11, 0, 0, DateTimeKind.Utc));
        var holiday = Workday(Day, holidays: [new Holiday { Name = "Feriado", Date = new DateTime(2020, 3, 5) }]);
        Assert.Equal((0d, 10d), (sunday.NormalHour.TotalHours, sunday.ExtraHourHundred.TotalHours));
        Assert.Equal((0d, 10d), (holiday.NormalHour.TotalHours, holiday.ExtraHourHundred.TotalHours));

        // An absence marks its day; a day without events is reported as such.
        var days = Events(Day, (EnumDriverJourneyType.START_FAULT, 0), (EnumDriverJourneyType.END_FAULT, 9))
            .MaterializeNew(new Driver(), [], [], null, new Interval(Day.AddHours(-8), Day.AddHours(40).AddSeconds(-1)));
        Assert.Equal([(true, "Falta"), (true, "Sem registro")], days.Select(x => (x.IsFault, x.FaultMessage)));

        // The driver app's detail closes a drive left open 5 s before the end of the workday.
        var detail = new DriverJourneyProxy().GetJourneyDetail(Events(Day, (EnumDriverJourneyType.START_TRIP, 0), (EnumDriverJourneyType.START_DIRECTION, 0.25),
            (EnumDriverJourneyType.END_DIRECTION, 4), (EnumDriverJourneyType.START_MEAL, 4), (EnumDriverJourneyType.END_MEAL, 5),
            (EnumDriverJourneyType.START_DIRECTION, 5), (EnumDriverJourneyType.END_TRIP, 10)), new Interval(Day.AddHours(-8), Day.AddHours(16)));
        Assert.Equal((10d, 1d), (detail.Total.TotalJourney.TotalHours, detail.Total.TotalMeal.TotalHours));
        Assert.Equal(TimeSpan.FromHours(8.75).Subtract(TimeSpan.FromSeconds(5)), detail.Total.TotalDirection);
        // A repouse within the workday is listed in its own Repouso row.
        var repouse = new DriverJourneyProxy().GetJourneyDetail(Events(Day, (EnumDriverJourneyType.START_TRIP, 0), (EnumDriverJourneyType.START_REPOUSE, 4),
            (EnumDriverJourneyType.END_REPOUSE, 5), (EnumDriverJourneyType.END_TRIP, 10)), new Interval(Day.AddHours(-8), Day.AddHours(16)));
        var repouseRow = Assert.Single(repouse.Periods, x => x.Type == EnumDriverJourneyType.START_REPOUSE.ToInt());
        Assert.Equal(("Repouso", "12:00", "13:00"), (repouseRow.Title, Assert.Single(repouseRow.Periods).StartTime, repouseRow.Periods[0].EndTime));

        // 14:00 to 22:30, then 01:00 to 09:00 the next day: less than the default rule's 6 h apart, so the days
        // merge at midnight. The first runs to 23:59:59 and its span is counted once: 8 h normal, 1 h 59 overtime.
        var merged = Events(Day, (EnumDriverJourneyType.START_TRIP, 6), (EnumDriverJourneyType.END_TRIP, 14.5),
                (EnumDriverJourneyType.START_TRIP, 17), (EnumDriverJourneyType.END_TRIP, 25))
            .MaterializeNew(new Driver(), [], [], null, new Interval(Day.AddHours(-8), Day.AddHours(40).AddSeconds(-1)));
        Assert.Equal(new DateTime(2024, 3, 5, 23, 59, 59), merged[0].EndTrip);
        Assert.Equal((TimeSpan.FromHours(8), new TimeSpan(1, 59, 0)), (merged[0].NormalHour, merged[0].ExtraHourFifty + merged[0].ExtraHourThirty));

        // A driver rule with a journey period counts only night driving as night time: 19:00 to 23:45 with
        // driving 19:15–21:00 and 23:00–23:30 gives 30 min, not the 1 h 45 from 22:00 to the end.
        var periodDriver = new Driver { Journey = [new DriverJourneyType { Start = Day.Date.AddDays(-1),
            StartJourneyPeriod = EnumPeriodOfJourney.Afternoon, EndJourneyPeriod = EnumPeriodOfJourney.Night }] };
        var night = Assert.Single(Events(Day, (EnumDriverJourneyType.START_TRIP, 11), (EnumDriverJourneyType.START_DIRECTION, 11.25),
                (EnumDriverJourneyType.END_DIRECTION, 13), (EnumDriverJourneyType.START_DIRECTION, 15), (EnumDriverJourneyType.END_DIRECTION, 15.5),
                (EnumDriverJourneyType.END_TRIP, 15.75))
            .MaterializeNew(periodDriver, [], [], null, new Interval(Day.AddHours(-8), Day.AddHours(16).AddSeconds(-1))));
        Assert.Equal(TimeSpan.FromMinutes(30), night.NightTrip);
    }

    [Fact]
    public void Journey_events_are_normalized_by_their_drives()
    {
        // A shunt of over 2 h with no drive end inside it but a journey end: the shunt's start and that
        // end go, so the journey carries on past it.
        var shunt = Events(Day, (EnumDriverJourneyType.START_TRIP, 0), (EnumDriverJourneyType.START_DIRECTION, 0.25),
                (EnumDriverJourneyType.END_DIRECTION, 1), (EnumDriverJourneyType.START_SHUNT, 1.5), (EnumDriverJourneyType.END_TRIP, 2),
                (EnumDriverJourneyType.END_SHUNT, 4), (EnumDriverJourneyType.START_DIRECTION, 4.25), (EnumDriverJourneyType.END_DIRECTION, 8),
                (EnumDriverJourneyType.END_TRIP, 9))
            .NormalizeByDirections([]);
        Assert.Equal(new[] { EnumDriverJourneyType.START_TRIP, EnumDriverJourneyType.START_DIRECTION, EnumDriverJourneyType.END_DIRECTION,
                EnumDriverJourneyType.END_SHUNT, EnumDriverJourneyType.START_DIRECTION, EnumDriverJourneyType.END_DIRECTION,
                EnumDriverJourneyType.END_TRIP }.Select(x => x.ToInt()), shunt.Select(x => x.Type));

        // A journey end at 23:54, 24 min after the last drive, stays; one almost 8 h after it (more than the
        // default rule's 6 h) is moved back to a minute after that drive.
        DateTime EndAt(double lastDrive) => Events(Day, (EnumDriverJourneyType.START_TRIP, 6), (EnumDriverJourneyType.START_DIRECTION, 6.25),
                (EnumDriverJourneyType.END_DIRECTION, lastDrive), (EnumDriverJourneyType.END_TRIP, 15.9))
            .NormalizeByDirections([]).Last().CreationTime;
        Assert.Equal((Day.AddHours(15.9), Day.AddHours(8).AddMinutes(1)), (EndAt(15.5), EndAt(8)));
    }

    [Fact]
    public void A_queued_licence_replaces_an_expired_one_and_an_expired_licence_blocks_or_is_revoked()
    {
        string companyId = NewId(), userId = NewId();
        var licences = new TcuLicensingProxy();
        var tcus = new TcuManagementProxy();
        (Device Device, string Key) Licensed(bool withTcu)
        {
            var imei = Random.Shared.NextInt64(100_000_000_000_000, 999_999_999_999_999).ToString();
            var device = new DeviceProxy().Add(companyId, EnumManufacturer.JIMI, 1, imei, "", "", "", EnumDeviceStatus.ACTIVE);
            if (withTcu) tcus.Create(imei, Day, "NF", userId, companyId);
            var key = licences.Create(userId, companyId, 12, false, false).KeyNumber;
            Assert.True(licences.Activate(key, companyId, userId, device, false));
            licences.UpdateExpiration(key, DateTime.UtcNow.AddDays(-1));
            return (device, key);
        }

        var (device, key) = Licensed(true);
        licences.NewCreateQueuedLicenses(userId, companyId, 6, [(device.ID_String, false, device.SerialNumber)]);
        var queued = Assert.Single(licences.GetAllByMachine(device.ID_String), x => x.Status == EnumTcuLicensingStatus.QUEUED);
        Assert.Equal((long.Parse(device.SerialNumber), true), (queued.Imei, queued.IsRenovation));

        Assert.Equal(EnumLicenseEvaluationResult.EXPIRED_AND_REPLACED, licences.EvaluateAndProcessActiveLicense(licences.GetByKey(key)));
        var replacement = licences.GetActiveByMachine(device.ID_String);
        Assert.Equal((queued.KeyNumber, EnumTcuLicensingStatus.EXPIRED), (replacement.KeyNumber, licences.GetByKey(key).Status));
        Assert.Equal(queued.KeyNumber, tcus.GetByImei(device.SerialNumber).LastLicenseKey);
        Assert.Equal(EnumLicenseEvaluationResult.ACTIVE, licences.EvaluateAndProcessActiveLicense(replacement));

        var (blocked, blockedKey) = Licensed(true);
        Assert.Equal(EnumLicenseEvaluationResult.EXPIRED, licences.EvaluateAndProcessActiveLicense(licences.GetByKey(blockedKey)));
        Assert.Equal(EnumTcuManagementStatus.BLOCKED, tcus.GetByImei(blocked.SerialNumber).Status);

        var (_, orphanKey) = Licensed(false);
        Assert.Equal(EnumLicenseEvaluationResult.REVOKED, licences.EvaluateAndProcessActiveLicense(licences.GetByKey(orphanKey)));
        Assert.Equal(EnumTcuLicensingStatus.REVOKED, licences.GetByKey(orphanKey).Status);
    }

    [Fact]
    public void Queued_licence_keys_are_drawn_again_only_where_they_collide()
    {
        var licences = _torveRen.Data.Helpers.QueuedLicenseHelper.NewCreate(NewId(), NewId(), 12, [(NewId(), false, "351"), (NewId(), true, "352")]);
        var draws = new Queue<string>(["K1", "K1", "K2", "K3"]);
        _torveRen.Data.Helpers.QueuedLicenseHelper.NewAssignUniqueKeys(licences, draws.Dequeue,
            keys => keys.Where(x => x == "K2").Select(x => new TcuLicensing { KeyNumber = x }).ToList());
        Assert.Equal(["K1", "K3"], licences.Select(x => x.KeyNumber));
        Assert.Equal([351L, 352L], licences.Select(x => x.Imei ?? 0));
    }

    [Fact]
    public void Notation_geofence_ids_are_normalised_and_a_geofence_is_used_by_one_notation_only()
    {
        string a = NewId(), b = NewId();
        Assert.True(NotationGroupGeoFenceIdsValidator.TryNormalize([$" {a} ", b], out var ids));
        Assert.Equal([ObjectId.Parse(a), ObjectId.Parse(b)], ids);
        Assert.False(NotationGroupGeoFenceIdsValidator.TryNormalize([a, a], out _));
        Assert.False(NotationGroupGeoFenceIdsValidator.TryNormalize([a, " "], out _));
        Assert.False(NotationGroupGeoFenceIdsValidator.TryNormalize(Enumerable.Range(0, 11).Select(_ => NewId()).ToList(), out _));

        var group = new NotationGroup { Notations = [new NotationData { Code = 1, GeoFenceId = ObjectId.Parse(a) }, new NotationData { Code = 2, GeoFenceIds = [ObjectId.Parse(b)] }] };
        Assert.True(NotationGroupGeoFenceIdsValidator.HasConflict(group, [ObjectId.Parse(b)]));
        Assert.False(NotationGroupGeoFenceIdsValidator.HasConflict(group, [ObjectId.Parse(b)], ignoredNotationCode: 2));
    }

    [Fact]
    public void A_driver_expense_type_is_in_use_while_a_stored_expense_refers_to_it()
    {
        string fuel = NewId(), meal = NewId();
        var proxy = new DriverExpenseProxy();
        DriverExpenseValue Value(bool isCredit) => new() { IsCredit = isCredit, Expense = new DriverExpenseValueExpense { DriverExpenseId = fuel, Name = "Combustível", Value = 100, Quantity = 1 } };
        proxy.Add(NewId(), "Matriz", NewId(), NewId(), NewId(), null, [Value(true), Value(false)]);

        Assert.True(proxy.IsTypeBeingUsed(fuel));
        Assert.False(proxy.IsTypeBeingUsed(meal));
    }

    [Fact]
    public void An_expense_updated_to_three_shares_every_thirty_days_stores_a_third_of_its_value()
    {
        string deviceId = NewId(), typeId = NewId();
        var proxy = new ExpenseProxy();
        var expense = proxy.Add(NewId(), NewId(), deviceId, "Truck", null, null, 1, typeId, EnumExpenseType.FIXED, EnumExpenseCategory.OTHERS, "Seguro", null,
            null, null, null, 900, null, null, null, null, null, 1, 0, 0, "insurance", Day, null, null, null, null);

        proxy.Update(expense.Id.ToString(), deviceId, "Truck", null, null, 1, typeId, EnumExpenseType.FIXED, EnumExpenseCategory.OTHERS, "Seguro", null,
            null, null, null, 900, null, 30, null, 3, null, 1, 0, 0, "insurance", Day, null, null, null, null);
        Assert.Equal(300, proxy.Get(expense.Id.ToString()).Value);
    }

    [Fact]
    public void The_expense_chain_of_a_device_and_type_skips_its_refuels()
    {
        string userId = NewId(), deviceId = NewId(), typeId = NewId();
        var proxy = new ExpenseProxy();
        Expense Add(EnumExpenseCategory category, int day) => proxy.Add(userId, NewId(), deviceId, "Truck", null, null, 1, typeId, EnumExpenseType.VARIABLE, category, "Manutenção", null,
            null, null, null, 100, null, null, null, null, null, 1, 1000 * day, 0, "chain", Day.AddDays(day), null, null, null, null);
        var first = Add(EnumExpenseCategory.OTHERS, 1);
        Add(EnumExpenseCategory.FUEL, 2);
        var last = Add(EnumExpenseCategory.OTHERS, 3);

        proxy.CheckPreviousNext(deviceId, typeId, [last.Id.ToString()], []);
        Assert.Equal(first.Id, proxy.Get(last.Id.ToString()).Previous.Id);
    }
}
