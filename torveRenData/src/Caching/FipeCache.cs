/*
 * Serves the FIPE brand list from a single cache entry under the key "all". When that entry is
 * missing or empty, it loads the list from the proxy and caches it. A separate method deletes the
 * entry so the next read reloads it.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Proxies.Device;

namespace _torveRen.Data.Caching;

public class FipeCache
{
    public static async Task<IList<Fipe>> GetBrands()
    {
        List<Fipe> brands = new List<Fipe>();

        try
        {
            brands = await CacheBase<List<Fipe>>.GetAsync(EnumCacheType.Fipe, "all");

            // An empty cached list counts as a miss, and an empty proxy result is not cached, so
            // the proxy is queried again on the next call.
            if (brands == null || brands.Count == 0)
            {
                brands = new FipeProxy().GetAll();

                if (brands != null && brands.Count > 0)
                    await CacheBase<List<Fipe>>.PutAsync(EnumCacheType.Fipe, "all", brands);
                else
                    brands = new List<Fipe>();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Erro Redis ao acessar marcas FIPE: " + ex.Message);
            Console.WriteLine("Stack: " + ex.StackTrace);
        }

        // On a failure after a cache miss, an empty list is returned.
        return brands ?? new List<Fipe>();
    }

    public static async Task RemoveAllFipe()
    {
        try
        {
            // Removes only the "all" key, so the next GetBrands call reloads from the proxy.
            await CacheBase<List<Fipe>>.RemoveAsync(EnumCacheType.Fipe, "all");
        }
        catch (Exception ex)
        {
            Console.WriteLine("Erro Redis ao limpar cache FIPE: " + ex.Message);
            Console.WriteLine("Stack: " + ex.StackTrace);
        }
    }
}
