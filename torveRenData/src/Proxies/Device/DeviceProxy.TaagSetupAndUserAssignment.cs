/*
 * Writes changes to device documents in MongoDB and then refreshes the device cache from the
 * stored result. Most methods match one device by its id (ObjectId.Parse throws on a malformed
 * string) and apply a single combined update that stamps LastUpdatedTime with the changed fields.
 * Each then re-reads the device with Get and blocks until DeviceCache.Update finishes, so the
 * refresh must come after the write. Assigning or unassigning a user first calls CleanUpDevices.
 * AssignToUser also refreshes the user cache, clears cached device groups, adds replication
 * entries and removes the device from its group.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Proxies.User;
using _torveRen.Data.Services;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy : MongoBaseNew<_torveRen.Common.Domain.Device>, IDevice
    {
        #region TAAG DEVICE

        /// <summary>
        /// Builds a complete DeviceGs601 from the five flags. Any other member of that type keeps
        /// its default.
        /// </summary>
        public void UpdateGs601(string deviceId, bool isOutputoff, bool isAutomaticFinalization, bool isPressedButtonWithoutAuhentication, bool isAntiTheftOff, bool isNoAuthenticationForEndOfJournuey)
        {
            DeviceGs601 gs601 = new DeviceGs601
            {
                IsOutputOff = isOutputoff,
                IsAntiTheftOff = isAntiTheftOff,
                IsAutomaticFinalization = isAutomaticFinalization,
                IsNoAuthenticationForEndOfJournuey = isNoAuthenticationForEndOfJournuey,
                IsPressedButtonWithoutAuhentication = isPressedButtonWithoutAuhentication
            };

            // Sets the whole Gs601 subdocument, so earlier values are replaced, not merged.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                        mongoUpdate.Combine(
                            mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                            mongoUpdate.Set(x => x.Gs601, gs601)
                    ));

            // Runs the async cache refresh on the thread pool and waits for it. The method returns
            // only after the cache holds the document read back by Get, and a failure surfaces as
            // an AggregateException.
            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        public void RemoveGs601(string deviceId)
        {
            // Setting Gs601 to null removes the subdocument's values entirely.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                        mongoUpdate.Combine(
                            mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                            mongoUpdate.Set(x => x.Gs601, null)
                    ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        public void DisconnectLogApp(string deviceId)
        {
            // Clears only ConnectedSerialNumber inside LogApp. The other LogApp fields are left as
            // stored.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.LogApp.ConnectedSerialNumber, null)
                    ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        public void UpdateTablet(string deviceId, bool activate)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.TabletEnabled, activate)
                    ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        public void UpdateBlocker(string deviceId, bool activate, string updateUserID, string updateUserName)
        {
            // Stamps LastUpdatedTimeBlocker instead of LastUpdatedTime, so the general update time
            // stays unchanged. Also records the acting user's id and name.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTimeBlocker, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.IsBlockerActive, activate),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                    ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        public void UpdateMaxio(string deviceId, bool hasMaxio)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.HasMaxio, hasMaxio)
            ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        #endregion

        #region Online setup

        /// <summary>
        /// Storing a new start time resets both AppUpdateProgress and ModemUpdateProgress to 0. A
        /// null dateTime is written as null.
        /// </summary>
        public void UpdateStartTimeFirmwareUpload(string deviceId, DateTime? dateTime, string updateUserID, string updateUserName)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.StartTimeFirmwareUpload, dateTime),
                    mongoUpdate.Set(x => x.AppUpdateProgress, 0),
                    mongoUpdate.Set(x => x.ModemUpdateProgress, 0),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                    ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        public void UpdateSetup(string deviceId, double appVersion, DateTime appDate, double modemVersion, DateTime modemDate, DateTime requestDate, string imei, string imsi)
        {
            // Records firmware versions and dates from a setup request together with the request
            // time.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.AppVersion, appVersion),
                    mongoUpdate.Set(x => x.ModemVersion, modemVersion),
                    mongoUpdate.Set(x => x.AppDate, appDate),
                    mongoUpdate.Set(x => x.ModemDate, modemDate),
                    mongoUpdate.Set(x => x.LastSetupRequest, requestDate),
                    mongoUpdate.Set(x => x.IMEI, imei.Replace(" ", string.Empty).Trim()),
                    mongoUpdate.Set(x => x.IMSI, imsi.Replace(" ", string.Empty).Trim())
                    ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        /// <summary>
        /// Updates only the app version and date. Modem fields, IMEI and IMSI are left as stored.
        /// </summary>
        public void UpdateSetup(string deviceId, double appVersion, DateTime appDate)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.AppVersion, appVersion),
                    mongoUpdate.Set(x => x.AppDate, appDate),
                    mongoUpdate.Set(x => x.AppDate, appDate)
                    ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        public void UpdateConfig(string deviceId, double appVersion, DateTime appDate, double modemVersion, DateTime modemDate, double maxIoVersion, DateTime maxIoDate,
                UInt64 actionFile, UInt64 canFile, UInt64 profileFile, UInt64 maxioProfile, UInt64 maxIoSerial, DateTime requestDate, DateTime canDate)
        {
            // Builds a fresh MaxIo from the serial, date, profile and version. The update below
            // replaces any stored MaxIo rather than merging into it.
            DeviceMaxIo maxio = new DeviceMaxIo
            {
                DeviceId = maxIoSerial,
                MaxIoDate = maxIoDate,
                MaxIoProfile = maxioProfile,
                MaxIoVersion = maxIoVersion
            };

            // Writes versions, dates, file identifiers and the setup request time in one update.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.AppVersion, appVersion),
                    mongoUpdate.Set(x => x.ModemVersion, modemVersion),
                    mongoUpdate.Set(x => x.MaxIo, maxio),
                    mongoUpdate.Set(x => x.AppDate, appDate),
                    mongoUpdate.Set(x => x.ModemDate, modemDate),
                    mongoUpdate.Set(x => x.ActionFile, actionFile),
                    mongoUpdate.Set(x => x.CanFile, canFile),
                    mongoUpdate.Set(x => x.ProfileFile, profileFile),
                    mongoUpdate.Set(x => x.LastSetupRequest, requestDate),
                    mongoUpdate.Set(x => x.CanDate, canDate)
                    ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        #endregion

        #region AssignUserTODevice
        public void AssignToUser(string userId, string deviceId, string updateUserId, string updateUserName)
        {
            // CleanUpDevices runs before the ownership change, with the same acting user.
            CleanUpDevices(deviceId, updateUserId, updateUserName);
            // Moves the device to the new owner and resets the rest of its assignment. Sub-users
            // become an empty dictionary, branch and management ids become ObjectId.Empty, and
            // drivers, management name, cost center and implements become null.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.ID_User, ObjectId.Parse(userId)),
                    mongoUpdate.Set(x => x.SubUserdId, new Dictionary<string, string>()),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
                    mongoUpdate.Set(x => x.ID_Branch, ObjectId.Empty),
                    mongoUpdate.Set(x => x.Drivers, null),
                    mongoUpdate.Set(x => x.ManagementId, ObjectId.Empty),
                    mongoUpdate.Set(x => x.ManagementName, null),
                    mongoUpdate.Set(x => x.CostCenter, null),
                    mongoUpdate.Set(x => x.ImplementsId, null)
                    ));

            // Read once after the write and reused below for the cache, CompanyId and
            // DeviceGroupId.
            var dev = Get(deviceId);
            // Refreshes the cache entry for the acting user (updateUserId), not for userId.
            Task.Run(async () => { await UserCache.Update(userProxy.Get(updateUserId)); }).Wait();
            Task.Run(async () => { await DeviceCache.Update(dev); }).Wait();
            // Drops all cached device groups rather than only the one affected.
            Task.Run(async () => { await DeviceCache.RemoveAllDeviceGroups(); }).Wait();

            // Each manufacturer user of the device's company gets a replication entry linking this
            // device, the new owner and that user. With no such users, nothing is added.
            List<_torveRen.Common.Domain.User> lst = userProxy.GetManufacturerUsers(dev.CompanyId.ToString());
            if (lst.Count > 0)
                lst.ForEach(user => deviceReplicationProxy.Add(dev.ID_String, userId, user.ID_String, false));

            // DeviceGroupId was not touched by the update, so this removes the device from the
            // group it had before the assignment.
            deviceGroupProxy.DeleteDevice(dev.DeviceGroupId.ToString(), deviceId, updateUserId, updateUserName);

        }

        public void UnAssignUser(string deviceId, string updateUserId, string updateUserName)
        {
            CleanUpDevices(deviceId, updateUserId, updateUserName);
            // Clears the owner and sub-users only. Unlike AssignToUser, branch, drivers,
            // management, cost center and implements keep their stored values.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.ID_User, ObjectId.Empty),
                    mongoUpdate.Set(x => x.SubUserdId, new Dictionary<string, string>()),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserId),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                    ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }
        #endregion

        public void AddSubUser(string deviceId, string userId)
        {
            // Read-modify-write: the current dictionary is fetched, changed in memory and written
            // back whole.
            _torveRen.Common.Domain.Device dev = Get(deviceId);
            if (dev.SubUserdId == null)
                dev.SubUserdId = new Dictionary<string, string>();

            // Adds the user as a key with a null value. A user already present leaves the
            // dictionary unchanged, but LastUpdatedTime is still stamped.
            if (!dev.SubUserdId.ContainsKey(userId))
                dev.SubUserdId.Add(userId, null);

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.SubUserdId, dev.SubUserdId)
                   ));

            Task.Run(async () => { await DeviceCache.Update(Get(deviceId)); }).Wait();
        }

        public void AddSubUser(List<string> deviceIds, string userId)
        {
            // Null or empty input returns without touching the store or the cache.
            if (deviceIds == null || deviceIds.Count == 0)
                return;

            // Blank ids are dropped and duplicates removed before parsing. For example, two equal
            // ids plus one blank give a one-element list. A malformed id throws FormatException
            // before any write.
            var objectIds = deviceIds.Where(deviceId => !string.IsNullOrWhiteSpace(deviceId))
                                     .Distinct()
                                     .Select(ObjectId.Parse)
                                     .ToList();

            // All ids were blank, so there is nothing to update.
            if (objectIds.Count == 0)
                return;

            // Gives devices whose SubUserdId is null an empty dictionary first. MongoDB cannot set
            // a field inside a null value, so the dotted-path update below would fail on those
            // documents.
            MongoUpdate(mongoFilter.And(mongoFilter.In(x => x.ID, objectIds), mongoFilter.Eq(x => x.SubUserdId, null)),
                mongoUpdate.Set(x => x.SubUserdId, new Dictionary<string, string>()));

            // The dotted path sets only this user's key to null and leaves the other sub-users in
            // place. It also stamps LastUpdatedTime on every matched device.
            MongoUpdate(mongoFilter.In(x => x.ID, objectIds),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set<string>("SubUserdId." + userId, null)
                ));

            // Refreshes the cache one device at a time, re-reading each with Get after both writes
            // have completed.
            Task.Run(async () =>
            {
                foreach (string id in objectIds.Select(id => id.ToString()))
                    await DeviceCache.Update(Get(id));
            }).Wait();
        }
    }
}
