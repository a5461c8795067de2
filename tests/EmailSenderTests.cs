using System.Text;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Email;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.General;
using _torveRen.Data.Proxies.User;
using _torveRen.Data.Services.Gateway;
using _torveRen.Data.Services.Users;
using Google.Apis.Calendar.v3.Data;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;
using static _torveRen.Common.Domain.OutgoingEmail;
using Device = _torveRen.Common.Domain.Device;
using User = _torveRen.Common.Domain.User;

namespace _torveRen.Tests;

/// <summary>
/// The e-mail Sender queues each message in MongoDB's OutgoingEmail with its embedded template
/// filled; the services that e-mail (tracer login, licence renewal, platform membership) through it.
/// </summary>
public class EmailSenderTests
{
    private static readonly Company C = new()
    {
        Name = "Acme", Domain = "acme.example", MainColor = "#123456", NoReplyEmail = "noreply@acme.example", Email = "contato@acme.example",
        OperationalEmails = ["ops@acme.example"], Telephones = [new CompanyTelephone { Type = EnumTelephoneType.TelemetryLicenseExpiration, Number = 1133334444 }]
    };

    private static IMongoCollection<OutgoingEmail> Queue => MongoStandInTests.Database.GetCollection<OutgoingEmail>(nameof(OutgoingEmail));
    private static string To() => $"{Guid.NewGuid():N}@client.example";
    private static List<OutgoingEmail> QueuedFor(string to) => Queue.Find(x => x.Mail.To == to || x.Mail.Cc.Contains(to)).ToList();
    private static List<OutgoingEmail> QueuedFor(ObjectId userId) => Queue.Find(x => x.UserId == userId).ToList();
    private static Device NewDevice(ObjectId userId) => new() { ID = ObjectId.GenerateNewId(), ID_User = userId, Name = "Truck " + Guid.NewGuid().ToString("N")[..6], SerialNumber = "359" + Random.Shared.NextInt64(100000000000), Chassi = "9BW" + Guid.NewGuid().ToString("N")[..8], IMEI = "8600" };

    private static readonly DateTime When = new(2031, 1, 2, 13, 0, 0, DateTimeKind.Utc);

    // family -> (send to the recipient, priority, what the filled message holds)
    private static readonly Dictionary<string, (Action<string> send, EmailPriority priority, string[] holds)> Families = new()
    {
        ["alert"] = (to => Sender.SendJammerMessage(C, null, to, "Truck 7", When, -23.5, -46.6), EmailPriority.Low,
            ["Truck 7", "02/01/2031 10:00", "href=\"http://www.google.com/maps/place/-23.5,-46.6\"", "background-color:#123456"]),
        ["billing"] = (to => Sender.SendBillPending(C, null, to, null, "Cliente X", 4711, "R$ 10,00", When), EmailPriority.High,
            ["Cliente X", "4711", "R$ 10,00", "02/01/2031"]),
        ["report"] = (to => Sender.SendReportOnDemand(C, [new Device { Name = "Truck 7" }], new ReportOnDemand { Type = EnumReportType.DETAIL_HISTORY, Emails = [to], PeriodStartDate = When, PeriodEndDate = When.AddDays(1) }, null, new MemoryStream([1, 2, 3])),
            EmailPriority.High, ["Truck 7", "02/01/2031 10:00:00", "03/01/2031 10:00:00", "Histórico detalhado por veículos"]),
        ["licence"] = (to => Sender.SendLicenseExpirationCommunication(C, new User { ID = ObjectId.GenerateNewId() }, new Device { Name = "Truck 7", SerialNumber = "359001", Chassi = "9BWX" }, "Fulano", to, [], [], "31/12/2031"),
            EmailPriority.Medium, ["Fulano", "359001", "9BWX", "31/12/2031", "(11) 3333-4444", "ops@acme.example"]),
        ["service order"] = (to => Sender.SendServiceOrderFinished(C, new User { ID = ObjectId.GenerateNewId() }, new ServiceOrder { Year = 2031, Number = 42, UserName = "Cliente X", DeviceName = "Truck 7", EndTime = When }, [to]),
            EmailPriority.High, ["Cliente X", "Truck 7", "02/01/2031 13:00", "----"]),
        ["calendar"] = (to => Sender.SendCalendarInvite(C, null, "agenda@acme.example", to, new Event { Id = "ev1", Summary = "Instalação", Description = "Trazer o veículo", Location = "Oficina", Start = new EventDateTime { DateTime = When }, End = new EventDateTime { DateTime = When.AddHours(1) } }),
            EmailPriority.Medium, ["Instalação", "Trazer o veículo"]),
        ["sent now"] = (to => Sender.SendGeneric3Sat(C, to, "Contato", "<p>Novo cliente</p>"), EmailPriority.High, ["<p>Novo cliente</p>", "Novo contato"]),
    };

