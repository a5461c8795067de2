using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Notification;
using _torveRen.Data.Proxies.User;
using MongoDB.Bson;
using MongoDB.Driver;
using Newtonsoft.Json.Linq;
using Xunit;
using Device = _torveRen.Common.Domain.Device;
using User = _torveRen.Common.Domain.User;
using Sms = _torveRen.Data.Framework.Sms.Sender;

namespace _torveRen.Tests;

/// <summary>
/// SMS are queued in MongoDB's OutgoingSms (ESEYE SIMs are also posted to the provider, here the
/// outside-web stand-in); push notifications go to Firebase through the stand-in, which records them.
/// </summary>
public class SmsPushTests
{
    private static readonly HttpClient StandIn = new(new HttpClientHandler { UseProxy = false }) { BaseAddress = new Uri("http://127.0.0.1:3128/__seed/") };
    private static JArray Recorded(string service) => JArray.Parse(StandIn.GetStringAsync(service).Result);
    private static List<OutgoingSms> QueuedSms(Func<OutgoingSms, bool> where) =>
        MongoStandInTests.Database.GetCollection<OutgoingSms>(nameof(OutgoingSms)).Find(FilterDefinition<OutgoingSms>.Empty).ToList().Where(where).ToList();

    private const string EseyeIccid = "89551700002001234567";

    [Fact]
    public void A_password_sms_is_queued_with_the_number_in_digits()
    {
        var userId = ObjectId.GenerateNewId();

        Sms.SendPasswordMessage(new Company { Name = "Acme" }, userId.ToString(), "(11) 98765-4321", "s3nha", DateTime.UtcNow);

        var sms = Assert.Single(QueuedSms(x => x.UserId == userId));
        Assert.Equal(("11987654321", "Sua nova senha é s3nha", EnumSmsStatus.TO_BE_SENT, false), (sms.Number, sms.Message, sms.Status, sms.DoCheckCredit));
    }

    [Fact]
    public void A_panic_sms_for_a_serial_of_no_device_is_still_queued()
    {
        var userId = ObjectId.GenerateNewId();

        Sms.SendPanicMessage(new Company { Name = "Acme" }, userId.ToString(), "11987654321", DateTime.UtcNow, Guid.NewGuid().ToString("N"));

        Assert.StartsWith("Botão Pânico", Assert.Single(QueuedSms(x => x.UserId == userId)).Message);
    }

    [Fact]
    public async Task A_reset_goes_straight_to_eseye_sims_and_is_only_queued_for_others()
    {
        Device Teltonika(string iccid) => new() { ID_User = ObjectId.GenerateNewId(), Manufacturer = (int)EnumManufacturer.TELTONIKA, ICCID = iccid };
        var (eseye, other, shortNumber) = (Teltonika(EseyeIccid), Teltonika("8955050000000000000"), Teltonika(EseyeIccid));
        var messageId = Guid.NewGuid().ToString("N");

        Assert.Equal(["user pass cpureset"], await Sms.ResetDevice(eseye, "5511999990000", messageId));
        await Sms.ResetDevice(other, "5511999990001", Guid.NewGuid().ToString("N"));
        await Sms.ResetDevice(shortNumber, "123", Guid.NewGuid().ToString("N"));

        var sent = Assert.Single(Recorded("eseye"), x => (string)x["message_id"] == messageId);
        Assert.Equal(("5511999990000", "user pass cpureset"), ((string)sent["destination"], (string)sent["text"]));
        Assert.Equal(EnumSmsStatus.SENT, Assert.Single(QueuedSms(x => x.UserId == eseye.ID_User)).Status);
        Assert.Equal(EnumSmsStatus.TO_BE_SENT, Assert.Single(QueuedSms(x => x.UserId == other.ID_User)).Status);
        Assert.Empty(QueuedSms(x => x.UserId == shortNumber.ID_User));
    }

    [Theory]
    [InlineData(EnumManufacturer.MAXTRACK, 20, EnumSendCommandsForTheDevice.RESET, "0000,reset")]
    [InlineData(EnumManufacturer.MAXTRACK, 1, EnumSendCommandsForTheDevice.RESET, "0000,77,11|0000,77,9")]
    [InlineData(EnumManufacturer.SUNTECH, (int)EnumProduct.ST319, EnumSendCommandsForTheDevice.OUTPUT1_HIGH, "ST390CMD;77;02;Enable1")]
    [InlineData(EnumManufacturer.TELTONIKA, 130, EnumSendCommandsForTheDevice.OUTPUT3_HIGH, "user pass setdigout ??1")]
    [InlineData(EnumManufacturer.TELTONIKA, 1, EnumSendCommandsForTheDevice.OUTPUT2_LOW, "")]
    [InlineData(EnumManufacturer.TELTONIKA, 1, EnumSendCommandsForTheDevice.ACC_RESET, "user pass auto_calibrate:set")]
    [InlineData(EnumManufacturer.Queclink, 1, EnumSendCommandsForTheDevice.RESET, "REBOOT")]
    public void Sms_commands_follow_the_maker_and_model(EnumManufacturer maker, int product, EnumSendCommandsForTheDevice command, string expected)
    {
        var device = new Device { Manufacturer = (int)maker, ID_Product = product, SerialNumber = "77" };

        Assert.Equal(expected, string.Join("|", Sms.GetSMSCommands(device, command, null)));
    }

