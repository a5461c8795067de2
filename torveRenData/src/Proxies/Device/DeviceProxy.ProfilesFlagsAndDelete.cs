/*
 * The partial DeviceProxy changes single device documents in MongoDB and then brings the device
 * cache in line with the stored state. Each update method filters on the parsed id and applies a
 * combined set of field assignments through MongoUpdate. It then reads the document back with Get
 * and blocks until DeviceCache.Update has stored it. Delete only marks the device as deleted and
 * renames its serial number, while Remove drops the document and evicts its cache entry.
 * GetCCOSerialNumber builds a partly random serial, and NormalizeCustomFieldValues checks and
 * trims a key/value dictionary.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Text;
using _torveRen.Common.Enumerator;
using System.Text.RegularExpressions;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy : MongoBaseNew<Common.Domain.Device>, IDevice
    {
        /// <summary>
        /// ObjectId.Parse throws on an id that is not a valid 24-character hex string, and it does
        /// so before any write is sent.
        /// </summary>
        public void UpdateXirgoProfile(string deviceId, EnumXirgoProfile profile)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(new[]{
                    mongoUpdate.Set(x => x.XirgoProfile, profile),
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow)
                }));

            // Task.Run(...).Wait() runs the async cache refresh synchronously. Get runs inside the
            // task, after the write has returned, so the cache receives the updated document. A
            // failure surfaces here wrapped in an AggregateException.
            Task.Run(async () =>
            {
                await _torveRen.Data.Caching.DeviceCache.Update(Get(deviceId));
            })
            .Wait();
        }

        /// <summary>
        /// Sets the Galileo profile the same way as the Xirgo one, but takes the LastUpdatedTime
        /// value from DateTime.UtcNow.
        /// </summary>
        public void UpdateGalileoProfile(string deviceId, EnumGalileoProfile profile)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(new[]{
                    mongoUpdate.Set(x => x.GalileoProfile, profile),
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTime.UtcNow)
                }));

            Task.Run(async () =>
            {
                await _torveRen.Data.Caching.DeviceCache.Update(Get(deviceId));
            })
            .Wait();
        }

        /// <summary>
        /// Unlike the profile setters, this leaves LastUpdatedTime untouched and only records the
        /// flag and the requesting user.
        /// </summary>
        public void UpdateDriverListEmbedded(string deviceId, bool doUpdate, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(new[]{
                    mongoUpdate.Set(x => x.UpdateDriverListEmbedded, doUpdate),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                }));

            Task.Run(async () =>
            {
                await _torveRen.Data.Caching.DeviceCache.Update(Get(deviceId));
            })
            .Wait();
        }

        /// <summary>
        /// Turns the device into a LOG_APP product of the _TORVEREN manufacturer, marks it ACTIVE
        /// and uses the id itself as its serial number. The update array is built before
        /// MongoUpdate is called, so a null plate (ToUpper) or an invalid companyId (new ObjectId)
        /// throws before anything is written.
        /// </summary>
        public Common.Domain.Device Update(string deviceId, LogApp logApp, string plate, string companyId, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(new[]{
                    mongoUpdate.Set(x => x.Manufacturer, EnumManufacturer._TORVEREN.ToInt()),
                    mongoUpdate.Set(x => x.Plate, Text.OnlyNumbersAnLetters(plate.ToUpper(), "")),
                    mongoUpdate.Set(x => x.SerialNumber, deviceId),
                    mongoUpdate.Set(x => x.ID_Product, EnumProductId3Sat.LOG_APP.ToInt()),
                    mongoUpdate.Set(x => x.LogApp, logApp),
                    mongoUpdate.Set(x => x.Status, EnumDeviceStatus.ACTIVE.ToInt()),
                    mongoUpdate.Set(x => x.CompanyId, new ObjectId(companyId)),
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                }));

            // The device is read once after the write, so the cache and the returned value both
            // carry the new fields.
            var device = Get(deviceId);
            Task.Run(async () =>
            {
                await Data.Caching.DeviceCache.Update(device);
            })
            .Wait();

            // Every cached device group is dropped, not only the entries that involve this device.
            Task.Run(async () =>
            {
                await Data.Caching.DeviceCache.RemoveAllDeviceGroups();
            })
            .Wait();

            return device;
        }

        /// <summary>
        /// The flag is stored as given, along with a refreshed LastUpdatedTime.
        /// </summary>
        public void UpdateParticularDevice(string deviceId, bool isParticular)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(new[]{
                    mongoUpdate.Set(x => x.ParticularDevice, isParticular),
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow)
                }));

            Task.Run(async () =>
            {
                await Data.Caching.DeviceCache.Update(Get(deviceId));
            })
            .Wait();
        }

        /// <summary>
        /// The output value is stored verbatim. No check ties it to the antiTheft flag, so it is
        /// kept even when antiTheft is false.
        /// </summary>
        public void UpdateAntiTheft(string deviceId, bool antiTheft, string output, string updateUserID, string updateUserName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                    mongoUpdate.Combine(new[]{
                        mongoUpdate.Set(x => x.IsAntiTheft, antiTheft),
                        mongoUpdate.Set(x => x.OutputAntiTheft, output),
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                        mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                    }));

            Task.Run(async () =>
            {
                await Data.Caching.DeviceCache.Update(Get(deviceId));
            })
            .Wait();
        }

        /// <summary>
        /// Only the iButton inversion flag and the timestamp change.
        /// </summary>
        public void UpdateIsIbuttonInverted(string deviceId, bool flag)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                    mongoUpdate.Combine(new[]{
                        mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                        mongoUpdate.Set(x => x.IsIbuttonInverted, flag)
                    }));

            Task.Run(async () =>
            {
                await Data.Caching.DeviceCache.Update(Get(deviceId));
            })
            .Wait();
        }

        public void Delete(string deviceId, string updateUserID, string updateUserName)
        {
            // The device is read before the write because the new serial number is built from the
            // current one.
            var device = Get(deviceId);
            // This is a soft delete: the document stays in the collection. The serial gets a
            // ddMMyyyyHHmm stamp from local time and a "-deleted" suffix, so a serial X becomes
            // X-<12 digits>-deleted and no longer matches X.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(new[]{
                    mongoUpdate.Set(x => x.Status, EnumDeviceStatus.DELETED.ToInt()),
                    mongoUpdate.Set(x => x.SerialNumber, $"{device.SerialNumber}-{DateTimeUtil.Now.ToString("ddMMyyyyHHmm")}-deleted"),
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                }));

            Task.Run(async () =>
            {
                await Data.Caching.DeviceCache.Update(Get(deviceId));
            })
            .Wait();
        }

        /// <summary>
        /// Hard delete. The document is removed, and the cache entry is removed by id rather than
        /// refreshed. new ObjectId throws on a malformed id just as Parse does.
        /// </summary>
        public void Remove(string deviceId)
        {
            MongoDelete(mongoFilter.Eq(x => x.ID, new ObjectId(deviceId)));

            Task.Run(async () =>
            {
                await Data.Caching.DeviceCache.Remove(deviceId);
            })
            .Wait();
        }

        /// <summary>
        /// Stores the given status and CCO document. It does not record the user who made the
        /// change.
        /// </summary>
        public void UpdateCCOStatus(string deviceId, string ccoDocument, EnumDeviceStatus status)
        {
            MongoUpdate(
               mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
               mongoUpdate.Combine(new[]{
                   mongoUpdate.Set(x => x.Status, status.ToInt()),
                   mongoUpdate.Set(x => x.CCODocument, ccoDocument),
                   mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
               }));

            Task.Run(async () =>
            {
                await Data.Caching.DeviceCache.Update(Get(deviceId));
            })
            .Wait();
        }

        /// <summary>
        /// The result joins three parts: a "33" prefix plus three random digits, up to two leading
        /// characters of cnpj, and the digits of the plate. Example: cnpj "12345678000190", plate
        /// "ABC1D23" and random digits 4, 7, 2 give "33472" + "12" + "123" = "3347212123". Nothing
        /// here checks the result for uniqueness.
        /// </summary>
        public string GetCCOSerialNumber(string cnpj, string plate)
        {
            DateTime date = DateTimeUtil.Now;

            Random random = new Random();
            // Random.Next(1, 9) excludes its upper bound, so each random digit is between 1 and 8.
            string cco = $"33{random.Next(1, 9).ToString()}{random.Next(1, 9).ToString()}{random.Next(1, 9).ToString()}";
            string newPlate = Regex.Replace(plate, "[^0-9]+", "");
            // A plate with no digits falls back to the current second, 0 to 59.
            newPlate = newPlate == "" ? date.Second.ToString() : newPlate;
            // A cnpj of 4 or more characters contributes its first two characters, a shorter one
            // contributes nothing, and a null cnpj throws.
            cnpj = cnpj.Length > 3 ? cnpj.Substring(0, 2) : "";

            return cco + cnpj + newPlate;
        }

        /// <summary>
        /// A null or empty input returns null, not an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> NormalizeCustomFieldValues(Dictionary<string, string> customFieldValues)
        {
            if (customFieldValues == null || customFieldValues.Count == 0)
            {
                return null;
            }

            Dictionary<string, string> normalized = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> entry in customFieldValues)
            {
                string key = entry.Key?.Trim();
                // Keys are trimmed before they are checked. Blank keys are rejected, and so are
                // keys containing "." or starting with "$", since MongoDB reads these as path
                // separators or operators in field names.
                if (string.IsNullOrWhiteSpace(key) || key.Contains(".") || key.StartsWith("$"))
                {
                    throw new ArgumentException("Invalid custom field key", nameof(customFieldValues));
                }

                // Duplicates are detected after trimming, so " a" and "a" collide and throw.
                if (normalized.ContainsKey(key))
                {
                    throw new ArgumentException("Duplicated custom field key", nameof(customFieldValues));
                }

                // Values are trimmed, and null values stay null.
                normalized.Add(key, entry.Value?.Trim());
            }

            return normalized;
        }

        /// <summary>
        /// The whole embedded RiskManagementProgram is replaced by the given object, not merged
        /// field by field.
        /// </summary>
        public void UpdateRiskManagementProgram(string deviceId, RiskManagementProgram riskManagementProgram, string updateUserID, string updateUserName)
        {
            MongoUpdate(
               mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
               mongoUpdate.Combine(new[]{
                   mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                   mongoUpdate.Set(x => x.RiskManagementProgram, riskManagementProgram),
                   mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                   mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
               }));

            Task.Run(async () =>
            {
                await Data.Caching.DeviceCache.Update(Get(deviceId));
            })
            .Wait();
        }
    }
}
