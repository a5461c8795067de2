using StackExchange.Redis;
using System.ComponentModel;
using System.Reflection;

namespace _torveRen.Data.Caching
{
    /// <summary>
    /// Holds one process-wide multiplexer; instances are cheap wrappers created on every
    /// GetInstance call.
    /// </summary>
    public sealed class CacheConnection
    {
        public enum CacheEnvironment
        {
            [Description("pro")]
            Production,
            [Description("dev")]
            Development
        }

        private static readonly Lazy<ConnectionMultiplexer> _lazyConnection = new(() =>
        {
            // Environment is read once, on first use of the multiplexer; changing it later alters
            // key prefixes but not the server chosen.
            var config = ConfigurationOptions.Parse(Environment == CacheEnvironment.Production ? "redis.internal.example:6379" : "127.0.0.1:6379");

            config.ClientName = Assembly.GetExecutingAssembly().FullName;
            // With AbortOnConnectFail off, Connect returns even if the server is down and keeps
            // retrying in the background.
            config.AbortOnConnectFail = false;
            config.ConnectRetry = 3;
            config.ConnectTimeout = 3000;
            config.AsyncTimeout = 5000;
            config.SyncTimeout = 5000;
            config.ReconnectRetryPolicy = new ExponentialRetry(1000);
            // AllowAdmin is needed for the server-level KEYS scan and INFO calls in CacheBase.
            config.AllowAdmin = true;
            config.KeepAlive = 60;

            return ConnectionMultiplexer.Connect(config);
        });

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

        public static Task<CacheConnection> GetInstance()
        {
            return Task.FromResult(new CacheConnection(_lazyConnection.Value));
        }

        public static void Reset()
        {
            if (_lazyConnection.IsValueCreated)
            {
                // After Dispose the Lazy keeps returning the disposed multiplexer; it is never
                // rebuilt.
                _lazyConnection.Value.Dispose();
            }
        }

        public static CacheEnvironment Environment { get; set; } = CacheEnvironment.Production;
    }
}
