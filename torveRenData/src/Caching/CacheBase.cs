/*
 * Stores and reads typed values in Redis under keys built from an environment prefix, a cache type
 * and a key core. Full values go through Newtonsoft JSON and then Zstandard compression, and are
 * dropped when the compressed form exceeds 5 MB. Pointer entries are plain strings, written and
 * read uncompressed. Each call gets its connection from CacheConnection.GetInstance, and most wrap
 * the Redis command in RetryAsync, so a transient failure is tried up to three times before the
 * outer catch logs it. The write, read and remove methods swallow errors and return default, null
 * or false, so a caller cannot tell a miss from a failure, while the diagnostics at the end let
 * exceptions propagate.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Data.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using StackExchange.Redis;
using System;
using System.Collections;
using System.Threading.Tasks;
using ZstdSharp;

namespace _torveRen.Data.Caching
{
    /// <summary>
    /// T is the type PutAsync serializes and GetAsync and the batch readers deserialize; the
    /// pointer, key and diagnostic members do not use it.
    /// </summary>
    public class CacheBase<T>
    {
        public static async Task PutAsync(EnumCacheType type, string keyCore, T value, int? minutesToExpire = null)
        {
            try
            {
                // Null values, empty collections and blank strings are never written, so a later
                // GetAsync reports a miss for them instead of a stored empty value.
                if (value == null) return;

                if (value is ICollection collection && collection.Count == 0) return;

                if (value is string str && string.IsNullOrWhiteSpace(str)) return;

                var connection = await CacheConnection.GetInstance();

                byte[] bytes;
                using (var stream = new MemoryStream())
                using (var writer = new StreamWriter(stream, new System.Text.UTF8Encoding(false), 1024, leaveOpen: true))
                using (var jsonWriter = new JsonTextWriter(writer))
                {
                    var serializer = CreateSerializer();

                    serializer.Serialize(jsonWriter, value);
                    // Both flushes are needed: JsonTextWriter buffers into the StreamWriter, which
                    // buffers into the MemoryStream, so skipping either would leave the tail of
                    // the JSON out of ToArray.
                    await jsonWriter.FlushAsync();
                    await writer.FlushAsync();

                    stream.Position = 0;
                    bytes = stream.ToArray();
                }

                byte[] compressedValue = Compress(bytes);

                // 5 * 1024 * 1024 = 5,242,880 bytes of compressed output; a larger value is logged
                // and skipped, leaving any earlier value under the key untouched.
                if (compressedValue.Length > 5 * 1024 * 1024)
                {
                    Console.WriteLine($"Valor comprimido excede o limite de {5} MB. Chave ignorada: {keyCore}");
                    return;
                }

                // Without an explicit expiry the entry lives 7 days, which is 10,080 minutes.
                var expirationMinutes = minutesToExpire ?? (int)TimeSpan.FromDays(7).TotalMinutes;

                await RetryAsync(async () =>
                {
                    await connection.Database.StringSetAsync(
                        GetRealRedisKey(type, keyCore),
                        compressedValue,
                        TimeSpan.FromMinutes(expirationMinutes));
                });
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro no PutAsync do Redis: " + e.Message);
                Console.WriteLine("StackTrace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Stores the string as-is, without compression or a blank check, so it must be read with
        /// GetPointerAsync; GetAsync would try to decompress it.
        /// </summary>
        public static async Task PutPointerAsync(EnumCacheType type, string keyCore, string value, int? minutesToExpire = null)
        {
            try
            {
                var connection = await CacheConnection.GetInstance();

                var expirationMinutes = minutesToExpire ?? (int)TimeSpan.FromDays(7).TotalMinutes;

                await RetryAsync(async () =>
                {
                    await connection.Database.StringSetAsync(
                        GetRealRedisKey(type, keyCore),
                        value,
                        TimeSpan.FromMinutes(expirationMinutes));
                });
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro no PutPointerAsync do Redis: " + e.Message);
                Console.WriteLine("StackTrace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// GETDEL returns the old value while deleting it; the returned value is discarded here.
        /// </summary>
        public static async Task RemoveAsync(EnumCacheType type, string keyCore)
        {
            try
            {
                var connection = await CacheConnection.GetInstance();

                await RetryAsync(async () =>
                {
                    await connection.Database.StringGetDeleteAsync(GetRealRedisKey(type, keyCore));
                });
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro no RemoveAsync do Redis: " + e.Message);
                Console.WriteLine("StackTrace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Plain key delete, used for pointer entries.
        /// </summary>
        public static async Task RemovePointerAsync(EnumCacheType type, string keyCore)
        {
            try
            {
                var connection = await CacheConnection.GetInstance();

                await RetryAsync(async () =>
                {
                    await connection.Database.KeyDeleteAsync(GetRealRedisKey(type, keyCore));
                });
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro no RemovePointerAsync do Redis: " + e.Message);
                Console.WriteLine("StackTrace: " + e.StackTrace);
            }
        }

        public static async Task RemoveAllKeysOfType(EnumCacheType type)
        {
            try
            {
                var connection = await CacheConnection.GetInstance();
                // Only the server of the first endpoint is scanned, so keys held on other
                // endpoints are not visited.
                var server = connection.Database.Multiplexer.GetServer(connection.Database.Multiplexer.GetEndPoints().First());

                // Built through GetRealRedisKey with an empty key core, so pointer types whose
                // name holds '_' get the same key shape as their stored keys.
                var keyPrefix = GetRealRedisKey(type, string.Empty);
                int pageSize = 500;

                // KeysAsync pages through matches 500 at a time. For a plain type the pattern,
                // e.g. "pro:users:*", also matches pointer keys "pro:users:pointer:..." of types
                // whose name starts with "users_". Each key is deleted in its own call, outside
                // RetryAsync.
                await foreach (var key in server.KeysAsync(pattern: keyPrefix + "*", pageSize: pageSize))
                {
                    await connection.Database.KeyDeleteAsync(key);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro no RemoveAllKeysOfType do Redis: " + e.Message);
                Console.WriteLine("StackTrace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Shorthand for NewReadManyAsync that keeps only the Values dictionary of its result.
        /// </summary>
        public static async Task<Dictionary<string, T>> NewGetManyAsync(EnumCacheType type, IEnumerable<string> keyCores)
        {
            var result = await NewReadManyAsync(type, keyCores);
            return result.Values;
        }

        public static Task<CacheBatchReadResultHelper<T>> NewReadManyAsync(EnumCacheType type, IEnumerable<string> keyCores)
        {
            // The connection is fetched on the first reader call and reused by later calls through
            // ??=, and one serializer instance serves every Deserialize call of this batch.
            CacheConnection? connection = null;
            var serializer = CacheSerializationHelper.CreateSerializer();

            return CacheBatchHelper.NewReadAsync(
                keyCores,
                async keys =>
                {
                    connection ??= await CacheConnection.GetInstance();
                    var values = Array.Empty<RedisValue>();

                    // One multi-key GET per batch of keys handed in by the helper; Select keeps
                    // key order, so returned values line up with keys by index. The whole call is
                    // retried, not single keys.
                    await RetryAsync(async () =>
                    {
                        values = await connection.Database.StringGetAsync(
                            keys.Select(key => (RedisKey)GetRealRedisKey(type, key)).ToArray());
                    });

                    return values;
                },
                value => CacheSerializationHelper.Deserialize<T>(value, serializer));
        }

        public static async Task<bool?> NewPopulateAsync(
            EnumCacheType type,
            string keyCore,
            T value,
            RedisValue expectedValue,
            int? minutesToExpire = null)
        {
            // A null value, a blank key or compressed output over 5 MB returns false before
            // anything is written; a caught exception returns null; otherwise the caller gets
            // StoreAsync's own answer.
            if (value == null || string.IsNullOrWhiteSpace(keyCore))
                return false;

            try
            {
                var compressed = await CacheSerializationHelper.SerializeAsync(value);
                if (compressed.Length > 5 * 1024 * 1024)
                    return false;

                var connection = await CacheConnection.GetInstance();
                var expiration = TimeSpan.FromMinutes(minutesToExpire ?? (int)TimeSpan.FromDays(7).TotalMinutes);

                // expectedValue goes to CacheConditionalWriteHelper.StoreAsync together with the
                // real key and expiry; this path is not wrapped in RetryAsync.
                return await CacheConditionalWriteHelper.StoreAsync(
                        connection.Database,
                        GetRealRedisKey(type, keyCore),
                        compressed,
                        expectedValue,
                        expiration);
            }
            catch (Exception exception)
            {
                Console.WriteLine("Cache batch population failed: " + exception.GetType().Name);
                return null;
            }
        }

        /// <summary>
        /// Passes RedisValue.Null as the expected value and a fixed 7-day expiry; unlike
        /// NewPopulateAsync it does no check on value or key.
        /// </summary>
        public static async Task<bool?> NewPopulatePointerAsync(EnumCacheType type, string keyCore, string value)
        {
            try
            {
                var connection = await CacheConnection.GetInstance();

                return await CacheConditionalWriteHelper.StoreAsync(
                       connection.Database,
                       GetRealRedisKey(type, keyCore),
                       value,
                       RedisValue.Null,
                       TimeSpan.FromDays(7));
            }
            catch (Exception exception)
            {
                Console.WriteLine("Cache batch pointer population failed: " + exception.GetType().Name);
                return null;
            }
        }

        public static async Task<T?> GetAsync(EnumCacheType type, string keyCore)
        {
            try
            {
                var connection = await CacheConnection.GetInstance();

                RedisValue retrievedValue = RedisValue.Null;

                await RetryAsync(async () =>
                {

                    retrievedValue = await connection.Database.StringGetAsync(
                            GetRealRedisKey(type, keyCore));
                });


                // A missing key yields RedisValue.Null, and an empty value is treated the same
                // way; both return default(T).
                if (retrievedValue.IsNullOrEmpty)
                {
                    return default;
                }

                // Reverses PutAsync: decompress, then JSON with the same serializer setup. Bytes
                // in any other format throw here and are caught below, returning default like a
                // miss.
                var decompressedBytes = Decompress((byte[])retrievedValue);

                using (var stream = new MemoryStream(decompressedBytes))
                using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                using (var jsonReader = new JsonTextReader(reader))
                {
                    var serializer = CreateSerializer();

                    return serializer.Deserialize<T>(jsonReader);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro no GetAsync do Redis: " + e.Message);
                Console.WriteLine("StackTrace: " + e.StackTrace);
                return default;
            }
        }

        public static async Task<string?> GetPointerAsync(EnumCacheType type, string keyCore)
        {
            try
            {
                var connection = await CacheConnection.GetInstance();

                RedisValue retrievedValue = RedisValue.Null;

                await RetryAsync(async () =>
                {

                    retrievedValue = await connection.Database.StringGetAsync(
                            GetRealRedisKey(type, keyCore));
                });

                // The explicit conversion gives null for a missing key.
                return (string)retrievedValue;
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro no GetPointerAsync do Redis: " + e.Message);
                Console.WriteLine("StackTrace: " + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// PutAsync and GetAsync both build their serializer here, so a converter added here
        /// changes writing and reading alike.
        /// </summary>
        private static JsonSerializer CreateSerializer()
        {
            var serializer = new JsonSerializer();
            serializer.Converters.Add(new ObjectIdConverter());
            return serializer;
        }

        /// <summary>
        /// With the defaults: attempt 1 fails, wait 200 ms; attempt 2 fails, wait 400 ms; a third
        /// failure is rethrown to the caller's catch. A maxRetries below 1 runs the action zero
        /// times.
        /// </summary>
        private static async Task RetryAsync(Func<Task> action, int maxRetries = 3, int initialDelayMs = 200)
        {
            int delay = initialDelayMs;
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    await action();
                    break;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Redis tentativa {attempt} falhou: {ex.Message}");
                    if (attempt == maxRetries) throw;
                    await Task.Delay(delay);
                    delay *= 2; // exponential backoff
                }
            }
        }

        private static byte[] Compress(byte[] data)
        {
            using var compressor = new Compressor(0); // 0 = Default Level
            var outputSpan = compressor.Wrap(data.AsSpan());

            return outputSpan.ToArray();
        }

        private static byte[] Decompress(byte[] compressedData)
        {
            using var decompressor = new Decompressor();
            // Decompressed output is only bounded by int.MaxValue bytes.
            var outputSpan = decompressor.Unwrap(compressedData.AsSpan(), maxDecompressedSize: int.MaxValue);
            return outputSpan.ToArray();
        }

        /// <summary>
        /// Pointer types are recognized by '_' in the lower-cased enum name and split at the first
        /// '_' only, so a name like Orders_By_Email gives
        /// "pro:orders:pointer:by_email:&lt;core&gt;"; plain types give
        /// "pro:&lt;type&gt;:&lt;core&gt;". An empty keyCore leaves the trailing colon that
        /// RemoveAllKeysOfType builds its pattern from.
        /// </summary>
        public static string GetRealRedisKey(EnumCacheType type, string keyCore)
        {
            // Exemplo: "pro:users:5f8e..." ou "dev:users:5f8e..."
            var environmentPrefix = CacheConnection.Environment.GetDescription().Replace("_", "-");

            var typeString = type.ToString().ToLower();

            if (typeString.Contains('_'))
            {
                var parts = typeString.Split(['_'], 2);
                return $"{environmentPrefix}:{parts[0]}:pointer:{parts[1]}:{keyCore}";
            }

            return $"{environmentPrefix}:{typeString}:{keyCore}";
        }

        /// <summary>
        /// Synchronous and outside any try, so a connection failure throws to the caller; latency
        /// is measured against the first endpoint only.
        /// </summary>
        public static TimeSpan PingRedis()
        {
            var connection = CacheConnection.GetMultiplexer();

            var server = connection.GetServer(connection.GetEndPoints().First());
            var latency = server.Ping();

            return latency;
        }

        public static Dictionary<string, string>? GetRedisInfo()
        {
            var connection = CacheConnection.GetMultiplexer();

            var server = connection.GetServer(connection.GetEndPoints().First());
            var info = server.Info();

            // INFO comes back as grouped sections; they are flattened into one key-to-value map
            // holding entries such as "used_memory" and "db0".
            var resultado = info.SelectMany(g => g).ToDictionary(i => i.Key, i => i.Value);

            return resultado;
        }

        public static long GetOutstandingMessages()
        {
            var connection = CacheConnection.GetMultiplexer();
            var counters = connection.GetCounters();

            // Counts commands sent but not yet answered, read from the client-side counters of the
            // multiplexer.
            return counters.TotalOutstanding;
        }

        public static long GetMemoryUsage()
        {
            var info = GetRedisInfo();

            // -1 marks a missing or unparsable used_memory entry; otherwise the value is in bytes.
            if (info.TryGetValue("used_memory", out var usedMemory) && long.TryParse(usedMemory, out long memory))
            {
                return memory;
            }

            return -1;
        }

        public static int GetConnectedClients()
        {
            var info = GetRedisInfo();

            if (info.TryGetValue("connected_clients", out var connectedClients) && int.TryParse(connectedClients, out int numClients))
            {
                return numClients;
            }

            return -1;
        }

        public static int GetKeyCount()
        {
            var info = GetRedisInfo();
            // The db0 entry reads like "keys=42,expires=3,avg_ttl=0": text after "keys=" is cut at
            // the first comma, giving 42. Only database 0 is counted, and -1 is returned when its
            // entry is absent.
            if (info.TryGetValue("db0", out var dbInfo) && dbInfo.Contains("keys="))
            {
                return int.Parse(dbInfo.Split(["keys="], StringSplitOptions.None)[1].Split(',', StringSplitOptions.None)[0]);
            }

            return -1;
        }
    }
}
