using System.Reflection;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Helpers;
using _torveRen.Data.Helpers.Licensing;
using _torveRen.Data.Helpers.Telemetry;
using _torveRen.Data.Proxies.Convoy;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.General;
using _torveRen.Data.Proxies.Jimi;
using _torveRen.Data.Proxies.User;
using _torveRen.Data.Services.Devices;
using _torveRen.Data.Services.Users;
using MongoDB.Bson;
using MongoDB.Driver;
using StackExchange.Redis;
using Xunit;
using Device = _torveRen.Common.Domain.Device;

namespace _torveRen.Tests;

/// <summary>
/// The data layer's framework (both proxy bases, the date routing, the Redis cache), its helpers and
/// services, against the local MongoDB stand-in and Redis of stubs/up.
/// </summary>
public class DataCoreTests
{
    private static IMongoDatabase Database => MongoStandInTests.Database;
    private static string NewId() => ObjectId.GenerateNewId().ToString();

    internal static T Until<T>(Func<T> read, Func<T, bool> done)
    {
        // Several stores write unacknowledged: wait until the stand-in has applied their writes.
        for (var i = 0; i < 50; i++, Thread.Sleep(100))
        {
            var value = read();
            if (done(value)) return value;
        }
        return read();
    }

    private static object Internal(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, args);

    #region Proxy bases, routing and connections

    [Fact]
    public void A_proxy_on_the_current_base_inserts_finds_sorted_updates_and_deletes()
    {
        var proxy = new ExpenseTypeProxy();
        var userId = NewId();
        var fuel = proxy.Add(userId, null, "b-fuel", ["diesel"], EnumExpenseType.VARIABLE, EnumExpenseUnitOfMeasurement.L, EnumExpenseCategory.FUEL);
        proxy.Add(userId, null, "a-fine", [], EnumExpenseType.FIXED, EnumExpenseUnitOfMeasurement.M);

        Assert.Equal(new[] { "a-fine", "b-fuel" }, proxy.GetAll(userId, null).Select(x => x.Category));
        Assert.Equal("b-fuel", Assert.Single(proxy.GetAll(userId, EnumExpenseCategory.FUEL)).Category);

        var updated = proxy.Update(fuel.Id.ToString(), "c-fuel", ["gas"], EnumExpenseType.FIXED, EnumExpenseUnitOfMeasurement.L, EnumExpenseCategory.FUEL);
        Assert.Equal(("c-fuel", EnumExpenseType.FIXED), (updated.Category, updated.Type));
        Assert.True(proxy.Exists(userId, "C-FUEL"));
        Assert.False(proxy.Exists(userId, "fuel"));

        proxy.Delete(fuel.Id.ToString());
        Assert.Null(proxy.Get(fuel.Id.ToString()));
        Assert.Equal("a-fine", Assert.Single(proxy.GetAll(userId, null)).Category);
    }

    [Fact]
    public void A_proxy_on_the_legacy_base_upserts_finds_sorted_updates_and_deletes()
    {
        var proxy = new CacheProxy();
        string busy = NewId(), quiet = NewId();
        proxy.CleanRequest(quiet, EnumCacheType.DEVICE, EnumCacheServer.AWS_EVENTS);
        for (var i = 0; i < 3; i++)
            proxy.CleanRequest(busy, EnumCacheType.DEVICE, EnumCacheServer.AWS_EVENTS);

        var mine = proxy.GetAll(EnumCacheServer.AWS_EVENTS).Where(x => x.ItemId.ToString() is var id && (id == busy || id == quiet)).ToList();
        Assert.Equal(new[] { (busy, 3), (quiet, 1) }, mine.Select(x => (x.ItemId.ToString(), x.Requests)));

        proxy.CleanResponse(busy, EnumCacheType.DEVICE, EnumCacheServer.AWS_EVENTS);
        Assert.DoesNotContain(proxy.GetAll(EnumCacheServer.AWS_EVENTS), x => x.ItemId.ToString() == busy);

        proxy.CleanAllResponse();
        Assert.DoesNotContain(proxy.GetAll(EnumCacheServer.AWS_EVENTS), x => x.ItemId.ToString() == quiet);
    }

