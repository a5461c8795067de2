/*
 * Holds the application's core settings as a tree of option objects, published process-wide
 * through one static slot. A host builds an options instance, either directly or by running a
 * delegate against a fresh one, and hands it to Configure. Code that needs settings then reads
 * Current, which throws until Configure has run; IsConfigured lets callers check first. Require
 * turns an optional string setting into a mandatory one where it is used. MongoOptions.Get picks
 * one of four connection sections by environment and database.
 */
namespace _torveRen.Common.Configuration;

/// <summary>
/// Process-wide holder for the options; every Configure call replaces the previous value, with no
/// locking.
/// </summary>
public static class NorvelixCoreConfiguration
{
    /// <summary>
    /// Null until the first Configure call. Both Configure overloads only ever store a non-null
    /// instance, and nothing else assigns this field, so once IsConfigured turns true it stays
    /// true.
    /// </summary>
    private static NorvelixCoreOptions? current;

    /// <summary>
    /// Throws instead of returning null, so any use before startup configuration fails with a clear
    /// message.
    /// </summary>
    public static NorvelixCoreOptions Current => current ?? throw new InvalidOperationException(
        "Norvelix Core configuration was not initialized. Configure it during application startup with AddNorvelixCore(...) using the 'NorvelixCore' configuration section.");

    /// <summary>
    /// Lets callers probe for configuration without catching the exception Current throws.
    /// </summary>
    public static bool IsConfigured => current != null;

    public static void Configure(NorvelixCoreOptions options)
    {
        // The null check runs before the assignment, so a null argument throws and leaves any
        // earlier configuration in place.
        current = options ?? throw new ArgumentNullException(nameof(options));
    }

    /// <summary>
    /// The delegate runs against fresh options, so earlier configuration is never carried over into
    /// the new instance.
    /// </summary>
    public static void Configure(Action<NorvelixCoreOptions> configure)
    {
        if (configure == null)
            throw new ArgumentNullException(nameof(configure));

        var options = new NorvelixCoreOptions();
        // If the delegate throws, Configure(options) is never reached and the previously stored
        // options remain current.
        configure(options);
        // Stores the very object the delegate edited, so anyone still holding that reference and
        // changing it later also changes what Current returns.
        Configure(options);
    }

    /// <summary>
    /// Treats null, empty and whitespace-only values alike as missing; the error names the setting
    /// but not its value.
    /// </summary>
    public static string Require(string? value, string name)
    {
        if (string.IsNullOrWhiteSpace(value))
            throw new InvalidOperationException($"Norvelix Core configuration value '{name}' was not provided.");

        // Returns the input unchanged, surrounding whitespace included; for example, " abc " comes
        // back as " abc ".
        return value;
    }
}

/// <summary>
/// Every nested section is pre-created, so callers can read deep properties without null checks
/// even when the source omits them.
/// </summary>
public class NorvelixCoreOptions
{
    /// <summary>
    /// Matches the section name quoted in Current's error message.
    /// </summary>
    public const string SectionName = "NorvelixCore";

    public MongoOptions Mongo { get; set; } = new MongoOptions();
    public AwsOptions Aws { get; set; } = new AwsOptions();
    public RabbitMqOptions CommandQueue { get; set; } = new RabbitMqOptions();
    public DenoxOptions Denox { get; set; } = new DenoxOptions();
    public CieloOptions Cielo { get; set; } = new CieloOptions();
    public BoletoBancoBrasilOptions BoletoBancoBrasil { get; set; } = new BoletoBancoBrasilOptions();
    public BoletoBradescoOptions BoletoBradesco { get; set; } = new BoletoBradescoOptions();
    public GoogleMapsOptions GoogleMaps { get; set; } = new GoogleMapsOptions();
    public EmailSettingsOptions EmailSettings { get; set; } = new EmailSettingsOptions();
    /// <summary>
    /// The 8-character key of Security.Cryptography.
    /// </summary>
    public string? CryptographyKey { get; set; }
}

public enum MongoEnvironment
{
    Production,
    Development
}

public enum MongoDatabaseEnum
{
    Default,
    Norvelix,
    Jimi
}

public class MongoOptions
{
    /// <summary>
    /// Holds four fixed slots, one for each pairing of environment and database family. Only Get
    /// chooses among them.
    /// </summary>
    public MongoConnectionOptions ProductionNorvelix { get; set; } = new MongoConnectionOptions();
    public MongoConnectionOptions DevelopmentNorvelix { get; set; } = new MongoConnectionOptions();
    public MongoConnectionOptions ProductionJimi { get; set; } = new MongoConnectionOptions();
    public MongoConnectionOptions DevelopmentJimi { get; set; } = new MongoConnectionOptions();

