/*
 * Updates single device documents in MongoDB and keeps the device cache in step with them. Each
 * public method builds an equality filter on the document ID parsed from the device id string. It
 * combines one or more field Set operations into a single update and passes it to MongoUpdate with
 * no client session. Right after the write, the method re-reads the device through Get and hands
 * that document to DeviceCache.Update, blocking until it finishes. On success, a caller returns
 * only once both the store and the cache hold the new values. Most methods also stamp
 * LastUpdatedTime and, where user parameters are given, record the updating user's ID and name.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy : MongoBaseNew<_torveRen.Common.Domain.Device>, IDevice
    {
        /// <summary>
        /// Replaces the whole Galileo subdocument with the given value; unlike most setters here,
        /// it leaves LastUpdatedTime and the update-user fields as they were.
        /// </summary>
        public void UpdateGalileoInfo(string deviceId, DeviceGalileo deviceGalileo)
        {
            // ObjectId.Parse runs while the arguments are evaluated, so a deviceId that is not a
            // valid 24-character hex ObjectId throws before MongoUpdate is called, and nothing is
            // written. The Combine array here holds a single Set.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[1]
            {
                this.mongoUpdate.Set<DeviceGalileo>((Expression<Func<_torveRen.Common.Domain.Device, DeviceGalileo>>) (x => x.Galileo), deviceGalileo)
            }), (IClientSessionHandle) null);
            // The cache is refreshed from a fresh Get after the write rather than from
            // deviceGalileo, so it holds the full stored document. Wait blocks the calling thread,
            // and any failure in Get or DeviceCache.Update surfaces as an AggregateException after
            // the database change has already been applied.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Detaches the hardware identity from a device record: the document stays, but its status
        /// becomes NO_DEVICE and its IMSI, IMEI, telephone number, manufacturer and product fields
        /// are reset.
        /// </summary>
        public void SetAsWithOutDevice(string deviceId)
        {
            // All seven Sets go into one combined update, so the status change and the cleared
            // identifiers land together on the single document. Status is stored as the enum's
            // integer via ToInt, while Manufacturer is set to -1 and ID_Product to 0. Those exact
            // values are what later readers of a device in this state will find.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[7]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.Status), ((Enum) EnumDeviceStatus.NO_DEVICE).ToInt()),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.IMSI), (string) null),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.IMEI), (string) null),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.TelephoneNumber), (string) null),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.Manufacturer), -1),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.ID_Product), 0)
            }), (IClientSessionHandle) null);
            // Re-reading after the update means the cache receives the nulls and reset values
            // exactly as they were stored.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Stores RFID reader details as one embedded value and stamps the document with the
        /// current UTC time.
        /// </summary>
        public void UpdateRFID(
            string deviceId,
            string frequency,
            string firmware,
            DateTime? firmwareDateTime,
            string serialNumber)
        {
            // A new RFID object is built from the four arguments, so the stored subdocument is
            // replaced as a whole. Any RFID member not set here gets whatever default the RFID
            // type gives it, not its earlier stored value.
            _torveRen.Common.Domain.RFID rfid = new _torveRen.Common.Domain.RFID()
            {
                Frequency = frequency,
                Firmware = firmware,
                FirmwareDateTime = firmwareDateTime,
                SerialNumber = serialNumber
            };
            // LastUpdatedTime and RFID are set in one update; a null firmwareDateTime is passed
            // through and stored as given.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[2]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<_torveRen.Common.Domain.RFID>((Expression<Func<_torveRen.Common.Domain.Device, _torveRen.Common.Domain.RFID>>) (x => x.RFID), rfid)
            }), (IClientSessionHandle) null);
            // The cache gets the document as re-read after the write, including the rebuilt RFID
            // value.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// value is nullable; passing null writes null into AccelerometerSensitivity rather than
        /// skipping the field.
        /// </summary>
        public void UpdateAccelerometerSensibility(string deviceId, EnumSensibility? value)
        {
            // Two Sets in one update: the timestamp and the sensitivity, with no user fields
            // recorded for this change.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[2]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<EnumSensibility?>((Expression<Func<_torveRen.Common.Domain.Device, EnumSensibility?>>) (x => x.AccelerometerSensitivity), value)
            }), (IClientSessionHandle) null);
            // Blocks until the cache holds the re-read device, so a caller that reads the cache
            // right after this returns sees the new sensitivity.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// The int argument is wrapped as int? because the document field is nullable, so this
        /// method can set a value but never clear it. The updating user's ID and name are stored
        /// alongside.
        /// </summary>
        public void UpdateMaxTimeWithoutSignal(
            string deviceId,
            int value,
            string updateUserID,
            string updateUserName)
        {
            // No range check is made on value; zero or negative numbers are written as given.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[4]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<int?>((Expression<Func<_torveRen.Common.Domain.Device, int?>>) (x => x.MaxTimeWithoutSignal), new int?(value)),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // The refresh reads the device again after the write, so the cache also picks up the
            // new UpdateUserID and UpdateUserName.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Replaces the movement periods and related flags. allowMovementOnHoliday is stored
        /// inverted, and automatic blocking is switched on only when the device's blocker command
        /// is not disabled.
        /// </summary>
        public void UpdatePeriodOfMovement(
            string deviceId,
            List<Period> periods,
            bool allowMovementOnHoliday,
            bool blockAutomatically,
            bool enableEngineOffAlertInWorkPeriod,
            string updateUserID,
            string updateUserName)
        {
            // The device is read before the update so that its current BlockerCommandDisabled flag
            // can gate DoBlockAutomatically. Because this read comes first, the flag reflects the
            // stored value at that moment, not anything this call changes.
            _torveRen.Common.Domain.Device device = this.Get(deviceId);
            // Example: allowMovementOnHoliday = true stores AvoidMovementOnHoliday = false. For
            // DoBlockAutomatically, BlockerCommandDisabled = true with blockAutomatically = true
            // gives !true & true = false, while BlockerCommandDisabled = false with
            // blockAutomatically = true gives true. The periods list replaces the stored list
            // whole, with no merge into existing periods.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[7]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<List<Period>>((Expression<Func<_torveRen.Common.Domain.Device, List<Period>>>) (x => x.PeriodOfMovement), periods),
                this.mongoUpdate.Set<bool>((Expression<Func<_torveRen.Common.Domain.Device, bool>>) (x => x.AvoidMovementOnHoliday), !allowMovementOnHoliday),
                this.mongoUpdate.Set<bool>((Expression<Func<_torveRen.Common.Domain.Device, bool>>) (x => x.EnableEngineOffAlertInWorkPeriod), enableEngineOffAlertInWorkPeriod),
                this.mongoUpdate.Set<bool>((Expression<Func<_torveRen.Common.Domain.Device, bool>>) (x => x.DoBlockAutomatically), !device.BlockerCommandDisabled & blockAutomatically),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // The device is read a second time here so that the cache gets the post-update
            // document rather than the copy fetched before the write.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Stores MaxRpmMovingValue as a plain int along with the updating user.
        /// </summary>
        public void UpdateMaxRpmMoving(
            string deviceId,
            int value,
            string updateUserID,
            string updateUserName)
        {
            // Four Sets in one update: timestamp, limit, and the user's ID and name. value is not
            // checked, so any int is stored unchanged.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[4]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.Now)),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MaxRpmMovingValue), value),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // Runs only after MongoUpdate returns, which keeps the cache from being filled with
            // the old MaxRpmMovingValue.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        public void UpdateMaxRpmStopped(
            string deviceId,
            int value,
            string updateUserID,
            string updateUserName)
        {
            // Writes MaxRpmStoppedValue together with the updating user and the timestamp in one
            // combined update.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[4]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MaxRpmStoppedValue), value),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // The cache is refreshed only after MongoUpdate returns, so until this finishes a
            // reader of the cache can still see the previous MaxRpmStoppedValue.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Writes neutral speed and RPM as a pair in one update, so this method never leaves one
        /// changed without the other.
        /// </summary>
        public void UpdateNeutralSpeedRpm(
            string deviceId,
            int speed,
            int rpm,
            string updateUserID,
            string updateUserName)
        {
            // Both ints are wrapped as int? for the nullable fields; this method always writes a
            // value and never null.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[5]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<int?>((Expression<Func<_torveRen.Common.Domain.Device, int?>>) (x => x.NeutralSpeed), new int?(speed)),
                this.mongoUpdate.Set<int?>((Expression<Func<_torveRen.Common.Domain.Device, int?>>) (x => x.NeutralRpm), new int?(rpm)),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // Blocks on the cache refresh so the caller continues only after both neutral values
            // are visible in the cache.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// minutes is stored unchanged in MaxIdlingTime; no unit conversion happens here, so
        /// callers must already pass minutes.
        /// </summary>
        public void UpdateIdlingTime(
            string deviceId,
            int minutes,
            string updateUserID,
            string updateUserName)
        {
            // The timestamp, the idling limit and the user fields are applied together in one
            // combined update.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[4]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MaxIdlingTime), minutes),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // The re-read document, not the argument, is what the cache receives.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Stores the lower bounds of the green, yellow and red RPM bands. Nothing here checks any
        /// order between the three values; they are written as given.
        /// </summary>
        public void UpdateRpmRange(
            string deviceId,
            int green,
            int yellow,
            int red,
            string updateUserID,
            string updateUserName)
        {
            // The Sets list red before yellow, unlike the parameter order. Each Set targets its
            // own field within one combined update, so their order does not change the result.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[6]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MinRpmRangeGreen), green),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MinRpmRangeRed), red),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MinRpmRangeYellow), yellow),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // Refreshes the cache so that later reads of the RPM bands see all three new bounds at
            // once.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Works the same way as UpdateRpmRange, but for the speed bands; again no ordering between
        /// green, yellow and red is enforced.
        /// </summary>
        public void UpdateSpeedRange(
            string deviceId,
            int green,
            int yellow,
            int red,
            string updateUserID,
            string updateUserName)
        {
            // Here the Sets follow the parameter order green, yellow, red, each mapped to its
            // matching MinSpeedRange field.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[6]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MinSpeedRangeGreen), green),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MinSpeedRangeYellow), yellow),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MinSpeedRangeRed), red),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // Blocks until the cache holds the re-read device with the new speed bands.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Stores the normal and critical temperature bounds together. No relation between the four
        /// values is enforced; for example, min = 30 with max = 10 is written unchanged.
        /// </summary>
        public void UpdateTemperatureRange(
            string deviceId,
            int min,
            int max,
            int minCritical,
            int maxCritical,
            string updateUserID,
            string updateUserName)
        {
            // Max is set before min here; field order inside the combined update has no effect,
            // since each Set names a distinct field.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[7]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MaxTemperature), max),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MinTemperature), min),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MinTemperatureCritical), minCritical),
                this.mongoUpdate.Set<int>((Expression<Func<_torveRen.Common.Domain.Device, int>>) (x => x.MaxTemperatureCritical), maxCritical),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // The cache is updated from the stored document, so all four temperature bounds change
            // in it together.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Replaces the whole Limits subdocument with the given DeviceLimits, so stored limit
        /// entries absent from the argument are not kept.
        /// </summary>
        public void UpdateLimits(
            string deviceId,
            DeviceLimits limits,
            string updateUserID,
            string updateUserName)
        {
            // The timestamp, the limits and the user fields go in one update on the single matched
            // document.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[4]
            {
                this.mongoUpdate.Set<DateTime?>((Expression<Func<_torveRen.Common.Domain.Device, DateTime?>>) (x => x.LastUpdatedTime), new DateTime?(DateTimeUtil.UtcNow)),
                this.mongoUpdate.Set<DeviceLimits>((Expression<Func<_torveRen.Common.Domain.Device, DeviceLimits>>) (x => x.Limits), limits),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserID), updateUserID),
                this.mongoUpdate.Set<string>((Expression<Func<_torveRen.Common.Domain.Device, string>>) (x => x.UpdateUserName), updateUserName)
            }), (IClientSessionHandle) null);
            // Wait makes this call synchronous, and a cache failure is raised to the caller after
            // the limits are already saved.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }

        /// <summary>
        /// Moves a device to another company and sets its ID_User from master. Note the parameter
        /// order: companyId comes before deviceId. Like UpdateGalileoInfo, this leaves
        /// LastUpdatedTime and the update-user fields unchanged.
        /// </summary>
        public void UpdateCompany(string companyId, string deviceId, string master)
        {
            // Three ObjectId.Parse calls run during argument evaluation: deviceId for the filter
            // first, then companyId and master. If any of them is malformed, the exception is
            // thrown before MongoUpdate runs, so no partial change is written.
            this.MongoUpdate((FilterDefinition<_torveRen.Common.Domain.Device>) this.mongoFilter.Eq<ObjectId>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId>>) (x => x.ID), ObjectId.Parse(deviceId)), (UpdateDefinition<_torveRen.Common.Domain.Device>) this.mongoUpdate.Combine(new UpdateDefinition<_torveRen.Common.Domain.Device>[2]
            {
                this.mongoUpdate.Set<ObjectId?>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId?>>) (x => x.CompanyId), new ObjectId?(ObjectId.Parse(companyId))),
                this.mongoUpdate.Set<ObjectId?>((Expression<Func<_torveRen.Common.Domain.Device, ObjectId?>>) (x => x.ID_User), new ObjectId?(ObjectId.Parse(master)))
            }), (IClientSessionHandle) null);
            // The cache is refreshed from the re-read document, so it holds the new CompanyId and
            // ID_User as stored.
            Task.Run((Func<Task>)(async () => await Data.Caching.DeviceCache.Update(this.Get(deviceId)))).Wait();
        }
    }
}