    [Fact]
    public void Reads_go_to_the_two_day_copy_only_when_every_date_of_the_filter_lies_in_its_window()
    {
        var now = DateTimeUtil.UtcNow;
        var rule = typeof(MongoBaseNew<BsonDocument>);
        string Date(DateTime date) => $"{{ \"t\" : {{ \"$gte\" : ISODate(\"{date:yyyy-MM-ddTHH:mm:ss.fffZ}\") }} }}";
        Assert.True((bool)Internal(rule, "CheckIfUseTempCollection", Date(now.AddDays(-1)), 2, DateTime.MinValue));
        Assert.False((bool)Internal(rule, "CheckIfUseTempCollection", Date(now.AddDays(-3)), 2, DateTime.MinValue));
        Assert.False((bool)Internal(rule, "CheckIfUseTempCollection", Date(now.AddDays(-1)) + Date(now.AddDays(-3)), 2, DateTime.MinValue));
        Assert.False((bool)Internal(rule, "CheckIfUseTempCollection", Date(now.AddDays(-1)), 2, now.AddHours(-1)));
        Assert.False((bool)Internal(rule, "CheckIfUseTempCollection", "{ \"n\" : 1 }", 2, DateTime.MinValue));

        // Through a proxy: a message held only by the main collection is not seen by a read the
        // copy answers, and is seen by one reaching back before the window.
        var deviceId = ObjectId.GenerateNewId();
        Database.GetCollection<DeviceMessageNew>(nameof(DeviceMessageNew)).InsertOne(new DeviceMessageNew
        {
            Id = ObjectId.GenerateNewId(), DeviceId = deviceId, PositionDateTime = now.AddDays(-4), Gps = new DeviceMessageNew.GpsData(),
        });
        var proxy = new DeviceMessageNewProxy();
        Assert.Null(proxy.GetLast(deviceId.ToString(), now.AddHours(-1)));
        Assert.NotNull(proxy.GetLast(deviceId.ToString(), now.AddDays(-3)));
    }

    [Fact]
    public void The_device_position_is_the_given_message_or_else_the_last_one_before_the_time()
    {
        var proxy = new DeviceMessageNewProxy();
        var service = new DevicePositionService(proxy);
        var deviceId = ObjectId.GenerateNewId();
        var now = DateTimeUtil.UtcNow;
        DeviceMessageNew Message(int hoursAgo, double? hourmeter) => new()
        {
            Id = ObjectId.GenerateNewId(), DeviceId = deviceId, PositionDateTime = now.AddHours(-hoursAgo),
            Gps = new DeviceMessageNew.GpsData { Latitude = -hoursAgo, Hourmeter = hourmeter },
        };
        var older = Message(3, 120.5);
        var newer = Message(1, null);
        proxy.Insert([older, newer]);

        Assert.Equal(newer.Id.ToString(), service.GetDevicePosition(deviceId.ToString(), null, now).Id);
        Assert.Equal(-3, service.GetDevicePosition(deviceId.ToString(), older.Id.ToString(), now).Latitude);
        Assert.Equal(120.5, service.GetDevicePositionWithHourmeter(deviceId.ToString(), newer.Id.ToString(), now).Hourmeter);
        Assert.Null(service.GetDevicePosition(deviceId.ToString(), null, now.AddHours(-4)));
    }

    [Fact]
    public void The_live_position_of_a_device_has_its_own_collection_apart_from_the_retired_history()
    {
        var deviceId = ObjectId.GenerateNewId();
        new DeviceGpsSingleProxy().UpdateMemoryIndex(deviceId.ToString(), 7);

        var single = Database.GetCollection<BsonDocument>(nameof(DeviceGpsSingle));
        Assert.Equal(1, Until(() => single.CountDocuments(new BsonDocument("ID_Device", deviceId)), x => x == 1));
    }

    [Fact]
    public void Jimi_history_is_read_from_the_jimi_database_between_inclusive_times()
    {
        var jimi = MongoConnectionNew.InstanceJimi;
        var history = jimi.sessionHandle.Client.GetDatabase(jimi.mongoManager.Database).GetCollection<hb_his>(nameof(hb_his));
        var imei = Guid.NewGuid().ToString("N");
        var t0 = new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc);
        history.InsertMany(Enumerable.Range(0, 3).Select(i => new hb_his { Id = ObjectId.GenerateNewId(), DeviceImei = imei, GateTime = t0.AddHours(i), PowerLevel = i }));

