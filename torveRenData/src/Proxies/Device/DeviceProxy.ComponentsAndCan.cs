/*
 * Writes configuration and CAN changes for one device document in MongoDB, then refreshes that
 * device's cached copy. Each public method builds an update with the driver's Set and Combine
 * builders. It applies the update through MongoUpdate, filtered on the ObjectId parsed from the
 * string id, so a malformed id throws before anything is written. After the write it reads the
 * device back with Get and hands it to DeviceCache.Update. The order matters, because Get must run
 * after the write for the cache to hold the new values. All methods except UpdateVideoChannels
 * also stamp LastUpdatedTime.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.Device
{
    public partial class DeviceProxy: MongoBaseNew<Common.Domain.Device>, IDevice
    {
        /// <summary>
        /// Overwrites the device's whole component configuration in a single update, so every
        /// listed field takes the passed value even if the caller meant to change only one. The
        /// caller must therefore pass the current values for anything it does not intend to change.
        /// </summary>
        public void UpdateComponentsConfiguration(string deviceId, bool isBuzzerEnabled, bool isBlockerEnabled, bool isBlockerProgressive, bool isKeyboardEnabled,
           bool isCounterEnabled, string counterName, bool isIdentificationActive, bool isiButtonEnabled, bool isRpmEnabled, int maxRpmValue,
           int rpmWorkingTime, bool isTachographEnabled, bool isHourmeterEnabled, bool isOdometerEnabled, bool isDriverAppEnabled,
            string output1Label, string output2Label, EnumInput ignoreRpmAlertOnInput, bool isCanEnabled, bool isElectronicBlocker,
            bool isAntiTheft, string outputAntiTheft, bool hasMaxIO, bool workingGeoFenceEnabled, string driverIdproduct , bool blockerOnlyERP , 
            bool isWiegand, bool driverIdOnOutput2, List<EnumSensorType> sensors, int maxTemp, int minTemp, bool videoEnabled,
            bool assistantiButtonEnabled, string updateUserID, string updateUserName, bool isVirtualIgnition, PanicData panic = null)
        {
            // The Set operations are gathered in a list and merged with one Combine, so all fields
            // change in a single update to the document instead of many separate writes.
            var updates = new List<UpdateDefinition<Common.Domain.Device>>();
            updates.Add(mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow));
            // Several flags are stored inverted. For example, isBuzzerEnabled = true writes
            // BuzzerCommandDisabled = false, and isBlockerProgressive = false writes
            // BlockerNotProgressive = true.
            updates.Add(mongoUpdate.Set(x => x.BuzzerCommandDisabled, !isBuzzerEnabled));
            updates.Add(mongoUpdate.Set(x => x.BlockerCommandDisabled, !isBlockerEnabled));
            updates.Add(mongoUpdate.Set(x => x.BlockerNotProgressive, !isBlockerProgressive));
            updates.Add(mongoUpdate.Set(x => x.KeyboardEnabled, isKeyboardEnabled));
            updates.Add(mongoUpdate.Set(x => x.IsIdentificationActive, isIdentificationActive));
            updates.Add(mongoUpdate.Set(x => x.iButtonEnabled, isiButtonEnabled));
            updates.Add(mongoUpdate.Set(x => x.CounterEnabled, isCounterEnabled));
            updates.Add(mongoUpdate.Set(x => x.CounterName, counterName));
            updates.Add(mongoUpdate.Set(x => x.RpmEnabled, isRpmEnabled));
            updates.Add(mongoUpdate.Set(x => x.TachographEnabled, isTachographEnabled));
            updates.Add(mongoUpdate.Set(x => x.MaxRpmValue, maxRpmValue));
            updates.Add(mongoUpdate.Set(x => x.RpmWorkingTime, rpmWorkingTime));
            updates.Add(mongoUpdate.Set(x => x.HourmeterEnabled, isHourmeterEnabled));
            updates.Add(mongoUpdate.Set(x => x.OdometerEnabled, isOdometerEnabled));
            updates.Add(mongoUpdate.Set(x => x.DriverAppEnabled, isDriverAppEnabled));
            // The enum is stored as its integer value through ToInt, not as the enum itself.
            updates.Add(mongoUpdate.Set(x => x.IgnoreRpmAlertOnInput, ignoreRpmAlertOnInput.ToInt()));
            updates.Add(mongoUpdate.Set(x => x.CanEnabled, isCanEnabled));
            updates.Add(mongoUpdate.Set(x => x.IsElectronicBlocker, isElectronicBlocker));
            updates.Add(mongoUpdate.Set(x => x.IsAntiTheft, isAntiTheft));
            updates.Add(mongoUpdate.Set(x => x.OutputAntiTheft, outputAntiTheft));
            updates.Add(mongoUpdate.Set(x => x.HasMaxio, hasMaxIO));
            updates.Add(mongoUpdate.Set(x => x.WorkingGeoFenceEnabled, workingGeoFenceEnabled));
            updates.Add(mongoUpdate.Set(x => x.DriverId_Product, driverIdproduct));
            updates.Add(mongoUpdate.Set(x => x.BlockerOnlyERP, blockerOnlyERP));
            updates.Add(mongoUpdate.Set(x => x.IsWiegand, isWiegand));
            updates.Add(mongoUpdate.Set(x => x.DriverIdOnOutput2, driverIdOnOutput2));
            // The sensors list is written as given, so an empty list stores an empty list and null
            // stores null.
            updates.Add(mongoUpdate.Set(x => x.Sensors, sensors));
            updates.Add(mongoUpdate.Set(x => x.MaxTemperature, maxTemp));
            updates.Add(mongoUpdate.Set(x => x.MinTemperature, minTemp));
            updates.Add(mongoUpdate.Set(x => x.VideoEnabled, videoEnabled));
            updates.Add(mongoUpdate.Set(x => x.AssistantiButtonEnabled, assistantiButtonEnabled));
            // panic defaults to null, so a caller that omits it clears any stored Panic data
            // rather than keeping it.
            updates.Add(mongoUpdate.Set(x => x.Panic, panic));
            updates.Add(mongoUpdate.Set(x => x.UpdateUserID, updateUserID));
            updates.Add(mongoUpdate.Set(x => x.UpdateUserName, updateUserName));
            updates.Add(mongoUpdate.Set(x => x.isVirtualIgnition, isVirtualIgnition));
            // Turning CAN off also drops the stored telemetry selection. When CAN stays on,
            // TelemetryInformation is left untouched here and is managed by EnableCan and
            // ResetCan.
            if (!isCanEnabled)
            {
                updates.Add(mongoUpdate.Set(x => x.TelemetryInformation, null));
            }
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(updates));

            // The cache refresh is run on the thread pool and waited on, so the caller blocks
            // until the cache holds the re-read document. Any failure surfaces wrapped in an
            // AggregateException.
            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Chooses which video channels the device exposes from its product id and stores that
        /// list. LastUpdatedTime and the user fields are left unchanged.
        /// </summary>
        public void UpdateVideoChannels(string deviceId, int productId)
        {
            var videoChannels = new List<EnumDeviceVideoChannels>();

            // The two listed product ids get only FRONT and INTERNAL. Any other id, including an
            // unknown one, gets every value of EnumDeviceVideoChannels.
            if (productId == EnumProductIdJimi.VS_245.ToInt() ||
                productId == EnumProductIdJimi.VS_2410.ToInt())
            {
                videoChannels.Add(EnumDeviceVideoChannels.FRONT);
                videoChannels.Add(EnumDeviceVideoChannels.INTERNAL);
            }
            else
            {
                // Enum.GetValues returns the values sorted by their underlying number, so the
                // stored list follows that order.
                foreach (EnumDeviceVideoChannels channel in Enum.GetValues(typeof(EnumDeviceVideoChannels)))
                {
                    videoChannels.Add(channel);
                }
            }

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Set(x => x.VideoChannels, videoChannels));

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Sets the runtime IsBuzzerActive state and records who changed it. This is a separate
        /// field from BuzzerCommandDisabled, which UpdateComponentsConfiguration writes.
        /// </summary>
        public void UpdateBuzzer(string deviceId, bool activate, string updateUserID, string updateUserName)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.IsBuzzerActive, activate),
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                        ));

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Toggles IsIdentificationActive on its own, with the same timestamp and user stamping as
        /// UpdateBuzzer.
        /// </summary>
        public void UpdateIdentification(string deviceId, bool activate, string updateUserID, string updateUserName)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.IsIdentificationActive, activate),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                    ));

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Toggles IsEmergencyModeActive and records the user who changed it.
        /// </summary>
        public void UpdateEmergencyMode(string deviceId, bool activate, string updateUserID, string updateUserName)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                    mongoUpdate.Set(x => x.IsEmergencyModeActive, activate),
                    mongoUpdate.Set(x => x.UpdateUserID, updateUserID),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName)
                    ));

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Unlike the other toggles, this one records no UpdateUserID or UpdateUserName, so those
        /// fields keep the last writer from another method.
        /// </summary>
        public void UpdateOdometer(string deviceId, bool activate)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),                    
                    mongoUpdate.Set(x => x.OdometerEnabled, activate)));

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Enables CAN and overwrites all CAN fields unconditionally. A null eventTag clears
        /// EventTag, and an empty set stores an empty telemetry selection.
        /// </summary>
        public void EnableCan(string deviceId, HashSet<Common.Enumerator.Telemetry.Information> telemetryInformation, EnumCanInformation canInformation, EnumBelbeVikEvent? eventTag)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                        mongoUpdate.Combine(
                            mongoUpdate.Set(x => x.CanEnabled, true),
                            mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                            mongoUpdate.Set(x => x.EventTag, eventTag),
                            mongoUpdate.Set(x => x.CanInformation, canInformation),
                            mongoUpdate.Set(x => x.TelemetryInformation, telemetryInformation)
                        ));

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Enables CAN but only overwrites the optional fields that carry a value, so previously
        /// stored ones survive. For example, passing canInformation at its default, three telemetry
        /// items and canInfoExt1 at its default writes CanEnabled, LastUpdatedTime, EventTag and
        /// TelemetryInformation, and keeps the old CanInformation and CanInfoExt1.
        /// </summary>
        public void EnableCan(string deviceId, HashSet<Common.Enumerator.Telemetry.Information> telemetryInformation, EnumCanInformation canInformation, EnumCanInfoExt1 canInfoExt1, EnumBelbeVikEvent? eventTag)
        {
            // EventTag sits in the base definition, so a null eventTag is still written and clears
            // the stored tag, unlike the optional fields below.
            UpdateDefinition<Common.Domain.Device> mongoUpdateDefinition = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.CanEnabled, true),
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),          
                mongoUpdate.Set(x => x.EventTag, eventTag)
            );

            // The zero-valued enum member counts as "not supplied" here, so it can never be stored
            // through this overload.
            if (canInformation != default)            
                mongoUpdateDefinition = mongoUpdate.Combine(mongoUpdateDefinition, mongoUpdate.Set(x => x.CanInformation, canInformation));      
            

            // telemetryInformation must not be null, because Count() is called on it. An empty set
            // is treated as "not supplied".
            if (telemetryInformation.Count() != 0)
                mongoUpdateDefinition = mongoUpdate.Combine(mongoUpdateDefinition, mongoUpdate.Set(x => x.TelemetryInformation, telemetryInformation));

            
            if (canInfoExt1 != default)            
                mongoUpdateDefinition = mongoUpdate.Combine(mongoUpdateDefinition, mongoUpdate.Set(x => x.CanInfoExt1, canInfoExt1));

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)), mongoUpdateDefinition);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Clears the CAN-related data back to each field's type default, including XirgoProfile
        /// and EventTag. CanEnabled itself is not changed, so a device can stay CAN-enabled with no
        /// CAN data.
        /// </summary>
        public void ResetCan(string deviceId)
        {
            UpdateDefinition<Common.Domain.Device> mongoUpdateDefinition = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.CanInformation, default),
                mongoUpdate.Set(x => x.TelemetryInformation, default),
                mongoUpdate.Set(x => x.CanInfoExt1, default),
                mongoUpdate.Set(x => x.XirgoProfile, default),
                mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                mongoUpdate.Set(x => x.EventTag, default)
            );

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)), mongoUpdateDefinition);

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Sets only the serial number and version inside TCom, leaving any other TCom members as
        /// stored. It also switches on both iButton and keyboard, whatever their earlier values.
        /// </summary>
        public void UpdateTCom(string deviceId, string serialNumber, string version)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                       mongoUpdate.Combine(
                           mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),
                           mongoUpdate.Set(x => x.TCom.SerialNumber, serialNumber),
                           mongoUpdate.Set(x => x.TCom.Version, version),
                           mongoUpdate.Set(x => x.iButtonEnabled, true),
                           mongoUpdate.Set(x => x.KeyboardEnabled, true)
                       ));

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }

        /// <summary>
        /// Replaces the entire TDi subdocument with a freshly built object, unlike UpdateTCom,
        /// which updates nested fields one by one.
        /// </summary>
        public void UpdateTDi(string deviceId, string serialNumber, string version, int ping, long a232, long b232, int acceleration, int deceleration)
        {
            // Any DeviceTDi member not assigned in this initializer is stored with its default
            // value and overwrites what was there.
            var updateTDi = new DeviceTDi() 
            { 
                SerialNumber = serialNumber,
                Version = version,
                Ping = ping,
                A232 = a232, 
                B232 = b232, 
                Acceleration = acceleration, 
                Deceleration = deceleration
            };

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(deviceId)),
                       mongoUpdate.Combine(
                           mongoUpdate.Set(x => x.LastUpdatedTime, DateTimeUtil.UtcNow),                           
                           mongoUpdate.Set(x => x.TDi, updateTDi)
                       ));

            Task.Run(async () => await DeviceCache.Update(Get(deviceId))).Wait();
        }
    }
}
