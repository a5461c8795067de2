/*
 * Registers a NorvelixCoreOptions singleton in a dependency-injection container, taking its values
 * from a configuration section, a caller-supplied delegate or a secret held in AWS Secrets
 * Manager. Each path also passes the options to NorvelixCoreConfiguration.Configure, either
 * directly or through NorvelixCoreSecretsManagerLoader. The IHostApplicationBuilder overloads
 * check the builder and forward to the IServiceCollection overloads, using builder.Services and
 * builder.Configuration. The secret overloads that take strings pack their arguments into
 * NorvelixCoreSecretsManagerOptions and defer to the overload that takes that object.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace _torveRen.Common.Configuration;

public static class NorvelixCoreBuilderExtensions
{
    public static IServiceCollection AddNorvelixCore(
        this IServiceCollection services,
        IConfiguration configuration,
        string sectionName = NorvelixCoreOptions.SectionName)
    {
        if (services == null)
            throw new ArgumentNullException(nameof(services));
        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        var options = new NorvelixCoreOptions();
        // GetSection returns an empty section rather than null when the key is absent, and Bind
        // sets only the keys it finds, so a missing section leaves the freshly constructed
        // defaults in place.
        configuration.GetSection(sectionName).Bind(options);

        // The static is updated before the container is built, so code using
        // NorvelixCoreConfiguration.Current works even without resolving the service.
        NorvelixCoreConfiguration.Configure(options);
        // Registered under its concrete type, so consumers resolve NorvelixCoreOptions directly
        // rather than through IOptions.
        services.AddSingleton(options);

        return services;
    }

    public static IServiceCollection AddNorvelixCore(
        this IServiceCollection services,
        Action<NorvelixCoreOptions> configure)
    {
        if (services == null)
            throw new ArgumentNullException(nameof(services));

        // The delegate runs inside Configure, and the next line reads Current once, at
        // registration time, so the singleton is whatever Current holds right after this call.
        NorvelixCoreConfiguration.Configure(configure);
        services.AddSingleton(NorvelixCoreConfiguration.Current);

        return services;
    }

    public static Task<IServiceCollection> AddNorvelixCoreFromAwsSecretAsync(
        this IServiceCollection services,
        string secretId,
        string region = null,
        string sectionName = NorvelixCoreOptions.SectionName,
        CancellationToken cancellationToken = default)
    {
        // With only a secret id, for example AddNorvelixCoreFromAwsSecretAsync("my-secret"),
        // Region stays null and the loader builds a client with the SDK's default region
        // resolution.
        return services.AddNorvelixCoreFromAwsSecretAsync(new NorvelixCoreSecretsManagerOptions
        {
            SecretId = secretId,
            Region = region,
            SectionName = sectionName,
        }, cancellationToken);
    }

    public static async Task<IServiceCollection> AddNorvelixCoreFromAwsSecretAsync(
        this IServiceCollection services,
        NorvelixCoreSecretsManagerOptions secretOptions,
        CancellationToken cancellationToken = default)
    {
        if (services == null)
            throw new ArgumentNullException(nameof(services));

        // The loader fetches the secret and also applies the options to NorvelixCoreConfiguration
        // before they are registered here; a blank SecretId, an AWS error or bad JSON propagates,
        // and nothing is registered.
        var options = await NorvelixCoreSecretsManagerLoader.LoadAsync(secretOptions, cancellationToken);
        services.AddSingleton(options);

        return services;
    }

    public static IHostApplicationBuilder AddNorvelixCore(
        this IHostApplicationBuilder builder,
        string sectionName = NorvelixCoreOptions.SectionName)
    {
        if (builder == null)
            throw new ArgumentNullException(nameof(builder));

        // Binding happens immediately against the host's merged configuration, so only sources
        // added to builder.Configuration before this call are seen.
        builder.Services.AddNorvelixCore(builder.Configuration, sectionName);
        return builder;
    }

    public static IHostApplicationBuilder AddNorvelixCore(
        this IHostApplicationBuilder builder,
        Action<NorvelixCoreOptions> configure)
    {
        if (builder == null)
            throw new ArgumentNullException(nameof(builder));

        builder.Services.AddNorvelixCore(configure);
        return builder;
    }

    public static Task<IHostApplicationBuilder> AddNorvelixCoreFromAwsSecretAsync(
        this IHostApplicationBuilder builder,
        string secretId,
        string region = null,
        string sectionName = NorvelixCoreOptions.SectionName,
        CancellationToken cancellationToken = default)
    {
        return builder.AddNorvelixCoreFromAwsSecretAsync(new NorvelixCoreSecretsManagerOptions
        {
            SecretId = secretId,
            Region = region,
            SectionName = sectionName,
        }, cancellationToken);
    }

    public static async Task<IHostApplicationBuilder> AddNorvelixCoreFromAwsSecretAsync(
        this IHostApplicationBuilder builder,
        NorvelixCoreSecretsManagerOptions secretOptions,
        CancellationToken cancellationToken = default)
    {
        if (builder == null)
            throw new ArgumentNullException(nameof(builder));

        // The services overload changes builder.Services in place and returns that same
        // collection, so its result is not needed here.
        await builder.Services.AddNorvelixCoreFromAwsSecretAsync(secretOptions, cancellationToken);
        return builder;
    }
}