        var proxy = new JimiHbProxy();
        Assert.Equal(new[] { 1, 2 }, proxy.GetByDeviceImei(imei, t0.AddHours(1)).Select(x => x.PowerLevel).Order());
        Assert.Equal(new[] { 0, 1 }, proxy.GetByDeviceImei(imei, t0, t0.AddHours(1)).Select(x => x.PowerLevel).Order());
    }

    [Fact]
    public void Each_convoy_approval_step_stamps_its_own_time()
    {
        var proxy = new ConvoyControlProxy();
        var convoy = new ConvoyControl { Id = ObjectId.GenerateNewId(), UserId = NewId(), DeviceId = NewId(), CreationTime = DateTimeUtil.UtcNow };
        proxy.Insert(convoy);
        var id = convoy.Id.ToString();

        proxy.UpdateStatus(id, EnumConvoyStatus.PENDING_COORDINATOR);
        Assert.NotNull(proxy.Get(id).ManagerApprovalDate);
        proxy.UpdateStatus(id, EnumConvoyStatus.REJECTED);
        Assert.NotNull(proxy.Get(id).RejectedStatusTime);
        proxy.UpdateStatus(id, EnumConvoyStatus.FINISHED);
        var finished = proxy.Get(id);
        Assert.Equal((EnumConvoyStatus.FINISHED, true, true), (finished.Status, finished.FinishedTime != null, finished.CoordinatorApprovalDate != null));
    }

    #endregion

    #region Cache

    [Fact]
    public async Task A_value_is_put_to_and_got_from_redis_under_its_environment_key()
    {
        var id = NewId();
        var vehicle = Vehicle("cached");
        await CacheBase<VehicleInfo>.PutAsync(EnumCacheType.VEHICLE_INFO, id, vehicle);
        await CacheBase<string>.PutPointerAsync(EnumCacheType.WKMOVDAY_DEVICEID, id, "target");

        Assert.Equal((vehicle.Id, "cached"), await CacheBase<VehicleInfo>.GetAsync(EnumCacheType.VEHICLE_INFO, id) is { } read ? (read.Id, read.Model) : default);
        Assert.Equal("target", await CacheBase<string>.GetPointerAsync(EnumCacheType.WKMOVDAY_DEVICEID, id));
        Assert.Equal($"dev:wkmovday:pointer:deviceid:{id}", CacheBase<string>.GetRealRedisKey(EnumCacheType.WKMOVDAY_DEVICEID, id));
        await CacheBase<string>.RemoveAllKeysOfType(EnumCacheType.WKMOVDAY_DEVICEID);
        Assert.Null(await CacheBase<string>.GetPointerAsync(EnumCacheType.WKMOVDAY_DEVICEID, id));

        await CacheBase<VehicleInfo>.RemoveAsync(EnumCacheType.VEHICLE_INFO, id);
        Assert.Null(await CacheBase<VehicleInfo>.GetAsync(EnumCacheType.VEHICLE_INFO, id));
    }

    private static VehicleInfo Vehicle(string model) => new()
    {
        Id = ObjectId.GenerateNewId(), CompanyId = ObjectId.GenerateNewId(), Brand = "Kuhn", Model = model, Type = new VehicleType.Type { Key = "tractor", Name = "Trator" },
    };

    [Fact]
    public async Task An_unknown_serial_is_registered_in_stock_with_its_makers_default_product_and_then_found_by_serial()
    {
        var serial = Guid.NewGuid().ToString("N");
        var created = await DeviceCache.Get(serial, EnumManufacturer.GLOBALSTAR, 0);
        Assert.Equal((EnumDeviceStatus.STOCK.ToInt(), EnumProductIdGlobalStar.SPOT_TRACE.ToInt()), (created.Status, created.ID_Product));

        var found = await DeviceCache.Get(serial, EnumManufacturer.GLOBALSTAR, 0);
        Assert.Equal(created.ID, found.ID);
        Assert.Equal(created.ID, (await DeviceCache.GetBySerialNumber(serial)).ID);
        Assert.Equal(created.ID, Assert.Single(await DeviceCache.GetMultipleDevices([created.ID_String, NewId()])).ID);
    }

    [Fact]
    public void A_device_gets_its_vehicle_from_the_registered_provider()
    {
        var vehicle = Vehicle("Stronger");
        new VehicleInfoProxy().Insert(vehicle);

        Assert.Equal(("KUHN", "STRONGER"), (new Device { VehicleInfoId = vehicle.Id }.GetBrand(), new Device { VehicleInfoId = vehicle.Id }.GetModel()));
        var unknown = new Device { Brand = "Own", Model = "Make" }.GetVehicleInfo();
        Assert.Equal((ObjectId.Empty, "Own", "Make"), (unknown.Id, unknown.Brand, unknown.Model));
    }

    #endregion

    #region Helpers

    [Fact]
    public async Task Batch_loading_keeps_input_order_and_reads_only_misses_from_the_database()
    {
        string a = NewId(), b = NewId(), c = NewId();
        var asked = new List<string>();
        var stored = new List<string>();
        var loaded = await CacheBatchHelper.NewLoadAsync(
            [b, "not-an-id", a, b, c],
            ids => Task.FromResult(new Dictionary<string, string> { [a] = "cache-a" }),
            ids => { asked.AddRange(ids); return ids.Where(id => id != c).Select(id => "db-" + id); },
            value => value[3..],
            value => { stored.Add(value); return Task.CompletedTask; });

        Assert.Equal(new[] { "db-" + b, "cache-a", "db-" + b }, loaded);
        Assert.Equal(new[] { b, c }, asked);
        Assert.Equal(new[] { "db-" + b }, stored);

        // A cache entry that does not deserialize is kept raw and replaced only while it still holds it.
        var redis = (await CacheConnection.GetInstance()).Database;
        var key = NewId();
        await CacheBase<VehicleInfo>.PutPointerAsync(EnumCacheType.VEHICLE_INFO, key, "corrupt");
        var read = await CacheBase<VehicleInfo>.NewReadManyAsync(EnumCacheType.VEHICLE_INFO, [key, NewId()]);
        Assert.Equal((true, 0, "corrupt"), (read.IsAvailable, read.Values.Count, (string)read.CorruptValues[key]));
        Assert.False(await CacheBase<VehicleInfo>.NewPopulateAsync(EnumCacheType.VEHICLE_INFO, key, Vehicle("stale"), "other"));
        Assert.True(await CacheBase<VehicleInfo>.NewPopulateAsync(EnumCacheType.VEHICLE_INFO, key, Vehicle("fresh"), read.CorruptValues[key]));
        Assert.Equal("fresh", (await CacheBase<VehicleInfo>.GetAsync(EnumCacheType.VEHICLE_INFO, key)).Model);
        Assert.False(await CacheConditionalWriteHelper.StoreAsync(redis, CacheBase<VehicleInfo>.GetRealRedisKey(EnumCacheType.VEHICLE_INFO, key), "x", RedisValue.Null, TimeSpan.FromMinutes(1)));
    }

    [Fact]
    public void Device_group_selection_keeps_to_the_owners_groups_and_the_empty_id_means_ungrouped()
    {
        var owner = ObjectId.GenerateNewId();
        string d1 = NewId(), d2 = NewId(), foreign = NewId();
        var mine = new DeviceGroup { ID = ObjectId.GenerateNewId(), ID_User = owner, Devices = [d1, d2, "bad"] };
        var theirs = new DeviceGroup { ID = ObjectId.GenerateNewId(), ID_User = ObjectId.GenerateNewId(), Devices = [foreign] };
        BsonDocument Render(FilterDefinition<Device> filter) => filter.RenderToBsonDocument();

        Assert.Null(DeviceGroupSelectionHelper.BuildFilter(ObjectId.Empty.ToString(), [mine.ID_String], [mine]));
        Assert.Null(DeviceGroupSelectionHelper.BuildFilter(owner.ToString(), [theirs.ID_String], [mine, theirs]));
        var selected = Render(DeviceGroupSelectionHelper.BuildFilter(owner.ToString(), [mine.ID_String.ToUpper()], [mine, theirs])).ToString();
        Assert.Contains(d1, selected);
        Assert.DoesNotContain(foreign, selected);
        var ungrouped = Render(DeviceGroupSelectionHelper.BuildFilter(owner.ToString(), [ObjectId.Empty.ToString()], [mine, theirs])).ToString();
        Assert.Contains("$nin", ungrouped);
        Assert.DoesNotContain(foreign, ungrouped);
    }

    [Fact]
    public void Owner_scope_page_access_time_zone_and_geofence_deletion_rules()
    {
        var scope = typeof(CacheBatchHelper).Assembly.GetType("_torveRen.Data.Helpers.DeviceOwnerScopeHelper")!;
        var owner = ObjectId.GenerateNewId();
        Assert.False((bool)Internal(scope, "IsOwnerOnlyAccess", owner.ToString().ToUpper(), owner.ToString(), true));
        Assert.True((bool)Internal(scope, "IsOwnerOnlyAccess", owner.ToString(), NewId(), true));
        Assert.True((bool)Internal(scope, "IsOwnedBy", new Device { ID_User = owner }, owner.ToString()));
        Assert.False((bool)Internal(scope, "IsOwnedBy", new Device { ID_User = ObjectId.Empty }, ObjectId.Empty.ToString()));

        var page = typeof(CacheBatchHelper).Assembly.GetType("_torveRen.Data.Helpers.PageViewAccessHelper")!;
        Assert.Null(Internal(page, "NewGetAccessTime", (BsonValue)new BsonDateTime(DateTime.MinValue)));
        Assert.Null(Internal(page, "NewGetAccessTime", (BsonValue)"2024-01-01"));
        Assert.Equal(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), Internal(page, "NewGetAccessTime", (BsonValue)new BsonDateTime(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc))));

        Assert.Equal((DeviceTripCalendarTimeZoneHelper.DefaultTimeZoneId, "Europe/Rome"), (DeviceTripCalendarTimeZoneHelper.Resolve(" "), DeviceTripCalendarTimeZoneHelper.Resolve(" Europe/Rome ")));

        var fences = new List<GeoFence>
        {
            new() { ID = ObjectId.GenerateNewId(), ID_User = owner, Name = "Farm" },
            new() { ID = ObjectId.GenerateNewId(), ID_User = owner, Name = "Farm (Deletada)" },
            new() { ID = ObjectId.GenerateNewId(), ID_User = ObjectId.GenerateNewId(), Name = "Other" },
        };
        var updates = GeoFenceDeletionHelper.NewBuildUpdates(owner, fences).Cast<UpdateOneModel<GeoFence>>().Select(x => x.Update.Render(new(BsonSerializerOf<GeoFence>(), MongoDB.Bson.Serialization.BsonSerializer.SerializerRegistry)).ToString()).ToList();
        Assert.Equal(2, updates.Count);
        Assert.All(updates, x => Assert.Contains("\"Farm (Deletada)\"", x));
    }

    private static MongoDB.Bson.Serialization.IBsonSerializer<T> BsonSerializerOf<T>() => MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<T>();

    [Fact]
    public void Machine_access_comes_from_the_users_flags_or_the_first_operator_group_holding_them()
    {
        var owner = ObjectId.GenerateNewId();
        string g1 = NewId(), g2 = NewId();
        var user = new User { ID = ObjectId.GenerateNewId(), IsGroupSelectionModeActive = true, SelectedGroupIds = [g1, g1.ToUpper(), "ALL_DEVICES"] };

        var own = UserMachineAccessPolicyHelper.Resolve(user, owner.ToString(), []);
        Assert.Equal((false, true, g1), (own.HasAllDevices, own.IsDeviceGroupSelection, string.Join(",", own.DeviceGroupIds)));

        var groups = new[]
        {
            new UserGroup { Id_User = ObjectId.GenerateNewId(), Users = [user.ID_String], DeviceGroups = ["ALL_DEVICES"] },
            new UserGroup { Id_User = owner, Users = [user.ID_String], DeviceGroups = [g2] },
        };
        var inherited = UserMachineAccessPolicyHelper.Resolve(user, owner.ToString(), groups);
        Assert.Equal((groups[1], g2), (inherited.InheritedGroup, string.Join(",", inherited.DeviceGroupIds)));

        groups[1].DeviceGroups.Add("ALL_DEVICES");
        user.IsGroupSelectionModeActive = false;
        Assert.Equal((true, false), UserMachineAccessPolicyHelper.Resolve(user, owner.ToString(), groups) is var all ? (all.HasAllDevices, all.IsDeviceGroupSelection) : default);
    }

    [Fact]
    public void Queued_licenses_get_keys_unused_in_the_batch_and_in_the_store()
    {
        var licenses = QueuedLicenseHelper.NewCreate(NewId(), NewId(), 12, [(NewId(), false, "123"), (NewId(), true, "456")]);
        Assert.All(licenses, x => Assert.Equal((EnumTcuLicensingStatus.QUEUED, true, 12), (x.Status, x.IsRenovation, x.Duration)));

        var keys = new Queue<string>(["K1", "K1", "K2", "K3", "K4"]);
        QueuedLicenseHelper.NewAssignUniqueKeys(licenses, keys.Dequeue, asked => asked.Where(k => k == "K2").Select(k => new TcuLicensing { KeyNumber = k }).ToList());
        Assert.Equal(new[] { "K1", "K3" }, licenses.Select(x => x.KeyNumber));

        var expired = new TcuLicensing { Id = ObjectId.GenerateNewId(), Status = EnumTcuLicensingStatus.EXPIRED, ExpirationDateTime = DateTime.UtcNow.AddDays(9) };
        var active = new TcuLicensing { Id = ObjectId.GenerateNewId(), Status = EnumTcuLicensingStatus.ACTIVE, ExpirationDateTime = DateTime.UtcNow.AddDays(1) };
        Assert.Same(active, TcuLicenseSelectionHelper.Select([expired, active]));
    }

    [Fact]
    public void A_license_swap_moves_the_active_license_to_the_other_unit_and_refuses_a_unit_with_itself()
    {
        long oldImei = Random.Shared.NextInt64(100_000_000, 999_999_999), newImei = oldImei + 1;
        var oldDevice = new Device { ID = ObjectId.GenerateNewId(), SerialNumber = oldImei.ToString(), ID_User = ObjectId.GenerateNewId() };
        var newDevice = new Device { ID = ObjectId.GenerateNewId(), SerialNumber = newImei.ToString(), ID_User = ObjectId.GenerateNewId() };
        Database.GetCollection<Device>(nameof(Device)).InsertMany([oldDevice, newDevice]);
        Database.GetCollection<TcuManagement>(nameof(TcuManagement)).InsertMany([new TcuManagement { Imei = oldImei }, new TcuManagement { Imei = newImei }]);
        var license = new TcuLicensing { Imei = oldImei, DeviceId = oldDevice.ID, KeyNumber = "KEY", Status = EnumTcuLicensingStatus.ACTIVE };
        Database.GetCollection<TcuLicensing>(nameof(TcuLicensing)).InsertOne(license);

        Assert.Null(TcuLicenseSwapHelper.Execute(Database, oldDevice.ID_String, oldImei.ToString(), oldDevice.ID_String, oldImei.ToString()));
        var swapped = TcuLicenseSwapHelper.Execute(Database, oldDevice.ID_String, oldImei.ToString(), newDevice.ID_String, newImei.ToString());

        Assert.Equal((false, true), (swapped[0].IsWithAnActiveLicense, swapped[1].IsWithAnActiveLicense));
        var moved = Database.GetCollection<TcuLicensing>(nameof(TcuLicensing)).Find(x => x.Id == license.Id).Single();
        Assert.Equal(((long?)newImei, (ObjectId?)newDevice.ID, newDevice.ID_User), (moved.Imei, moved.DeviceId, moved.UserId));
        var management = Database.GetCollection<TcuManagement>(nameof(TcuManagement)).Find(x => x.Imei == newImei).Single();
        Assert.Equal((EnumTcuManagementStatus.ACTIVATED, "KEY"), (management.Status, management.LastLicenseKey));
    }

    #endregion

    [Fact]
    public void Sign_in_succeeds_with_the_password_and_locks_out_after_six_wrong_ones()
    {
        var company = new Company { Id = ObjectId.GenerateNewId() };
        var email = Guid.NewGuid().ToString("N") + "@example.com";
        var users = new UserProxy();
        var user = users.Add(company.Id.ToString(), "Signer", false, "123", "", email, "", "secret1", [], null, null, null);
        users.UpdatePasswordSecurity(user.ID_String, new PasswordSecurity { LastChange = DateTimeUtil.UtcNow });
        var service = new UserAuthenticationService(company, users);

        Assert.Equal(AuthCode.Success, service.TrySignIn(email.ToUpper(), "secret1").Code);
        var wrong = service.TrySignIn(email, "secret2");
        Assert.Equal((AuthCode.InvalidCredentials, 1), (wrong.Code, wrong.User.PasswordSecurity.FailedAttempts));
        for (var i = 0; i < 5; i++)
            service.TrySignIn(email, "secret2");
        Assert.Equal(AuthCode.LockedOut, service.TrySignIn(email, "secret1").Code);
        Assert.Equal(AuthCode.InvalidCredentials, service.TrySignIn("nobody@example.com", "secret1").Code);
    }
}
