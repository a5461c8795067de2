/*
 * Creates and updates device records (tracker devices, vehicles and machines) in MongoDB through
 * the MongoBaseNew base, then keeps DeviceCache in step with each write. Every method writes to
 * the database first. Single-device methods then read the record back with Get and push it to the
 * cache. Bulk methods that take a list of ids evict those cache entries instead. Cache calls run
 * inside Task.Run(...).Wait(), so each method returns only after the cache work has finished, and
 * a failure there surfaces as an AggregateException.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy : MongoBaseNew<Common.Domain.Device>, IDevice
    {
        /// <summary>
        /// Each DeviceProxy builds its own set of these related proxies when it is constructed.
        /// </summary>
        private readonly DeviceReplicationProxy deviceReplicationProxy = new DeviceReplicationProxy();
        private readonly DeviceGpsSingleProxy deviceGpsSingleProxy = new DeviceGpsSingleProxy();
        private readonly DeviceCommandProxy deviceCommandProxy = new DeviceCommandProxy();
        private readonly DriverProxy driverProxy = new DriverProxy();
        private readonly DeviceAlertProxy deviceAlertProxy = new DeviceAlertProxy();
        private readonly DeviceGroupProxy deviceGroupProxy = new DeviceGroupProxy();
        private readonly User.UserProxy userProxy = new User.UserProxy();

        public DeviceProxy() : base(true, false, true, true, false) { }

        /// <summary>
        /// Inserts a tracker device with blocker and buzzer commands disabled. Status defaults to
        /// DELETED when the caller gives none. companyId must be a valid ObjectId string, or
        /// ObjectId.Parse throws before anything is written. plate must not be null, because
        /// ToUpper is called on it. The telephone number goes through Text.OnlyNumbers before it is
        /// stored.
        /// </summary>
        public Common.Domain.Device Add(string companyId, EnumManufacturer manufacturer, int productId, string serialNumber, string telephoneNumber,
            string iccid, string provider, EnumDeviceStatus status = EnumDeviceStatus.DELETED, string plate = "", string cnpj = "", string name = "", string userId = "", List<DeviceDriver> drivers = null)
        {
            var device = new Common.Domain.Device
            {
                ShortId = 0,
                Manufacturer = manufacturer.ToInt(),
                ID_Product = productId,
                SerialNumber = serialNumber,
                TelephoneNumber = Common.Text.Text.OnlyNumbers(telephoneNumber),
                Name = name,
                Provider = provider,
                Status = status.ToInt(),
                BlockerCommandDisabled = true,
                BuzzerCommandDisabled = true,
                ICCID = iccid,
                Timestamp = DateTimeUtil.UtcNow.Ticks,
                Plate = Common.Text.Text.OnlyNumbersAnLetters(plate.ToUpper()),
                CCODocument = cnpj,
                CompanyId = ObjectId.Parse(companyId)
            };

            // Drivers is assigned only when a list is given, so a null argument leaves whatever
            // default the Device type sets.
            if (drivers != null)
            {
                device.Drivers = drivers;
            }

            // The owning user is optional. A non-empty userId must be valid ObjectId hex, or the
            // constructor throws.
            if (!string.IsNullOrEmpty(userId))
            {
                device.ID_User = new ObjectId(userId);
            }

            // The insert is expected to fill device.ID; the check below depends on that.
            base.MongoInsert(device);

            // The device goes into the cache only when the insert produced a non-empty ID.
            // Otherwise the unsaved object is still returned, with an empty ID.
            if (device.ID != ObjectId.Empty)
            {
                Task.Run(async () => { await DeviceCache.Input(device); }).Wait();
            }
            return device;
        }

        /// <summary>
        /// Creates a vehicle record that has no tracker yet. Status is NO_DEVICE, Manufacturer is
        /// NONE and SerialNumber comes from Generator.GetUniqueCode. userId and companyId must
        /// parse as ObjectIds. plate, renavam and chassi must be non-null because ToUpper is called
        /// on each. uf is stored exactly as passed, while Update upper-cases it.
        /// </summary>
        public Common.Domain.Device SaveNewVehicle(string companyId, string userId, string name, string color,
            int year, string plate, string renavam, string chassi,
            int fuelCapacity, EnumFuelType fuelType, string groupId, string branchId, List<string> attachments, int? weightMax,
            int? valueFuelPricePerLiter, int? valueMaintenanceCostPerKM, int? valueUnloadingCost,
            int? valueAnnualIPVACost, int? valueAnnualInsuranceCost, int? valueAnnualTrackingCost, string numberSensor = "", string uf = null)
        {
            // A null or empty groupId or branchId is stored as ObjectId.Empty, not left unset. For
            // example, groupId "" gives DeviceGroupId = ObjectId.Empty.
            var device = new Common.Domain.Device
            {
                ShortId = 0,
                ID_User = ObjectId.Parse(userId),
                Name = name,
                Plate = Common.Text.Text.OnlyNumbersAnLetters(plate.ToUpper()),
                Renavam = renavam.ToUpper(),
                Chassi = chassi.ToUpper(),
                Color = color,
                YearModel = year,
                Status = EnumDeviceStatus.NO_DEVICE.ToInt(),
                FuelCapacity = fuelCapacity,
                FuelType = fuelType.ToInt(),
                Manufacturer = EnumManufacturer.NONE.ToInt(),
                SerialNumber = Generator.GetUniqueCode(),
                BlockerCommandDisabled = true,
                BuzzerCommandDisabled = true,
                Timestamp = DateTimeUtil.UtcNow.Ticks,
                DeviceGroupId = !string.IsNullOrEmpty(groupId) ? ObjectId.Parse(groupId) : ObjectId.Empty,
                ID_Branch = !string.IsNullOrEmpty(branchId) ? ObjectId.Parse(branchId) : ObjectId.Empty,
                CompanyId = ObjectId.Parse(companyId),
                SerialNumberSensor = numberSensor,
                Attachments = attachments,
                UF = uf,
                WeightMax = weightMax,
                ValueFuelPricePerLiter = valueFuelPricePerLiter,
                ValueMaintenanceCostPerKM = valueMaintenanceCostPerKM,
                ValueUnloadingCost = valueUnloadingCost,
                ValueAnnualIPVACost = valueAnnualIPVACost,
                ValueAnnualInsuranceCost = valueAnnualInsuranceCost,
                ValueAnnualTrackingCost = valueAnnualTrackingCost
                
            };

            base.MongoInsert(device);

            // As in Add, caching is skipped when the insert left the ID empty.
            if (device.ID != ObjectId.Empty)
            {
                Task.Run(async () =>
                {
                    await DeviceCache.Input(device);
                }).Wait();
            }
            return device;
        }

        /// <summary>
        /// Registers a machine, using the raw plate as its serial number and product 0. An active
        /// machine starts ACTIVE, otherwise NO_DEVICE.
        /// </summary>
        public Common.Domain.Device SaveNewMachine(string companyId, string userId, string name, string plate, bool active = false)
        {
            var device = new Common.Domain.Device
            {
                ShortId = 0,
                ID_User = ObjectId.Parse(userId),
                Name = name,
                Plate = Text.OnlyNumbersAnLetters(plate.ToUpper()),
                Manufacturer = EnumManufacturer.NONE.ToInt(),
                ID_Product = 0,
                SerialNumber = plate,
                BlockerCommandDisabled = true,
                BuzzerCommandDisabled = true,
                Timestamp = DateTimeUtil.UtcNow.Ticks,
                CompanyId = ObjectId.Parse(companyId),
                Status = active ? EnumDeviceStatus.ACTIVE.ToInt() : EnumDeviceStatus.NO_DEVICE.ToInt()
            };

            // Plate is normalised, but SerialNumber keeps the plate exactly as typed. For example,
            // "abc-123" is passed upper-cased through OnlyNumbersAnLetters for Plate, while
            // SerialNumber stays "abc-123".
            base.MongoInsert(device);

            if (device.ID != ObjectId.Empty)
            {
                Task.Run(async () =>
                {
                    await DeviceCache.Input(device);
                }).Wait();
            }
            return device;
        }

        /// <summary>
        /// Overwrites the editable fields of one device in a single update. Any argument left null,
        /// such as riskManagement or uf, writes null into its field. The refreshed record goes to
        /// the cache, and every cached device group is then dropped.
        /// </summary>
        public Common.Domain.Device Update(string companyId, string deviceId, string vehicleInfoId, string internalName, string name, string color, int year,
            string description, string plate,
            string renavam, string chassi, EnumDeviceStatus status, int totalMaxSpeed, int fuelCapacity, EnumFuelType fuelType, double? implementLength, double? numberOfLines,
            double? numberOfSprayNozzles, double? implementCapacity, double? lineSpacing, int axis2EmptyWeight, int axis3EmptyWeight, double tankVolume,
            int flowmeterConvertion, string spraySectionsMode, string updateUserID, string updateUserName, bool onTest = false, bool readOnly = false, RiskManagementProgram riskManagement = null,
            string uf = null)
        {
            // The stored record is read first only so that MaxTimeWithoutSignal can be written
            // back unchanged when risk management is off.
            var device = Get(deviceId);

            // A null riskManagement makes this comparison false. For example, Enabled = true
            // forces MaxTimeWithoutSignal to 30, while Enabled = false or null keeps the stored
            // value.
            if(riskManagement?.Enabled == true)
            {
                device.MaxTimeWithoutSignal = 30;
            }

            // Plate here is stripped first and upper-cased afterwards, which is the reverse of the
            // order used on insert. An empty vehicleInfoId writes null. The integer axis weights
            // and the flowmeter value are cast to double? so they fit those fields' types.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.VehicleInfoId, string.IsNullOrEmpty(vehicleInfoId) ? null : (ObjectId?)ObjectId.Parse(vehicleInfoId)),
                mongoUpdate.Set(x => x.MaxTimeWithoutSignal, device.MaxTimeWithoutSignal),
                mongoUpdate.Set(x => x.Name, name),
                mongoUpdate.Set(x => x.InternalName, internalName),
                mongoUpdate.Set(x => x.Plate, Text.OnlyNumbersAnLetters(plate).ToUpper()),
                mongoUpdate.Set(x => x.Renavam, renavam.ToUpper()),
                mongoUpdate.Set(x => x.UF, uf?.ToUpper()),
                mongoUpdate.Set(x => x.Chassi, chassi.ToUpper()),
                mongoUpdate.Set(x => x.Color, color),
                mongoUpdate.Set(x => x.YearModel, year),
                mongoUpdate.Set(x => x.Description, description),
                mongoUpdate.Set(x => x.TotalMaxSpeed, totalMaxSpeed),
                mongoUpdate.Set(x => x.FuelCapacity, fuelCapacity),
                mongoUpdate.Set(x => x.FuelType, fuelType.ToInt()),
                mongoUpdate.Set(x => x.ImplementLength, implementLength),
                mongoUpdate.Set(x => x.NumberOfLines, numberOfLines),
                mongoUpdate.Set(x => x.NumberOfSprayNozzles, numberOfSprayNozzles),
                mongoUpdate.Set(x => x.ImplementCapacity, implementCapacity),
                mongoUpdate.Set(x => x.LineSpacing, lineSpacing),
                mongoUpdate.Set(x => x.Axis2EmptyWeight, (double?)axis2EmptyWeight),
                mongoUpdate.Set(x => x.Axis3EmptyWeight, (double?)axis3EmptyWeight),
                mongoUpdate.Set(x => x.TankVolume, tankVolume),
                mongoUpdate.Set(x => x.FlowmeterConversion, (double?)flowmeterConvertion),
                mongoUpdate.Set(x => x.OnTest, onTest),
                mongoUpdate.Set(x => x.ReadOnly, readOnly),
                mongoUpdate.Set(x => x.SpraySectionsMode, spraySectionsMode),
                mongoUpdate.Set(x => x.RiskManagementProgram, riskManagement),
                mongoUpdate.Set(x => x.CompanyId, ObjectId.Parse(companyId)),
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                ));

            // The record is read again so the cache receives the values as stored, including ones
            // computed above such as Plate.
            device = Get(deviceId);

            Task.Run(async () =>
                {
                    await DeviceCache.Update(device);
                })
                .Wait();

            // This clears all cached device groups, not only those linked to this device.
            Task.Run(async () =>
                {
                    await DeviceCache.RemoveAllDeviceGroups();
                })
                .Wait();
            return device;
        }

        /// <summary>
        /// A null vehicleInfoId writes null and so detaches the vehicle info. With updateCache
        /// false, both cache steps are skipped and the cached copy keeps its old VehicleInfoId.
        /// </summary>
        public Common.Domain.Device UpdateVehicleInfo(string deviceId, ObjectId? vehicleInfoId, bool updateCache = true)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Set(x => x.VehicleInfoId, vehicleInfoId)
            );

            var device = Get(deviceId);

            if (updateCache)
            {
                Task.Run(async () =>
                {
                    // The device entry is refreshed before the group cache is cleared; the awaits
                    // run one after the other.
                    await DeviceCache.Update(device);
                    await DeviceCache.RemoveAllDeviceGroups();
                })
                .Wait();
            }
            return device;
        }

        /// <summary>
        /// Replaces the whole custom-field dictionary and stamps the audit fields.
        /// </summary>
        public Common.Domain.Device UpdateCustomFieldValues(string deviceId, Dictionary<string, string> customFieldValues, string updateUserID, string updateUserName)
        {
            // NormalizeCustomFieldValues is defined in another part of this partial class, and its
            // result decides which update is built below.
            var normalizedValues = NormalizeCustomFieldValues(customFieldValues);

            // A null or empty result after normalising removes the CustomFieldValues field from
            // the document instead of storing an empty dictionary. LastUpdatedTime and the updater
            // fields are set in either case.
            var update = normalizedValues == null || normalizedValues.Count == 0
                ? mongoUpdate.Combine(
                    mongoUpdate.Unset(x => x.CustomFieldValues),
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName))
                : mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.CustomFieldValues, normalizedValues),
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName));

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                update
            );

            var device = Get(deviceId);

            Task.Run(async () =>
                {
                    await DeviceCache.Update(device);
                    await DeviceCache.RemoveAllDeviceGroups();
                })
                .Wait();

            return device;
        }

        /// <summary>
        /// Moves many devices into a group in one update. Every id must parse as an ObjectId. A
        /// null or empty deviceGroupId stores ObjectId.Empty, which detaches the devices.
        /// LastUpdatedTime is not touched here.
        /// </summary>
        public void UpdateGroup(List<string> devicesId, string deviceGroupId, string deviceGroupName, string updateUserID, string updateUserName)
        {
            MongoUpdate(mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)),
                        mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.DeviceGroupId, !string.IsNullOrEmpty(deviceGroupId) ? ObjectId.Parse(deviceGroupId) : ObjectId.Empty),
                        mongoUpdate.Set(x => x.DeviceGroupName, deviceGroupName),
                        mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                        mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));

            // The affected entries are evicted from the cache rather than refreshed, so no reload
            // from the database happens in this method.
            Task.Run(async () =>
                {
                    await DeviceCache.RemoveMultipleDevices(devicesId);
                })
                .Wait();
        }

        /// <summary>
        /// Same pattern as UpdateGroup for management. An empty managementId stores ObjectId.Empty
        /// and keeps the fields present. Removing the fields instead needs UnsetManagement.
        /// </summary>
        public void UpdateManagement(List<string> devicesId, string managementId, string managementName)
        {
            MongoUpdate(mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)),
                        mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.ManagementId, !string.IsNullOrEmpty(managementId) ? ObjectId.Parse(managementId) : ObjectId.Empty),
                        mongoUpdate.Set(x => x.ManagementName, managementName)));

            Task.Run(async () =>
            {
                await DeviceCache.RemoveMultipleDevices(devicesId);
            })
               .Wait();
        }

        /// <summary>
        /// Removes both management fields from the listed devices, then evicts those devices from
        /// the cache.
        /// </summary>
        public void UnsetManagement(List<string> devicesId)
        {
            MongoUpdate(mongoFilter.In(x => x.ID, devicesId.Select(ObjectId.Parse)),
                mongoUpdate.Combine(
                    mongoUpdate.Unset(x => x.ManagementId),
                    mongoUpdate.Unset(x => x.ManagementName)));

            Task.Run(async () =>
            {
                await DeviceCache.RemoveMultipleDevices(devicesId);
            })
               .Wait();
        }

        /// <summary>
        /// Sets the CCO document and plate. SerialNumber is rebuilt by GetCCOSerialNumber from the
        /// cnpj and the plate as passed, not the normalised one. Unlike Update, this leaves the
        /// device-group cache alone.
        /// </summary>
        public Common.Domain.Device UpdateCCO(string deviceId, EnumManufacturer manufacturer, string cnpj, string plate, string updateUserID, string updateUserName)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)), mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Manufacturer, manufacturer.ToInt()),
                mongoUpdate.Set(x => x.CCODocument, cnpj),
                mongoUpdate.Set(x => x.Plate, Text.OnlyNumbersAnLetters(plate.ToUpper())),
                mongoUpdate.Set(x => x.SerialNumber, GetCCOSerialNumber(cnpj, plate)),
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                ));

            var device = Get(deviceId);
            Task.Run(async () =>
            {
                await DeviceCache.Update(device);
            })
            .Wait();

           return device;
        }

        /// <summary>
        /// Flips only the OnTest flag, without touching the audit fields. The device is re-read
        /// inside the cache task, so the cache gets the value that was just stored.
        /// </summary>
        public void SetAsInTest(string deviceId, bool testing)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)), mongoUpdate.Set(x => x.OnTest, testing));

            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            })
           .Wait();
        }
    }
}
