/*
 * Checks whether a DM1 error code reported by a device repeats one already seen, using a cache
 * entry keyed by device and the code's FMI, SPN and source. On a cache miss it loads the last
 * stored record through the proxy and caches it. If no record exists, it compares against a copy
 * of the incoming code with its occurrence lowered by one. An incoming occurrence not above the
 * last one counts as existing. Otherwise the new code replaces the cached entry. Errors are logged
 * and reported as not existing.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Proxies.Device;

namespace _torveRen.Data.Caching
{
    public class Dm1Cache
    {
        public static async Task<bool> Exists(string deviceId, DeviceErrorCodeDm1 dm1)
        {
            try
            {
                // Key example: device "abc" with Fmi 3, Spn 100 and Source 0 gives "abc:3-100-0".
                var key = $"{deviceId}:{dm1.Fmi}-{dm1.Spn}-{dm1.Source}";
                DeviceErrorCodeDm1? last = await CacheBase<DeviceErrorCodeDm1>.GetAsync(EnumCacheType.DeviceErrorCodeDm1, key);

                if (last == null)
                {
                    var d = new DeviceErrorCodeProxy().GetLastForCharacteristics(deviceId, dm1.Fmi, dm1.Spn, dm1.Source)?.Dm1;
                    // The synthesized record is never cached, and its occurrence is one below the
                    // incoming one (5 gives 4, 0 gives 0). So a first report above 0 counts as
                    // new, while one with occurrence 0 counts as existing.
                    last = d ?? CreateNewDm1Doc(dm1);

                    if (d != null)
                        await CacheBase<DeviceErrorCodeDm1>.PutAsync(EnumCacheType.DeviceErrorCodeDm1, key, d, minutesToExpire: 43200);
                }

                // Equal or lower counts leave the cache unchanged. Only a higher count is stored,
                // again with the 43200-minute (30-day) expiry.
                if (dm1.Occurrence <= last.Occurrence)
                    return true;

                await CacheBase<DeviceErrorCodeDm1>.PutAsync(EnumCacheType.DeviceErrorCodeDm1, key, dm1, minutesToExpire: 43200);
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ExistsAsync: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
                // Any failure, including one from the proxy, reports the code as new.
                return false;
            }
        }

        private static DeviceErrorCodeDm1 CreateNewDm1Doc(DeviceErrorCodeDm1 dm1)
        {
            return new DeviceErrorCodeDm1
            {
                AmberLampOn = dm1.AmberLampOn,
                Fmi = dm1.Fmi,
                FmiDescription = dm1.FmiDescription,
                Occurrence = dm1.Occurrence > 0 ? dm1.Occurrence - 1 : 0,
                RedLampOn = dm1.RedLampOn,
                Source = dm1.Source,
                Spn = dm1.Spn,
                SpnDescription = dm1.SpnDescription
            };
        }
    }
}