    public static TheoryData<string> FamilyNames => new(Families.Keys);

    [Theory]
    [MemberData(nameof(FamilyNames))]
    public void An_email_of_each_family_is_queued_with_its_template_filled(string family)
    {
        var (send, priority, holds) = Families[family];
        var to = To();

        send(to);

        var queued = Assert.Single(QueuedFor(to));
        Assert.Equal((EmailStatus.ToBeSent, 0, priority), (queued.Status, queued.Attempts, queued.Priority));
        Assert.All(holds, x => Assert.Contains(x, queued.Mail.Body));
        Assert.DoesNotContain("<%", queued.Mail.Body);
        Assert.NotNull(queued.Mail.From);
        // The mailer picks it up: due now and not yet tried.
        Assert.Contains(new OutgoingEmailProxy().GetAllToBeSent(100000), x => x.Id == queued.Id);
    }

    // A template shared by several builders holds every placeholder any of them fills; what one
    // builder leaves unfilled does not reach the queue.
    private static readonly Dictionary<string, (Action<string> send, string holds)> SharedTemplates = new()
    {
        ["panic"] = (to => Sender.SendPanicMessage(C, null, to, NewDevice(ObjectId.GenerateNewId()), When, -23.5, -46.6), "href=\"http://www.google.com/maps/place/-23.5,-46.6\""),
        ["area outside allowed period"] = (to => Sender.SendAreaOutsideAllowedPeriodMessage(C, null, to, "Truck 7", When, -23.5, -46.6), "href=\"http://www.google.com/maps/place/-23.5,-46.6\""),
        ["edn"] = (to => Sender.SendEdnMessage(C, null, to, "Truck 7", "Porta", "aberta", When, -23.5, -46.6, "Rua A, 100"), "Rua A, 100"),
        ["temperature"] = (to => Sender.SendTemperatureMessage(C, null, to, "Truck 7", When, -23.5, -46.6, "Baú", "acima do limite"), "acima do limite"),
        ["automatic report"] = (to => Sender.SendAutomaticReportWithLink(C, new User { ID = ObjectId.GenerateNewId(), Name = "Fulano", Email = to }, EnumReportPeriodicity.DAILY, [new("pdf", "https://files.acme.example/r1.pdf")]), "https://files.acme.example/r1.pdf"),
    };

    public static TheoryData<string> SharedTemplateNames => new(SharedTemplates.Keys);

    [Theory]
    [MemberData(nameof(SharedTemplateNames))]
    public void A_shared_template_carries_what_its_builder_fills_and_no_unfilled_placeholder(string builder)
    {
        var (send, holds) = SharedTemplates[builder];
        var to = To();

        send(to);

        var body = Assert.Single(QueuedFor(to)).Mail.Body;
        Assert.Contains(holds, body);
        Assert.DoesNotContain("<%", body);
    }

    [Fact]
    public void The_panic_and_ignition_messages_built_from_an_event_name_its_driver()
    {
        var device = NewDevice(ObjectId.GenerateNewId());
        var eventLog = new DeviceEventLog { DriverName = "Fulano de Tal", PanicName = "Pânico 1", CreationTime = When };

        Assert.Contains("Fulano de Tal", Sender.GetPanicMessage(C, null, device, null, eventLog, []).Body);
        Assert.Contains("Fulano de Tal", Sender.GetIgnitionOnMessage(C, device, eventLog, []).Body);
    }

    [Fact]
    public void Attachments_and_senders_come_through_the_queue()
    {
        var (report, calendar) = (To(), To());
        Families["report"].send(report);
        Families["calendar"].send(calendar);

        var zip = Assert.Single(Assert.Single(QueuedFor(report)).Mail.Attachments);
        Assert.Equal(("[Acme] Histórico detalhado por veículos.zip", "application/zip", "010203"), (zip.Name, zip.MimeType, Convert.ToHexString(zip.Content)));
        Assert.Equal("attendance@localhost", QueuedFor(report)[0].Mail.From);

        var invite = Assert.Single(QueuedFor(calendar)).Mail;
        var ics = Encoding.UTF8.GetString(Assert.Single(invite.Attachments).Content);
        Assert.Contains("DTSTART:20310102T130000Z", ics);
        Assert.Contains("SUMMARY:Instalação", ics);
        Assert.Equal("noreply@acme.example", invite.From);

        var client = new User { Name = "Cliente " + Guid.NewGuid().ToString("N"), Document = "12345678900" };
        Sender.SendNewTermAccepted(C, null, client, new UserAddress { Street = "Rua A", City = "Campinas" }, null, new Contract { Year = 2031, Number = 7 }, new ContractTerm { Number = 2 });
        var term = Assert.Single(Assert.Single(Queue.Find(x => x.Mail.Subject == $"Novo termo assinado - {client.Name} (123.456.789-00)").ToList()).Mail.Attachments);
        Assert.Contains(client.Name, string.Concat(UglyToad.PdfPig.PdfDocument.Open(term.Content).GetPages().Select(p => p.Text)));
    }