    /// <summary>
    /// Fcm signs in with the service accounts embedded from Common's License/ (stubs/up writes local
    /// ones): torveren's fleet and driver apps and any other label each reach their own Firebase project.
    /// </summary>
    private static List<JToken> Pushed(string token) => Recorded("fcm").Where(x => (string)x["token"] == token).ToList();
    private static string Project(JToken push) => ((string)push["name"]).Split('/')[1];

    [Fact]
    public async Task A_push_is_sent_through_firebase_with_the_app_link()
    {
        var company = new Company { Label = "torveren" };
        var (fleet, tablet, driver) = (Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));

        var response = await Fcm.Notify([fleet, tablet], "Alerta", "Pânico acionado", "m1", company);
        await Fcm.Notify([driver], "Checklist", "Novo checklist", "m2", company, EnumAppType.DRIVER_APP, "d1", EnumDriverAppModules.CHECKLIST);

        Assert.Equal(2, response.SuccessCount);
        var push = Assert.Single(Pushed(fleet));
        Assert.Equal(("Alerta", "Pânico acionado", "fleetApp://mensagens/m1"), ((string)push["notification"]["title"], (string)push["notification"]["body"], (string)push["data"]["link"]));
        Assert.Equal($"https://cloud.tracking.example/label/{company.Label}/notification.png", (string)push["notification"]["image"]);
        Assert.Equal(["local-firebase-api", "local-firebase-api"], new[] { push, Assert.Single(Pushed(tablet)) }.Select(Project));
        var driverPush = Assert.Single(Pushed(driver));
        Assert.Equal(("driverApp://checklist/d1", "local-firebase-api-driver"), ((string)driverPush["data"]["link"], Project(driverPush)));
    }

    [Fact]
    public async Task Can_alerts_are_pushed_in_order_of_occurrence_and_kept_in_the_history()
    {
        var company = new Company { Label = "acme" };
        var user = new User { ID = ObjectId.GenerateNewId(), FcmToken = Guid.NewGuid().ToString("N") };
        DeviceErrorCode Error(int minute, string spn) => new() { Id = ObjectId.GenerateNewId(new DateTime(2031, 1, 1, 10, minute, 0, DateTimeKind.Utc)), Dm1 = new DeviceErrorCodeDm1 { SpnDescription = spn } };
        var errors = new Dictionary<Device, DeviceErrorCode[]>
        {
            [new Device { ID = ObjectId.GenerateNewId(), Name = "Trator A" }] = [Error(5, "Pressão do óleo"), Error(1, "Temperatura")],
            [new Device { ID = ObjectId.GenerateNewId(), Name = "Trator B" }] = [Error(3, "Rotação")],
        };

        Assert.True(await new FcmSender(new UserPushNotificationHistoryProxy()).NotifyAboutMachineCanAlert(company, user, errors));

        Assert.Equal(["Trator A - Temperatura - ver detalhes", "Trator B - Rotação - ver detalhes", "Trator A - Pressão do óleo - ver detalhes"],
            Pushed(user.FcmToken).Select(x => (string)x["notification"]["body"]));
        Assert.All(Pushed(user.FcmToken), x => Assert.Equal("local-firebase-api-norvelix", Project(x)));
        var history = MongoStandInTests.Database.GetCollection<UserPushNotificationHistory>(nameof(UserPushNotificationHistory)).Find(x => x.UserId == user.ID).ToList();
        Assert.Equal(3, history.Count);
        Assert.All(history, x => Assert.True(x.Success && x.Type == "can-alert"));
    }

    [Theory]
    [InlineData("Óleo", "A máquina Trator tem uma nova manutenção 'Óleo' iniciada")]
    [InlineData("Óleo|Filtro|Correia", "A máquina Trator tem as manutenções Óleo, Filtro e Correia iniciadas")]
    [InlineData("a|b|c|d", "A máquina Trator tem 4 novas manutenções iniciadas")]
    public async Task A_started_maintenance_is_pushed_in_one_sentence(string maintenances, string body)
    {
        var company = new Company { Label = "acme" };
        var user = new User { FcmToken = Guid.NewGuid().ToString("N") };

        Assert.True(await new FcmSender(null).NotifyAboutMaintenanceStarted(company, user, new Device { Name = "Trator" }, new Maintenance { Maintenances = [.. maintenances.Split('|')] }));

        Assert.Equal(body, (string)Assert.Single(Pushed(user.FcmToken))["notification"]["body"]);
    }
}
