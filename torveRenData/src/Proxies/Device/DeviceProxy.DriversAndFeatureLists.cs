/*
 * Changes and queries device documents in MongoDB, and keeps the device cache in step after each
 * write. Each write builds a filter and update from the shared mongoFilter and mongoUpdate
 * builders and runs MongoUpdate, then removes or refreshes the matching DeviceCache entries,
 * blocking until that finishes. The queries combine status, feature flags, ownership and driver
 * links, and some filter further in memory after fetching. The embedded driver list is handled as
 * three slots of twenty entries, and one slot is replaced at a time. Driver and replication data
 * come from driverProxy and deviceReplicationProxy.
 */
using System.Linq.Expressions;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device;

/// <summary>
/// Proxy.
/// MongoDB.
/// </summary>
public partial class DeviceProxy
    : MongoBaseNew<_torveRen.Common.Domain.Device>, IDevice
{
    /// <see cref="IDevice.RemoveSimcard"/>
    public void RemoveSimcard(List<string> devicesId)
    {
        // Sets ICCID to null and stamps LastUpdatedTime in a single update for every listed id;
        // any id that is not a valid ObjectId string makes ObjectId.Parse throw.
        MongoUpdate(
            mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.ICCID, null)));

        // The cache entries are removed only after the database write, so later reads load the new
        // state from Mongo; Wait() blocks the caller until removal completes, and a failure
        // surfaces as an AggregateException.
        Task.Run(async () => await DeviceCache.RemoveMultipleDevices(devicesId)).Wait();
    }

    /// <see cref="IDevice.UpdateBulkStatus"/>
    public void UpdateBulkStatus(List<string> devicesId, EnumDeviceStatus deviceStatus)
    {
        // The enum is stored as its integer value through ToInt, matching how status is compared
        // in the queries below.
        MongoUpdate(
            mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.Status, deviceStatus.ToInt())));

        // Same ordering as RemoveSimcard: update the database first, then evict the cached devices
        // and wait.
        Task.Run(async () => await DeviceCache.RemoveMultipleDevices(devicesId)).Wait();
    }

    /// <see cref="IDevice.GetDrivers"/>
    public IEnumerable<DeviceDriver> GetDrivers(string deviceId)
    {
        var entity = Get(deviceId);
        // Returns null when the device is not found as well as when its Drivers list is null.
        return entity?.Drivers;
    }

    /// <see cref="IDevice.UpdateDriverEmbeddedList"/>
    public List<string> UpdateDriverEmbeddedList(string deviceId, List<string> embeddedList, int index = 0)
    {
        // The null-forgiving operator has no runtime effect, so if Get returns null the next line
        // throws NullReferenceException.
        var entity = Get(deviceId);

        if (entity!.EmbeddedDriverList == null)
        {
            entity.EmbeddedDriverList = new();
        }

        // The stored list is cut into slots 0–19, 20–39 and 40 onward, and GetRange returns new
        // lists, so the later Clear does not empty them. With Count 45: first is 0–19, second is
        // GetRange(20, 20), third is GetRange(40, 5). With Count 25: first has 20, second is
        // GetRange(20, 5), third is empty.
        var firstList = entity.EmbeddedDriverList.Count > 0 ? entity.EmbeddedDriverList.GetRange(0, entity.EmbeddedDriverList.Count < 20 ? entity.EmbeddedDriverList.Count : 20) : new();
        // At exactly 40 entries the inner condition is false, so the count is 20 and GetRange(20,
        // 20) stays in range; at 20 or fewer the slot is empty.
        var secondList = entity.EmbeddedDriverList.Count > 20 ? entity.EmbeddedDriverList.GetRange(20, entity.EmbeddedDriverList.Count > 20 && entity.EmbeddedDriverList.Count < 40 ? entity.EmbeddedDriverList.Count - 20 : 20) : new();
        // Unlike the first two slots, the third slot has no upper bound and takes every entry past
        // index 40.
        var thirdList = entity.EmbeddedDriverList.Count > 40 ? entity.EmbeddedDriverList.GetRange(40, entity.EmbeddedDriverList.Count - 40) : new();

        // index picks which slot embeddedList replaces, and the other two slots keep their order.
        // The new slot takes whatever length embeddedList has, so later entries shift. For
        // example, 45 entries with index 1 and 10 new ones give 20 + 10 + 5 = 35. Any other index
        // leaves the list unchanged, but it is still written and timestamped.
        if (index == 0)
        {
            entity.EmbeddedDriverList.Clear();
            entity.EmbeddedDriverList.AddRange(embeddedList);
            entity.EmbeddedDriverList.AddRange(secondList);
            entity.EmbeddedDriverList.AddRange(thirdList);
        }
        else if (index == 1)
        {
            entity.EmbeddedDriverList.Clear();
            entity.EmbeddedDriverList.AddRange(firstList);
            entity.EmbeddedDriverList.AddRange(embeddedList);
            entity.EmbeddedDriverList.AddRange(thirdList);
        }
        else if (index == 2)
        {
            entity.EmbeddedDriverList.Clear();
            entity.EmbeddedDriverList.AddRange(firstList);
            entity.EmbeddedDriverList.AddRange(secondList);
            entity.EmbeddedDriverList.AddRange(embeddedList);
        }

        // The whole merged list is written back and DriverListModifiedTime is set, in one update.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Combine(
                mongoUpdate.Set(x => x.EmbeddedDriverList, entity.EmbeddedDriverList),
                mongoUpdate.Set(x => x.DriverListModifiedTime, DateTimeUtil.Now)));

        // The cache is refreshed from a fresh Get after the write, so it holds the stored document
        // rather than this in-memory entity.
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();

        // Returns the merged list built above, not a re-read from the database.
        return entity.EmbeddedDriverList;
    }

    /// <see cref="IDevice.UpdateActiveLicenseStatus"/>
    public void UpdateActiveLicenseStatus(string deviceId, bool isWithAnActiveLicense)
    {
        // Only IsWithAnActiveLicense changes; LastUpdatedTime is not touched by this update.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Set(x => x!.IsWithAnActiveLicense, isWithAnActiveLicense));

        // The device is re-read after the write so the cache receives the updated document.
        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }

    /// <see cref="IDevice.UpdateVehicleInfoId"/>
    public void UpdateVehicleInfoId(string deviceId, string vehicleinfoId)
    {
        // An invalid vehicleinfoId makes ObjectId.Parse throw before anything is written.
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Set(x => x!.VehicleInfoId, ObjectId.Parse(vehicleinfoId)));

        Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
    }

    /// <see cref="IDevice.GetDriversForDriverAppIdentification"/>
    public List<DeviceDriver> GetDriversForDriverAppIdentification(string deviceId)
    {
        //Get Device
        var entity = Get(deviceId);

        //Create List
        List<DeviceDriver> deviceDrivers = new();

        //Check entity
        if (entity!.ID_User == null || entity.Drivers == null || !entity.Drivers.Any())
        {
            // A device with no owner or no drivers yields an empty list rather than null.
            return deviceDrivers;
        }

        //Get User Drivers
        var userDrivers = driverProxy.GetAll(entity.ID_User.ToString()!, true);

        //Group by DriverId than Index
        foreach (var item in entity.Drivers.GroupBy(x => x.DriverId).Select(x => new DeviceDriver() { DriverId = x.First().DriverId, Index = x.First().Index }))
        {
            //Get Driver
            var driver = userDrivers.FirstOrDefault(x => x.ID.ToString() == item.DriverId && x.EnableDriverApp);

            // Grouping keeps one entry per DriverId, carrying the Index of its first occurrence. A
            // driver is skipped when it is not among the owner's drivers with EnableDriverApp set,
            // or when it is inactive.
            if (driver == null || driver.IsInactive)
            {
                continue;
            }

            //Add to List
            deviceDrivers.Add(new()
            {
                ButtonId = driver.iButton,
                DriverId = item.DriverId,
                DriverName = driver.Name,
                Index = item.Index
            });
        }

        //Return
        return deviceDrivers;
    }

    /// <see cref="IDevice.GetAllWithIdentification"/>
    public List<_torveRen.Common.Domain.Device> GetAllWithIdentification()
        => MongoList(mongoFilter.And(mongoFilter.Eq(x => x.Status, EnumDeviceStatus.SWAPPED.ToInt()),
                                     mongoFilter.Eq(x => x.iButtonEnabled, true)),
                     mongoSort.Ascending(x => x.Name));

    /// <see cref="IDevice.GetAllUpdateDriverListEmbedded"/>
    public List<_torveRen.Common.Domain.Device> GetAllUpdateDriverListEmbedded()
        => MongoList(mongoFilter.Eq(x => x.UpdateDriverListEmbedded, true),
                     mongoSort.Ascending(x => x.Name));

    /// <see cref="IDevice.GetAllWithoutSwap"/>
    public List<_torveRen.Common.Domain.Device> GetAllWithoutSwap()
    => MongoList(mongoFilter.Ne(x => x.Status, EnumDeviceStatus.SWAPPED.ToInt()),
                     null,
                     null,
                     null);

    /// <see cref="IDevice.GetAllWithoutSimcard"/>
    public List<_torveRen.Common.Domain.Device> GetAllWithoutSimcard(List<string> usersId)
    {
        //Setop a List To apply the query filter by position
        List<FilterDefinition<_torveRen.Common.Domain.Device>> filters = new()
        {
            mongoFilter.Eq(x => x.Status, EnumDeviceStatus.STOCK.ToInt()),
            mongoFilter.Ne(x => x.ReadOnly, true),
            mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.TechProtect.ToInt()),
            mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.IAG.ToInt()),
            mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.TecLuxe.ToInt()),
            mongoFilter.Ne(x => x.Manufacturer, EnumManufacturer.Skypatrol.ToInt()),
            mongoFilter.In("ID_User", usersId.Select(ObjectId.Parse))
        };

        //Get only devices without Simcard
        return MongoList(mongoFilter.And(filters))
               .Where(x => String.IsNullOrEmpty(x.ICCID))
               .ToList();
    }

    /// <see cref="IDevice.GetAllWithKeyboard"/>
    public List<_torveRen.Common.Domain.Device> GetAllWithKeyboard(string userId, bool doIncludeReplication)
    {
        // The same STOCK value is used in the query and in the in-memory check of replicated
        // devices below.
        int status = EnumDeviceStatus.STOCK.ToInt();

        // Matches devices the user owns, devices with the user id as a key under SubUserdId, or
        // devices whose enabled risk management program lists the user among Responsibles. The
        // device must also be in STOCK with KeyboardEnabled.
        List<_torveRen.Common.Domain.Device> devices =
            MongoList(mongoFilter.And(mongoFilter.Or(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                                                     mongoFilter.Exists($"SubUserdId.{userId}"),
                                                     mongoFilter.And(mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true),
                                                                     mongoFilter.In("RiskManagementProgram.Responsibles",
                                                                                    new List<BsonValue>() { userId }))),
                                      mongoFilter.Eq(x => x.Status, EnumDeviceStatus.STOCK.ToInt()),
                                      mongoFilter.Eq(x => x.KeyboardEnabled, true)),
                      mongoSort.Ascending(x => x.Name))
                .ToList();

        // Replicated devices are fetched one by one and appended without comparing them against
        // the query results.
        if (doIncludeReplication)
        {
            List<DeviceReplication> replicateDevices =
                deviceReplicationProxy.GetAllByUser(userId);

            foreach (var replication in replicateDevices)
            {
                // The null-forgiving operator does not prevent null here; the check below handles
                // it.
                _torveRen.Common.Domain.Device device = Get(replication.ID_Device.ToString())!;

                // Get may return null for a replication whose device no longer exists; such
                // entries are skipped.
                if (device != null && device.Status == status)
                {
                    // Applies the same STOCK and KeyboardEnabled conditions as the query, but in
                    // memory.
                    if (device!.KeyboardEnabled)
                    {
                        devices.Add(device);
                    }
                }
            }
        }

        // Sorting again is needed because appended replicated devices break the Name order that
        // the query returned.
        return devices.OrderBy(x => x.Name).ToList();
    }

    /// <see cref="IDevice.GetAllWithTablet"/>
    public List<_torveRen.Common.Domain.Device> GetAllWithTablet(string userId, EnumManufacturer manufacturer)
        => MongoList(mongoFilter.And(mongoFilter.Or(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                                                    mongoFilter.Exists($"SubUserdId.{userId}"),
                                                    mongoFilter.And(mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true),
                                                                    mongoFilter.In("RiskManagementProgram.Responsibles",
                                                                                   new List<string?> { userId }.ToArray()))),
                                     mongoFilter.Eq(x => x.Status, EnumDeviceStatus.STOCK.ToInt()),
                                     mongoFilter.Eq(x => x.Manufacturer, manufacturer.ToInt()),
                                     mongoFilter.Eq(x => x.TabletEnabled, true)),
                     mongoSort.Ascending(x => x.Name));

    /// <see cref="IDevice.GetAllWithDriver"/>
    public List<_torveRen.Common.Domain.Device> GetAllWithDriver(string driverId, EnumManufacturer? manufacturer, bool? tabletEnabled)
    {
        // Only status and driver link are filtered in Mongo; the optional manufacturer and tablet
        // conditions are applied to the fetched list.
        var devices = MongoList(mongoFilter.And(mongoFilter.Eq(x => x.Status, EnumDeviceStatus.STOCK.ToInt()),
                                                mongoFilter.Where(x => x.Drivers.Any(x => x.DriverId == driverId))));

        // A null manufacturer means no manufacturer filtering.
        if (manufacturer != null)
        {
            devices.RemoveAll(x => x.Manufacturer != manufacturer.Value.ToInt());
        }

        // A null tabletEnabled keeps devices regardless of their TabletEnabled value.
        if (tabletEnabled != null)
        {
            devices.RemoveAll(x => x.TabletEnabled != tabletEnabled.Value);
        }
        return devices;
    }

    /// <see cref="IDevice.GetAllWithDriver"/>
    public List<_torveRen.Common.Domain.Device> GetAllWithDriver(string driverId)
        => MongoList(mongoFilter.And(mongoFilter.Eq(x => x.Status, EnumDeviceStatus.STOCK.ToInt()),
                                     mongoFilter.Where(x => x.Drivers.Any(x => x.DriverId == driverId))));
}
