/*
 * Stores and reads soil map data as streams in the cache under a key chosen by the caller, with a
 * 7-day expiry on write. Null or empty streams are neither stored nor returned. Every cache error
 * is logged and treated as a miss or a no-op.
 */
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Caching;
    public class SoilMapCache
    {
        public static async Task<Stream?> Get(string key)
        {
            try
            {
                var value = await CacheBase<Stream>.GetAsync(EnumCacheType.SoilMap, key);
                // A zero-length value is treated like a miss and returned as null.
                return (value == null || value.Length == 0) ? null : value;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ao acessar chave " + key + ": " + ex.Message);
                Console.WriteLine("Stack: " + ex.StackTrace);
                return null;
            }
        }

        public static async Task Remove(string key)
        {
            try
            {
                // Deletes the entry so the next Get returns null until Set stores it again.
                await CacheBase<Stream>.RemoveAsync(EnumCacheType.SoilMap, key);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ao remover chave " + key + ": " + ex.Message);
                Console.WriteLine("Stack: " + ex.StackTrace);
            }
        }

        public static async Task Set(string key, Stream stream)
        {
            try
            {
                // Seven days is 10080 minutes. A null or empty stream is skipped without any log
                // entry.
                if (stream != null && stream.Length > 0)
                    await CacheBase<Stream>.PutAsync(EnumCacheType.SoilMap, key, stream, minutesToExpire: (int)TimeSpan.FromDays(7).TotalMinutes);
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro Redis ao armazenar chave " + key + ": " + e.Message);
                Console.WriteLine("Stack: " + e.StackTrace);
            }
        }

}
