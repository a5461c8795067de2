/*
 * Loads entities by id cache-first. Ids that do not parse as ObjectId are dropped, and the rest
 * are normalized and de-duplicated. Only the ids the cache reader did not return go to the
 * database reader, and each row it finds is written back through a store callback. NewReadAsync
 * fills a CacheBatchReadResultHelper, reading keys in chunks of 100 and keeping undecodable
 * entries apart as CorruptValues. The second loader hands that result to PopulateMissingAsync,
 * which gives store each corrupt raw value as the value it expects to find, and stops writing once
 * the cache reports unavailable. Results follow the input id order, repeats included.
 */
using _torveRen.Common.Extension;
using MongoDB.Bson;
using StackExchange.Redis;

namespace _torveRen.Data.Helpers
{
    public static class CacheBatchHelper
    {
        public static async Task<List<T>> NewLoadAsync<T>(
            IEnumerable<string> ids,
            Func<List<string>, Task<Dictionary<string, T>>> readCache,
            Func<List<string>, IEnumerable<T>> readDatabase,
            Func<T, string> getId,
            Func<T, Task> store
        ) where T : class
        {
            // Parsing and re-stringing each id gives one canonical form, so the same ObjectId
            // written differently still matches the same cache key and database row.
            List<string> validIds = ids
                .Where(id => ObjectId.TryParse(id, out _))
                .Select(id => ObjectId.Parse(id).ToString())
                .ToList();
            // validIds keeps order and duplicates for the returned list; only distinctIds is sent
            // to the cache and the database.
            List<string> distinctIds = validIds.Distinct().ToList();

            if (distinctIds.Count == 0) return new List<T>();

            Dictionary<string, T> values = await readCache(distinctIds);
            List<string> missingIds = distinctIds.Where(id => !values.ContainsKey(id)).ToList();

            if (missingIds.Count > 0)
            {
                // A null sequence counts as empty. Each row is stored before the next is read, and
                // this overload does not check that a row's id was one of missingIds.
                foreach (T item in readDatabase(missingIds) ?? Enumerable.Empty<T>())
                {
                    if (item==null) continue;
                    string id = getId(item);
                    values[id] = item;
                    await store(item);
                }
            }

            // Example: ids [a, b, a, "x"], with a cached and b in neither store, returns [A, A];
            // "x" fails to parse and b has no value.
            return validIds
                .Where(values.ContainsKey)
                .Select(id => values[id])
                .ToList();
        }

        public static async Task<List<T>> NewLoadAsync<T>(
            IEnumerable<string>? ids,
            Func<List<string>, Task<CacheBatchReadResultHelper<T>>> readCache,
            Func<List<string>, IEnumerable<T>> readDatabase,
            Func<T, string> getId,
            Func<T, RedisValue, Task<bool?>> store) where T : class
        {
            // Unlike the first overload, a null ids sequence is accepted and gives an empty list.
            List<string> validIds = (ids ?? Enumerable.Empty<string>())
                .Where(id => ObjectId.TryParse(id, out _))
                .Select(id => ObjectId.Parse(id).ToString())
                .ToList();
            List<string> distinctIds = validIds.Distinct().ToList();

            if (distinctIds.Count == 0) return new List<T>();

            CacheBatchReadResultHelper<T> cache = await readCache(distinctIds);
            List<string> missingIds = distinctIds.Where(id => !cache.Values.ContainsKey(id)).ToList();

            await PopulateMissingAsync(cache, missingIds, readDatabase, getId, store);

            return validIds
                .Where(cache.Values.ContainsKey)
                .Select(id => cache.Values[id])
                .ToList();
        }

