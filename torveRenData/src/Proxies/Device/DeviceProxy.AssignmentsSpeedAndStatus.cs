/*
 * Partial DeviceProxy methods that change a few fields of device documents in MongoDB and then
 * refresh the device cache. Each method builds a filter on the device's parsed ObjectId and
 * combines Set or Unset operations, most of which also stamp LastUpdatedTime and the acting user.
 * The combined update runs through MongoUpdate, and then the device is read again with Get and
 * passed to DeviceCache.Update. The cache step always comes after the write, so the cache receives
 * the device as Get returns it after the change. ObjectId.Parse throws on an id string that is not
 * a valid ObjectId, and it does so before any write is sent.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy : Framework.Context.MongoBaseNew<Common.Domain.Device>, IDevice
    {
        public void RemoveSubUser(string deviceId, string userId)
        {
            // Reads the whole device first because this overload rewrites the entire SubUserdId
            // dictionary rather than unsetting a single key.
            var device = Get(deviceId);

            // A device stored without sub-users gets an empty dictionary here, so the lookup and
            // removal below never work on null.
            device.SubUserdId ??= new Dictionary<string, string>();

            // When userId is absent the dictionary stays unchanged, but the update below still
            // runs and moves LastUpdatedTime forward.
            if (device.SubUserdId.ContainsKey(userId))
            {
                device.SubUserdId.Remove(userId);
            }

            // Writes the edited dictionary back in one update together with the timestamp.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.SubUserdId, device.SubUserdId)
                )
            );

            // Task.Run(...).Wait() blocks the caller until the cache refresh finishes, and a
            // failure in the refresh surfaces here wrapped in an AggregateException.
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();

        }

        /// <summary>
        /// Bulk form of RemoveSubUser that never reads the devices before writing; the server
        /// removes the user's key from each matched document.
        /// </summary>
        public void RemoveSubUser(List<string> deviceIds, string userId)
        {
            // A null or empty list returns at once, so no write and no cache refresh happen.
            if (deviceIds == null || deviceIds.Count == 0)
            {
                return;
            }

            // Blank ids are dropped and duplicates collapsed before parsing; for example ["a1",
            // "a1", " "] becomes a single ObjectId, so each device is updated and refreshed once.
            var objectIds = deviceIds
                .Where(deviceId => !string.IsNullOrWhiteSpace(deviceId))
                .Distinct()
                .Select(ObjectId.Parse)
                .ToList();

            // If every id was blank, nothing is left to match, and the method returns without
            // contacting the database.
            if (objectIds.Count == 0)
            {
                return;
            }

            // The In filter matches all listed devices at once, and Unset on the dotted path
            // SubUserdId.{userId} deletes only that dictionary entry, leaving the other sub-users
            // in place.
            MongoUpdate(
                mongoFilter.In(x => x.ID, objectIds),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Unset($"SubUserdId.{userId}")
                )
            );

            // Cache refreshes run one after another inside a single background task, and the
            // caller waits for all of them.
            Task.Run(async () =>
            {
                foreach (var updatedDeviceId in objectIds.Select(id => id.ToString()))
                {
                    await DeviceCache.Update(Get(updatedDeviceId));
                }
            }).Wait();
        }

        /// <summary>
        /// Stores the parsed vendor id together with the acting user, so a vendorId that is not a
        /// valid ObjectId string fails before anything is written.
        /// </summary>
        public void AssignToVendor(string vendorId, string deviceId, string updateUserId, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.ID_Vendor, ObjectId.Parse(vendorId)),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Writes ObjectId.Empty into ID_Vendor instead of removing the field, so the field stays
        /// on the document.
        /// </summary>
        public void UnAssignVendor(string deviceId, string updateUserId, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.ID_Vendor, ObjectId.Empty),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Same pattern as AssignToVendor, applied to the installer reference.
        /// </summary>
        public void AssignToInstaller(string installerId, string deviceId, string updateUserId, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.ID_Installer, ObjectId.Parse(installerId)),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Same pattern as UnAssignVendor: ID_Installer is overwritten with ObjectId.Empty rather
        /// than unset.
        /// </summary>
        public void UnAssignInstaller(string deviceId, string updateUserId, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.ID_Installer, ObjectId.Empty),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// outputMaxSpeedDisable is nullable, and passing null stores null in the document rather
        /// than leaving the existing value alone.
        /// </summary>
        public void UpdateMaxSpeed(string deviceId, int value, bool? outputMaxSpeedDisable, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.MaxSpeed, value),
                    mongoUpdate.Set(x => x.OutputMaxSpeedDisable, outputMaxSpeedDisable),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Changes only the disable flag and leaves MaxSpeed as stored; unlike the overload above,
        /// it cannot write null.
        /// </summary>
        public void UpdateOutputMaxSpeedDisable(string deviceId, bool outputMaxSpeedDisable, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.OutputMaxSpeedDisable, outputMaxSpeedDisable),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// A null value is written as null, which clears any earlier tolerance.
        /// </summary>
        public void UpdateKmToleranceOutOfHours(string deviceId, double? value, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.KmToleranceOutOfHours, value),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Sets only MaxSpeedSpecial; the plain MaxSpeed and its tolerance are left untouched.
        /// </summary>
        public void UpdateMaxSpeedSpecial(string deviceId, int value, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.MaxSpeedSpecial, value),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Sets only the tolerance and leaves MaxSpeed as stored.
        /// </summary>
        public void UpdateMaxSpeedTolerance(string deviceId, int value, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.MaxSpeedTolerance, value),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Sets speed and tolerance in the same single-document update, so the two values are
        /// changed together.
        /// </summary>
        public void UpdateMaxSpeed(string deviceId, int value, int tolerance, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.MaxSpeed, value),
                    mongoUpdate.Set(x => x.MaxSpeedTolerance, tolerance),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Builds a fresh DeviceXirgo holding only firmware and script names, so the whole stored
        /// Xirgo subdocument is replaced and any other Xirgo fields take the new object's defaults.
        /// </summary>
        public void UpdateStatus(string deviceId, string iccid, string imsi, int hardwareType, string firmwareVersion, string script1Name, string script2Name,
            string script3Name, string vin, string updateUserID, string updateUserName)
        {
            DeviceXirgo xirgo = new()
            {
                FirmwareVersion = firmwareVersion,
                FirstScript = script1Name,
                SecondScript = script2Name,
                ThirdScript = script3Name
            };

            // hardwareType is stored in ID_Product and vin in Chassi, together with the SIM
            // identifiers and the user stamp.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.ICCID, iccid),
                    mongoUpdate.Set(x => x.IMSI, imsi),
                    mongoUpdate.Set(x => x.ID_Product, hardwareType),
                    mongoUpdate.Set(x => x.Chassi, vin),
                    mongoUpdate.Set(x => x.Xirgo, xirgo),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// This overload records no updating user; only the timestamp, status, manufacturer and
        /// product change.
        /// </summary>
        public void UpdateStatus(string deviceId, int status, int manufacturer, int productId)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.Status, status),
                    mongoUpdate.Set(x => x.Manufacturer, manufacturer),
                    mongoUpdate.Set(x => x.ID_Product, productId)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Replaces the whole Xirgo subdocument with the given object and sets neither
        /// LastUpdatedTime nor the updating user.
        /// </summary>
        public void UpdateXirgoInfo(string deviceId, DeviceXirgo deviceXirgo)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Xirgo, deviceXirgo)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Same as UpdateXirgoInfo for the Jimi subdocument: a full replacement with no timestamp
        /// or user stamp.
        /// </summary>
        public void UpdateJimiInfo(string deviceId, DeviceJimi deviceJimi)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Jimi, deviceJimi)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Unlike the Xirgo UpdateStatus, this sets only the nested Galileo.FirmwareVersion field,
        /// so the other Galileo values are kept.
        /// </summary>
        public void UpdateStatusGalileo(string deviceId, string iccid, string imsi, int hardwareType, string firmwareVersion, string script1Name, string script2Name,
            string script3Name, string vin)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTime.UtcNow),
                    mongoUpdate.Set(x => x.ICCID, iccid),
                    mongoUpdate.Set(x => x.IMSI, imsi),
                    mongoUpdate.Set(x => x.ID_Product, hardwareType),
                    mongoUpdate.Set(x => x.Chassi, vin),
                    mongoUpdate.Set(x => x.Galileo.FirmwareVersion, firmwareVersion)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Sets the nested Galileo.InDebugMode flag and the user stamp, but leaves LastUpdatedTime
        /// unchanged.
        /// </summary>
        public void UpdateGsDebugStatus(string deviceId, bool status, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Galileo.InDebugMode, status),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                )
            );

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }
    }
}
