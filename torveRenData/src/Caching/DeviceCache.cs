/*
 * Caches single devices and per-user device group lists through CacheBase, whose calls take
 * StackExchange.Redis types, and falls back to DeviceProxy when an entry is missing. A device is
 * stored under its ID_String, and a separate pointer entry maps its serial number to that ID, so
 * Input, Update, Get and GetBySerialNumber write both entries together. Group listings are cached
 * per company, master and acting user, and each caller then trims them with its own flags, such as
 * deleted, read-only, no-device, CAN or telemetry filters. The wrapper overloads and GetAccessory
 * all go through the twelve-parameter GetAllWithGroups, while NewGetAllWithGroups builds an
 * access-aware key and caches groups together with an owner-restriction flag. Most cache calls sit
 * in try blocks that write the error to the console and carry on, so a cache outage degrades to
 * proxy reads or empty results rather than exceptions.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Data.Helpers;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.User;
using MongoDB.Bson;
using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Caching
{
    /// <summary>
    /// Static-only helper: it holds no fields, and all shared state lives in the cache behind
    /// CacheBase under the Device, DevicePointerSerialNumber and DeviceGroups cache types.
    /// </summary>
    public class DeviceCache
    {
        // ============================================================================================
        // INPUT / UPDATE / REMOVE
        // ============================================================================================

        public static async Task Input(Common.Domain.Device device)
        {
            // A null device writes nothing; otherwise the device entry is written first and the
            // serial pointer second, so a pointer is never written for a device whose entry write
            // threw.
            if (device == null) return;

            try
            {
                await CacheBase<Common.Domain.Device>.PutAsync(
                    EnumCacheType.Device,
                    device.ID_String,
                    device
                );

                // Devices without a serial number get no pointer entry, so GetBySerialNumber
                // cannot find them through the cache and goes to DeviceProxy instead.
                if (!string.IsNullOrEmpty(device.SerialNumber))
                {
                    // The pointer's key is the serial number and its value is the device ID,
                    // matching how GetBySerialNumber reads it back with GetPointerAsync.
                    await CacheBase<string>.PutPointerAsync(
                        EnumCacheType.DevicePointerSerialNumber,
                        device.SerialNumber,
                        device.ID_String
                    );
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either write are swallowed, so a caller cannot tell whether the
                // device or the pointer reached the cache.
                Console.WriteLine("Erro Redis ao inserir device: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        public static async Task Update(Common.Domain.Device device)
        {
            // Update replaces the cached device by removing the old entry and, when needed, the
            // old serial pointer, then delegating the write to Input.
            if (device == null) return;

            try
            {
                // The previous cached copy is read only to learn its old serial number; if nothing
                // is cached, the removals are skipped and Input simply writes the new data.
                var cachedDevice = await CacheBase<Common.Domain.Device>.GetAsync(
                    EnumCacheType.Device,
                    device.ID_String
                );

                if (cachedDevice != null)
                {
                    // Only a changed, non-empty old serial is unlinked; for example, a cached
                    // serial "A" replaced by "B" removes pointer "A", while Input then writes
                    // pointer "B".
                    if (!string.IsNullOrEmpty(cachedDevice.SerialNumber) &&
                        cachedDevice.SerialNumber != device.SerialNumber)
                    {
                        await CacheBase<string>.RemovePointerAsync(
                            EnumCacheType.DevicePointerSerialNumber,
                            cachedDevice.SerialNumber
                        );
                    }

                    // The old device entry is deleted before Input writes the new one, so for a
                    // brief moment neither version is in the cache.
                    await CacheBase<Common.Domain.Device>.RemoveAsync(
                        EnumCacheType.Device,
                        device.ID_String
                    );
                }

                // Input runs whether or not a cached copy existed, so Update also populates the
                // cache for a device that was never cached.
                await Input(device);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ao atualizar device: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes only the device entry; the serial pointer for that device stays, and
        /// GetBySerialNumber later follows it through Get, which reloads the device from
        /// DeviceProxy.
        /// </summary>
        public static async Task Remove(string deviceId)
        {
            try
            {
                await CacheBase<Common.Domain.Device>.RemoveAsync(
                    EnumCacheType.Device,
                    deviceId
                );
            }
            catch (Exception ex)
            {
                // Errors are logged with the device ID and swallowed, so invalidation is best
                // effort.
                Console.WriteLine($"Erro ao invalidar cache do device {deviceId}: {ex.Message}");
            }
        }

        /// <summary>
        /// Read-through lookup by ID: cache first, then DeviceProxy, and the loaded device is
        /// written back together with its serial pointer.
        /// </summary>
        public static async Task<Common.Domain.Device> Get(string deviceId)
        {
            // If the first cache read throws, this empty Device instance is what the method
            // returns, because the catch block does not reset it.
            Common.Domain.Device device = new Common.Domain.Device();

            try
            {
                device = await CacheBase<Common.Domain.Device>.GetAsync(
                    EnumCacheType.Device,
                    deviceId
                );

                // A null from the cache counts as a miss and triggers the DeviceProxy load and the
                // write-back that follows.
                if (device == null)
                {
                    device = new DeviceProxy().Get(deviceId);

                    // The write-back is keyed by the requested deviceId rather than the loaded
                    // device's ID_String, so later Get calls with the same string hit this entry.
                    await CacheBase<Common.Domain.Device>.PutAsync(
                        EnumCacheType.Device,
                        deviceId,
                        device
                    );

                    if (!string.IsNullOrEmpty(device.SerialNumber))
                    {
                        await CacheBase<string>.PutPointerAsync(
                            EnumCacheType.DevicePointerSerialNumber,
                            device.SerialNumber,
                            deviceId
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in the proxy load or the write-back are also caught here, and the method
                // returns whatever the device variable held at that moment.
                Console.WriteLine("Erro Redis: " + ex.Message);
                Console.WriteLine("Stack: " + ex.StackTrace);
            }

            return device;
        }

        /// <summary>
        /// Invalidates each ID separately, one awaited call at a time, so one failed removal is
        /// logged and the loop moves on to the next ID.
        /// </summary>
        public static async Task RemoveMultipleDevices(List<string> devicesId)
        {
            foreach (var deviceId in devicesId)
            {
                try
                {
                    await CacheBase<Common.Domain.Device>.RemoveAsync(
                        EnumCacheType.Device,
                        deviceId
                    );
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Erro ao invalidar cache do device {deviceId}: {ex.Message}");
                }
            }
        }

        public static async Task RemoveAllDevices()
        {
            try
            {
                // Clears every key of the Device cache type in one call; serial pointers belong to
                // a different cache type and are not touched here.
                await CacheBase<Common.Domain.Device>.RemoveAllKeysOfType(EnumCacheType.Device);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao invalidar cache de Devices: " + ex.Message);
            }
        }

        public static async Task RemoveAllDeviceGroups()
        {
            try
            {
                // Clears every key of the DeviceGroups cache type, which is the type used both by
                // GetAllWithGroups and by NewGetAllWithGroups.
                await CacheBase<List<DeviceGroup>>.RemoveAllKeysOfType(EnumCacheType.DeviceGroups);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao invalidar cache de DeviceGroups: " + ex.Message);
            }
        }

        /// <summary>
        /// Looks up a device through the serial-to-ID pointer, loads the device by that ID, and
        /// repairs the pointer when the device found no longer carries that serial.
        /// </summary>
        public static async Task<Common.Domain.Device> GetBySerialNumber(string serialNumber)
        {
            try
            {
                // A missing pointer comes back as null or empty, which sends the lookup straight
                // to DeviceProxy by serial number.
                var deviceId = await CacheBase<string>.GetPointerAsync(
                    EnumCacheType.DevicePointerSerialNumber,
                    serialNumber
                );

                Common.Domain.Device device;
                if (string.IsNullOrEmpty(deviceId))
                {
                    // A serial unknown to DeviceProxy returns null without writing anything, so
                    // every later lookup of that serial queries the proxy again.
                    device = new DeviceProxy().GetBySerialNumber(serialNumber);
                    if (device == null) return null;

                    // On a pointer miss, both the device entry and the pointer are written, so the
                    // next lookup of this serial is resolved from the cache.
                    await CacheBase<Common.Domain.Device>.PutAsync(
                        EnumCacheType.Device,
                        device.ID_String,
                        device
                    );

                    if (!string.IsNullOrEmpty(device.SerialNumber))
                    {
                        await CacheBase<string>.PutPointerAsync(
                            EnumCacheType.DevicePointerSerialNumber,
                            device.SerialNumber,
                            device.ID_String
                        );
                    }
                }
                else
                {
                    // Get handles its own cache miss by loading from DeviceProxy, so this branch
                    // already covers a pointer whose device entry has been removed.
                    device = await Get(deviceId);

                    // Second fallback: when Get returns null, DeviceProxy is asked once more by
                    // ID, and null ends the lookup with a null result.
                    if (device == null)
                    {
                        device = new Proxies.Device.DeviceProxy().Get(deviceId);
                        if (device == null) return null;

                        await CacheBase<Common.Domain.Device>.PutAsync(
                            EnumCacheType.Device,
                            deviceId,
                            device
                        );
                        if (!string.IsNullOrEmpty(device.SerialNumber))
                        {
                            await CacheBase<string>.PutPointerAsync(
                                EnumCacheType.DevicePointerSerialNumber,
                                device.SerialNumber,
                                deviceId
                            );
                        }
                    }
                    else
                    {
                        // A pointer is stale when it leads to a device whose serial now differs,
                        // for example pointer "S1" leading to a device whose serial is now "S2";
                        // the lookup then restarts from DeviceProxy by serial.
                        if (device.SerialNumber != serialNumber)
                        {
                            device = new DeviceProxy().GetBySerialNumber(serialNumber);
                            // When no device carries the serial anymore, the stale pointer is
                            // deleted and null is returned; the entry of the device it pointed to
                            // is left unchanged.
                            if (device == null)
                            {
                                await CacheBase<string>.RemovePointerAsync(
                                    EnumCacheType.DevicePointerSerialNumber,
                                    serialNumber
                                );
                                return null;
                            }

                            // The device now holding the serial is cached under its own ID, and
                            // the pointer is rewritten to that ID.
                            await CacheBase<Common.Domain.Device>.PutAsync(
                                EnumCacheType.Device,
                                device.ID_String,
                                device
                            );

                            if (!string.IsNullOrEmpty(device.SerialNumber))
                            {
                                await CacheBase<string>.PutPointerAsync(
                                    EnumCacheType.DevicePointerSerialNumber,
                                    device.SerialNumber,
                                    device.ID_String
                                );
                            }
                        }
                    }
                }

                return device;
            }
            catch (Exception ex)
            {
                // Any exception in the chain returns null after logging, so callers cannot tell a
                // cache failure apart from an unknown serial.
                Console.WriteLine($"Erro ao recuperar Device por SerialNumber: {serialNumber}");
                Console.WriteLine($"Erro Redis: {ex.Message}");
                Console.WriteLine($"Stack: {ex.StackTrace}");
                return null;
            }
        }

        /// <summary>
        /// Resolves a device by serial for a given manufacturer and product, creating it in the
        /// store when the serial is unknown and syncing the stored product ID when a different
        /// positive one is supplied.
        /// </summary>
        public static async Task<Common.Domain.Device> Get(
            string serialNumber,
            EnumManufacturer manufacturer,
            int productId
        )
        {
            var device = await GetBySerialNumber(serialNumber);

            if (device == null)
            {
                // A zero productId is replaced by a default product for four manufacturers; any
                // other manufacturer keeps 0 and the device is added with product 0.
                if (productId == 0)
                {
                    switch (manufacturer)
                    {
                        case EnumManufacturer.BELBEVIK:
                            productId = (int)EnumProductIdBelbeVik.BlueBox_3g_ble;
                            break;
                        case EnumManufacturer.XIRGO:
                            productId = (int)EnumProductIdXirgo.TTU7000PlusGlobal_BLE;
                            break;
                        case EnumManufacturer.GALILEO:
                            productId = (int)EnumProductIdGalileoSky.GalileoSky;
                            break;
                        case EnumManufacturer.GLOBALSTAR:
                            productId = (int)EnumProductIdGlobalStar.SPOT_TRACE;
                            break;
                        default:
                            break;
                    }
                }

                // An unknown serial is registered as a new device with status STOCK. It is not
                // cached here; the next lookup by serial loads it.
                device = new DeviceProxy().Add(
                    "588f2e77ba57d02cc837589e", manufacturer, productId, serialNumber,
                    null, null, string.Empty,
                    EnumDeviceStatus.STOCK, "", "", "", "", null
                );
            }
            else
            {
                // Only a positive productId that differs from the stored one triggers an update;
                // for example, stored 5 with input 0 leaves 5 as it is, while input 7 changes it
                // to 7.
                if (productId > 0 && productId != device.ID_Product)
                {
                    var proxy = new DeviceProxy();
                    // The change is written through DeviceProxy and to the returned instance only;
                    // no cache entry is rewritten on this path, so cached copies keep the old
                    // product ID until they are replaced.
                    proxy.UpdateProductId(device.ID_String, productId);
                    device.ID_Product = productId;
                }
            }

            return device;
        }

        /// <summary>
        /// Loads each ID through Get one after another, so n IDs can cost up to n cache reads plus
        /// n proxy loads on misses.
        /// </summary>
        public static async Task<List<Common.Domain.Device>> GetMultipleDevices(List<string> devicesId)
        {
            // The list is pre-sized to the input count; duplicate IDs in the input give duplicate
            // devices in the result.
            var deviceList = new List<Common.Domain.Device>(devicesId.Count);

            foreach (var deviceId in devicesId)
            {
                var device = await Get(deviceId);
                // Null results are skipped, so the output can be shorter than the input.
                if (device != null) deviceList.Add(device);
            }

            // The result is sorted by NameFormatted, so the input order of the IDs is not kept.
            return deviceList.OrderBy(x => x.NameFormatted).ToList();
        }

        // ============================================================================================
        // NEW POPULATE – DEVICE (padrão BulkData NEW)
        // ============================================================================================

        public static async Task<bool?> NewPopulateAsync(
            Common.Domain.Device device,
            RedisValue expectedValue)
        {
            // Returns false for a null device; otherwise it writes the device entry with the
            // compare value expectedValue and, only when that write returns true, writes the
            // serial pointer too.
            if (device == null)
                return false;

            var result = await CacheBase<Common.Domain.Device>.NewPopulateAsync(
                EnumCacheType.Device,
                device.ID_String,
                device,
                expectedValue
            );

            // A null or false result from the device write is passed back unchanged and no pointer
            // is written; a device without a serial returns the device write's result.
            if (result != true || string.IsNullOrEmpty(device.SerialNumber))
                return result;

            // Pointer não precisa ser protegido por cas
            return await CacheBase<string>.NewPopulatePointerAsync(
                EnumCacheType.DevicePointerSerialNumber,
                device.SerialNumber,
                device.ID_String
            );
        }


        // ============================================================================================
        // NEW BATCH – MULTIPLE DEVICES
        // ============================================================================================

        public static async Task<List<Common.Domain.Device>> NewGetMultipleDevices(List<string> devicesId)
        {
            // Hands the batch helper a bulk cache read for the IDs, a bulk DeviceProxy load,
            // ID_String as the key selector and NewPopulateAsync as the write-back, then sorts
            // whatever it returns.
            var devices = await CacheBatchHelper.NewLoadAsync(
                devicesId,
                ids => CacheBase<Common.Domain.Device>.NewReadManyAsync(
                    EnumCacheType.Device,
                    ids
                ),
                ids => new DeviceProxy().Get(ids),
                device => device.ID_String,
                NewPopulateAsync
            );

            // Sorting by NameFormatted matches the ordering used by GetMultipleDevices.
            return devices
                .OrderBy(device => device.NameFormatted)
                .ToList();
        }

        // ============================================================================================
        // MÉTODOS DE ALTO NÍVEL
        // ============================================================================================

        public static async Task<List<Common.Domain.Device>> GetAll(
            string companyId,
            string masterId,
            string userId,
            bool doExcludeHasNoRpm = false,
            bool doExcludeHasNoKeyboard = false,
            bool doHaveSensors = false)
        {
            // Flattens the groups from GetAllWithGroups into one device list and then applies the
            // optional RPM, keyboard and sensor filters to each device.
            var devices = new List<Common.Domain.Device>();
            var user = await UserCache.Get(userId);
            var master = await UserCache.Get(masterId);
            // Each flag is true when that account's Privileges equals EnumPrivilege.USER; the
            // values are passed on as the isUserMaster and isManufacturerSubUser arguments.
            var isUserMaster = user.Privileges == EnumPrivilege.USER;
            var isManufacturerSubUser = master.Privileges == EnumPrivilege.USER;

            // Positional arguments map to excludeReplicated=false, doIncludeReadOnly=true,
            // doIncludeNoDevice=false, doIncludeDeleted=false, doIncludeImplements=false, then
            // isUserMaster, forceNoDevice=false, isManufacturerSubUser and
            // canOverwriteCache=false.
            var groups = await GetAllWithGroups(
                companyId,
                masterId,
                userId,
                false,
                true,
                false,
                false,
                false,
                isUserMaster,
                false,
                isManufacturerSubUser,
                false
            );

            foreach (var group in groups)
            {
                foreach (var device in group.DevicesList)
                {
                    // Devices are skipped only when the flag compares equal to false and the
                    // matching exclude option is set.
                    if (doExcludeHasNoRpm && device.RpmEnabled == false) continue;
                    if (doExcludeHasNoKeyboard && device.KeyboardEnabled == false) continue;
                    // The sensor filter keeps a device only when it has at least one sensor other
                    // than TEMPERATURE; for example, a device with only a TEMPERATURE sensor is
                    // dropped, and one with TEMPERATURE plus any other type is kept.
                    if (doHaveSensors && (device.Sensors == null ||
                                          !device.Sensors.Where(a => a != EnumSensorType.TEMPERATURE).Any())) continue;
                    devices.Add(device);
                }
            }

            return devices;
        }

        /// <summary>
        /// Returns every device of every group with no extra filtering, and lets the caller choose
        /// whether deleted and no-device entries survive the group-level filters.
        /// </summary>
        public static async Task<List<Common.Domain.Device>> GetAllExtended(
            string companyId,
            string masterId,
            string userId,
            bool doIncludeNoDevice = false,
            bool doIncludeDeleted = false,
            bool isUserMaster = false,
            bool isManufacturerSubUser = false)
        {
            var devices = new List<Common.Domain.Device>();
            var user = await UserCache.Get(userId);
            var master = await UserCache.Get(masterId);
            // The privilege checks are ORed with the caller's flags below, so passing false does
            // not turn them off for USER accounts.
            var privilege = user.Privileges == EnumPrivilege.USER;
            var masterPrivilege = master.Privileges == EnumPrivilege.USER;

            // doIncludeReadOnly is the negation of doIncludeDeleted: asking for deleted devices
            // turns off the read-only rule, so the doIncludeDeleted branch of GetAllWithGroups can
            // keep them.
            var groups = await GetAllWithGroups(
                companyId,
                masterId,
                userId,
                false,
                !doIncludeDeleted,
                doIncludeNoDevice,
                doIncludeDeleted,
                false,
                isUserMaster || privilege,
                false,
                isManufacturerSubUser || masterPrivilege,
                false
            );

            foreach (var group in groups)
            {
                foreach (var device in group.DevicesList)
                {
                    devices.Add(device);
                }
            }

            return devices;
        }

        /// <summary>
        /// Wraps the DeviceProxy implements list in a single group named "Implementos"; nothing
        /// here reads or writes the cache.
        /// </summary>
        public static async Task<List<DeviceGroup>> GetAllImplements(string masterId)
        {
            var devicesList = new DeviceProxy().GetAllImplements(masterId);

            var devices = new List<DeviceGroup>
            {
                new DeviceGroup()
                {
                    Name = "Implementos",
                    DevicesList = devicesList
                }
            };

            // Awaiting a completed task lets the method keep its async signature without any other
            // await.
            await Task.CompletedTask;
            return devices;
        }

        /// <summary>
        /// Main group loader: it reads or fills one cache entry per company, master, acting user
        /// and all-devices flag, then filters the groups in place with the caller's flags.
        /// </summary>
        public static async Task<List<DeviceGroup>> GetAllWithGroups(
            string companyId,
            string masterId,
            string actionUserId,
            bool excludeReplicated = false,
            bool doIncludeReadOnly = false,
            bool doIncludeNoDevice = false,
            bool doIncludeDeleted = false,
            bool doIncludeImplements = false,
            bool isUserMaster = false,
            bool forceNoDevice = false,
            bool isManufacturerSubUser = false,
            bool canOverwriteCache = false)
        {
            var user = await UserCache.Get(actionUserId);

            // Because && binds tighter than ||, the key flag is isUserMaster ||
            // (isManufacturerSubUser && IsAllDevicesEnabled); for example, false, true and false
            // give "False" in the key.
            var allDevicesGroupsCache = $"{companyId}:{masterId}:{actionUserId}:{(isUserMaster || isManufacturerSubUser && user.IsAllDevicesEnabled)}";

            // The key omits the include and exclude flags, so callers with different flags share
            // one entry; this works because the entry is stored before any filtering below.
            List<DeviceGroup> devicesGroups = null;
            try
            {
                // Tenta obter do cache primeiro
                devicesGroups = await CacheBase<List<DeviceGroup>>.GetAsync(
                    EnumCacheType.DeviceGroups,
                    allDevicesGroupsCache);
            }
            catch (Exception ex)
            {
                // A failed cache read is treated like a miss, and the groups are loaded from
                // DeviceProxy.
                Console.WriteLine("Erro ao tentar obter cache: " + ex.Message);
                Console.WriteLine("StackTrace: " + ex.StackTrace);
            }

            if (devicesGroups == null)
            {
                // Only ADMINISTRATOR and MANUFACTURER users may see replication across companies
                // in the proxy load.
                var canCrossCompanyReplication = user.Privileges == EnumPrivilege.ADMINISTRATOR ||
                                                 user.Privileges == EnumPrivilege.MANUFACTURER;

                // The proxy receives the same all-devices flag as the key, plus the user's
                // group-selection mode and selected group IDs.
                devicesGroups = new DeviceProxy().GetAllWithGroups(
                    companyId,
                    masterId,
                    actionUserId,
                    true,
                    true,
                    isUserMaster || isManufacturerSubUser && user.IsAllDevicesEnabled,
                    user.IsGroupSelectionModeActive,
                    user.SelectedGroupIds,
                    canCrossCompanyReplication
                );

                try
                {
                    // Null or empty results are not cached, so an empty listing is reloaded from
                    // DeviceProxy on every call.
                    if (devicesGroups != null && devicesGroups.Count > 0)
                    {
                        await CacheBase<List<DeviceGroup>>.PutAsync(
                            EnumCacheType.DeviceGroups,
                            allDevicesGroupsCache,
                            devicesGroups
                        );
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ao tentar salvar no cache: " + ex.Message);
                    Console.WriteLine("StackTrace: " + ex.StackTrace);
                }
            }

            // The filters below change the group objects and their DevicesList in place, after the
            // cache write, so the stored entry stays unfiltered.
            foreach (var group in devicesGroups)
            {
                // A group with an empty name is shown as "Outros".
                if (!group.Name.Any())
                {
                    group.Name = @"Outros";
                }

                if (doIncludeReadOnly)
                {
                    // In read-only mode, deleted devices are removed unless ReadOnly is true; for
                    // example, a DELETED device with ReadOnly=true stays, while one with ReadOnly
                    // null or false goes.
                    group.DevicesList?.RemoveAll(x => (!x.ReadOnly.HasValue || !x.ReadOnly.GetValueOrDefault()) &&
                                                      x.Status == EnumDeviceStatus.DELETED.ToInt());
                }
                else if (!doIncludeDeleted)
                {
                    // Outside read-only mode, deleted devices survive only when doIncludeDeleted
                    // is set.
                    group.DevicesList?.RemoveAll(x => x.Status == EnumDeviceStatus.DELETED.ToInt());
                }

                // No-device entries are kept only when doIncludeNoDevice is set and either
                // forceNoDevice or the user's SaaS setting is enabled; the empty branch is what
                // keeps them.
                if ((forceNoDevice || user.SaaSSetting?.Enabled == true) && doIncludeNoDevice)
                {
                    // possuir acesso aos veiculos sem dispositivo
                }
                else
                {
                    if (doIncludeImplements)
                    {
                        // With doIncludeImplements, no-device entries that are implements stay and
                        // all other no-device entries are removed.
                        group.DevicesList?.RemoveAll(x => x.Status == EnumDeviceStatus.NO_DEVICE.ToInt() &&
                                                          !x.ItsImplement());
                    }
                    else
                    {
                        group.DevicesList?.RemoveAll(x => x.Status == EnumDeviceStatus.NO_DEVICE.ToInt());
                    }
                }
            }


            // With two or more groups, the group whose ID is ObjectId.Empty takes the user's
            // default group name, or "Outros"; a lone group keeps its own name.
            if (devicesGroups.Count > 1)
            {
                if (devicesGroups.FirstOrDefault(x => x.ID == ObjectId.Empty) != null)
                {
                    devicesGroups.FirstOrDefault(x => x.ID == ObjectId.Empty).Name =
                        user?.DefaultDeviceGroupNameFormatted ?? "Outros";
                }
            }

            // Without excludeReplicated, the groups are returned as filtered so far.
            if (!excludeReplicated)
            {
                return devicesGroups;
            }

            foreach (var group in devicesGroups)
            {
                // A device is counted as replicated when its ID_User string differs from masterId,
                // and it is removed from both DevicesList and the Devices ID list.
                if (group.DevicesList?.Count > 0)
                {
                    //trata replicados removendo
                    var devicesIdReplicated = group.DevicesList
                        .Where(x => x.ID_User.ToString() != masterId)
                        .Select(x => x.ID_String)
                        .ToList();

                    group.DevicesList.RemoveAll(x => devicesIdReplicated.Contains(x.ID_String));
                    group.Devices?.RemoveAll(x => devicesIdReplicated.Contains(x));
                }
            }

            return devicesGroups;
        }

        /// <summary>
        /// Versão NEW do GetAllWithGroups
        /// - Usa cache NEW
        /// </summary>
        public static async Task<List<DeviceGroup>> NewGetAllWithGroups(
            string companyId,
            string masterId,
            string actionUserId,
            bool doIncludeReadOnly = false,
            bool doIncludeNoDevice = false,
            bool includeReplication = false,
            bool isCompanyWideScope = false)
        {
            // Access-aware variant: it resolves which devices the acting user may see, encodes
            // that access in the cache key, and caches the groups together with an owner-only flag
            // before the status filters run.
            var user = await UserCache.Get(actionUserId);
            // An unknown user gets an empty list, and nothing is cached.
            if (user == null)
                return new List<DeviceGroup>();

            // Only ADMINISTRATOR and MANUFACTURER users count as allowed to cross company
            // replication; this flag picks the proxy call's replication mode and decides whether
            // owner filtering runs.
            var canCrossCompanyReplication = user.Privileges == EnumPrivilege.ADMINISTRATOR ||
                                             user.Privileges == EnumPrivilege.MANUFACTURER;

            var scopeCompanyId = ObjectId.Empty;
            if (isCompanyWideScope)
            {
                // Company-wide scope needs a parseable, non-empty companyId equal to the user's
                // own CompanyId; any mismatch returns an empty list.
                if (!ObjectId.TryParse(companyId, out scopeCompanyId) ||
                    scopeCompanyId == ObjectId.Empty ||
                    user.CompanyId != scopeCompanyId)
                {
                    return new List<DeviceGroup>();
                }
            }

            UserMachineAccessPolicyHelper companyAccess = null;
            if (isCompanyWideScope)
            {
                // The owner, or a user with all devices enabled, needs no owner group list, so
                // null is passed to Resolve in that case.
                var isOwnerScope = masterId == actionUserId;
                var hasAllDevicesScope = isOwnerScope || user.IsAllDevicesEnabled;
                var ownerGroups = hasAllDevicesScope ? null : new UserGroupProxy().GetAll(masterId);
                companyAccess = UserMachineAccessPolicyHelper.Resolve(user, masterId, ownerGroups);
            }

            // companyAccess is only read when isCompanyWideScope is true, because && stops
            // evaluation before it otherwise.
            bool companyHasAllDevices = isCompanyWideScope &&
                                         (masterId == actionUserId || companyAccess.HasAllDevices);
            HashSet<string> selectedCompanyDevices = null;

            // With group selection and no all-devices access, the selected group IDs are matched
            // against the master's own groups, case-insensitively.
            if (isCompanyWideScope && !companyHasAllDevices && companyAccess.IsDeviceGroupSelection)
            {
                var selectedIds = new HashSet<string>(companyAccess.DeviceGroupIds, StringComparer.OrdinalIgnoreCase);
                var allGroups = new DeviceGroupProxy().GetAll(masterId) ?? new List<DeviceGroup>();
                var ownerGroups = allGroups
                    .Where(group => group.ID_User.ToString() == masterId && selectedIds.Contains(group.ID_String))
                    .ToList();

                // companyAccess.DeviceGroupIds is pruned in place; for example, selected {A, B}
                // with only A owned by the master leaves [A], and only A's devices are allowed.
                companyAccess.DeviceGroupIds.RemoveAll(id =>
                    !ownerGroups.Any(group => group.ID_String.Equals(id, StringComparison.OrdinalIgnoreCase)));

                selectedCompanyDevices = new HashSet<string>(
                    ownerGroups.SelectMany(group => group.Devices ?? new List<string>()),
                    StringComparer.OrdinalIgnoreCase);

                // When the selected groups hold no devices, an empty list is returned before any
                // cache read or write.
                if (selectedCompanyDevices.Count == 0)
                    return new List<DeviceGroup>();
            }

            // The access signature puts the user's access settings into the key, so changing
            // all-devices mode or the selected groups leads to a different cache entry; the
            // "access-v3" literal is part of every key.
            var accessSignature = string.Format(
                "{0}:{1}:{2}:{3}",
                "access-v3",
                user.IsAllDevicesEnabled,
                user.IsGroupSelectionModeActive,
                string.Join(",", user.SelectedGroupIds ?? new List<string>()));

            if (isCompanyWideScope)
            {
                // The company-wide signature uses the pruned, case-insensitively sorted group IDs,
                // so a different selection order yields the same key.
                accessSignature = string.Format(
                    "{0}:company:{1}:{2}:{3}",
                    "access-v3",
                    companyHasAllDevices,
                    companyAccess.IsDeviceGroupSelection,
                    string.Join(",", companyAccess.DeviceGroupIds.OrderBy(id => id, StringComparer.OrdinalIgnoreCase)));
            }

            // The "new:" prefix keeps these keys apart from GetAllWithGroups keys under the same
            // cache type, and the replication flag gets its own suffix because it changes the
            // filtered result.
            string key = includeReplication
                ? "new:" + companyId + ":" + masterId + ":" + actionUserId + ":" + accessSignature + ":with-replication"
                : "new:" + companyId + ":" + masterId + ":" + actionUserId + ":" + accessSignature;


            UserMachineAccessCacheHelper cachedAccess = null;
            try
            {
                // The cached value is an access wrapper holding Groups and RestrictToOwner, not a
                // bare group list.
                cachedAccess = await CacheBase<UserMachineAccessCacheHelper>.GetAsync(
                    EnumCacheType.DeviceGroups,
                    key);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao tentar obter cache: " + ex.Message);
                Console.WriteLine("StackTrace: " + ex.StackTrace);
            }

            // isCacheMiss is saved so that only groups loaded in this call are written back after
            // the scope filtering below.
            var isCacheMiss = cachedAccess == null;
            if (isCacheMiss)
            {
                // The company-wide path reuses the access resolved earlier; otherwise access is
                // resolved here, with the owner group list skipped when all devices are enabled.
                var access = companyAccess ?? UserMachineAccessPolicyHelper.Resolve(
                    user,
                    masterId,
                    user.IsAllDevicesEnabled ? null : new UserGroupProxy().GetAll(masterId));

                // RestrictToOwner is always false for company-wide scope; otherwise
                // DeviceOwnerScopeHelper decides it from the master, the acting user and whether
                // the user has all-devices or group-selection access.
                cachedAccess = new UserMachineAccessCacheHelper
                {
                    RestrictToOwner = !isCompanyWideScope && DeviceOwnerScopeHelper.IsOwnerOnlyAccess(
                        masterId,
                        actionUserId,
                        access.HasAllDevices || access.IsDeviceGroupSelection),
                    Groups = isCompanyWideScope
                        ? new DeviceProxy().GetAllWithGroups(
                            companyId,
                            masterId,
                            actionUserId,
                            true,
                            true,
                            companyHasAllDevices,
                            !companyHasAllDevices && access.IsDeviceGroupSelection,
                            access.DeviceGroupIds,
                            false)
                        : new DeviceProxy().NewGetAllWithGroup(
                            companyId,
                            masterId,
                            actionUserId,
                            access.IsDeviceGroupSelection,
                            access.DeviceGroupIds,
                            canCrossCompanyReplication,
                            access.HasAllDevices)
                };
            }

            // A null Groups value from the cache or the proxy becomes an empty list.
            var devicesGroups = cachedAccess.Groups ?? new List<DeviceGroup>();
            var restrictToOwner = cachedAccess.RestrictToOwner;


            if (isCompanyWideScope)
            {
                foreach (var group in devicesGroups)
                {
                    // Company-wide filtering keeps non-null devices of the scoped company with
                    // status ACTIVE, NO_DEVICE or DELETED, and, when a selection exists, only
                    // selected device IDs.
                    group.DevicesList = (group.DevicesList ?? new List<Common.Domain.Device>())
                        .Where(device => device != null &&
                                         device.CompanyId == scopeCompanyId &&
                                         (device.Status == EnumDeviceStatus.ACTIVE.ToInt() ||
                                          device.Status == EnumDeviceStatus.NO_DEVICE.ToInt() ||
                                          device.Status == EnumDeviceStatus.DELETED.ToInt()) &&
                                         (selectedCompanyDevices == null ||
                                          selectedCompanyDevices.Contains(device.ID_String)))
                        .ToList();

                    // The Devices ID list is rebuilt only when it was present, so it stays in step
                    // with the filtered DevicesList.
                    if (group.Devices != null)
                    {
                        group.Devices = group.DevicesList.Select(device => device.ID_String).ToList();
                    }
                }
            }
            else if (restrictToOwner || !canCrossCompanyReplication)
            {
                // Owner filtering runs when access is owner-only or the user may not cross company
                // replication; this trim happens before the cache write, so stored groups are
                // already scope-filtered.
                FilterDevicesByOwnerScopeInCache(
                    devicesGroups,
                    masterId,
                    actionUserId,
                    includeReplication,
                    restrictToOwner);
            }

            if (isCacheMiss)
            {
                try
                {
                    // Only non-empty results are stored, so empty listings are reloaded on every
                    // call.
                    if (devicesGroups != null && devicesGroups.Count > 0)
                    {
                        await CacheBase<UserMachineAccessCacheHelper>.PutAsync(
                            EnumCacheType.DeviceGroups,
                            key,
                            cachedAccess);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ao tentar salvar no cache: " + ex.Message);
                    Console.WriteLine("StackTrace: " + ex.StackTrace);
                }
            }

            // Status filters run after caching, so one stored entry serves both values of
            // doIncludeReadOnly and doIncludeNoDevice.
            foreach (var group in devicesGroups)
            {
                if (!group.Name.Any())
                {
                    group.Name = "Outros";
                }

                if (doIncludeReadOnly)
                {
                    group.DevicesList?.RemoveAll(x =>
                        (!x.ReadOnly.HasValue || !x.ReadOnly.GetValueOrDefault()) &&
                        x.Status == EnumDeviceStatus.DELETED.ToInt());
                }
                else
                {
                    // Unlike GetAllWithGroups, there is no option here to keep deleted devices
                    // outside read-only mode.
                    group.DevicesList?.RemoveAll(x => x.Status == EnumDeviceStatus.DELETED.ToInt());
                }

                // No-device entries stay only when the user's SaaS setting is enabled and
                // doIncludeNoDevice is set.
                if (user.SaaSSetting?.Enabled != true || !doIncludeNoDevice)
                {
                    group.DevicesList?.RemoveAll(x => x.Status == EnumDeviceStatus.NO_DEVICE.ToInt());
                }
            }

            if (devicesGroups.Count > 1)
            {
                if (devicesGroups.FirstOrDefault(x => x.ID == ObjectId.Empty) != null)
                {
                    // user is known to be non-null here because of the early return above, so no
                    // null-conditional is needed.
                    devicesGroups.FirstOrDefault(x => x.ID == ObjectId.Empty).Name =
                        user.DefaultDeviceGroupNameFormatted ?? "Outros";
                }
            }

            return devicesGroups;
        }

        /// <summary>
        /// Loads groups through the twelve-parameter GetAllWithGroups, then filters each group by
        /// keyboard and by the requested telemetry types.
        /// </summary>
        public static async Task<List<DeviceGroup>> GetAllWithGroupsTelemetry(
            string companyId,
            string masterId,
            string userId,
            bool doExcludeHasNoKeyboard,
            Common.Enumerator.Telemetry.Information telemetryInformation,
            bool doIncludeReadOnly = false,
            bool doIncludeNoDevice = false)
        {
            var devicesGroups =
                await GetAllWithGroups(companyId, masterId, userId, false, doIncludeReadOnly, doIncludeNoDevice);

            // Devices whose KeyboardEnabled equals false are dropped when doExcludeHasNoKeyboard
            // is set.
            if (doExcludeHasNoKeyboard)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    deviceGroup.DevicesList.RemoveAll(x => x.KeyboardEnabled == false);
                }
            }

            foreach (var deviceGroup in devicesGroups)
            {
                // A value that converts to zero means no telemetry filter, and the groups keep all
                // their devices.
                if (telemetryInformation.ToLong() > 0)
                {
                    var toBeAdded = new HashSet<Common.Domain.Device>();

                    // The value's ToString text is split on commas and each trimmed piece is
                    // parsed back, case-insensitively, into an Information value.
                    var information = telemetryInformation.ToString();

                    foreach (var item in information.Split(',').Select(x =>
                                 (Common.Enumerator.Telemetry.Information)Enum.Parse(
                                     typeof(Common.Enumerator.Telemetry.Information), x.Trim(), true)))
                    {
                        // A device is kept when its TelemetryInformation contains at least one
                        // requested item; for example, a request for Rpm and EngineOilPressure
                        // keeps a device reporting only Rpm.
                        foreach (var device in deviceGroup.DevicesList)
                        {
                            if (device.TelemetryInformation != null)
                            {
                                var hasLastTelemetry = device.TelemetryInformation.Contains(item);

                                if (hasLastTelemetry)
                                {
                                    toBeAdded.Add(device);
                                }
                            }
                        }
                    }

                    // Everything not collected in toBeAdded is removed, including devices whose
                    // TelemetryInformation is null.
                    deviceGroup.DevicesList.RemoveAll(x => !toBeAdded.Contains(x));
                }
            }

            return devicesGroups.ToList();
        }

        /// <summary>
        /// Wrapper that loads the groups once and then applies each set feature filter in turn,
        /// removing devices from every group.
        /// </summary>
        public static async Task<List<DeviceGroup>> GetAllWithGroups(
            string companyId,
            string masterId,
            string userId,
            bool doExcludeHasNoRpm,
            bool doExcludeHasNoKeyboard,
            bool doHaveSensors,
            bool doHaveDeliveryControl,
            bool doHaveBlocker,
            bool doExcludeHasNoTemperatureSensor,
            bool doExcludeHasNoCan,
            bool doHaveMonitriip,
            bool isMachine = false,
            Common.Enumerator.Telemetry.Information? telemetryInformation = null,
            bool doIncludeHasTablet = false,
            bool? isTracer = null,
            bool doIncludeReadOnly = false,
            bool doIncludeNoDevice = false,
            bool doIncludeDeleted = false,
            bool doIncludeImplements = false,
            bool forceNoDevice = false,
            bool isUserMaster = false)
        {
            // Positional arguments map to excludeReplicated=false, then read-only, no-device,
            // deleted, implements, isUserMaster and forceNoDevice; isManufacturerSubUser keeps its
            // default of false.
            var devicesGroups = await GetAllWithGroups(companyId, masterId, userId, false, doIncludeReadOnly,
                doIncludeNoDevice, doIncludeDeleted, doIncludeImplements, isUserMaster, forceNoDevice);

            if (doExcludeHasNoRpm)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    deviceGroup.DevicesList.RemoveAll(x => x.RpmEnabled == false);
                }
            }

            if (doExcludeHasNoTemperatureSensor)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    // Temperature filtering drops devices without sensors or without a TEMPERATURE
                    // sensor.
                    deviceGroup.DevicesList.RemoveAll(x =>
                        x.Sensors == null || !x.Sensors.Contains(EnumSensorType.TEMPERATURE));
                }
            }

            if (doExcludeHasNoKeyboard)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    deviceGroup.DevicesList.RemoveAll(x => x.KeyboardEnabled == false);
                }
            }

            // With doIncludeHasTablet, devices whose TabletEnabled equals false are removed.
            if (doIncludeHasTablet)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    deviceGroup.DevicesList.RemoveAll(x => x.TabletEnabled == false);
                }
            }

            if (isMachine)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    // With isMachine, devices for which ItsAgriculturalMachine() returns true are
                    // removed from every group.
                    deviceGroup.DevicesList.RemoveAll(x => x.ItsAgriculturalMachine());
                }
            }

            if (doExcludeHasNoCan)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    // The telemetry filter below runs only inside the CAN branch, so
                    // telemetryInformation has no effect unless doExcludeHasNoCan is set.
                    deviceGroup.DevicesList.RemoveAll(x => x.CanEnabled == false);

                    if (telemetryInformation.ToLong() > 0)
                    {
                        var toBeAdded = new HashSet<Common.Domain.Device>();

                        var information = telemetryInformation.ToString();

                        // Same union rule as in GetAllWithGroupsTelemetry: a device is kept if it
                        // reports any one of the requested telemetry items.
                        foreach (var item in information.Split(',').Select(x =>
                                     (Common.Enumerator.Telemetry.Information)Enum.Parse(
                                         typeof(Common.Enumerator.Telemetry.Information), x.Trim(), true)))
                        {
                            foreach (var device in deviceGroup.DevicesList)
                            {
                                if (device.TelemetryInformation != null && device.TelemetryInformation.Contains(item))
                                {
                                    toBeAdded.Add(device);
                                }
                            }
                        }

                        deviceGroup.DevicesList.RemoveAll(x => !toBeAdded.Contains(x));
                    }
                }
            }

            if (doHaveBlocker)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    // doHaveBlocker removes devices whose blocker command is disabled.
                    deviceGroup.DevicesList.RemoveAll(x => x.BlockerCommandDisabled);
                }
            }

            if (doHaveSensors)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    // Keeps only devices with at least one sensor other than TEMPERATURE, the same
                    // rule GetAll uses.
                    deviceGroup.DevicesList.RemoveAll(x =>
                        x.Sensors == null || !x.Sensors.Where(a => a != EnumSensorType.TEMPERATURE).Any());
                }
            }

            if (doHaveDeliveryControl)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    // Delivery control needs both the Edn2 sensor and its delivery-control mode to
                    // be enabled.
                    deviceGroup.DevicesList.RemoveAll(x => !x.Edn2SensorEnabled || !x.Edn2AsDeliveryControl);
                }
            }

            if (doHaveMonitriip)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    deviceGroup.DevicesList.RemoveAll(x => !x.MonitriipEnabled);
                }
            }

            // isTracer acts as a three-way switch: true keeps tracers, false keeps non-tracers,
            // and null leaves the list unchanged.
            if (isTracer.GetValueOrDefault())
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    deviceGroup.DevicesList.RemoveAll(x => !x.IsTracer);
                }
            }
            else if (isTracer == false)
            {
                foreach (var deviceGroup in devicesGroups)
                {
                    deviceGroup.DevicesList.RemoveAll(x => x.IsTracer);
                }
            }

            // ToList returns a new outer list, but it holds the same group objects that were
            // filtered above.
            return devicesGroups.ToList();
        }

        public static async Task<List<DeviceGroup>> GetAllHasKeyboardAndHasTabled(string companyId, string masterId,
            string userId)
        {
            // This call binds to the twelve-parameter overload with excludeReplicated=false and
            // defaults for everything else.
            var devicesGroups = await GetAllWithGroups(companyId, masterId, userId, false);

            foreach (var deviceGroup in devicesGroups)
            {
                // A device is dropped only when both tablet and keyboard are reported as false;
                // either one being enabled keeps it.
                deviceGroup.DevicesList.RemoveAll(x => x.TabletEnabled == false && x.KeyboardEnabled == false);
            }

            return devicesGroups.ToList();
        }

        /// <summary>
        /// Builds a summary of which device capabilities the user can see, reading only ACTIVE
        /// devices for the capability flags.
        /// </summary>
        public static async Task<DeviceUserAccessory> GetAccessory(string companyId, string masterId, string userId,
            bool isMasterUser)
        {
            var accessory = new DeviceUserAccessory();
            // Arguments map to excludeReplicated=false, doIncludeReadOnly=false,
            // doIncludeNoDevice=true, doIncludeDeleted=false, doIncludeImplements=false and
            // isUserMaster=isMasterUser, so no-device entries reach this method only when the
            // user's SaaS setting is enabled.
            var groups = await GetAllWithGroups(companyId, masterId, userId, false, false, true, false, false,
                isMasterUser);

            await UserCache.GetDrivers(masterId);

            var devices = new List<Common.Domain.Device>();

            foreach (var deviceGroup in groups)
            {
                // ACTIVE devices feed every later flag, while NO_DEVICE entries only set
                // DoHaveAnyNoDevice.
                var items = deviceGroup.DevicesList.Where(x => x.Status == EnumDeviceStatus.ACTIVE.ToInt()).ToList();
                var itemsNoDevices = deviceGroup.DevicesList.Where(x => x.Status == EnumDeviceStatus.NO_DEVICE.ToInt())
                    .ToList();

                if (items.Any())
                {
                    accessory.DoHaveAnyDevice = true;

                    devices.AddRange(items);
                }

                if (itemsNoDevices.Any())
                {
                    accessory.DoHaveAnyNoDevice = true;
                }
            }

            if (devices.Any(x => x.OdometerEnabled))
            {
                accessory.DoHaveOdometer = true;
            }

            if (devices.Any(x => x.ItsAgriculturalMachine()))
            {
                accessory.IsMachine = true;
            }

            if (devices.Any(x => x.IsTracer))
            {
                accessory.DoHaveTracerDevice = true;
            }

            // Both tracer flags can be true at once when the visible devices are mixed.
            if (devices.Any(x => x.IsTracer == false))
            {
                accessory.DoHaveNoTracerDevice = true;
            }


            // CAN flags are only computed when some active device has CAN enabled; otherwise they
            // keep the values DeviceUserAccessory gives them.
            if (devices.Any(x => x.CanEnabled))
            {
                // From here on, devices is narrowed to those with telemetry data, and this set can
                // include devices without CAN, which keeps the Contains calls below free of null
                // lists.
                devices = devices.Where(x => x.TelemetryInformation != null).ToList();
                accessory.DoHaveCan = true;

                if (devices.Any(x => x.TelemetryInformation.Contains(Common.Enumerator.Telemetry.Information.Rpm)))
                {
                    accessory.DoHaveRpm = true;
                }

                if (devices.Any(x =>
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry.Information.EngineTotalFuelUsed)))
                {
                    accessory.DoHaveCanFuelConsumption = devices.Any(x =>
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry.Information
                            .EngineTotalFuelUsed));
                }

                // DoHaveCanProductivity is set when any device reports at least one of five
                // productivity-related telemetry types, and the finer flags are then set one type
                // at a time.
                if (devices.Any(x =>
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.ImplementHourmeter) ||
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.PrimeExaustRpm) ||
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.CuttingPressure) ||
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.ApplicationPressure) ||
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.GasPedalPosition)
                    ))
                {
                    accessory.DoHaveCanProductivity = true;

                    accessory.DoHaveCanProductivityWorkingHour = devices.Any(x =>
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.ImplementHourmeter));

                    accessory.DoHaveCanProductivityExtractorRpm = devices.Any(x =>
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.PrimeExaustRpm));


                    // The cut-pressure flag is true when any device reports either CuttingPressure
                    // or ApplicationPressure.
                    accessory.DoHaveCanProductivityCutPressure = devices.Any(x =>
                                                                     x.TelemetryInformation.Contains(Common.Enumerator
                                                                         .Telemetry
                                                                         .Information.CuttingPressure)) ||
                                                                 devices.Any(x =>
                                                                     x.TelemetryInformation.Contains(Common.Enumerator
                                                                         .Telemetry
                                                                         .Information.ApplicationPressure));


                    accessory.DoHaveCanProductivitySprayPressure = devices.Any(x =>
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.GasPedalPosition));
                }

                // The operational group is triggered by any of five types, and Rpm alone is enough
                // to set it.
                if (devices.Any(x =>
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.EngineTurboPressure) ||
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.EngineCoolantTemperature) ||
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.EngineOilPressure) ||
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.PrimeExaustRpm) ||
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry.Information.Rpm)
                    ))
                {
                    accessory.DoHaveCanOperational = true;

                    accessory.DoHaveCanOperationalRadiatorTemperature = devices.Any(x =>
                        x.TelemetryInformation.Contains(Common.Enumerator.Telemetry
                            .Information.EngineCoolantTemperature));

                    // The oil-pressure/temperature flag comes from EngineOilPressure or
                    // PrimeExaustRpm, as written here.
                    accessory.DoHaveCanOperationalOilPressureTemperature = devices.Any(x =>
                                                                               x.TelemetryInformation.Contains(
                                                                                   Common.Enumerator.Telemetry
                                                                                       .Information.EngineOilPressure)) ||
                                                                           devices.Any(x =>
                                                                               x.TelemetryInformation.Contains(
                                                                                   Common.Enumerator.Telemetry
                                                                                       .Information
                                                                                       .PrimeExaustRpm));


                    // The speed/RPM flag comes from EngineTurboPressure or Rpm.
                    accessory.DoHaveCanOperationalSpeedRpm = devices.Any(x =>
                                                                 x.TelemetryInformation.Contains(Common.Enumerator
                                                                     .Telemetry
                                                                     .Information.EngineTurboPressure)) ||
                                                             devices.Any(x =>
                                                                 x.TelemetryInformation.Contains(Common.Enumerator
                                                                     .Telemetry
                                                                     .Information.Rpm));
                }
            }

            return accessory;
        }

        /// <summary>
        /// Trims each group to the devices that the master or the acting user may see, replacing
        /// DevicesList with a new filtered list instead of editing the old one.
        /// </summary>
        private static void FilterDevicesByOwnerScopeInCache(
            List<DeviceGroup> devicesGroups,
            string masterId,
            string actionUserId,
            bool includeReplication,
            bool restrictToOwner = false)
        {
            // Null or empty input is left alone.
            if (devicesGroups == null || devicesGroups.Count == 0) return;

            foreach (var group in devicesGroups)
            {
                if (group.DevicesList == null || group.DevicesList.Count == 0) continue;

                // With restrictToOwner, only devices that IsOwnedBy reports as owned by the master
                // stay; otherwise a device stays if it is a replication and replications are
                // wanted, is owned by the master or the acting user, or lists either of them in
                // SubUserdId.
                group.DevicesList = group.DevicesList
                    .Where(d => d != null && (restrictToOwner
                        ? DeviceOwnerScopeHelper.IsOwnedBy(d, masterId)
                        : (includeReplication && d.IsReplication) ||
                          d.ID_User.ToString() == masterId ||
                          d.ID_User.ToString() == actionUserId ||
                          (d.SubUserdId != null && (d.SubUserdId.ContainsKey(actionUserId) ||
                              (!string.IsNullOrWhiteSpace(masterId) && d.SubUserdId.ContainsKey(masterId))))))
                    .ToList();

                // The Devices ID list is rebuilt from d.ID only when it existed, so groups without
                // it still have none afterwards.
                if (group.Devices != null)
                {
                    group.Devices = group.DevicesList.Select(d => d.ID.ToString()).ToList();
                }
            }
        }
    }
}
