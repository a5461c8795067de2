/*
 * Looks up a Device's VehicleInfo, either asynchronously through a lookup task cached per device,
 * or synchronously by blocking and rejecting a null result.
 */
using System.Runtime.CompilerServices;
using _torveRen.Common.Domain;
using _torveRen.Data.Caching;

namespace _torveRen.Data.Providers;

public class DeviceVehicleInfoExtensions : IVehicleInfoProvider
{
    /// <summary>
    /// Devices are held weakly, so an entry lasts only as long as its Device; Lazy makes concurrent
    /// first calls share one lookup task.
    /// </summary>
    private static readonly ConditionalWeakTable<Device, Lazy<Task<VehicleInfo>>> _cacheInMemory = new();

    public async Task<VehicleInfo> GetVehicleInfoAsync(Device device)
    {
        if (device == null)
        {
            throw new ArgumentNullException(nameof(device));
        }

        // Later calls for the same Device instance await the stored task instead of querying
        // VehicleInfoCache again.
        return await _cacheInMemory.GetValue(device, _ => new Lazy<Task<VehicleInfo>>(() => VehicleInfoCache.Get(device.VehicleInfoId?.ToString() ?? ""))).Value.ConfigureAwait(false);
    }

    public VehicleInfo GetVehicleInfo(Device device)
    {
        if (device == null)
        {
            throw new ArgumentNullException(nameof(device));
        }

        // Blocks the calling thread until the lookup finishes.
        var vehicleInfo = device.GetVehicleInfoAsync().GetAwaiter().GetResult();

        if (vehicleInfo == null)
        {
            throw new InvalidOperationException($"VehicleInfo not found for Device with VehicleInfoId: {device.VehicleInfoId}");
        }

        return vehicleInfo;
    }
}
