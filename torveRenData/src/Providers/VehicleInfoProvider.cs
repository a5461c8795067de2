/*
 * Supplies a device's VehicleInfo, registering itself as the provider at module load. Each Device
 * instance gets one memoized lookup in VehicleInfoCache, and when the cache returns null a
 * fallback is built from the device's own fields. GetVehicleInfo blocks on
 * device.GetVehicleInfoAsync() and throws if that yields null.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Caching;
using MongoDB.Bson;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace _torveRen.Data.Providers
{
    public class VehicleInfoProvider : IVehicleInfoProvider
    {
        /// <summary>
        /// Entries are keyed by object reference and live only as long as the Device instance. A
        /// cached task, faulted ones included, is reused for that instance.
        /// </summary>
        private static readonly ConditionalWeakTable<Device, Lazy<Task<VehicleInfo>>> _cacheInMemory = new ConditionalWeakTable<Device, Lazy<Task<VehicleInfo>>>();

        /// <summary>
        /// Registered as the devices' vehicle-info provider when the data layer is loaded, so every
        /// host of it has one before a device asks.
        /// </summary>
        [ModuleInitializer]
        internal static void Register() => DeviceVehicleInfoExtensions.RegistreProvider(new VehicleInfoProvider());

        public async Task<VehicleInfo> GetVehicleInfoAsync(Device device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            // GetValue may run the factory more than once under contention, but it keeps only one
            // entry; Lazy defers the lookup until Value is read, so one lookup runs per device.
            return await _cacheInMemory.GetValue(device, (d) => new Lazy<Task<VehicleInfo>>(async () =>
            {
                // A null VehicleInfoId is passed on as a null key.
                return await VehicleInfoCache.Get(d.VehicleInfoId?.ToString())
                ?? CreateFallbackVehicleInfo(d);
            })).Value;
        }

        public VehicleInfo GetVehicleInfo(Device device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            // Blocks the calling thread until the lookup completes.
            var task = device.GetVehicleInfoAsync();
            var vehicleInfo = task.GetAwaiter().GetResult();
            
            if (vehicleInfo == null)
            {
                throw new InvalidOperationException($"VehicleInfo not found for Device with VehicleInfoId: {device.VehicleInfoId}");
            }

            return vehicleInfo;
        }

        // Fallback em memória quando o VehicleInfo do device não está disponível no cache.
        private static VehicleInfo CreateFallbackVehicleInfo(Device device)
        {
            // The fallback uses ObjectId.Empty for both ids. Its type comes from SubType, or, when
            // none is found, is a type with key "none", no capabilities and SubType's description
            // as its name.
            var fallbackInfo = new VehicleInfo
            {
                Id = ObjectId.Empty,
                CompanyId = ObjectId.Empty,
                Brand = device.Brand,
                Model = device.Model,
                Type = device.SubType.GetBySubType() ?? new Common.Domain.VehicleType.Type
                {
                    Key = "none",
                    Capabilities = Common.Domain.VehicleType.Capability.None,
                    Name = EnumExtention.GetDescription(device.SubType) ?? string.Empty
                }
            };

            return fallbackInfo;
        }
    }
}
