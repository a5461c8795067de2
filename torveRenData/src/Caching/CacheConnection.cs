/*
 * Holds one process-wide Redis multiplexer, built lazily on first use with fixed timeouts and
 * retry settings and a server picked from the static Environment. GetInstance and GetMultiplexer
 * read the same Lazy, so every caller shares one connection; Reset installs a new Lazy and
 * disposes the old multiplexer if it was built. Environment also feeds the key prefix CacheBase
 * puts on every key.
 */
using StackExchange.Redis;
using System.ComponentModel;
using System.Reflection;

namespace _torveRen.Data.Caching
{
    public sealed class CacheConnection
    {
        public enum CacheEnvironment
        {
            [Description("pro")]
            Production,
            [Description("dev")]
            Development
        }

        private static readonly Func<ConnectionMultiplexer> _connectionFactory = () =>
        {
            // Environment is read when the multiplexer is built (first use, or first use after
            // Reset); changing it in between alters key prefixes but not the server chosen.
            var config = ConfigurationOptions.Parse(Environment == CacheEnvironment.Production ? "redis.internal.example:6379" : "127.0.0.1:6379");

            config.ClientName = Assembly.GetExecutingAssembly().FullName;
            // With AbortOnConnectFail off, Connect returns even when the server is down and keeps
            // reconnecting in the background, with backoff starting at 1000 ms, instead of
            // throwing on first use.
            config.AbortOnConnectFail = false;
            config.ConnectRetry = 3;
            config.ConnectTimeout = 3000;
            config.AsyncTimeout = 5000;
            config.SyncTimeout = 5000;
            config.ReconnectRetryPolicy = new ExponentialRetry(1000);
            config.AllowAdmin = true;
            config.KeepAlive = 60;

            return ConnectionMultiplexer.Connect(config);
        };

        /// <summary>
        /// Not readonly so Reset can swap it; Lazy's default thread-safe mode builds the
        /// multiplexer once even under concurrent first access.
        /// </summary>
        private static Lazy<ConnectionMultiplexer> _lazyConnection = new(_connectionFactory);

        public IDatabase Database { get; }
        private ConnectionMultiplexer Redis { get; }

        private CacheConnection(ConnectionMultiplexer redis)
        {
            Redis = redis;
            Database = redis.GetDatabase();
        }

        public static ConnectionMultiplexer GetMultiplexer()
        {
            return _lazyConnection.Value;
        }

        /// <summary>
        /// Returns an already completed task, so the first call blocks on the synchronous Connect;
        /// each call wraps the shared multiplexer in a new object.
        /// </summary>
        public static Task<CacheConnection> GetInstance()
        {
            return Task.FromResult(new CacheConnection(_lazyConnection.Value));
        }

        public static void Reset()
        {
            var old = Interlocked.Exchange(ref _lazyConnection, new Lazy<ConnectionMultiplexer>(_connectionFactory));
            if (old.IsValueCreated)
            {
                // A fresh Lazy is installed first, so the next access builds a new multiplexer.
                old.Value.Dispose();
            }
        }

        public static CacheEnvironment Environment { get; set; } = CacheEnvironment.Production;
    }
}
