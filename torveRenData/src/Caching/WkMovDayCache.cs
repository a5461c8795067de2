using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Proxies.Device;
using System.Globalization;

namespace _torveRen.Data.Caching;

/// <summary>
/// Caches a device's full working/moving-day history under a dated key. A per-device pointer names
/// the current key. Both expire after 8 * 60 in CacheBase's TTL unit.
/// </summary>
public class WkMovDayCache
{
    public static async Task<List<DeviceWorkingMovingDay>> Get(string deviceId)
    {
        string todayKey = $"{deviceId}:{DateTime.UtcNow:yyyyMMdd}";
        string lastPointerKey = await CacheBase<string>.GetPointerAsync(EnumCacheType.WK_MOV_DAY_POINTER, deviceId);
        var deviceTripProxy = CreateProxy();

        var today = DateTime.UtcNow.Date;

        if (!string.IsNullOrEmpty(lastPointerKey))
        {
            var historyPart = await CacheBase<List<DeviceWorkingMovingDay>>.GetAsync(EnumCacheType.WK_MOV_DAY_HISTORY, lastPointerKey);

            var keyPart = lastPointerKey.Split(':').Last();
            if (historyPart != null && DateTime.TryParseExact(keyPart, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var oldDate))
            {
                // Data from the pointer's day on is reloaded unless the last entry for today says
                // "working". While working, the cached history is returned as it is.
                var status = historyPart.LastOrDefault(x => x.Key.Date == today)?.Status?.ToLowerInvariant();
                if(status != "working")
                {
                    var loadAll = deviceTripProxy.GetWorkingAndMovingDays(deviceId, oldDate, DateTime.UtcNow);
                    // Drops cached entries from the pointer's day on before appending the fresh
                    // load, so no day is counted twice.
                    historyPart = historyPart.Where(x => x.Key.Date < oldDate).ToList();
                    var result = historyPart.Concat(loadAll).ToList();

                    if (result.Count > 0)
                    {
                        await CacheBase<List<DeviceWorkingMovingDay>>.PutAsync(EnumCacheType.WK_MOV_DAY_HISTORY, todayKey, result, 8 * 60);
                        await CacheBase<string>.PutPointerAsync(EnumCacheType.WK_MOV_DAY_POINTER, deviceId, todayKey, 8 * 60);

                        // When the pointer was from an earlier day, the old dated entry is removed
                        // once the new one is written.
                        if (lastPointerKey != todayKey)
                            await CacheBase<List<DeviceWorkingMovingDay>>.RemoveAsync(EnumCacheType.WK_MOV_DAY_HISTORY, lastPointerKey);
                    }

                    return result;
                }
                // A missing history, or a pointer whose last segment is not yyyyMMdd, falls
                // through to the full reload below.
                return historyPart;               
            }
        }

        // Se não há cache válido, carrega tudo do banco
        var total = deviceTripProxy.GetWorkingAndMovingDays(deviceId, DateTime.MinValue, DateTime.UtcNow);
        if (total.Count > 0)
        {
            await CacheBase<List<DeviceWorkingMovingDay>>.PutAsync(EnumCacheType.WK_MOV_DAY_HISTORY, todayKey, total, 8 * 60);
            await CacheBase<string>.PutPointerAsync(EnumCacheType.WK_MOV_DAY_POINTER, deviceId, todayKey, 8 * 60);
        }

        return total;
    }


    /// <summary>
    /// Concatenates per-device results. A device that fails is logged and left out, so the rest
    /// still return.
    /// </summary>
    public static async Task<List<DeviceWorkingMovingDay>> GetMany(List<string> deviceIds)
    {
        var result = new List<DeviceWorkingMovingDay>();
        foreach (var deviceId in deviceIds)
        {
            try
            {
                var list = await Get(deviceId);
                result.AddRange(list);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Erro ao recuperar dados para o device {deviceId}: {ex.Message}");
            }
        }
        return result;
    }

    private static DeviceTripProxy CreateProxy()
    {
        return new DeviceTripProxy();
    }
}
