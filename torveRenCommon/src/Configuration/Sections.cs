using _torveRen.Common.Configuration;

namespace _torveRen.Setup.Configuration.Sections;

// Static readers of the started configuration (NorvelixCoreConfiguration.Current), under the
// names the callers use.

public static class AwsS3Settings
{
    public static string AccessKey => NorvelixCoreConfiguration.Current.Aws.S3.AccessKey;
    public static string SecreteKey => NorvelixCoreConfiguration.Current.Aws.S3.SecretKey;
    public static string GeneralBucket => NorvelixCoreConfiguration.Current.Aws.S3.GeneralBucket;
}

public static class CommandSettings
{
    public static string Server => NorvelixCoreConfiguration.Current.CommandQueue.Server;
    public static int QueuePort => NorvelixCoreConfiguration.Current.CommandQueue.QueuePort;
    public static string Queue => NorvelixCoreConfiguration.Current.CommandQueue.Queue;
    public static string User => NorvelixCoreConfiguration.Current.CommandQueue.User;
    public static string Password => NorvelixCoreConfiguration.Current.CommandQueue.Password;
}

public static class DenoxSettings
{
    public static string AppId => NorvelixCoreConfiguration.Current.Denox.AppId;
    public static string AppToken => NorvelixCoreConfiguration.Current.Denox.AppToken;
    public static string CompanyId => NorvelixCoreConfiguration.Current.Denox.CompanyId;
}

public static class CieloSettings
{
    public static string Url => NorvelixCoreConfiguration.Current.Cielo.Url;
    public static string UrlTest => NorvelixCoreConfiguration.Current.Cielo.UrlTest;
    public static string Number => NorvelixCoreConfiguration.Current.Cielo.Number;
    public static string NumberTest => NorvelixCoreConfiguration.Current.Cielo.NumberTest;
    public static string Key => NorvelixCoreConfiguration.Current.Cielo.Key;
    public static string KeyTest => NorvelixCoreConfiguration.Current.Cielo.KeyTest;
    public static int MaxNumberInstalments => NorvelixCoreConfiguration.Current.Cielo.MaxNumberInstalments;
}

public static class BoletoBradescoSettings
{
    public static string CNPJ => NorvelixCoreConfiguration.Current.BoletoBradesco.Cnpj;
    public static string Nome => NorvelixCoreConfiguration.Current.BoletoBradesco.Nome;
    public static string Agencia => NorvelixCoreConfiguration.Current.BoletoBradesco.Agencia;
    public static string AgenciaDigito => NorvelixCoreConfiguration.Current.BoletoBradesco.AgenciaDigito;
    public static string ContaCorrente => NorvelixCoreConfiguration.Current.BoletoBradesco.ContaCorrente;
    public static string ContaCorrenteDigito => NorvelixCoreConfiguration.Current.BoletoBradesco.ContaCorrenteDigito;
    public static string Carteira => NorvelixCoreConfiguration.Current.BoletoBradesco.Carteira;
    public static string CodigoEscritural => NorvelixCoreConfiguration.Current.BoletoBradesco.CodigoEscritural;
}

public static class BoletoBancoBrasilSettings
{
    public static string Carteira17019 => NorvelixCoreConfiguration.Current.BoletoBancoBrasil.Carteira17019;
}

public static class GoogleSettings
{
    public static string MapClientId => NorvelixCoreConfiguration.Current.GoogleMaps.MapClientId;
    public static string MapCryptoKey => NorvelixCoreConfiguration.Current.GoogleMaps.MapCryptoKey;
}

public static class EmailSettings
{
    public static string Contact => NorvelixCoreConfiguration.Current.EmailSettings.Contact;
    public static string Attendance => NorvelixCoreConfiguration.Current.EmailSettings.Attendance;
    public static string Scheduling => NorvelixCoreConfiguration.Current.EmailSettings.Scheduling;
    public static string Finance => NorvelixCoreConfiguration.Current.EmailSettings.Finance;
    public static string Dev => NorvelixCoreConfiguration.Current.EmailSettings.Dev;
    public static string Administrator => NorvelixCoreConfiguration.Current.EmailSettings.Administrator;
    public static string SupportVodafone => NorvelixCoreConfiguration.Current.EmailSettings.SupportVodafone;
}

public static class GeometrySettings
{
    public const double EarthRadiusInKm = 6371;
}