        private static async Task PopulateMissingAsync<T>(
            CacheBatchReadResultHelper<T> cache,
            List<string> missingIds,
            Func<List<string>, IEnumerable<T>> readDatabase,
            Func<T, string> getId,
            Func<T, RedisValue, Task<bool?>> store
        ) where T : class
        {
            if (missingIds.Count == 0) return;

            // Rows whose id was not requested are skipped, so a broad database query cannot add or
            // overwrite other keys.
            HashSet<string> requested = new HashSet<string>(missingIds);
            foreach (T item in readDatabase(missingIds) ?? Enumerable.Empty<T>())
            {
                if (item == null)
                {
                    continue;
                }

                string id = getId(item);
                if (!requested.Contains(id))
                {
                    continue;
                }

                // The value is kept for the result even if the cache write below is skipped or
                // fails.
                cache.Values[id] = item;

                // Once the cache is marked unavailable, later rows are still collected but no
                // longer written.
                if (!cache.IsAvailable)
                {
                    continue;
                }

                try
                {
                    // A corrupt entry's raw value is passed as the expected current value so store
                    // can replace exactly that entry; otherwise RedisValue.Null is passed.
                    RedisValue expectedValue = cache.CorruptValues.TryGetValue(id, out RedisValue value)
                        ? value
                        : RedisValue.Null;
                    bool? stored = await store(item, expectedValue);
                    // Only a null result disables further writes; false, such as a lost
                    // conditional write, does not.
                    if (!stored.HasValue)
                    {
                        cache.IsAvailable = false;
                    }
                }
                catch (Exception e)
                {
                     // Any exception disables further writes for this batch; only the exception
                     // type name is logged.
                     cache.IsAvailable = false;                    
                     Console.WriteLine("Cache batch population failed: " + e.GetType().Name);
                }
            }
        }

        public static async Task<CacheBatchReadResultHelper<T>> NewReadAsync<T>(
            IEnumerable<string> keyCores,
            Func<List<string>, Task<RedisValue[]>> readCache,
            Func<RedisValue, T> deserialize)
        {
            CacheBatchReadResultHelper<T> result = new CacheBatchReadResultHelper<T>();
            // Blank keys are dropped and duplicates removed before reading.
            List<string> keys = (keyCores ?? Enumerable.Empty<string>())
                .Where(key => !string.IsNullOrWhiteSpace(key))
                .Distinct()
                .ToList();
            try
            {
                // Example: 250 keys are read as chunks of 100, 100 and 50.
                for (int i = 0; i < keys.Count; i += 100)
                {
                    List<string> batchKeys = keys.GetRange(i, Math.Min(100, keys.Count - i));
                    RedisValue[] values = await readCache(batchKeys);
                    // A missing or wrong-length reply would misalign keys and values, so it is
                    // treated as a failed read.
                    if (values == null || values.Length != batchKeys.Count)
                    {
                        throw new InvalidOperationException("Invalid cache batch response.");
                    }
                    ReadValues(result, batchKeys, values, deserialize);
                }
            }
            catch (Exception e)
            {
                // Chunks read before the failure keep their values; keys from later chunks simply
                // look missing to the caller.
                result.IsAvailable = false;
                Console.WriteLine("Cache batch read failed: " + e.GetType().Name);
            }
            if (result.CorruptValues.Count > 0)
            {
                Console.WriteLine($"Cache batch corrupt entries: {result.CorruptValues.Count}");
            }
            return result;
        }

        /// <summary>
        /// A null value is a cache miss. A value that throws or deserializes to null is recorded in
        /// CorruptValues under its key.
        /// </summary>
        private static void ReadValues<T>(
            CacheBatchReadResultHelper<T> result,
            List<string> keys,
            RedisValue[] values,
            Func<RedisValue, T> deserialize)
        {
            for (int i = 0; i < keys.Count; i++)
            {
                if (values[i].IsNull)
                {
                    continue;
                }
                try
                {
                    T? item = deserialize(values[i]);
                    if (item != null)
                    {
                        result.Values[keys[i]] = item;
                        continue;
                    }
                }
                catch
                {
                }
                result.CorruptValues[keys[i]] = values[i];
            }
        }
    }

    /// <summary>
    /// Result of a batch cache read, which the second NewLoadAsync fills further with database
    /// rows.
    /// </summary>
    public sealed class CacheBatchReadResultHelper<T>
    {
        public Dictionary<string, T> Values { get; }

        public Dictionary<string, RedisValue> CorruptValues { get; } = new Dictionary<string, RedisValue>();

        /// <summary>
        /// Starts true. NewReadAsync clears it on a failed read, and PopulateMissingAsync clears it
        /// on a failed write.
        /// </summary>
        public bool IsAvailable { get; set; } = true;

        /// <summary>
        /// A supplied dictionary is used as is, so later additions to Values show up in it.
        /// </summary>
        public CacheBatchReadResultHelper(Dictionary<string, T>? values = null)
        {
            Values = values ?? new Dictionary<string, T>();
        }
    }
}
