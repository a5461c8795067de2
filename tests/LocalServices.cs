using System.Runtime.CompilerServices;
using _torveRen.Common.Configuration;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace _torveRen.Tests;

/// <summary>
/// Starts the library as its host does, with the local settings of tests/appsettings.json
/// (the stand-ins and services that stubs/up starts on this machine).
/// Tests that replace the configuration run alone in this collection.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public static class LocalServices
{
    public const string Name = "Configuration";

    [ModuleInitializer]
    internal static void Configure()
    {
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .Build();
        var options = new NorvelixCoreOptions();
        configuration.GetSection(NorvelixCoreOptions.SectionName).Bind(options);
        NorvelixCoreConfiguration.Configure(options);
        _torveRen.Data.Caching.CacheConnection.Environment = _torveRen.Data.Caching.CacheConnection.CacheEnvironment.Development;
    }
}
