/*
 * Queries device documents in MongoDB and turns the matches into API objects for the partial
 * DeviceProxy class. Most listing methods follow the same steps. They build a filter with
 * mongoFilter and run it through MongoList. Then they start LoadVehicleInfoAsync for every device,
 * await all of those together, and project each device into DeviceApi or DeviceAgroApi,
 * upper-casing the plate and passing it through Text.OnlyNumbersAnLetters. The methods differ in
 * how a user reaches a device: as owner, as a sub-user key, as a risk-management responsible,
 * through the company, or through records from deviceReplicationProxy.
 */
using _torveRen.Common.Data.Api;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Immutable;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.Device;

public partial class DeviceProxy : MongoBaseNew<Common.Domain.Device>, IDevice
{
    public List<Common.Domain.Device> GetAllAvailableDevices(string userId, string driverId = null)
    {
        // All three conditions must hold: the device belongs to userId, has ACTIVE status and is
        // flagged for carsharing. ObjectId.Parse throws if userId is not a valid ObjectId string.
        var all = new List<FilterDefinition<Common.Domain.Device>>
        {
            mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
            mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
            mongoFilter.Eq(x => x.IsCarsharing, true)
        };

        if (driverId != null)
        {
            // ElemMatch keeps only devices whose Drivers array has at least one entry with this
            // DriverId. When driverId is null, no driver condition is added at all.
            all.Add(mongoFilter.ElemMatch(x => x.Drivers, d => d.DriverId == driverId));
        }

        return MongoList(mongoFilter.And(all));
    }

