/*
 * Implements IDeviceTemp over a MongoDB collection through MongoBaseNew, whose mongoFilter and
 * mongoUpdate builders and Mongo* helpers every method uses. Caller string ids become ObjectId
 * values before each query, and status enums are stored as ints through ToInt. Sub-user membership
 * lives as keys of the SubUserdId dictionary. Single-device sub-user changes read the document
 * through Get and write the whole dictionary back, while the list forms change one dictionary key
 * per document with a field-path update.
 */
using _torveRen.Data.Interfaces.Device;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Common.Domain;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceTempProxy : MongoBaseNew<DeviceTemp>, IDeviceTemp
    {
        public DeviceTempProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Adds the sub-user key with a null value and keeps any value already stored under that
        /// key. Nothing is written when Get finds no device, which includes an empty id.
        /// </summary>
        public void AddSubUser(string deviceId, string subUserId)
        {
            var device = Get(deviceId);

            if (device != null)
            {
                device.SubUserdId ??= [];

                if (!device.SubUserdId.ContainsKey(subUserId))
                    device.SubUserdId.Add(subUserId, null);

                // The whole dictionary replaces the stored one, so the write carries every key
                // read by Get plus the new one.
                MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Combine([
                        mongoUpdate.Set(x => x.SubUserdId, device.SubUserdId),
                ]));
            }
        }
        /// <summary>
        /// Skips null, blank and repeated ids, then sets SubUserdId.&lt;subUserId&gt; to null on
        /// the matching devices without reading them first. Unlike the single-device form, an
        /// existing value under that key is overwritten with null.
        /// </summary>
        public void AddSubUser(List<string> deviceIds, string subUserId)
        {
            if (deviceIds == null || deviceIds.Count == 0)
                return;

            // For example, ["a", "", "a"], with "a" a valid id, yields one ObjectId. A non-blank
            // string that is not a valid ObjectId makes Parse throw before any update.
            var deviceObjectIds = deviceIds
                .Where(deviceId => !string.IsNullOrWhiteSpace(deviceId))
                .Distinct()
                .Select(ObjectId.Parse)
                .ToList();

            if (deviceObjectIds.Count == 0)
                return;

            MongoUpdate(
                mongoFilter.In(x => x.DeviceId, deviceObjectIds),
                mongoUpdate.Set<string>($"SubUserdId.{subUserId}", null));
        }
        public void Delete(string deviceId)
        {
            // The ObjectId string constructor is used here, so the id must be a valid ObjectId hex
            // string.
            MongoDelete(mongoFilter.Eq(x => x.DeviceId, new ObjectId(deviceId)));
        }
        public DeviceTemp Get(string deviceId)
        {
            // Null, empty and the empty ObjectId's string form return null, so AddSubUser and
            // RemoveSubUser treat them as a missing device. Any other invalid string makes Parse
            // throw.
            if (string.IsNullOrEmpty(deviceId) || deviceId == ObjectId.Empty.ToString())
                return null;

            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
        }
        public List<DeviceTemp> GetAllByCompany(string companyId)
        {
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId))
            ));
        }
        public List<DeviceTemp> GetAllByStatus(EnumDeviceStatus status)
        {
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.Status, status.ToInt())
            ));
        }
        public List<DeviceTemp> GetAllFromGalileoSky(EnumDeviceStatus status)
        {
            // Both conditions must hold: the given status and the GALILEO manufacturer value
            // stored as an int.
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.Status, status.ToInt()),
                mongoFilter.Eq(x => x.Manufacturer, (int)EnumManufacturer.GALILEO)
            ));
        }
        public List<DeviceTemp> GetAllByUser(string userId, EnumDeviceStatus status = EnumDeviceStatus.None)
        {
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.Status, status.ToInt())
            ));
        }
        public void RemoveSubUser(string deviceId, string subUserId)
        {
            // Follows the same read-modify-write path as the single AddSubUser; when the key is
            // absent, the unchanged dictionary is still written back.
            var device = Get(deviceId);

            if (device != null)
            {
                device.SubUserdId ??= [];

                if (device.SubUserdId.ContainsKey(subUserId))
                    device.SubUserdId.Remove(subUserId);

                MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Combine([
                        mongoUpdate.Set(x => x.SubUserdId, device.SubUserdId),
                ]));
            }
        }
        /// <summary>
        /// Filters ids the same way as the list AddSubUser, then unsets
        /// SubUserdId.&lt;subUserId&gt; on the matching devices. Devices without that key stay
        /// unchanged.
        /// </summary>
        public void RemoveSubUser(List<string> deviceIds, string subUserId)
        {
            if (deviceIds == null || deviceIds.Count == 0)
                return;

            var deviceObjectIds = deviceIds
                .Where(deviceId => !string.IsNullOrWhiteSpace(deviceId))
                .Distinct()
                .Select(ObjectId.Parse)
                .ToList();

            if (deviceObjectIds.Count == 0)
                return;

            MongoUpdate(
                mongoFilter.In(x => x.DeviceId, deviceObjectIds),
                mongoUpdate.Unset($"SubUserdId.{subUserId}")
            );
        }
        /// <summary>
        /// Builds the document from the arguments, inserts it and returns that same instance.
        /// subUserIds is stored as given, and status goes in as its int value.
        /// </summary>
        public DeviceTemp Save(string deviceId, int manufacturer, int idProduct, 
            string name, EnumDeviceStatus status, string serialNumber,
            ObjectId? vehicleInfoId, int yearModel, string userId, 
            Dictionary<string, string> subUserIds, string companyId, uint shortId,
            List<DeviceDriver> drivers)
        {
            var obj = new DeviceTemp()
            {
                DeviceId = new ObjectId(deviceId),
                VehicleInfoId = vehicleInfoId,
                Manufacturer = manufacturer,
                ID_Product = idProduct,
                Name = name,
                SerialNumber = serialNumber,
                YearModel = yearModel,
                SubUserdId = subUserIds,
                CompanyId = ObjectId.Parse(companyId),
                ShortId = shortId,
                Status = status.ToInt()
            };

            // Drivers and ID_User are set only when a value is supplied, so a null driver list or
            // an empty user id leaves those properties at their DeviceTemp defaults.
            if (drivers != null)
                obj.Drivers = drivers;

            if (!string.IsNullOrEmpty(userId))
                obj.ID_User = new ObjectId(userId);

            MongoInsert(obj);

            return obj;
        }
        public void UnAssignUser(string deviceId)
        {
            // Clears ownership in one update: ID_User becomes ObjectId.Empty and the sub-user
            // dictionary becomes empty.
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Combine([
                mongoUpdate.Set(x => x.ID_User, ObjectId.Empty),
                mongoUpdate.Set(x => x.SubUserdId, []),
            ]));
        }
        public void Update(string deviceId, int manufacturer, int idProduct, string Name, 
            EnumDeviceStatus status, string serialNumber, ObjectId? vehicleInfoId, int yearModel, 
            string userId, Dictionary<string, string> subUserIds, string companyId, uint shortId,
            List<DeviceDriver> drivers)
        {
            // Overwrites every listed field, so a null drivers or subUserIds argument clears that
            // field, and Brand is not touched. Unlike Save, userId always goes through the
            // ObjectId constructor and must be a valid id.
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Combine([
                mongoUpdate.Set(x => x.VehicleInfoId, vehicleInfoId),
                mongoUpdate.Set(x => x.Manufacturer, manufacturer),
                mongoUpdate.Set(x => x.ID_Product, idProduct),
                mongoUpdate.Set(x => x.Name, Name),
                mongoUpdate.Set(x => x.Status, status.ToInt()),
                mongoUpdate.Set(x => x.SerialNumber, serialNumber),
                mongoUpdate.Set(x => x.YearModel, yearModel),
                mongoUpdate.Set(x => x.ID_User, new ObjectId(userId)),
                mongoUpdate.Set(x => x.SubUserdId, subUserIds),
                mongoUpdate.Set(x => x.CompanyId, new ObjectId(companyId)),
                mongoUpdate.Set(x => x.ShortId, shortId),
                mongoUpdate.Set(x => x.Drivers, drivers)
            ]));
        }
        public void UpdateBrand(string deviceId, string brand)
        {
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Set(x => x.Brand, brand));
        }
        public void UpdateBulkStatus(List<string> devicesId, EnumDeviceStatus deviceStatus)
        {
            // devicesId must be non-null and each entry a valid ObjectId string, because it is
            // mapped without the filtering the sub-user list methods apply.
            MongoUpdate(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse)),
                mongoUpdate.Set(x => x.Status, deviceStatus.ToInt()));
        }
        public void UpdateDrivers(string deviceId, List<DeviceDriver> drivers)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                mongoUpdate.Set(x => x.Drivers, drivers));
        }
        public void UpdateName(string deviceId, string name)
        {
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Set(x => x.Name, name));
        }
        public void UpdateSerialNumer(string deviceId, EnumManufacturer manufacturer, string serialNumber)
        {
            // Writes the manufacturer, as its int value, together with the serial number in one
            // update.
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Combine([
                mongoUpdate.Set(x => x.Manufacturer, manufacturer.ToInt()),
                mongoUpdate.Set(x => x.SerialNumber, serialNumber)
            ]));
        }
        public void UpdateUser(string deviceId, string userId)
        {
            // Changes only ID_User, and the SubUserdId dictionary is kept, unlike in UnAssignUser.
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Set(x => x.ID_User, new ObjectId(userId)));
        }
        public void UpdateManufacturer(string deviceId, int manufacturer)
        {
            // The int is stored as given, with no check against EnumManufacturer.
            MongoUpdate(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoUpdate.Set(x => x.Manufacturer, manufacturer));
        }
    }
}
