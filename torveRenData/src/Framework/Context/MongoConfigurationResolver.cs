using _torveRen.Common.Configuration;
using MongoDB.Driver;
using MongoDB.Driver.Core.Configuration;

namespace _torveRen.Data.Framework.Context;

/// <summary>
/// Static entry point that gives data-access code the Mongo connection settings.
/// </summary>
internal static class MongoConfigurationResolver
{
    public static MongoConnectionOptions Get(MongoEnvironment environment, MongoDatabaseEnum database)
    {
        // Reads the current configuration on every call, so nothing is cached here.
        return NorvelixCoreConfiguration.Current.Mongo.Get(environment, database);
    }

    /// <summary>
    /// The configured scheme ("mongodb" or "mongodb+srv"); SRV where none is configured.
    /// </summary>
    public static ConnectionStringScheme Scheme(MongoConnectionOptions options)
    {
        return string.Equals(options.Scheme, "mongodb", StringComparison.OrdinalIgnoreCase) ? ConnectionStringScheme.MongoDB : ConnectionStringScheme.MongoDBPlusSrv;
    }

    /// <summary>
    /// SRV names a host alone; the plain scheme takes "host" or "host:port".
    /// </summary>
    public static MongoServerAddress Server(ConnectionStringScheme scheme, string dns)
    {
        return scheme == ConnectionStringScheme.MongoDB ? MongoServerAddress.Parse(dns) : new MongoServerAddress(dns);
    }
}
