using _torveRen.Common.Configuration;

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
}