    [Fact]
    public void A_report_without_its_own_emails_goes_to_each_user()
    {
        var (a, b) = (To(), To());
        Sender.SendReportOnDemand(C, [new Device { Name = "Truck 7" }], new ReportOnDemand { Type = EnumReportType.DETAIL_HISTORY }, [new User { Email = a }, new User { Email = b }]);

        Assert.Single(QueuedFor(a));
        Assert.Single(QueuedFor(b));
        Assert.Empty(QueuedFor(a)[0].Mail.Attachments);
    }

    [Fact]
    public void A_tracer_login_with_a_new_licence_expiry_updates_the_tracer_and_emails_the_user()
    {
        var user = new User { ID = ObjectId.GenerateNewId(), Name = "Fulano", Email = To() };
        var device = NewDevice(user.ID);
        device.Tracer = new DeviceTracer { FirmwareVersion = "1.0", GsmVersion = "g1" };
        device.LicenseHistory = [new DeviceLicense { RequestDateTime = DateTime.UtcNow.AddDays(-1), ExpirationDateTime = DateTime.UtcNow.AddDays(2) }];
        MongoStandInTests.Database.GetCollection<Device>(nameof(Device)).InsertOne(device);
        var expiry = DateTime.UtcNow.Date.AddDays(30);

        Assert.True(new DeviceService(new DeviceProxy()).TracerLogin(device, "1.0", "g1", DateTime.UtcNow, expiry, () => user, _ => C));

        var stored = new DeviceProxy().Get(device.ID_String);
        Assert.Equal((DateTime?)expiry, Assert.Single(stored.LicenseHistory).ExpirationDateTime);
        var mail = Assert.Single(QueuedFor(user.Email)).Mail;
        Assert.Contains($"<br>{new DeviceLicense { ExpirationDateTime = expiry }.DaysRemaining}\n", mail.Body);
        Assert.Contains(device.SerialNumber, mail.Body);
        Assert.Equal(["licenses@vendor.example"], mail.Bcc);
    }

    [Fact]
    public void A_tracer_login_writes_and_emails_only_what_changed()
    {
        var service = new DeviceService(new DeviceProxy());
        User NoUser() => throw new InvalidOperationException("no e-mail expected");
        var device = NewDevice(ObjectId.GenerateNewId());
        device.Tracer = new DeviceTracer { FirmwareVersion = "1.0", GsmVersion = "g1" };
        MongoStandInTests.Database.GetCollection<Device>(nameof(Device)).InsertOne(device);

        // Same firmware and no licence: nothing to write.
        Assert.False(service.TracerLogin(device, "1.0", "g1", DateTime.UtcNow, null, NoUser, null));
        // A first licence is recorded as active, with no e-mail.
        Assert.True(service.TracerLogin(device, "1.0", "g1", DateTime.UtcNow, DateTime.UtcNow.Date.AddDays(9), NoUser, null));
        Assert.Equal(EnumLicenseType.Active, Assert.Single(new DeviceProxy().Get(device.ID_String).LicenseHistory).LicenseType);
        // A change for a user without e-mail is written but mails nobody.
        var silent = new User { ID = ObjectId.GenerateNewId() };
        Assert.True(service.TracerLogin(device, "1.1", "g1", DateTime.UtcNow, DateTime.UtcNow.Date.AddDays(20), () => silent, _ => throw new InvalidOperationException()));
        Assert.Equal("1.1", new DeviceProxy().Get(device.ID_String).Tracer.FirmwareVersion);
        Assert.Empty(QueuedFor(silent.ID));
    }