    /// <summary>
    /// Only Jimi selects the Jimi connections; Default and Norvelix both map to the Norvelix ones.
    /// </summary>
    public MongoConnectionOptions Get(MongoEnvironment environment, MongoDatabaseEnum database)
    {
        if (database == MongoDatabaseEnum.Jimi)
        {
            // Any environment other than Development falls through to production.
            return environment == MongoEnvironment.Development ? DevelopmentJimi : ProductionJimi;
        }

        // For example, Get(Production, Default) and Get(Production, Norvelix) both return
        // ProductionNorvelix. An environment value outside the enum also lands here on
        // ProductionNorvelix.
        return environment == MongoEnvironment.Development ? DevelopmentNorvelix : ProductionNorvelix;
    }
}

public class MongoConnectionOptions
{
    public string? Database { get; set; }
    public string? Replicaset { get; set; }
    public string? User { get; set; }
    public string? Password { get; set; }
    public string? Scheme { get; set; }
    public string? Dns { get; set; }
    public string? DnsWithArchive { get; set; }
    public bool IsDebugging { get; set; }
    public string? DiagnosticDatabase { get; set; }
    public string? DiagnosticUser { get; set; }
    public string? DiagnosticPassword { get; set; }
}

public class AwsOptions
{
    public AwsCredentialsOptions S3 { get; set; } = new AwsCredentialsOptions();
    public AwsCredentialsOptions CloudWatch { get; set; } = new AwsCredentialsOptions();
    public SmtpOptions Smtp { get; set; } = new SmtpOptions();
}

public class AwsCredentialsOptions
{
    public string? AccessKey { get; set; }
    public string? SecretKey { get; set; }
    public string? GeneralBucket { get; set; }
}

public class SmtpOptions
{
    public string? Host { get; set; }
    /// <summary>
    /// Defaults to 0 when the source gives no value.
    /// </summary>
    public int Port { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public bool EnableSsl { get; set; }
}

public class RabbitMqOptions
{
    public string? Server { get; set; }
    /// <summary>
    /// Defaults to 0 when absent, just like the other int settings here.
    /// </summary>
    public int QueuePort { get; set; }
    public string? Queue { get; set; }
    public string? User { get; set; }
    public string? Password { get; set; }
}

public class DenoxOptions
{
    public string? AppId { get; set; }
    public string? AppToken { get; set; }
    public string? CompanyId { get; set; }
}

public class CieloOptions
{
    public string? Url { get; set; }
    /// <summary>
    /// Each live value has a paired Test value, and nothing in these options chooses between them.
    /// </summary>
    public string? UrlTest { get; set; }
    public string? Number { get; set; }
    public string? NumberTest { get; set; }
    public string? Key { get; set; }
    public string? KeyTest { get; set; }
    /// <summary>
    /// Reads as 0 when not supplied, so a missing value is indistinguishable from an explicit zero.
    /// </summary>
    public int MaxNumberInstalments { get; set; }
}

public class BoletoBancoBrasilOptions
{
    public string? Convenio17019 { get; set; }
    public string? Carteira17019 { get; set; }
    public string? Cnpj { get; set; }
    public string? Nome { get; set; }
    public string? Agencia { get; set; }
    public string? AgenciaDigito { get; set; }
    public string? ContaCorrente { get; set; }
    public string? ContaCorrenteDigito { get; set; }
    /// <summary>
    /// Defaults to 0 when unset, and the Bradesco options carry their own separate copy of this
    /// setting.
    /// </summary>
    public int NumberOfDaysToProtest { get; set; }
}

public class BoletoBradescoOptions
{
    public string? Cnpj { get; set; }
    public string? Nome { get; set; }
    public string? Agencia { get; set; }
    public string? AgenciaDigito { get; set; }
    public string? ContaCorrente { get; set; }
    public string? ContaCorrenteDigito { get; set; }
    public string? Carteira { get; set; }
    public string? CodigoEscritural { get; set; }
    public int NumberOfDaysToProtest { get; set; }
}

public class GoogleMapsOptions
{
    public string? MapClientId { get; set; }
    public string? MapCryptoKey { get; set; }
}

public class EmailSettingsOptions
{
    public string? Contact { get; set; }
    public string? Attendance { get; set; }
    public string? Scheduling { get; set; }
    public string? Finance { get; set; }
    public string? Dev { get; set; }
    public string? Administrator { get; set; }
    public string? SupportVodafone { get; set; }
    public string? SupportEseye { get; set; }
    public string? SupportNorvelix { get; set; }
    public string? SupportRendavio { get; set; }
}
