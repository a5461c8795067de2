using _torveRen.Common.Configuration;
using _torveRen.Common.Security;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace _torveRen.Tests;

[Collection(LocalServices.Name)]
public class ConfigurationTests
{
    [Fact]
    public void AddNorvelixCore_binds_the_section_and_publishes_it()
    {
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { DisableDefaults = true });
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["NorvelixCore:Mongo:DevelopmentNorvelix:Database"] = "memory",
            ["NorvelixCore:CommandQueue:QueuePort"] = "5999",
        });

        builder.AddNorvelixCore();
        using var host = builder.Build();
        try
        {
            var current = NorvelixCoreConfiguration.Current;
            Assert.Equal("memory", current.Mongo.Get(MongoEnvironment.Development, MongoDatabaseEnum.Default).Database);
            Assert.Equal(5999, current.CommandQueue.QueuePort);
            Assert.Same(current, host.Services.GetRequiredService<NorvelixCoreOptions>());
        }
        finally
        {
            LocalServices.Configure();
        }
    }

    [Fact]
    public void AddNorvelixCore_with_a_delegate_starts_from_fresh_options()
    {
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { DisableDefaults = true });

        builder.AddNorvelixCore(options => options.Denox.AppId = "from-code");
        using var host = builder.Build();
        try
        {
            var current = NorvelixCoreConfiguration.Current;
            Assert.Equal("from-code", current.Denox.AppId);
            Assert.Null(current.Mongo.DevelopmentNorvelix.Database);
            Assert.Same(current, host.Services.GetRequiredService<NorvelixCoreOptions>());
        }
        finally
        {
            LocalServices.Configure();
        }
    }

    [Fact]
    public void Passwords_are_encrypted_with_the_configured_key()
    {
        var stored = Cryptography.Encrypt("secret1");
        NorvelixCoreConfiguration.Configure(options => options.CryptographyKey = "OTHERKEY");
        try
        {
            Assert.NotEqual(stored, Cryptography.Encrypt("secret1"));
            Assert.Equal("secret1", Cryptography.Decrypt(Cryptography.Encrypt("secret1")));
        }
        finally
        {
            LocalServices.Configure();
        }
    }

    [Fact]
    public void Current_before_any_configuration_throws_its_message()
    {
        // A fresh load of the library, as a host sees it before it starts.
        var context = new System.Runtime.Loader.AssemblyLoadContext("unconfigured", isCollectible: true);
        try
        {
            var assembly = context.LoadFromAssemblyPath(typeof(NorvelixCoreConfiguration).Assembly.Location);
            var current = assembly.GetType(typeof(NorvelixCoreConfiguration).FullName!)!.GetProperty(nameof(NorvelixCoreConfiguration.Current))!;
            var error = Assert.Throws<System.Reflection.TargetInvocationException>(() => current.GetValue(null));
            Assert.IsType<InvalidOperationException>(error.InnerException);
            Assert.Contains("AddNorvelixCore", error.InnerException!.Message);
        }
        finally
        {
            context.Unload();
        }
    }
}