    [Fact]
    public void A_licence_renewal_marks_the_machines_and_emails_client_and_company()
    {
        var user = new User { ID = ObjectId.GenerateNewId(), Name = "Fulano", Email = To() };
        var (renewed, other) = (NewDevice(user.ID), NewDevice(user.ID));
        MongoStandInTests.Database.GetCollection<Device>(nameof(Device)).InsertMany([renewed, other]);
        var info = new LicenseRenewalInfo { MachinesIds = [renewed.ID_String], Requester = new UserPlatformMembershipInfo { FullName = "Beltrano", Cpf = "12345678900" } };

        new UserDeviceLicenseService(new UserDeviceLicenseRenewalProxy(), new UserProxy(), new DeviceProxy()).RegistreRenew(user, C, info, () => [renewed, other]);

        Assert.True(new DeviceProxy().Get(renewed.ID_String).LicenseInActivationProcess);
        Assert.False(new DeviceProxy().Get(other.ID_String).LicenseInActivationProcess);
        var mails = QueuedFor(user.ID);
        Assert.Equal(2, mails.Count);
        Assert.All(mails, x => Assert.Contains(renewed.Name, x.Mail.Body));
        Assert.All(mails, x => Assert.DoesNotContain(other.Name, x.Mail.Body));
        Assert.Single(mails, x => x.Mail.Cc.Contains(user.Email));
        Assert.Contains("12345678900", Assert.Single(mails, x => x.Mail.Cc.Contains(C.Email)).Mail.Body);
    }

    [Fact]
    public void A_platform_membership_stores_the_filled_contracts_as_pdf_and_emails_them()
    {
        var user = new User { ID = ObjectId.GenerateNewId(), Name = "Fulano", Email = To() };
        var device = NewDevice(user.ID);
        MongoStandInTests.Database.GetCollection<Device>(nameof(Device)).InsertOne(device);
        var info = new UserPlatformMembershipInfo { FullName = "Fulano de Tal", Cpf = "12345678900", Email = user.Email, AddressCity = "Campinas", ShareDeviceData = true };
        var proxy = new UserPlatformMembershipProxy();

        new UserPlatformMembershipService(proxy, new UserProxy(), null, null, new DeviceProxy(), null, null).RegistreEnd(user, C, info);

        string Text(UserPlatformMembershipAttachment x) => string.Concat(UglyToad.PdfPig.PdfDocument.Open(x.Content).GetPages().Select(p => p.Text));
        var contract = proxy.GetContract(user.ID);
        Assert.Equal("Contrato_Telemetria_[Fulano de Tal].pdf", contract.Name);
        Assert.Contains("Fulano de Tal", Text(contract));
        Assert.Contains("12345678900", Text(contract));
        Assert.Contains(device.Chassi, Text(proxy.GetDeviceContract(user.ID, device.ID)));
        var mails = QueuedFor(user.ID);
        Assert.Equal(3, mails.Count);
        Assert.Equal(2, mails.First(x => x.Mail.Attachments.Count > 0).Mail.Attachments.Count(x => x.MimeType == "application/pdf"));
        Assert.Contains("Campinas", Assert.Single(mails, x => x.Mail.Attachments.Count == 0).Mail.Body);
    }

    [Fact]
    public void A_platform_membership_fills_a_long_address_into_its_contracts()
    {
        var user = new User { ID = ObjectId.GenerateNewId(), Name = "Fulano", Email = To() };
        var device = NewDevice(user.ID);
        MongoStandInTests.Database.GetCollection<Device>(nameof(Device)).InsertOne(device);
        var info = new UserPlatformMembershipInfo
        {
            FullName = "Maria Aparecida dos Santos Oliveira de Albuquerque Cavalcanti", Nationality = "Brasileira", CivilState = "Divorciada", Cpf = "12345678900", Rg = "123456789", RgExpedidor = "SSP/SP",
            Email = user.Email, AddressStreet = "Rodovia Presidente Dutra, Km 225, Pista Sentido Rio de Janeiro", AddressNumber = "1234", AddressComplement = "Galpão 3, Módulo 14, Condomínio Empresarial Parque das Nações Unidas",
            AddressNeighborhood = "Jardim Presidente Dutra", AddressCity = "Guarulhos", AddressState = "SP", AddressPostcode = "07034-911", ShareDeviceData = true
        };
        var proxy = new UserPlatformMembershipProxy();

        new UserPlatformMembershipService(proxy, new UserProxy(), null, null, new DeviceProxy(), null, null).RegistreEnd(user, C, info);

        string Text(UserPlatformMembershipAttachment x) => string.Concat(UglyToad.PdfPig.PdfDocument.Open(x.Content).GetPages().Select(p => p.Text));
        Assert.Contains("Jardim Presidente Dutra", Text(proxy.GetContract(user.ID)));
        Assert.Contains("Jardim Presidente Dutra", Text(proxy.GetDeviceContract(user.ID, device.ID)));
    }
}
