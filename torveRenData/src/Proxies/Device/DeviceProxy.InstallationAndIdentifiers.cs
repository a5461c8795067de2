/*
 * Writes changes to single device documents in MongoDB, with one method per group of fields, and
 * then brings cached copies in line. Each method turns the device ID string into an ObjectId
 * filter, builds Set or Unset definitions (usually stamping LastUpdatedTime as well) and hands
 * both to MongoUpdate. Most methods then pass the result of Get(deviceId) to DeviceCache.Update
 * and block until it finishes. Because that call runs after the write, the cache receives the
 * stored state. UpdateUser also refreshes the new owner's cache entry and drops all cached device
 * groups, while the two LastMessageToProcess setters touch neither the cache nor LastUpdatedTime.
 */
using _torveRen.Common;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Proxies.User;
using MongoDB.Driver;
using System.Transactions;
using _torveRen.Common.Text;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy : MongoBaseNew<_torveRen.Common.Domain.Device>, IDevice
    {
        #region [ Update ]

        /// <summary>
        /// Moves a device to another user and clears per-owner settings in the same write: the map
        /// colour config is unset and the sub-user map is replaced by an empty dictionary, so
        /// nothing configured under the previous owner carries over.
        /// </summary>
        public void UpdateUser(string deviceId, string newUserId)
        {
            // ObjectId.Parse throws on a string that is not a valid ObjectId, so a bad deviceId
            // fails here before any write happens.
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.ID_User, MongoDB.Bson.ObjectId.Parse(newUserId)),
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Unset(x => x.DeviceMapColorsConfig),
                    mongoUpdate.Set(x => x.SubUserdId, new Dictionary<string, string>())
                );

            MongoUpdate(filter, update);

            // The three cache steps run in order after the database write; each
            // Task.Run(...).Wait() blocks the caller on a thread-pool task, and a failure surfaces
            // as an AggregateException after the database has already changed.
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
            // Reloads the new owner through userProxy so the user cache reflects the reassignment;
            // the previous owner's cache entry is not touched here.
            Task.Run(async () => await UserCache.Update(userProxy.Get(newUserId))).Wait();
            // Group membership may depend on device ownership, so every cached device group is
            // discarded rather than patched.
            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
        }

        /// <summary>
        /// A null dateTime is written as null, clearing LastMetricTime, while LastUpdatedTime is
        /// always stamped.
        /// </summary>
        public void UpdateMetricTime(string deviceId, DateTime? dateTime)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate
                       .Combine(mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                                mongoUpdate.Set(x => x.LastMetricTime, dateTime));

            MongoUpdate(filter, update);
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Replaces the whole Trip subdocument with the given object; no LastUpdatedTime stamp is
        /// written.
        /// </summary>
        public void UpdateTrip(string deviceId, Trip trip)
        {
            var filter = mongoFilter
                         .Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate
                         .Set(x => x.Trip, trip);

            MongoUpdate(filter, update);
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Replaces the whole Alert subdocument in the same way as UpdateTrip, also without
        /// stamping LastUpdatedTime.
        /// </summary>
        public void UpdateAlert(string deviceId, Alert alert)
        {
            var filter = mongoFilter
                         .Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate
                         .Set(x => x.Alert, alert);

            MongoUpdate(filter, update);
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        public void UpdateTripLastMessageToProcess(string deviceId, DateTime when)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            // A dotted string path sets only the nested field and leaves the rest of Trip intact;
            // unlike UpdateTrip, no cache refresh or LastUpdatedTime stamp follows.
            var update = mongoUpdate.Set("Trip.LastMessageToProcess", when);
            MongoUpdate(filter, update);
        }

        public void UpdateAlertLastMessageToProcess(string deviceId, DateTime when)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            // Same nested-path write as the trip variant, applied to Alert.LastMessageToProcess,
            // again with no cache refresh.
            var update = mongoUpdate.Set("Alert.LastMessageToProcess", when);
            MongoUpdate(filter, update);
        }

        public void UpdateGenericTime(string deviceId, DateTime? dateTime)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            // The value is cut to its calendar date before ToUtc, so an input at 15:40 becomes
            // midnight of the same day first; a null dateTime propagates through ?. and clears the
            // field.
            var update = mongoUpdate
                        .Combine(mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                                mongoUpdate.Set(x => x.LastAlterGenericTableTime, dateTime?.Date.ToUtc()));

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// The phone number passes through Text.OnlyNumbers before storage and a null usage is
        /// stored as an empty string; iccid and imsi are stored exactly as given, including null.
        /// </summary>
        public void UpdateProvider(string deviceId, string iccid, string imsi, string telephone, string usage)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                     mongoUpdate.Set(x => x.TelephoneNumber, Text.OnlyNumbers(telephone, "")),
                     mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                     mongoUpdate.Set(x => x.ICCID, iccid),
                     mongoUpdate.Set(x => x.SimcardUsage, usage ?? ""),
                     mongoUpdate.Set(x => x.IMSI, imsi)
                   );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Optional arguments left null are not added to the update, so their stored values stay as
        /// they are; installationTime is always written, and a null value clears it.
        /// </summary>
        public void UpdateInstallationTime(string deviceId, string telephoneNumber, DateTime? installationTime, string updateUserID, string updateUserName, string installationSpot = null, bool? internacional = null)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));

            // A UTC-kind value is stored unchanged, any other kind goes through ToUtc, and no
            // value at all becomes null.
            var updateList = new List<UpdateDefinition<_torveRen.Common.Domain.Device>>
            {
                mongoUpdate.Set(x => x.InstallationTime, 
                installationTime.HasValue ? 
                installationTime.Value.Kind == DateTimeKind.Utc ? installationTime : installationTime.Value.ToUtc() : null)
            };

            if (installationSpot != null)
                updateList.Add(mongoUpdate.Set(x => x.InstallationSpot, installationSpot));

            if (telephoneNumber != null)
                updateList.Add(mongoUpdate.Set(x => x.TelephoneNumber, Text.OnlyNumbers(telephoneNumber, "")));

            if (internacional != null)
                updateList.Add(mongoUpdate.Set(x => x.Internacional, internacional));

            // The audit fields LastUpdatedTime, UpdateUserID and UpdateUserName are appended on
            // every call, whichever optional fields were included.
            updateList.Add(mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow));
            updateList.Add(mongoUpdate.Set(x => x.UpdateUserID, updateUserID));
            updateList.Add(mongoUpdate.Set(x => x.UpdateUserName, updateUserName));

            MongoUpdate(filter, mongoUpdate.Combine(updateList));

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Overwrites InstallationSpot even with null, unlike UpdateInstallationTime, which skips a
        /// null spot.
        /// </summary>
        public void UpdateSpot(string deviceId, string installationSpot, string updateUserID, string updateUserName)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.InstallationSpot, installationSpot),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Besides the general LastUpdatedTime, UpdateTimeIccid records when the ICCID itself last
        /// changed.
        /// </summary>
        public void UpdateIccid(string deviceId, string iccid, string updateUserID, string updateUserName)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.ICCID, iccid),
                mongoUpdate.Set(x => x.UpdateTimeIccid, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        public void UpdateRoadSpeedSetting(string deviceId, DeviceRoadSpeedSetting roadSpeedSetting)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.RoadSpeedSetting, roadSpeedSetting)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Writes the symptoms, spot and updating user but does not stamp LastUpdatedTime; null
        /// arguments are stored as null.
        /// </summary>
        public void UpdateOsDeviceObservation(string deviceId, string blockageSymptoms, string installationSpot, string updateUserID, string updateUserName)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.BlockageSymptoms, blockageSymptoms),
                mongoUpdate.Set(x => x.InstallationSpot, installationSpot),
                mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Both serial numbers are always written, so passing null for one clears it;
        /// LastUpdatedTime is not stamped.
        /// </summary>
        public void UpdateSerialNumberSensor(string deviceId, string serialOne, string serialTwo)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.SerialNumberSensor, serialOne),
                mongoUpdate.Set(x => x.SerialNumberSensorTwo, serialTwo)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Stores the IMEI as given, with no format check, and stamps LastUpdatedTime.
        /// </summary>
        public void UpdateImei(string deviceId, string imei)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.IMEI, imei)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        public void UpdateLoraId(string deviceId, string loraId)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.LoraId, loraId)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        public void UpdateFirmwareVersion(string deviceId, string firmwareVersion)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.FirmwareVersion, firmwareVersion)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        public void UpdateLoraWanEui(string deviceId, string loraWanEui)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.LoraWanEui, loraWanEui)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Replaces the whole Tracer subdocument with a new object holding only these three values,
        /// so fields set earlier on Tracer are lost; CanEnabled is always forced to true.
        /// </summary>
        public void UpdateTracer(string deviceId, string firmwareVersion, string gsmVersion, DateTime dateTime, List<DeviceLicense> licenses)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            var updateList = new List<UpdateDefinition<_torveRen.Common.Domain.Device>>
            {
                mongoUpdate.Set(x => x.CanEnabled, true),
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.Tracer, new DeviceTracer { FirmwareVersion = firmwareVersion, GsmVersion = gsmVersion, DateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) })
            };
            // A null list leaves the stored LicenseHistory unchanged, while an empty list replaces
            // it with an empty one.
            if (licenses != null)
                updateList.Add(mongoUpdate.Set(x => x.LicenseHistory, licenses));
            var update = mongoUpdate.Combine(updateList);

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Sets only Tracer.SeedFreqFactor and keeps the other Tracer fields; a null factor is
        /// stored as null.
        /// </summary>
        public void UpdateTracer(string deviceId, double? seedFreqFactor)
        {
            var filter = mongoFilter.Eq(x => x.ID, MongoDB.Bson.ObjectId.Parse(deviceId));
            // A Tracer left null by RemoveTracerValue cannot take a nested field, so it gets an
            // empty one first.
            MongoUpdate(mongoFilter.And(filter, mongoFilter.Eq(x => x.Tracer, null)), mongoUpdate.Set(x => x.Tracer, new DeviceTracer()));
            // This second write is separate from the one above, so the two together are not
            // atomic; by this point Tracer is expected to be non-null.
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.Tracer.SeedFreqFactor, seedFreqFactor)
                );

            MongoUpdate(filter, update);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }
        #endregion
    }
}
