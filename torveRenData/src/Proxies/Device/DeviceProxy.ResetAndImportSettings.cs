/*
 * Writes single-field and multi-field changes to stored device documents in MongoDB, keeps a
 * device cache in step, and moves a tracker's serial and product data from one device record to
 * another. Each update method filters on the document whose ID is parsed from the given string,
 * then re-reads it with Get and hands it to DeviceCache, blocking until that finishes. The two
 * import methods validate the source record and rename it and change its status so its serial is
 * released. They then delete the commands stored under the old serial, write that serial onto the
 * target and refresh both cache entries. Import problems come back as message strings, with an
 * empty string meaning success.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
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
        /// <summary>
        /// Replaces the whole SubUserdId map with the given dictionary. ObjectId.Parse throws on a
        /// string that is not a valid ObjectId, before anything is written.
        /// </summary>
        public void UpdateSubUsersId(string deviceId, Dictionary<string, string> subUsersId)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.SubUserdId, subUsersId)));

            // The cache receives the document as re-read after the write, so it matches what was
            // stored. Wait blocks the caller, and a cache failure surfaces as an
            // AggregateException after the database change has already been made.
            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }

        /// <summary>
        /// Clears the configuration, generic-table and wakeup up-to-date flags and their matching
        /// last times in one update. LastUpdatedTime is the only field given a current value.
        /// </summary>
        public void Reset(string deviceId)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.IsConfigurationUpToDate, false),
                        mongoUpdate.Set(x => x.IsAlterGenericTableUpToDate, false),
                        mongoUpdate.Set(x => x.IsWakeupUpToDate, false),
                        mongoUpdate.Set(x => x.LastConfigurationTime, null),
                        mongoUpdate.Set(x => x.LastAlterGenericTableTime, null),

                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.LastWakeupTime, null)));

            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }

        public string ImportSettings(string deviceId, string fromDeviceId)
        {
            try
            {
                // Importing a record onto itself would rename it and then write the old serial
                // back, so this case is refused before any lookup.
                if (deviceId == fromDeviceId)
                {
                    return "Atenção! Mesmo veículo tentando ser importado!";
                }

                // Any exception from here on, including one caused by a failed lookup, is caught
                // below and returned as text instead of thrown.
                var fromDevice = Get(fromDeviceId);

                // Rejects a source already marked SWAPPED, or one whose serial carries a suffix
                // added by an earlier import. A record with status DELETED but an unchanged serial
                // is not caught by this test.
                if (fromDevice.Status == EnumDeviceStatus.SWAPPED.ToInt() || fromDevice.SerialNumber.Contains("deleted") || fromDevice.SerialNumber.Contains("swap"))
                {
                    return "O veículo que está sendo usado para importar tem o Status de que já foi trocado ou o número de série está inválido";
                }

                // Serial, product and manufacturer are captured before the source object is
                // renamed below, because the target must receive the original values.
                string controlDeviceSerialNumber = fromDevice.SerialNumber;
                var controlDeviceProductId = fromDevice.ID_Product;
                var controlDeviceModelIdManufacturer = (EnumManufacturer)fromDevice.Manufacturer;

                // Casting an int to an enum never throws, so the cast above is harmless even when
                // this check then rejects the record.
                if (fromDevice.Manufacturer == EnumManufacturer.NONE.ToInt())
                {
                    return "O fabricante está vazio";
                }

                // A source with an owning user becomes DELETED; one with no user, or an empty
                // ObjectId, becomes SWAPPED. With local time formatted as ddMMyyyyHHmm, a serial
                // ABC becomes ABC-<12 digits>-deleted or ABC-<12 digits>-swap, and either suffix
                // makes the test above reject this record in later imports.
                if (fromDevice.ID_User != null && fromDevice.ID_User != ObjectId.Empty)
                {
                    fromDevice.SerialNumber = $"{controlDeviceSerialNumber}-{DateTimeUtil.Now:ddMMyyyyHHmm}-deleted";
                    fromDevice.Status = EnumDeviceStatus.DELETED.ToInt();
                }
                else
                {
                    fromDevice.SerialNumber = $"{controlDeviceSerialNumber}-{DateTimeUtil.Now:ddMMyyyyHHmm}-swap";
                    fromDevice.Status = EnumDeviceStatus.SWAPPED.ToInt();
                }

                // Commands stored under the original serial are removed before the target takes
                // that serial over.
                deviceCommandProxy.DeleteAll(controlDeviceSerialNumber);

                // The source is renamed first, so the serial is free when the target takes it. The
                // two updates are separate calls. If the second one throws, the source stays
                // renamed, the target is unchanged, and the error string is returned.
                MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(fromDeviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.SerialNumber, fromDevice.SerialNumber),
                        mongoUpdate.Set(x => x.Status, fromDevice.Status)));

                // The target becomes ACTIVE with the source's serial, product, manufacturer and
                // ICCID. Provider, IMEI, IMSI, LoRa ids and telemetry are cleared, and app and
                // modem versions and progress are set to zero with their dates set to now. Buzzer
                // and blocker commands are disabled and the EDN2–4 sensors are switched off.
                // Fields not listed keep the target's current values.
                MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                        mongoUpdate.Set(x => x.SerialNumber, controlDeviceSerialNumber),
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.ID_Product, controlDeviceProductId),
                        mongoUpdate.Set(x => x.Manufacturer, controlDeviceModelIdManufacturer.ToInt()),
                        mongoUpdate.Set(x => x.ICCID, fromDevice.ICCID),
                        mongoUpdate.Set(x => x.Provider, null),
                        mongoUpdate.Set(x => x.IMEI, null),
                        mongoUpdate.Set(x => x.IMSI, null),

                        mongoUpdate.Set(x => x.AppDate, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.AppUpdateProgress, 0.0),
                        mongoUpdate.Set(x => x.AppVersion, 0.0),
                        mongoUpdate.Set(x => x.ModemDate, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.CanDate, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.ModemUpdateProgress, 0.0),
                        mongoUpdate.Set(x => x.ModemVersion, 0.0),

                        mongoUpdate.Set(x => x.LastSetupRequest, null),
                        mongoUpdate.Set(x => x.StartTimeFirmwareUpload, null),

                        mongoUpdate.Set(x => x.LoraId, null),
                        mongoUpdate.Set(x => x.LoraWanEui, null),

                        mongoUpdate.Set(x => x.BuzzerCommandDisabled, true),
                        mongoUpdate.Set(x => x.BlockerCommandDisabled, true),

                        mongoUpdate.Set(x => x.CanInformation, EnumCanInformation.NONE),
                        mongoUpdate.Set(x => x.TelemetryInformation, null),

                        mongoUpdate.Set(x => x.Edn2SensorEnabled, false),
                        mongoUpdate.Set(x => x.Edn3SensorEnabled, false),
                        mongoUpdate.Set(x => x.Edn4SensorEnabled, false)));

                // Both cache entries are refreshed only after both writes, source first, each from
                // a fresh read.
                Task.Run(async () =>
                {
                    await DeviceCache.Update(Get(fromDeviceId));
                    await DeviceCache.Update(Get(deviceId));
                }).Wait();

                // An empty string is the success signal; every other return is a message for the
                // user.
                return "";
            }
            catch (Exception ex)
            {
                // The message embeds the full exception text, including the stack trace.
                return $"Erro ao tentar substituir rastreador current: '{deviceId}', from: '{fromDeviceId}' erro:{ex}.";
            }
        }

        /// <summary>
        /// Follows the same checks and write order as ImportSettings, with two differences. The
        /// source always becomes NO_DEVICE, and the target copies the source's provider, IMEI,
        /// IMSI, telemetry, CAN flag and telephone number instead of clearing them. Versions,
        /// dates, LoRa ids, command flags and sensors on the target are left as they are.
        /// </summary>
        public string ImportSettingsPortable(string deviceId, string fromDeviceId)
        {
            try
            {
                if (deviceId == fromDeviceId)
                {
                    return "Atenção! Mesmo veículo tentando ser importado!";
                }

                var fromDevice = Get(fromDeviceId);

                if (fromDevice.Status == EnumDeviceStatus.SWAPPED.ToInt() || fromDevice.SerialNumber.Contains("deleted") || fromDevice.SerialNumber.Contains("swap"))
                {
                    return "O veículo que está sendo usado para importar tem o Status de que já foi trocado ou o número de série está inválido";
                }

                string controlDeviceSerialNumber = fromDevice.SerialNumber;
                var controlDeviceProductId = fromDevice.ID_Product;
                var controlDeviceModelIdManufacturer = (EnumManufacturer)fromDevice.Manufacturer;

                if (fromDevice.Manufacturer == EnumManufacturer.NONE.ToInt())
                {
                    return "O fabricante está vazio";
                }

                // The new serial is built from the source's record ID, not from its serial. For a
                // 24-character ID it becomes <id>-<12 digits>-nodevice, using local time.
                fromDevice.SerialNumber = $"{fromDeviceId}-{DateTimeUtil.Now:ddMMyyyyHHmm}-nodevice";
                fromDevice.Status = EnumDeviceStatus.NO_DEVICE.ToInt();

                deviceCommandProxy.DeleteAll(controlDeviceSerialNumber);

                MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(fromDeviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.SerialNumber, fromDevice.SerialNumber),
                        mongoUpdate.Set(x => x.Status, fromDevice.Status)));

                // Only identity, product and communication fields are written, so the target keeps
                // the rest of its own configuration.
                MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                        mongoUpdate.Set(x => x.SerialNumber, controlDeviceSerialNumber),
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.ID_Product, controlDeviceProductId),
                        mongoUpdate.Set(x => x.Manufacturer, controlDeviceModelIdManufacturer.ToInt()),
                        mongoUpdate.Set(x => x.ICCID, fromDevice.ICCID),

                        mongoUpdate.Set(x => x.Provider, fromDevice.Provider),
                        mongoUpdate.Set(x => x.IMEI, fromDevice.IMEI),
                        mongoUpdate.Set(x => x.IMSI, fromDevice.IMSI),
                        mongoUpdate.Set(x => x.TelemetryInformation, fromDevice.TelemetryInformation),
                        mongoUpdate.Set(x => x.CanEnabled, fromDevice.CanEnabled),
                        mongoUpdate.Set(x => x.TelephoneNumber, fromDevice.TelephoneNumber)));

                Task.Run(async () =>
                {
                    await DeviceCache.Update(Get(fromDeviceId));
                    await DeviceCache.Update(Get(deviceId));
                }).Wait();

                return "";
            }
            catch (Exception ex)
            {
                return $"Erro ao tentar substituir rastreador current: '{deviceId}', from: '{fromDeviceId}' erro:{ex}.";
            }
        }

        /// <summary>
        /// isWiengand and DriverIdOnOutput2 default to false, so a caller that omits them resets
        /// both flags on the stored record.
        /// </summary>
        public void UpdateDriverIdProduct(string deviceId, bool ibuttonEnale, string driverId, string updateUserID, string updateUserName, bool isWiengand = false, bool DriverIdOnOutput2 = false)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.DriverId_Product, driverId),
                        mongoUpdate.Set(x => x.DriverIdOnOutput2, DriverIdOnOutput2),
                        mongoUpdate.Set(x => x.IsWiegand, isWiengand),
                        mongoUpdate.Set(x => x.iButtonEnabled, ibuttonEnale),
                        mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                        mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));

            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }

        /// <summary>
        /// The serial is stored exactly as given. It is not compared with other records or with the
        /// suffixes the import methods check for.
        /// </summary>
        public void UpdateSerialNumber(string deviceId, string serialNumber)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.SerialNumber, serialNumber)));

            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }

        /// <summary>
        /// double.Parse uses the current culture, so whether "1.5" or "1,5" is accepted depends on
        /// it. A string that does not parse throws before the update, and nothing is written.
        /// </summary>
        public void UpdateFirmware(string deviceId, string firmware)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.AppVersion, double.Parse(firmware))));

            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }

        /// <summary>
        /// Counts devices in the branch whose status is anything but DELETED, so SWAPPED and
        /// NO_DEVICE records still keep a branch in use.
        /// </summary>
        public bool IsBranchBeingUsed(string branchId)
        {
            var documents = MongoCount(mongoFilter.And(mongoFilter.Eq(x => x.ID_Branch, ObjectId.Parse(branchId)), mongoFilter.Ne(x => x.Status, EnumDeviceStatus.DELETED.ToInt())));

            return documents > 0;
        }

        /// <summary>
        /// The document is read back once after the write, and that same instance is both cached
        /// and returned.
        /// </summary>
        public Common.Domain.Device UpdateName(string deviceId, string value, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.Name, value),
                        mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                        mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));

            var response = Get(deviceId);

            Task.Run(async () =>
            {
                await DeviceCache.Update(response);
            }).Wait();

            return response;
        }

        /// <summary>
        /// Same pattern as UpdateName but for InternalName, and nothing is returned.
        /// </summary>
        public void UpdateInternalName(string deviceId, string value, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.InternalName, value),
                        mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                        mongoUpdate.Set(x => x.UpdateUserName, updateUserName)));

            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }

        /// <summary>
        /// Sets TcaNumber as given; a null value is written as null.
        /// </summary>
        public void UpdateTca(string deviceId, string tcaNumber)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.TcaNumber, tcaNumber)
                        ));

            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }
    }
}
