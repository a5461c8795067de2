/*
 * Edits the per-layer map color settings stored on a device document in MongoDB and resets a
 * device to a stock state, refreshing the device cache after every write. Map colors are held in
 * an array on the device, with one entry per layer type. The update method first checks whether an
 * entry for the layer exists. It then either appends a new entry or overwrites the matched entry
 * in place. A static helper turns a device and an optional licensing record into a license status,
 * checking the cases in a fixed order.
 */
using MongoDB.Driver;
using _torveRen.Common.Data.Device;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Data;
using _torveRen.Common.Data.Api;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using MongoDB.Bson;
using static _torveRen.Common.Enumerator.Telemetry;
using Newtonsoft.Json;
using _torveRen.Common;
using MongoDB.Driver.Linq;
using MongoDB.Driver.Core.Operations;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy : MongoBaseNew<_torveRen.Common.Domain.Device>, IDevice
    {
        public void UpdateDeviceMapColors(string deviceId, DeviceMapColors mapColor)
        {
            // Parsing throws for a string that is not a valid ObjectId, before any database call
            // is made.
            var objectId = new ObjectId(deviceId);

            // Matches only when the device's array already has an entry with this layer type, so a
            // null result covers both a missing entry and a missing device.
            var filter = mongoFilter.And(mongoFilter.Eq(x => x.ID, objectId),
                                        mongoFilter.ElemMatch(x => x.DeviceMapColorsConfig, inner => inner.LayerType == mapColor.LayerType));



            var device = MongoFirstOrDefault(filter);

           

            // With no matching entry, AddToSet appends the whole color object to the array.
            if (device == null)
            {
                MongoUpdate(mongoFilter.Eq(x => x.ID, objectId),
                            mongoUpdate.AddToSet(x => x.DeviceMapColorsConfig, mapColor));
            }
            else
            {


                // Filtering on the array field lets the positional "$" operator target the first
                // element whose LayerType matches, so only that entry's five thresholds and five
                // colors are replaced while its LayerType stays as it was.
                MongoUpdate(mongoFilter.And(mongoFilter.Eq(x => x.ID, objectId),
                                           mongoFilter.Eq("DeviceMapColorsConfig.LayerType", mapColor.LayerType)),
                             mongoUpdate.Combine(
                                            mongoUpdate.Set("DeviceMapColorsConfig.$.VeryLowValue", mapColor.VeryLowValue),
                                            mongoUpdate.Set("DeviceMapColorsConfig.$.LowValue", mapColor.LowValue),
                                            mongoUpdate.Set("DeviceMapColorsConfig.$.MediumValue", mapColor.MediumValue),
                                            mongoUpdate.Set("DeviceMapColorsConfig.$.HighValue", mapColor.HighValue),
                                            mongoUpdate.Set("DeviceMapColorsConfig.$.CriticalValue", mapColor.CriticalValue),


                                            mongoUpdate.Set("DeviceMapColorsConfig.$.VeryLowColor", mapColor.VeryLowColor),
                                            mongoUpdate.Set("DeviceMapColorsConfig.$.LowColor", mapColor.LowColor),
                                            mongoUpdate.Set("DeviceMapColorsConfig.$.MediumColor", mapColor.MediumColor),
                                            mongoUpdate.Set("DeviceMapColorsConfig.$.HighColor", mapColor.HighColor),
                                            mongoUpdate.Set("DeviceMapColorsConfig.$.CriticalColor", mapColor.CriticalColor)));
            }


            // Get re-reads the device after the write so the cache receives the stored state, and
            // Wait blocks until the cache update finishes before the method returns.
            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }

        public void DeleteDeviceMapColors(string deviceId)
        {
            var objectId = new ObjectId(deviceId);

            // Unset drops the whole array, clearing the colors for every layer at once rather than
            // for one layer type.
            MongoUpdate(mongoFilter.Eq(x => x.ID, objectId),
                            mongoUpdate.Unset(x => x.DeviceMapColorsConfig));

            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }

        public DeviceMapColors GetDeviceMapColor(string deviceId, Information layerType)
        {

            var ObjectId = new ObjectId(deviceId);

            var filter = mongoFilter.And(mongoFilter.Eq(x => x.ID, ObjectId),
                                         mongoFilter.ElemMatch(x => x.DeviceMapColorsConfig, c => c.LayerType == layerType));

            // The server filter selects the device but returns its whole array, so the entry for
            // the layer is picked again in memory; the null-conditional operators yield null when
            // the device or the array is absent.
            return MongoFirstOrDefault(filter)?.DeviceMapColorsConfig?
                                               .FirstOrDefault(c => c.LayerType == layerType);
        }

        public void ClearDevice(string deviceId)
        {
            var objectId = new ObjectId(deviceId);
            // Fixed ids that replace the device's company and user when it is cleared.
            var systemCompanyId = new ObjectId("588f2e77ba57d02cc837589e");
            var systemUserId = new ObjectId("5e3dab3fc176020f28cf8f8d");

            // One combined update sets the fixed owner, sets the status to STOCK and removes the
            // license, vehicle and installation fields in a single write.
            MongoUpdate(mongoFilter.Eq(x => x.ID, objectId),
                        mongoUpdate.Combine(
                            mongoUpdate.Set(x => x.CompanyId, systemCompanyId),
                            mongoUpdate.Set(x => x.ID_User, systemUserId),
                            mongoUpdate.Set(x => x.Status, (int)EnumDeviceStatus.STOCK),
                            mongoUpdate.Unset(x => x.SubUserdId),
                            mongoUpdate.Unset(x => x.LicenseHistory),
                            mongoUpdate.Unset(x => x.LicenseInActivationProcess),
                            mongoUpdate.Unset(x => x.IsWithAnActiveLicense),
                            mongoUpdate.Unset(x => x.VehicleInfoId),
                            mongoUpdate.Unset(x => x.ICCID),
                            mongoUpdate.Unset(x => x.InstallationTime),
                            mongoUpdate.Unset(x => x.Plate),
                            mongoUpdate.Unset(x => x.Chassi),
                            mongoUpdate.Unset(x => x.ID_Branch),
                            mongoUpdate.Unset(x => x.Color),
                            mongoUpdate.Unset(x => x.YearModel),
                            mongoUpdate.Unset(x => x.FuelCapacity)
                        )
            );

            Task.Run(async () =>
            {
                await DeviceCache.Update(Get(deviceId));
            }).Wait();
        }

        /// <summary>
        /// Checks run in priority order: the active-license flag wins even when a license record
        /// exists; no record gives INACTIVE; a record with any status other than ISSUED gives
        /// EXPIRED. Example: flag false and a license with status ISSUED gives IN_ACTIVATION.
        /// </summary>
        internal static EnumLicenseStatus bly(_torveRen.Common.Domain.Device device, TcuLicensing license)
        {
            if (device.IsWithAnActiveLicense)
                return EnumLicenseStatus.ACTIVE;
            if (license == null)
                return EnumLicenseStatus.INACTIVE;
            if (license.Status != EnumTcuLicensingStatus.ISSUED)
                return EnumLicenseStatus.EXPIRED;
            return EnumLicenseStatus.IN_ACTIVATION;
        }
    }
}
