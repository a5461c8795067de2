/*
 * Writes a cache entry with an expiry only if the key still holds what the caller last saw: a null
 * expected value means set-only-if-absent, and otherwise a server-side Lua script compares and
 * sets atomically.
 */
using StackExchange.Redis;

namespace _torveRen.Data.Helpers
{
    public static class CacheConditionalWriteHelper
    {
        /// <summary>
        /// A missing key makes GET return false, which never equals ARGV[1], so the script then
        /// returns 0 and writes nothing.
        /// </summary>
        private const string ReplaceObservedValueScript =
            "if redis.call('GET', KEYS[1]) ~= ARGV[1] then return 0 end " +
            "redis.call('SET', KEYS[1], ARGV[2], 'PX', ARGV[3]); return 1";

        public static async Task<bool> StoreAsync(
            IDatabase database,
            RedisKey key,
            RedisValue value,
            RedisValue expectedValue,
            TimeSpan expiry)
        {
            if (expectedValue.IsNull)
            {
                return await database.StringSetAsync(key, value, expiry, When.NotExists);
            }
            RedisResult result = await database.ScriptEvaluateAsync(
                ReplaceObservedValueScript,
                new[] { key },
                new[] { expectedValue, value, (RedisValue)(long)expiry.TotalMilliseconds });
            return (long)result == 1;
        }
    }
}