    public IEnumerable<Common.Domain.Device> Get(List<string> devicesId)
    {
        // This removes null and empty ids from the caller's own list, so the caller sees the list
        // change. Any id left that is not a valid ObjectId still makes Parse throw.
        devicesId.RemoveAll(string.IsNullOrEmpty);
        return MongoList(mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)));
    }
    public bool DoesPlateExists(string deviceId, string plate)
    {
        // The plate is upper-cased and reduced by Text.OnlyNumbersAnLetters before it is embedded
        // in an anchored, case-insensitive regex. The regex must match the whole stored Plate
        // value.
        plate = plate.ToUpper();
        plate = Text.OnlyNumbersAnLetters(plate);

        // When a deviceId is given, that device is excluded by the Ne on ID, so a device checked
        // against its own plate does not count. With no id, the comparison is against
        // ObjectId.Empty.
        var dvId = !string.IsNullOrEmpty(deviceId) ? ObjectId.Parse(deviceId) : ObjectId.Empty;

        return MongoCount(mongoFilter.And(mongoFilter.Ne(x => x.Status, 4), mongoFilter.Ne(x => x.ID, dvId),
            mongoFilter.Exists(x => x.Plate), mongoFilter.Regex(x => x.Plate, BsonRegularExpression.Create(new Regex($"^{plate}$", RegexOptions.IgnoreCase)))))
                             > 0;
    }

    public List<string> GetAllUsers(string deviceId)
    {
        List<string> users = new();

        Common.Domain.Device device = Get(deviceId);
        if (device != null)
        {
            // Sub-users are added only when the device has a non-empty owner. They come from the
            // keys of the SubUserdId map, placed after the owner.
            if (device.ID_User.HasValue && device.ID_User.Value != ObjectId.Empty)
            {
                users.Add(device.ID_User.ToString());

                var mapUserID = device.SubUserdId;
                if (mapUserID != null && mapUserID.Count > 0)
                {
                    users.AddRange(device.SubUserdId.Select(valuePair => valuePair.Key));
                }
            }
        }

        // Users from the replication record are appended whether or not the device was found. The
        // list is not deduplicated, so one user can appear more than once.
        DeviceReplication responsibleForReplication = deviceReplicationProxy.GetByDevice(deviceId);
        if (responsibleForReplication != null)
        {
            users.AddRange(responsibleForReplication.Users
                .Select(x => x.ID_User.ToString()));
        }

        return users;
    }

    public async Task<List<DeviceApi>> GetAllApiAsync(string userId)
    {
        var allDevices = GetAll(userId);

        // All vehicle-info loads run at the same time. They are awaited before the projection so
        // that every load has finished before any mapping starts.
        await Task.WhenAll(allDevices.Select(x => x.LoadVehicleInfoAsync()));

        return allDevices.Select(x => new DeviceApi
        {
            Id = x.ID_String,
            Color = x.Color,
            Brand = x.VehicleBrand,
            Model = x.VehicleModel,
            Name = x.Name,
            SerialNumber = x.SerialNumber,
            Plate = Text.OnlyNumbersAnLetters(x.Plate.ToUpper()),
            Renavam = x.Renavam,
            Chassi = x.Chassi,
            Manufacturer = x.Manufacturer,
            UserId = x.ID_User?.ToString() ?? string.Empty
        }).ToList();
    }

    public async Task<IEnumerable<DeviceAgroApi>> GetAllForMobileApp(string userId, string companyId, bool doIncludeNonShared)
    {
        var devices = GetAll(userId);

        // The ids are cast to nullable ObjectId to build the list passed to GetByDeviceIds.
        var deviceIds = devices.Select(x => (ObjectId?)x.ID).ToList();

        TcuLicensingProxy tcuLicensingProxy = new();
        var tcus = tcuLicensingProxy.GetByDeviceIds(deviceIds);

        // For each device, a license with ACTIVE status wins. Otherwise the license with the
        // latest ExpirationDateTime is used, and RevokingDateTime stands in when there is no
        // expiration date.
        var lastByDevice = tcus.GroupBy(x => x.DeviceId)
            .Select(x => x.FirstOrDefault(z => z.Status == EnumTcuLicensingStatus.ACTIVE)
                         ?? x.OrderByDescending(y => y.ExpirationDateTime == null ? y.RevokingDateTime : y.ExpirationDateTime).FirstOrDefault())
            .ToImmutableArray();

        if (doIncludeNonShared)
        {
            var companyDevices = GetAllByCompany(companyId);
            if (companyDevices.Count > 0)
            {
                // Distinct comes before ToDictionary because ToDictionary throws on a duplicate
                // key. The dictionary is used only for key lookups.
                var alreadyAddedDevices = devices.Select(d => d.ID_String).Distinct().ToDictionary(d => d, d => d);

                // Only company devices the user does not already get from GetAll are added. These
                // are marked IsNonShared so the app can tell them apart.
                var devicesToShow = companyDevices.Where(cd => !alreadyAddedDevices.ContainsKey(cd.ID_String)).ToArray();
                if (devicesToShow.Length > 0)
                {
                    foreach (var deviceToShow in devicesToShow)
                    {
                        deviceToShow.IsNonShared = true;
                    }

                    devices.AddRange(devicesToShow);
                }
            }
        }

        // This runs after the company devices are appended, so their vehicle info is loaded as
        // well.
        await Task.WhenAll(devices.Select(x => x.LoadVehicleInfoAsync()));

        return devices.Select(x =>
        {
            // The license lookup scans lastByDevice for each device. A device with no license gets
            // null here, so the three license fields that use license read null for it.
            var license = lastByDevice.FirstOrDefault(z => z.DeviceId == x.ID);

            var vehicleInfo = x.VehicleInfo;

            return new DeviceAgroApi
            {
                Id = x.ID_String,
                Brand = x.GetBrand(),
                Name = x.Name,
                SerialNumber = x.SerialNumber,
                Type = x.GetFipeType(),
                TypeName = vehicleInfo.Type.GetGroup().ToString(),
                SubType = vehicleInfo.Type.GetCategory(),
                SubTypeName = vehicleInfo.Type.GetBehavior().ToString(),
                Model = x.GetModel(),
                Plate = Text.OnlyNumbersAnLetters(x.Plate.ToUpper()),
                CanInformationList = x.CanInformationList,
                CanInformationCodeList = x.CanInformationCodeList,
                LicenseActivated = license?.ActivationDateTime,
                LicenseExpiration = license?.ExpirationDateTime,
                LicenseStatus = bly(x, license),
                IsWithAnActiveLicense = x.IsWithAnActiveLicense,
                IsNonShared = x.IsNonShared
            };
        });
    }

    public async Task<IEnumerable<DeviceAgroApi>> GetAllList(string userId)
    {
        // A device matches if it is ACTIVE and userId is its owner, or a key in SubUserdId, or
        // listed in RiskManagementProgram.Responsibles while that program is enabled. The sort by
        // CreationTime happens in memory after the query.
        var devices = MongoList(
            mongoFilter.And(
                mongoFilter.Or(
                    mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoFilter.Exists($"SubUserdId.{userId}", true),
                    mongoFilter.And(
                        mongoFilter.Eq(x => x.RiskManagementProgram.Enabled, true),
                        mongoFilter.In<BsonValue>("RiskManagementProgram.Responsibles", new List<BsonValue> {userId})
                    )),
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())
            )).OrderBy(x => x.CreationTime).ToList();
        
        await Task.WhenAll(devices.Select(x => x.LoadVehicleInfoAsync()));
        
        return devices.Select(x => new DeviceAgroApi
        {
            Id = x.ID_String, Brand = x.GetBrand(), Name = x.Name, SerialNumber = x.SerialNumber, Type = x.GetFipeType(),
            TypeName = x.VehicleInfo.Type.GetGroup().ToString(),
            SubType = x.VehicleInfo.Type.GetCategory(),
            SubTypeName = x.VehicleInfo.Type.GetBehavior().ToString(),
            Model = x.GetModel(), Plate = Text.OnlyNumbersAnLetters(x.Plate.ToUpper()),
            CanInformationList = x.CanInformationList, CanInformationCodeList = x.CanInformationCodeList
        });
    }

    public async Task<List<DeviceApi>> GetAllReplicatedApiAsync(string userId)
    {
        // Replication records supply the device ids, which are then filtered again by ACTIVE
        // status in the device collection.
        var devicesIds = deviceReplicationProxy
            .GetAllByUser(userId).Select(x => x.ID_Device.ToString()).ToList();

        // ToImmutableArray makes the query run once. Each load task starts here, next to the
        // device it fills, so the later await and the projection work on the same device objects.
        var devicesContext = MongoList(
            mongoFilter.And(
                mongoFilter.In(x => x.ID, devicesIds.Select(ObjectId.Parse)),
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())
            )).OrderBy(x => x.CreationTime).Select(
                x => new
                {
                    Device = x,
                    DeviceTask = x.LoadVehicleInfoAsync()
                }).ToImmutableArray();

        await Task.WhenAll(devicesContext.Select(x => x.DeviceTask));

        return devicesContext.Select(x => x.Device).Select(x => new DeviceApi
        {
            Id = x.ID_String,
            Brand = x.VehicleBrand,
            Color = x.Color,
            Model = x.GetModel(),
            Name = x.Name,
            SerialNumber = x.SerialNumber,
            Plate = Text.OnlyNumbersAnLetters(x.Plate.ToUpper()),
            Renavam = x.Renavam,
            Chassi = x.Chassi
        }).ToList();
    }

    public async Task<IEnumerable<DeviceAgroApi>> GetAllReplicatedListAsync(string userId)
    {
        var devicesIds = deviceReplicationProxy
            .GetAllByUser(userId).Select(x => x.ID_Device.ToString()).ToList();

        // Unlike GetAllReplicatedApiAsync, this sequence is not materialized. Both the await and
        // the projection below enumerate it.
        var devicesContext = MongoList(
            mongoFilter.And(
                mongoFilter.In(x => x.ID, devicesIds.Select(ObjectId.Parse)),
                mongoFilter.Eq(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt())
            )).OrderBy(x => x.CreationTime).Select(
                x => new
                {
                    Device = x,
                    DeviceTask = x.LoadVehicleInfoAsync()
                }
            );

        await Task.WhenAll(devicesContext.Select(x => x.DeviceTask));

        return devicesContext.Select(x => x.Device).Select(x =>
        {
            var vehicleInfo = x.VehicleInfo;
            
            return new DeviceAgroApi
            {
                Id = x.ID_String,
                Brand = x.VehicleBrand,
                Name = x.Name,
                Type = vehicleInfo.Type.GetGroup(),
                TypeName = vehicleInfo.Type.GetGroup().ToString(),
                SubType = vehicleInfo.Type.GetCategory(),
                SubTypeName = vehicleInfo.Type.GetBehavior().ToString(),
                Model = vehicleInfo.Model,
                Plate = Text.OnlyNumbersAnLetters(x.Plate.ToUpper()),
                IsWithAnActiveLicense = x.IsWithAnActiveLicense
            };
        });
    }
}
