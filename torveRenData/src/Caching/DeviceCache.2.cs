/*
 * Keeps a Redis cache of devices in front of DeviceProxy and builds per-user device group listings
 * on top of it. A device is stored under its id (DETAIL), and a POINTER entry maps its serial
 * number to that id. Input, Update, Get and GetBySerialNumber keep both entries in step, and on a
 * miss they fall back to the proxy and write the result back. Group listings are cached under
 * GROUPS_DEVICE with keys built from the caller's ids and access settings. Each call then filters
 * the cached groups in place by its own flags. Most Redis failures are written to the console and
 * swallowed, so callers get a proxy result, a partial value or null rather than an exception.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Helpers;
using _torveRen.Data.Proxies.Device;
using MongoDB.Bson;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Caching
{
    /// <summary>
    /// Holds only static methods and no fields. State is shared only through the DETAIL, POINTER
    /// and GROUPS_DEVICE entries in Redis.
    /// </summary>
    public class DeviceCache
    {
        // ─── Método central de Input no Redis ────────────────────────────────────────
        public static async Task Input(Device device)
        {
            // A null device is ignored without error.
            if (device is null) return;
            // Both writes sit in one try block, so a failed DETAIL put also skips the pointer put;
            // the exception is logged and not rethrown.
            try
            {
                await CacheBase<Device>.PutAsync(EnumCacheType.DETAIL, device.ID_String, device);

                // Devices with an empty serial get no pointer and can only be found by id.
                if (!string.IsNullOrEmpty(device.SerialNumber))
                    await CacheBase<string>.PutPointerAsync(EnumCacheType.POINTER, device.SerialNumber, device.ID_String);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ao inserir device: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        // ─── Update no Redis (remove + reinserir) ────────────────────────────────────
        public static async Task Update(Device device)
        {
            if (device is null) return;
            try
            {
                // The cached copy is read only to learn its old serial; on a cache miss nothing is
                // removed and the device is simply inserted.
                var existing = await CacheBase<Device>.GetAsync(EnumCacheType.DETAIL, device.ID_String);
                if (existing != null)
                {
                    // Example: cached serial "A" and new serial "B" removes pointer "A", and Input
                    // then writes "B". An unchanged serial keeps the pointer, which Input rewrites
                    // with the same id. A new empty serial removes "A" and writes no pointer.
                    if (!string.IsNullOrEmpty(existing.SerialNumber) && existing.SerialNumber != device.SerialNumber)
                        await CacheBase<string>.RemovePointerAsync(EnumCacheType.POINTER, existing.SerialNumber);

                    await CacheBase<Device>.RemoveAsync(EnumCacheType.DETAIL, device.ID_String);
                }
                // Input has its own catch, so failures during the reinsert are logged there and do
                // not reach this method's handler.
                await Input(device);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ao atualizar device: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        // ─── Remove do Redis ─────────────────────────────────────────────────────────
        public static async Task Remove(string deviceId)
        {
            // Only the DETAIL entry is dropped; a serial pointer to this id stays, and
            // GetBySerialNumber follows it into Get, which reloads from the proxy.
            try { await CacheBase<Device>.RemoveAsync(EnumCacheType.DETAIL, deviceId); }
            catch (Exception ex)
            {
                Console.WriteLine($"Erro ao invalidar cache do device {deviceId}: {ex.Message}");
            }
        }

        // ─── Get por deviceId (Redis → Mongo → repõe Redis) ─────────────────────────
        public static async Task<Device> Get(string deviceId)
        {
            // If the first Redis read throws, this empty Device instance is what the method
            // returns, not null.
            var device = new Device();
            try
            {
                device = await CacheBase<Device>.GetAsync(EnumCacheType.DETAIL, deviceId);
                if (device == null)
                {
                    // On a miss the device is loaded through DeviceProxy and written back under
                    // the requested id, with its serial pointer, so the next call is a hit.
                    device = new DeviceProxy().Get(deviceId);
                    await CacheBase<Device>.PutAsync(EnumCacheType.DETAIL, deviceId, device);

                    if (!string.IsNullOrEmpty(device.SerialNumber))
                        await CacheBase<string>.PutPointerAsync(EnumCacheType.POINTER, device.SerialNumber, deviceId);
                }

            }
            catch (Exception ex)
            {
                // An exception after the proxy load still returns the loaded device, because it
                // was assigned before the failing write.
                Console.WriteLine("Erro Redis: " + ex.Message);
                Console.WriteLine("Stack: " + ex.StackTrace);
            }
            return device;
        }

        // ─── Remoção em lote ─────────────────────────────────────────────────────────
        public static async Task RemoveMultipleDevices(List<string> devicesId)
        {
            // Each id has its own try, so one failed removal does not stop the rest; only DETAIL
            // entries are removed.
            foreach (var deviceId in devicesId)
            {
                try { await CacheBase<Device>.RemoveAsync(EnumCacheType.DETAIL, deviceId); }
                catch (Exception ex)
                {
                    Console.WriteLine($"Erro ao invalidar cache do device {deviceId}: {ex.Message}");
                }
            }
        }
        /// <summary>
        /// Clears the DETAIL device entries through RemoveAllKeysOfType; POINTER entries are left
        /// and are re-resolved through Get on the next serial lookup.
        /// </summary>
        public static async Task RemoveAllDevices()
        {
            try
            {
                await CacheBase<Device>.RemoveAllKeysOfType(EnumCacheType.DETAIL);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao invalidar cache de Devices: " + ex.Message);
            }
        }
        /// <summary>
        /// GROUPS_DEVICE is the type under which both GetAllWithGroups and NewGetAllWithGroups
        /// store their listings, so this clears both kinds of entry.
        /// </summary>
        public static async Task RemoveAllDeviceGroups()
        {
            try
            {
                await CacheBase<List<DeviceGroup>>.RemoveAllKeysOfType(EnumCacheType.GROUPS_DEVICE);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao invalidar cache de DeviceGroups: " + ex.Message);
            }
        }
        // ─── Get por SerialNumber ────────────────────────────────────────────────────
        public static async Task<Device> GetBySerialNumber(string serialNumber)
        {
            try
            {
                // The serial is first resolved to an id through its pointer; a missing or empty
                // pointer sends the lookup to the proxy by serial.
                var deviceId = await CacheBase<string>.GetPointerAsync(EnumCacheType.POINTER, serialNumber);

                Device device;
                if (string.IsNullOrEmpty(deviceId))
                {
                    device = new DeviceProxy().GetBySerialNumber(serialNumber);
                    // An unknown serial returns null and nothing is cached.
                    if (device is null) return null;

                    // Both entries are written, so later lookups by id and by serial are cache
                    // hits.
                    await CacheBase<Device>.PutAsync(EnumCacheType.DETAIL, device.ID_String, device);

                    if (!string.IsNullOrEmpty(device.SerialNumber))
                        await CacheBase<string>.PutPointerAsync(EnumCacheType.POINTER, device.SerialNumber, device.ID_String);
                }
                else
                {
                    // Get reads DETAIL and reloads from the proxy by id on a miss, so a pointer
                    // whose DETAIL entry was removed still resolves.
                    device = await Get(deviceId);
                    // If Get still gives null, the device is loaded by id once more and both
                    // entries are written.
                    if (device is null)
                    {
                        device = new DeviceProxy().Get(deviceId);
                        if (device is null) return null;

                        await CacheBase<Device>.PutAsync(EnumCacheType.DETAIL, deviceId, device);

                        if (!string.IsNullOrEmpty(device.SerialNumber))
                            await CacheBase<string>.PutPointerAsync(EnumCacheType.POINTER, device.SerialNumber, deviceId);
                    }
                    else if (device.SerialNumber != serialNumber)
                    {
                        // The pointer is stale when the device it names now has another serial.
                        // Example: pointer "ABC" leads to id1, whose serial is now "XYZ". The
                        // proxy is asked for "ABC"; if it returns id2, DETAIL id2 and pointer
                        // "ABC"→id2 are written over the stale link.
                        device = new DeviceProxy().GetBySerialNumber(serialNumber);
                        if (device is null)
                        {
                            // Pointer fica órfão; tenta remover o pointer
                            await CacheBase<string>.RemovePointerAsync(EnumCacheType.POINTER, serialNumber);
                            return null;
                        }
                        await CacheBase<Device>.PutAsync(EnumCacheType.DETAIL, device.ID_String, device);

                        if (!string.IsNullOrEmpty(device.SerialNumber))
                            await CacheBase<string>.PutPointerAsync(EnumCacheType.POINTER, device.SerialNumber, device.ID_String);
                    }
                }


                // A cache hit whose serial matches returns Get's result unchanged.
                return device;
            }
            catch (Exception ex)
            {
                // Any exception in lookup or write-back makes this method return null, unlike Get,
                // which returns whatever it had assigned.
                Console.WriteLine("Erro ao recuperar Device por SerialNumber: " + serialNumber);
                Console.WriteLine("Erro Redis: " + ex.Message);
                Console.WriteLine("Stack: " + ex.StackTrace);
                return null;
            }
        }

        // ─── Get por serial com manufacturer/productId (cria se não existe) ──────────
        public static async Task<Device> Get(string serialNumber, EnumManufacturer manufacturer, int productId)
        {
            // This is a find-or-create step: an existing device is returned, possibly with its
            // product id corrected, and an unknown serial is registered through the proxy.
            var device = await GetBySerialNumber(serialNumber);

            if (device is null)
            {
                // A zero productId takes a default product for the four manufacturers listed; any
                // other manufacturer is added with productId 0.
                if (productId == 0)
                {
                    switch (manufacturer)
                    {
                        case EnumManufacturer.BELBEVIK:
                            productId = (int)EnumProductIdBelbeVik.PARAIBA;
                            break;
                        case EnumManufacturer.XIRGO:
                            productId = (int)EnumProductIdXirgo.XT_200;
                            break;
                        case EnumManufacturer.GALILEO_SKY:
                            productId = (int)EnumProductIdGalileoSky.GALILEO_SKY;
                            break;
                        case EnumManufacturer.GLOBAL_STAR:
                            productId = (int)EnumProductIdGlobalStar.GLOBAL_STAR;
                            break;
                    }
                }

                var deviceProxy = new DeviceProxy();
                // The new device is added through the proxy as AVAILABLE, with the fixed first
                // argument and empty text fields. It is not written to Redis here, so the next
                // GetBySerialNumber loads and caches it from the proxy.
                device = deviceProxy.Add("588f2e77ba57d02cc837589e", manufacturer, productId,
                    serialNumber, null, null, string.Empty, EnumDeviceStatus.AVAILABLE, "", "", "", "");
            }
            else if (productId > 0 && productId != device.ID_Product)
            {
                // A positive productId that differs from the stored one is saved through the proxy
                // and set on the returned object; the DETAIL entry is not rewritten here. Example:
                // stored 3, called with 7, gives 7; called with 0, nothing changes.
                var deviceProxy = new DeviceProxy();
                deviceProxy.UpdateProductId(device.ID_String, productId);
                device.ID_Product = productId;
            }

            return device;
        }

        // ─── Coleta múltipla ─────────────────────────────────────────────────────────
        public static async Task<List<Device>> GetMultipleDevices(List<string> devicesId)
        {
            // Ids are fetched one at a time through Get, and each miss costs a proxy call; null
            // results are dropped.
            var deviceList = new List<Device>(devicesId.Count);

            foreach (var id in devicesId)
            {
                var device = await Get(id);
                if (device != null) deviceList.Add(device);
            }

            // Input order is not kept. Example: ids whose names are "Truck B" then "Truck A" come
            // back as A, B.
            return deviceList.OrderBy(x => x.NameFormatted).ToList();
        }
        public static async Task<bool?> NewPopulateAsync(Device device, RedisValue expectedValue)
        {
            // A null device gives false; a null from the cache layer below is passed through
            // unchanged.
            if (device is null) return false;

            // The DETAIL write is conditioned on expectedValue, which is handed to CacheBase as
            // given.
            var result = await CacheBase<Device>.NewPopulateAsync(
                EnumCacheType.DETAIL,
                device.ID_String,
                device,
                expectedValue
            );

            // Only a true DETAIL result with a non-empty serial goes on to the pointer write;
            // otherwise the detail result is returned. When the pointer write runs, its result
            // becomes the method's result, so a stored detail with a failed pointer reports the
            // pointer outcome.
            if (result != true || string.IsNullOrEmpty(device.SerialNumber))
                return result;

            return await CacheBase<string>.NewPopulatePointerAsync(
                EnumCacheType.POINTER,
                device.SerialNumber,
                device.ID_String
            );
        }

        public static async Task<List<Device>> NewGetMultipleDevices(List<string> devicesId)
        {
            // CacheBatchHelper gets a batch DETAIL reader, a batch DeviceProxy loader, ID_String
            // as the key selector and NewPopulateAsync as the write-back callback; how it splits
            // hits and misses is up to the helper.
            var orderedDevices = await CacheBatchHelper.NewLoadAsync(
                devicesId,
                ids => CacheBase<Device>.NewReadManyAsync(EnumCacheType.DETAIL, ids),
                ids => new DeviceProxy().Get(ids),
                device => device.ID_String,
                NewPopulateAsync
            );

            // The result is sorted by NameFormatted, whatever order the helper returns.
            return orderedDevices.OrderBy(x => x.NameFormatted).ToList();
        }

        // ─── GetAll ──────────────────────────────────────────────────────────────────
        public static async Task<List<Device>> GetAll(string companyId, string masterId, string userId,
            bool doExcludeHasNoRpm = false, bool doExcludeHasNoKeyboard = false, bool doHaveSensors = false)
        {
            var devices = new List<Device>();

            var user = await UserCache.Get(userId);
            var master = await UserCache.Get(masterId);
            // Both flags test for MANUFACTURER_SUB_USER, one on the acting user and one on the
            // master.
            bool isUserMaster = user.Privileges == EnumPrivilege.MANUFACTURER_SUB_USER;
            bool isManufacturerSubUser = master.Privileges == EnumPrivilege.MANUFACTURER_SUB_USER;

            // The grouped listing is flattened into one list, and only the three optional filters
            // below are applied to it.
            foreach (var group in await GetAllWithGroups(companyId, masterId, userId, false, true, false, false, false, isUserMaster, false, isManufacturerSubUser))
                foreach (var device in group.DevicesList)
                {
                    // Each flag is an independent exclusion; with all three false, every device
                    // from every group is kept.
                    if (doExcludeHasNoRpm && !device.RpmEnabled) continue;
                    if (doExcludeHasNoKeyboard && !device.KeyboardEnabled) continue;
                    // At least one sensor other than TEMPERATURE is needed. Example: [TEMPERATURE]
                    // is excluded, [TEMPERATURE, another] is kept, and null sensors are excluded.
                    if (doHaveSensors && (device.Sensors == null || !device.Sensors.Where(a => a != EnumSensorType.TEMPERATURE).Any())) continue;
                    devices.Add(device);
                }

            return devices;
        }

        public static async Task<List<Device>> GetAllExtended(string companyId, string masterId, string userId,
            bool doIncludeNoDevice = false, bool doIncludeDeleted = false,
            bool isUserMaster = false, bool isManufacturerSubUser = false)
        {
            var devices = new List<Device>();

            var user = await UserCache.Get(userId);
            var master = await UserCache.Get(masterId);
            // The privilege checks are ORed with the explicit arguments below, so passing false
            // cannot turn off a flag that the privileges turn on.
            bool isUserMasterCheck = user.Privileges == EnumPrivilege.MANUFACTURER_SUB_USER;
            bool isManufacturerSubUserCheck = master.Privileges == EnumPrivilege.MANUFACTURER_SUB_USER;

            // doIncludeDeleted goes in one slot and its negation in another; the groups are
            // flattened with no further filtering.
            foreach (var group in await GetAllWithGroups(companyId, masterId, userId, false, !doIncludeDeleted, doIncludeNoDevice, doIncludeDeleted, false, isUserMaster || isUserMasterCheck, false, isManufacturerSubUser || isManufacturerSubUserCheck))
                foreach (var device in group.DevicesList)
                    devices.Add(device);

            return devices;
        }

        public static async Task<List<DeviceGroup>> GetAllImplements(string masterId)
        {
            // Implements come straight from DeviceProxy with no Redis step and are returned as a
            // single group named "Implementos".
            var devices = new DeviceProxy().GetAllImplements(masterId);

            var devicesGroups = new List<DeviceGroup>()
            {
                new DeviceGroup()
                {
                    Name = "Implementos",
                    DevicesList = devices
                }
            };

            // The completed task finishes at once; the method does no asynchronous work.
            await Task.CompletedTask;
            return devicesGroups;
        }

        public static async Task<List<DeviceGroup>> GetAllWithGroups(
            string companyId, string masterId, string actionUserId,
            bool excludeReplicated = false, bool doIncludeReadOnly = false,
            bool doIncludeNoDevice = false, bool doIncludeDeleted = false,
            bool doIncludeImplements = false, bool isUserMaster = false,
            bool forceNoDevice = false, bool isManufacturerSubUser = false,
            bool canOverwriteCache = false)
        {
            var user = await UserCache.Get(actionUserId);
            // Master and administrative users are allowed cross-company replication; this is
            // passed to the proxy on a cache miss.
            var canCrossCompanyReplication = user.Privileges == EnumPrivilege.MASTER || user.Privileges == EnumPrivilege.ADMINISTRATIVE;
            // Example: isUserMaster false, isManufacturerSubUser true and IsAllDevicesEnabled true
            // give true; the same user with IsAllDevicesEnabled false gives false.
            var getAllWithCompany = isUserMaster || (isManufacturerSubUser && user.IsAllDevicesEnabled);

            // Example key: "c1:m1:u1:True". The filter flags and the user's group selection
            // settings are not part of the key, so calls that differ only in those share one
            // entry.
            var key = $"{companyId}:{masterId}:{actionUserId}:{getAllWithCompany}";
            List<DeviceGroup> devicesGroups = null;

            try
            {
                // A failed cache read is logged and treated as a miss.
                devicesGroups = await CacheBase<List<DeviceGroup>>.GetAsync(EnumCacheType.GROUPS_DEVICE, key);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao tentar obter cache: " + ex.Message);
                Console.WriteLine("StackTrace: " + ex.StackTrace);
            }

            if (devicesGroups is null)
            {
                devicesGroups = new DeviceProxy().GetAllWithGroups(
                    companyId, masterId, actionUserId,
                    true, true, getAllWithCompany,
                    user.IsGroupSelectionModeActive, user.SelectedGroupIds,
                    canCrossCompanyReplication);

                try
                {
                    // Empty or null listings are not cached, so such users reach the proxy on
                    // every call. The put is awaited before the filters below run.
                    if (devicesGroups != null && devicesGroups.Count > 0)
                        await CacheBase<List<DeviceGroup>>.PutAsync(EnumCacheType.GROUPS_DEVICE, key, devicesGroups);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ao tentar salvar no cache: " + ex.Message);
                    Console.WriteLine("StackTrace: " + ex.StackTrace);
                }
            }

            // The filters below change the group objects in place.
            foreach (var devicesGroup in devicesGroups)
            {
                if (!devicesGroup.Name.Any())
                    devicesGroup.Name = "Outros";

                // With doIncludeReadOnly, deleted devices are removed unless ReadOnly is true, so
                // deleted read-only devices stay.
                if (doIncludeReadOnly)
                    devicesGroup.DevicesList?.RemoveAll(x =>
                        x.ReadOnly != true && x.Status == (int)EnumDeviceStatus.DELETED);

                // With neither flag, every deleted device is removed; with only doIncludeDeleted,
                // all deleted devices stay.
                if (!doIncludeDeleted && !doIncludeReadOnly)
                    devicesGroup.DevicesList?.RemoveAll(x =>
                        x.Status == (int)EnumDeviceStatus.DELETED);

                // NO_DEVICE devices are kept only when doIncludeNoDevice is set and either
                // forceNoDevice or the user's SaaS setting is enabled; continue skips the removal
                // for this group.
                if ((forceNoDevice || (user.SaaSSetting != null && user.SaaSSetting.Enabled)) && doIncludeNoDevice) continue;

                // Otherwise NO_DEVICE devices are removed, except implements when
                // doIncludeImplements is set.
                if (doIncludeImplements)
                    devicesGroup.DevicesList?.RemoveAll(x =>
                        x.Status == (int)EnumDeviceStatus.NO_DEVICE && !x.ItsImplement());
                else
                    devicesGroup.DevicesList?.RemoveAll(x =>
                        x.Status == (int)EnumDeviceStatus.NO_DEVICE);
            }

            // With more than one group, the group whose ID is ObjectId.Empty takes the user's
            // default group name or "Outros"; a lone group keeps its name.
            if (devicesGroups.Count > 1)
            {
                var zeroId = devicesGroups.FirstOrDefault(x => x.ID == ObjectId.Empty);
                if (zeroId != null)
                    devicesGroups.FirstOrDefault(x => x.ID == ObjectId.Empty).Name = user?.DefaultDeviceGroupNameFormatted ?? "Outros";
            }

            if (excludeReplicated is false) return devicesGroups;

            foreach (var devicesGroup in devicesGroups)
            {
                if (devicesGroup.DevicesList?.Count > 0)
                {
                    // Here a device counts as replicated when its ID_User text differs from
                    // masterId. Its id is removed from both DevicesList and Devices so the two
                    // lists agree.
                    List<string> devicesIdReplicated = devicesGroup.DevicesList
                        .Where(x => x.ID_User.ToString() != masterId)
                        .Select(x => x.ID_String).ToList();
                    devicesGroup.DevicesList.RemoveAll(x => devicesIdReplicated.Contains(x.ID_String));
                    devicesGroup.Devices?.RemoveAll(x => devicesIdReplicated.Contains(x));
                }
            }

            return devicesGroups;
        }

        public static async Task<List<DeviceGroup>> NewGetAllWithGroups(
            string companyId,
            string masterId,
            string actionUserId,
            bool doIncludeReadOnly = false,
            bool doIncludeNoDevice = false,
            bool includeReplication = false)
        {
            // An unknown acting user yields an empty list rather than an exception.
            var user = await UserCache.Get(actionUserId);
            if (user is null)
                return new List<DeviceGroup>();

            var canCrossCompanyReplication = user.Privileges == EnumPrivilege.MASTER || user.Privileges == EnumPrivilege.ADMINISTRATIVE;

            // Example: IsAllDevicesEnabled false, group selection on and SelectedGroupIds [g1, g2]
            // give "access-v3:False:True:g1,g2". Changing any of these settings moves the user to
            // a new key, and null ids join as an empty string.
            var cacheOwnerKey = $"access-v3:{user.IsAllDevicesEnabled}:{user.IsGroupSelectionModeActive}:{string.Join(",", user.SelectedGroupIds ?? new List<string>())}";
            // includeReplication gets its own key suffix because the owner filter depends on it
            // and runs before the entry is stored.
            var key = includeReplication
                ? $"new:{companyId}:{masterId}:{actionUserId}:{cacheOwnerKey}:with-replication"
                : $"new:{companyId}:{masterId}:{actionUserId}:{cacheOwnerKey}";
            UserMachineAccessCacheHelper cachedAccess = null;

            try
            {
                // The cached value holds both the groups and the RestrictToOwner decision; a
                // failed read is logged and treated as a miss.
                cachedAccess = await CacheBase<UserMachineAccessCacheHelper>.GetAsync(EnumCacheType.GROUPS_DEVICE, key);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao tentar obter cache: " + ex.Message);
                Console.WriteLine("StackTrace: " + ex.StackTrace);
            }

            var isCacheMiss = cachedAccess == null;

            if (isCacheMiss)
            {
                // The master's user groups are loaded only when the user lacks
                // IsAllDevicesEnabled; otherwise null goes to the policy resolver.
                var accessPolicy = UserMachineAccessPolicyHelper.Resolve(
                    user,
                    masterId,
                    user.IsAllDevicesEnabled ? null : new Proxies.User.UserGroupProxy().GetAll(masterId));

                // RestrictToOwner is stored with the groups, so cache hits reuse the decision made
                // on the miss.
                cachedAccess = new UserMachineAccessCacheHelper
                {
                    RestrictToOwner = DeviceOwnerScopeHelper.IsOwnerOnlyAccess(
                        masterId,
                        actionUserId,
                        accessPolicy.HasAllDevices || accessPolicy.IsDeviceGroupSelection),
                    Groups = new DeviceProxy().NewGetAllWithGroup(
                        companyId,
                        masterId,
                        actionUserId,
                        accessPolicy.IsDeviceGroupSelection,
                        accessPolicy.DeviceGroupIds,
                        canCrossCompanyReplication,
                        accessPolicy.HasAllDevices)
                };
            }

            var devicesGroups = cachedAccess.Groups ?? new List<DeviceGroup>();
            bool restrictToOwner = cachedAccess.RestrictToOwner;

            // The owner-scope filter runs on hits and misses when access is owner-only or the user
            // lacks cross-company replication. On a miss it runs before the put, so the stored
            // groups are already scoped.
            if (restrictToOwner || !canCrossCompanyReplication)
            {
                FilterDevicesByOwnerScopeInCache(devicesGroups, masterId, actionUserId, includeReplication, restrictToOwner);
            }

            if (isCacheMiss)
            {
                try
                {
                    // Empty listings are not cached.
                    if (devicesGroups != null && devicesGroups.Count > 0)
                        await CacheBase<UserMachineAccessCacheHelper>.PutAsync(EnumCacheType.GROUPS_DEVICE, key, cachedAccess);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ao tentar salvar no cache: " + ex.Message);
                    Console.WriteLine("StackTrace: " + ex.StackTrace);
                }
            }

            // These per-call filters run after the put, so the flags never change what is stored.
            foreach (var deviceGroup in devicesGroups)
            {
                if (!deviceGroup.Name.Any())
                    deviceGroup.Name = "Outros";

                // Deleted devices are kept only when they are read-only and doIncludeReadOnly is
                // set.
                if (doIncludeReadOnly)
                    deviceGroup.DevicesList?.RemoveAll(x =>
                        x.ReadOnly != true && x.Status == (int)EnumDeviceStatus.DELETED);
                else
                    deviceGroup.DevicesList?.RemoveAll(x => x.Status == (int)EnumDeviceStatus.DELETED);

                // NO_DEVICE devices survive only when the user has an enabled SaaS setting and
                // doIncludeNoDevice is set.
                if (user.SaaSSetting is null || !user.SaaSSetting.Enabled || !doIncludeNoDevice)
                    deviceGroup.DevicesList?.RemoveAll(x => x.Status == (int)EnumDeviceStatus.NO_DEVICE);
            }

            if (devicesGroups.Count > 1)
            {
                var zeroId = devicesGroups.FirstOrDefault(x => x.ID == ObjectId.Empty);
                if (zeroId != null)
                    devicesGroups.FirstOrDefault(x => x.ID == ObjectId.Empty).Name = user.DefaultDeviceGroupNameFormatted ?? "Outros";
            }

            return devicesGroups;
        }

        public static async Task<List<DeviceGroup>> GetAllWithGroupsTelemetry(
            string companyId, string masterId, string userId,
            bool doExcludeHasNoKeyboard, Telemetry.Information telemetryInformation,
            bool doIncludeReadOnly = false, bool doIncludeNoDevice = false)
        {
            // The base listing keeps replicated devices and excludes deleted devices and
            // implements, with no master override.
            var devices = await GetAllWithGroups(companyId, masterId, userId,
                false, doIncludeReadOnly, doIncludeNoDevice, false, false, false);

            if (doExcludeHasNoKeyboard)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => !x.KeyboardEnabled);

            foreach (var deviceGroups in devices)
            {
                // A telemetry value of zero turns the filter off.
                if (telemetryInformation.ToLong() > 0)
                {
                    var toBeAdded = new HashSet<Device>();
                    // The value's text is split on commas and each name is parsed back
                    // case-insensitively. Example: "ENGINE_SPEED, FUEL_CONSUMPTION" gives two
                    // values, and a device with either is kept; devices with null
                    // TelemetryInformation are dropped.
                    foreach (var info in telemetryInformation.ToString().Split(',').Select(x => (Telemetry.Information)Enum.Parse(typeof(Telemetry.Information), x.Trim(), true)))
                        foreach (var device in deviceGroups.DevicesList)
                            if (device.TelemetryInformation != null && device.TelemetryInformation.Contains(info))
                                toBeAdded.Add(device);

                    deviceGroups.DevicesList.RemoveAll(x => !toBeAdded.Contains(x));
                }
            }

            return devices.ToList();
        }

        public static async Task<List<DeviceGroup>> GetAllWithGroups(
            string companyId, string masterId, string userId,
            bool doExcludeHasNoRpm, bool doExcludeHasNoKeyboard,
            bool doHaveSensors, bool doHaveDeliveryControl,
            bool doHaveBlocker, bool doExcludeHasNoTemperatureSensor,
            bool doExcludeHasNoCan, bool doHaveMonitriip,
            bool isMachine = false, Telemetry.Information? telemetryInformation = null,
            bool doIncludeHasTablet = false, bool? isTracer = null,
            bool doIncludeReadOnly = false, bool doIncludeNoDevice = false,
            bool doIncludeDeleted = false, bool doIncludeImplements = false,
            bool forceNoDevice = false, bool isUserMaster = false)
        {
            // Replicated devices are kept, and isManufacturerSubUser and canOverwriteCache take
            // their defaults. Every filter below only removes devices, so the flags combine as
            // AND.
            var devices = await GetAllWithGroups(companyId, masterId, userId,
                false, doIncludeReadOnly, doIncludeNoDevice, doIncludeDeleted,
                doIncludeImplements, isUserMaster, forceNoDevice);

            if (doExcludeHasNoRpm)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => !x.RpmEnabled);

            if (doExcludeHasNoTemperatureSensor)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => x.Sensors == null || !x.Sensors.Contains(EnumSensorType.TEMPERATURE));

            if (doExcludeHasNoKeyboard)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => !x.KeyboardEnabled);

            if (doIncludeHasTablet)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => !x.TabletEnabled);

            // isMachine removes the devices for which ItsAgriculturalMachine is true.
            if (isMachine)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => x.ItsAgriculturalMachine());

            if (doExcludeHasNoCan)
                foreach (var deviceGroups in devices)
                {
                    deviceGroups.DevicesList.RemoveAll(x => !x.CanEnabled);

                    // The telemetry filter runs only inside the CAN branch, after non-CAN devices
                    // are dropped, and keeps devices that have any of the requested values.
                    if (telemetryInformation.ToLong() > 0)
                    {
                        var toBeAdded = new HashSet<Device>();
                        foreach (var info in telemetryInformation.ToString().Split(',').Select(x => (Telemetry.Information)Enum.Parse(typeof(Telemetry.Information), x.Trim(), true)))
                            foreach (var device in deviceGroups.DevicesList)
                                if (device.TelemetryInformation.Contains(info))
                                    toBeAdded.Add(device);

                        deviceGroups.DevicesList.RemoveAll(x => !toBeAdded.Contains(x));
                    }
                }

            if (doHaveBlocker)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => x.BlockerCommandDisabled);

            // Same rule as in GetAll: at least one non-temperature sensor is required.
            if (doHaveSensors)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => x.Sensors == null || !x.Sensors.Where(a => a != EnumSensorType.TEMPERATURE).Any());

            // Both EDN2 flags must be set for a device to stay.
            if (doHaveDeliveryControl)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => !x.Edn2SensorEnabled || !x.Edn2AsDeliveryControl);

            if (doHaveMonitriip)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => !x.MonitriipEnabled);

            // A null isTracer applies no tracer filter; true keeps only tracers and false removes
            // them.
            if (isTracer == true)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => !x.IsTracer);
            else if (isTracer == false)
                foreach (var deviceGroups in devices)
                    deviceGroups.DevicesList.RemoveAll(x => x.IsTracer);

            return devices.ToList();
        }

        public static async Task<List<DeviceGroup>> GetAllHasKeyboardAndHasTabled(
            string companyId, string masterId, string userId)
        {
            // With every flag false, deleted and NO_DEVICE devices are removed; a device then
            // stays if it has a tablet or a keyboard.
            var devices = await GetAllWithGroups(companyId, masterId, userId, false, false, false, false, false, false);

            foreach (var deviceGroups in devices)
                deviceGroups.DevicesList.RemoveAll(x => !x.TabletEnabled && !x.KeyboardEnabled);

            return devices.ToList();
        }

        public static async Task<DeviceUserAccessory> GetAccessory(string companyId, string masterId, string userId, bool isMasterUser)
        {
            var deviceUserAccessory = new DeviceUserAccessory();

            // doIncludeNoDevice is true but forceNoDevice is false, so NO_DEVICE devices remain,
            // and DoHaveAnyNoDevice can be set, only for users with an enabled SaaS setting.
            var devicesGroups = await GetAllWithGroups(companyId, masterId, userId,
                false, false, true, false, false, isMasterUser);

            await UserCache.GetDrivers(masterId);

            // Only ACTIVE devices feed the feature flags; NO_DEVICE devices set only
            // DoHaveAnyNoDevice, and other statuses count for nothing.
            var devices = new List<Device>();
            foreach (var deviceGroups in devicesGroups)
            {
                var isDevice = deviceGroups.DevicesList.Where(x => x.Status == (int)EnumDeviceStatus.ACTIVE).ToList();
                var noIsDevice = deviceGroups.DevicesList.Where(x => x.Status == (int)EnumDeviceStatus.NO_DEVICE).ToList();

                if (isDevice.Any()) { deviceUserAccessory.DoHaveAnyDevice = true; devices.AddRange(isDevice); }
                if (noIsDevice.Any()) deviceUserAccessory.DoHaveAnyNoDevice = true;
            }

            if (devices.Any(x => x.OdometerEnabled))
                deviceUserAccessory.DoHaveOdometer = true;

            if (devices.Any(x => x.ItsAgriculturalMachine()))
                deviceUserAccessory.IsMachine = true;

            if (devices.Any(x => x.IsTracer))
                deviceUserAccessory.DoHaveTracerDevice = true;
            // Both tracer flags are true when the active devices include both kinds.
            if (devices.Any(x => !x.IsTracer))
                deviceUserAccessory.DoHaveNoTracerDevice = true;

            // The CAN flags are computed only when some active device has CanEnabled. The list is
            // then narrowed to devices with TelemetryInformation, CAN-enabled or not, and every
            // check below reads the narrowed list.
            if (devices.Any(x => x.CanEnabled))
            {
                devices = devices.Where(x => x.TelemetryInformation != null).ToList();

                deviceUserAccessory.DoHaveCan = true;

                if (devices.Any(x => x.TelemetryInformation.Contains(Telemetry.Information.ENGINE_SPEED)))
                    deviceUserAccessory.DoHaveRpm = true;

                if (devices.Any(x => x.TelemetryInformation.Contains(Telemetry.Information.FUEL_CONSUMPTION)))
                    deviceUserAccessory.DoHaveCanFuelConsumption = devices.Any(x => x.TelemetryInformation.Contains(Telemetry.Information.FUEL_CONSUMPTION));

                // Productivity needs working hour, extractor speed, or cut, sprayer or lime
                // pressure; CUT_PRESSURE and LIME_PRESSURE both set the cut-pressure flag.
                var canControl = devices.Any(x =>
                    x.TelemetryInformation.Contains(Telemetry.Information.WORKING_HOUR) ||
                    x.TelemetryInformation.Contains(Telemetry.Information.EXTRACTOR_SPEED) ||
                    x.TelemetryInformation.Contains(Telemetry.Information.CUT_PRESSURE) ||
                    x.TelemetryInformation.Contains(Telemetry.Information.SPRAYER_PRESSURE) ||
                    x.TelemetryInformation.Contains(Telemetry.Information.LIME_PRESSURE));

                if (canControl)
                {
                    deviceUserAccessory.DoHaveCanProductivity = true;
                    deviceUserAccessory.DoHaveCanProductivityWorkingHour = devices.Any(x => x.TelemetryInformation.Contains(Telemetry.Information.WORKING_HOUR));
                    deviceUserAccessory.DoHaveCanProductivityExtractorRpm = devices.Any(x => x.TelemetryInformation.Contains(Telemetry.Information.EXTRACTOR_SPEED));
                    deviceUserAccessory.DoHaveCanProductivityCutPressure = devices.Any(x => x.TelemetryInformation.Contains(Telemetry.Information.CUT_PRESSURE)) ||
                                                                          devices.Any(x => x.TelemetryInformation.Contains(Telemetry.Information.LIME_PRESSURE));
                    deviceUserAccessory.DoHaveCanProductivitySprayPressure = devices.Any(x => x.TelemetryInformation.Contains(Telemetry.Information.SPRAYER_PRESSURE));
                }

                // ENGINE_SPEED sets both DoHaveRpm above and the speed/RPM flag in this
                // operational group.
                var canOperational = devices.Any(x =>
                    x.TelemetryInformation.Contains(Telemetry.Information.SPEED) ||
                    x.TelemetryInformation.Contains(Telemetry.Information.OIL_TEMPERATURE) ||
                    x.TelemetryInformation.Contains(Telemetry.Information.ENGINE_OIL_TEMPERATURE) ||
                    x.TelemetryInformation.Contains(Telemetry.Information.ENGINE_SPEED) ||
                    x.TelemetryInformation.Contains(Telemetry.Information.ENGINE_COOLANT_TEMPERATURE));

                if (canOperational)
                {
                    deviceUserAccessory.DoHaveCanOperational = true;
                    deviceUserAccessory.DoHaveCanOperationalRadiatorTemperature = devices.Any(x => x.TelemetryInformation.Contains(Telemetry.Information.ENGINE_COOLANT_TEMPERATURE));
                    deviceUserAccessory.DoHaveCanOperationalOilPressureTemperature = devices.Any(x =>
                        x.TelemetryInformation.Contains(Telemetry.Information.OIL_TEMPERATURE) ||
                        x.TelemetryInformation.Contains(Telemetry.Information.ENGINE_OIL_TEMPERATURE));
                    deviceUserAccessory.DoHaveCanOperationalSpeedRpm = devices.Any(x =>
                        x.TelemetryInformation.Contains(Telemetry.Information.SPEED) ||
                        x.TelemetryInformation.Contains(Telemetry.Information.ENGINE_SPEED));
                }
            }

            return deviceUserAccessory;
        }

        /// <summary>
        /// With restrictToOwner, a device stays only if IsOwnedBy says the master owns it.
        /// Otherwise it stays when it is a replication and replication is included, when the master
        /// or acting user owns it, or when its sub-user map holds the acting user or a non-blank
        /// master. DevicesList is replaced with a new list, not edited in place.
        /// </summary>
        private static void FilterDevicesByOwnerScopeInCache(
            List<DeviceGroup> devicesGroups,
            string masterId,
            string actionUserId,
            bool includeReplication,
            bool restrictToOwner = false)
        {
            if (devicesGroups == null || devicesGroups.Count == 0)
                return;

            foreach (var group in devicesGroups)
            {
                if (group.DevicesList == null || group.DevicesList.Count == 0)
                    continue;

                group.DevicesList = group.DevicesList.Where(d =>
                {
                    // Null devices are dropped.
                    if (d is null)
                        return false;

                    if (restrictToOwner)
                        return DeviceOwnerScopeHelper.IsOwnedBy(d, masterId);

                    return (includeReplication && d.IsReplication)
                        || d.ID_User.ToString() == masterId
                        || d.ID_User.ToString() == actionUserId
                        || (d.SubUserdId != null && (d.SubUserdId.ContainsKey(actionUserId)
                            || (!string.IsNullOrWhiteSpace(masterId) && d.SubUserdId.ContainsKey(masterId))));
                }).ToList();

                // When present, the Devices id list is rebuilt from the filtered DevicesList, so
                // it holds exactly the surviving ids in the same order.
                if (group.Devices != null)
                    group.Devices = group.DevicesList.Select(d => d.ID.ToString()).ToList();
            }
        }
    }
}
