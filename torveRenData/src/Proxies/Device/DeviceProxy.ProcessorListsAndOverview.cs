/*
 * Reads and updates device documents in the MongoDB collection behind DeviceProxy: it selects
 * device lists for metric processing, maps devices into DeviceOverview rows, and changes a few
 * device fields. Every method that writes then brings DeviceCache in line, either by reloading the
 * device with Get and passing it to DeviceCache.Update, or by passing the ids to
 * DeviceCache.RemoveMultipleDevices. These cache calls run inside Task.Run and are blocked on with
 * Wait, so the caller returns only after the cache call ends, and a failure there surfaces as an
 * AggregateException.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device;

/// <summary>
///     Implementação de repositório <see cref="IDevice" />
/// </summary>
public partial class DeviceProxy : MongoBaseNew<Common.Domain.Device>, IDevice
{
    /// <summary>
    /// Returns active devices of manufacturer _TORVEREN that have an owner, leaving out one fixed
    /// company id, ordered by ID_User. A device counts as having an owner only when ID_User is
    /// neither null nor ObjectId.Empty.
    /// </summary>
    public List<Common.Domain.Device> GetAllRefinedTelemetryForNorvelixMetricsProcessor()
    {
        return MongoList(
            mongoFilter.And(
                mongoFilter.Ne(x => x.ID_User, null),
                mongoFilter.Ne(x => x.ID_User, ObjectId.Empty),
                mongoFilter.Eq(x => x.Manufacturer,
                    EnumManufacturer._TORVEREN.ToInt()),
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                mongoFilter.Ne(x => x.CompanyId, ObjectId.Parse("588f2e77ba57d02cc837589d"))
            ),
            mongoSort.Ascending(x => x.ID_User)
        );
    }

    /// <summary>
    /// Returns active, owned devices whose manufacturer is neither BELBEVIK nor _TORVEREN, outside
    /// the same fixed company id. BELBEVIK devices are therefore returned by neither this query nor
    /// the one above.
    /// </summary>
    public List<Common.Domain.Device> GetAllUnrefinedTelemetryForNorvelixMetricsProcessor()
    {
        // This is the complement of the refined list. Both Norvelix and NorvelixCAN are left out,
        // with the same owner, status and company rules.
        var devices = MongoList(
            mongoFilter.And(
                mongoFilter.Ne(x => x.ID_User, null),
                mongoFilter.Ne(x => x.ID_User, ObjectId.Empty),
                mongoFilter.Ne(x => x.Manufacturer,
                    EnumManufacturer.BELBEVIK.ToInt()),
                mongoFilter.Ne(x => x.Manufacturer,
                    EnumManufacturer._TORVEREN.ToInt()),
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                mongoFilter.Ne(x => x.CompanyId, ObjectId.Parse("588f2e77ba57d02cc837589d"))
            ),
            mongoSort.Ascending(x => x.ID_User)
        );

        return devices;
    }

    /// <summary>
    /// The four base conditions go into a list so the optional manufacturer condition can be
    /// appended before they are joined with And. The list is ordered by ID_User.
    /// </summary>
    public List<Common.Domain.Device> GetAllForMetricUpdateWithCan(bool onlyBelbeVik = false)
    {
        var filter = new List<FilterDefinition<Common.Domain.Device>>()
        {
            mongoFilter.Ne(x => x.ID_User, null),
            mongoFilter.Ne(x => x.ID_User, ObjectId.Empty),
            mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
            mongoFilter.Eq(x => x.CanEnabled, true)
        };

        // With the flag off, any manufacturer with CAN enabled is returned. With it on, only
        // NorvelixCAN is returned.
        if (onlyBelbeVik)
            filter.Add(mongoFilter.Eq(x=> x.Manufacturer, EnumManufacturer.BELBEVIK.ToInt()));

        return MongoList(
            mongoFilter.And(filter),
            mongoSort.Ascending(x => x.ID_User)
        );
    }

    /// <summary>
    /// No filter and no sort: every document in the collection is loaded into memory.
    /// </summary>
    public List<Common.Domain.Device> GetAllForDiagnostic()
    {
        var result = MongoList(mongoFilter.Empty);

        return result;
    }

    /// <summary>
    /// Each entry of usersId goes through ObjectId.Parse, so a malformed id throws before any query
    /// runs. The field is named by the string "ID_User" in this filter. A missing owner becomes
    /// ObjectId.Empty, and null ReadOnly or OnTest become false.
    /// </summary>
    public List<DeviceOverview> GetOverview(List<string> usersId, EnumDeviceStatus status)
    {
        var data = MongoList(
            mongoFilter.And(
                mongoFilter.In("ID_User", usersId.Select(ObjectId.Parse)),
                mongoFilter.Eq(x => x.Status, status.ToInt())
            )
        );
        // Sorting happens in memory after the query. The plate is uppercased first, so Plate must
        // be non-null, and then reduced to letters and digits before it is used as the third sort
        // key.
        return data.Select(x => new DeviceOverview
        {
            Id = x.ID,
            UserId = x.ID_User ?? ObjectId.Empty,
            Date = x.CreationTime,
            DeviceName = x.Name,
            DevicePlate = Text.OnlyNumbersAnLetters(x.Plate.ToUpper(), ""),
            SerialNumber = x.SerialNumber,
            ICCID = x.ICCID,
            Manufacturer = (EnumManufacturer)x.Manufacturer,
            MaxTimeWithoutSignal = x.MaxTimeWithoutSignal,
            LastSendAlertWhithoutSignal = x.LastSendAlertWhithoutSignal,
            ID_Product = x.ID_Product,
            ReadOnly = x.ReadOnly ?? false,
            OnTest = x.OnTest ?? false
        }).OrderBy(x => x.UserId)
            .ThenBy(x => x.DeviceName)
            .ThenBy(x => x.DevicePlate)
            .ToList();
    }

    /// <summary>
    /// Matches on both manufacturer and product, with no status or owner condition. Unlike the
    /// user-based overload, it also fills Status.
    /// </summary>
    public List<DeviceOverview> GetOverview(int manufacturerId, int productId)
    {
        var filter = mongoFilter.And(
            mongoFilter.Eq(x => x.Manufacturer, manufacturerId),
            mongoFilter.Eq(x => x.ID_Product, productId)
        );
        var data = MongoList(filter).Select(x => new DeviceOverview
        {
            Id = x.ID,
            UserId = x.ID_User ?? ObjectId.Empty,
            Date = x.CreationTime,
            DeviceName = x.Name,
            DevicePlate = Text.OnlyNumbersAnLetters(x.Plate.ToUpper(), ""),
            SerialNumber = x.SerialNumber,
            ICCID = x.ICCID,
            Manufacturer = (EnumManufacturer)x.Manufacturer,
            Status = x.Status
        }).OrderBy(x => x.UserId)
            .ThenBy(x => x.DeviceName)
            .ThenBy(x => x.DevicePlate)
            .ToList();
        return data;
    }

    /// <summary>
    /// Matches by exact serial number. Only identity, owner, name, plate and serial fields are
    /// filled.
    /// </summary>
    public List<DeviceOverview> GetOverview(List<string> serialNumbers)
    {
        var filter = mongoFilter.In(x => x.SerialNumber, serialNumbers);
        var data = MongoList(filter).Select(x => new DeviceOverview
        {
            Id = x.ID,
            UserId = x.ID_User ?? ObjectId.Empty,
            Date = x.CreationTime,
            DeviceName = x.Name,
            DevicePlate = Text.OnlyNumbersAnLetters(x.Plate.ToUpper(), ""),
            SerialNumber = x.SerialNumber
        }).OrderBy(x => x.UserId)
            .ThenBy(x => x.DeviceName)
            .ThenBy(x => x.DevicePlate)
            .ToList();
        return data;
    }

    /// <summary>
    /// Includes every reminder due up to two days ahead, overdue ones too. For example, if it is
    /// now 10:00, a reminder two days later at 09:00 is returned, but one at 11:00 is not. The
    /// results are sorted by ReminderTime in memory.
    /// </summary>
    public List<Common.Domain.Device> GetAllReminder()
    {
        return MongoList(
            mongoFilter.And(
                mongoFilter.Ne(x => x.ReminderTime, null),
                mongoFilter.Lte(x => x.ReminderTime, DateTimeUtil.UtcNow.AddDays(2))
            )).OrderBy(x => x.ReminderTime).ToList();
    }

    /// <summary>
    /// Same filter as GetAllReminder, but the cut-off is the current time. Only the count is
    /// returned from the server; no documents are loaded.
    /// </summary>
    public long GetTotalExpired()
    {
        var filter = mongoFilter.And(
            mongoFilter.Ne(x => x.ReminderTime, null),
            mongoFilter.Lte(x => x.ReminderTime, DateTimeUtil.UtcNow)
        );
        var result = MongoCount(filter);

        return result;
    }

    /// <summary>
    /// The write has to come before the cache step, because Get re-reads the device so that the
    /// cache receives the new flag value.
    /// </summary>
    public void UpdateSerialCommandStatus(string deviceId, bool status)
    {
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
            mongoUpdate.Set(x => x.IsThereASerialCommandToBeSent, status)
        );

        Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
    }

    /// <summary>
    /// Sets the flag on all listed devices in one update. The cache is then given the ids to remove
    /// instead of reloaded copies of the devices.
    /// </summary>
    public void MarkLicenseInActivationProcess(List<string> infoMachinesIds)
    {
        MongoUpdate(
            mongoFilter.In(d => d.ID, infoMachinesIds.Select(ObjectId.Parse)),
            mongoUpdate.Set(d => d.LicenseInActivationProcess, true)
        );

        Task.Run(async () => { await DeviceCache.RemoveMultipleDevices(infoMachinesIds); }).Wait();
    }

    public List<Common.Domain.Device> GetAllDevices(string userId)
    {
        return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)));
    }

    public List<Common.Domain.Device> GetAllByDevices(List<string> devices)
    {
        return MongoList(mongoFilter.In(x => x.ID, devices.Select(ObjectId.Parse)));
    }

    /// <summary>
    /// Pull takes away every entry in Attachments equal to url; if none matches, the document stays
    /// the same. The cache is then refreshed from a fresh Get.
    /// </summary>
    public void DeleteFile(string id, string url)
    {
        MongoUpdate(
            mongoFilter.Eq(x => x.ID, ObjectId.Parse(id)),
            mongoUpdate.Pull(x => x.Attachments, url)
        );

        Task.Run(async () => { await DeviceCache.Update(Get(id)); }).Wait();
    }

    /// <summary>
    /// A null or empty id returns false and changes nothing. Any other value must parse as an
    /// ObjectId.
    /// </summary>
    public bool ClearUserReferences(string userId)
    {
        if (string.IsNullOrEmpty(userId)) return false;

        // Gathers every device touched in the three steps below, so each one is handed to the
        // cache once.
        var replicatedDeviceIdsToBeRevised = new List<string>();
        var filterClearId_User = mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId));
        // Ids are read before the Unset. Afterwards the filter would match nothing, and these
        // devices would never reach the cache.
        var deviceIds = mongoCollection.Find(filterClearId_User).Project(x => x.ID.ToString()).ToList();
        replicatedDeviceIdsToBeRevised.AddRange(deviceIds);
        MongoUpdate(filterClearId_User, mongoUpdate.Unset(x => x.ID_User));

        // SubUserdId is addressed with a dotted path keyed by the user id. The same
        // read-then-unset order applies here.
        var filterClearSubUserId = mongoFilter.Exists($"SubUserdId.{userId}", true);
        var subUserDeviceIds = mongoCollection.Find(filterClearSubUserId).Project(x => x.ID.ToString()).ToList();
        replicatedDeviceIdsToBeRevised.AddRange(subUserDeviceIds);
        MongoUpdate(filterClearSubUserId, mongoUpdate.Unset($"SubUserdId.{userId}"));

        // Each replication entry held by the user adds its device id, then DeleteUser is called
        // for that device and user with true.
        foreach (var deviceReplication in deviceReplicationProxy.GetAllByUser(userId))
        {
            replicatedDeviceIdsToBeRevised.Add(deviceReplication.ID_Device.ToString());
            deviceReplicationProxy.DeleteUser(deviceReplication.ID_Device.ToString(), userId, true);
        }

        // A device can appear in more than one step; for example, an owner who is also a sub-user
        // of it gives the same id twice. Distinct removes the repeats.
        var distinctIds = replicatedDeviceIdsToBeRevised.Distinct().ToList();

        Task.Run(async () => { await DeviceCache.RemoveMultipleDevices(distinctIds); }).Wait();

        // Returns true whenever a non-empty id was given, even if no device matched.
        return true;
    }
}
