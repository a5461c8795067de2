using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Network;
using _torveRen.Common.Presentation;
using _torveRen.Common.Utilities;
using Xunit;
using Can = _torveRen.Common.Enumerator.EnumCanInformation;
using Info = _torveRen.Common.Enumerator.Telemetry.Information;
using M = _torveRen.Common.Enumerator.EnumManufacturer;
using Reason = _torveRen.Common.Enumerator.Telemetry.TransmissionReason;
using TextReport = _torveRen.Common.Text.Report;
using Driver = _torveRen.Common.Domain.Driver;

namespace _torveRen.Tests;

/// <summary>The Common library's look-ups, farm maths, files, text exports and network helpers.</summary>
public class CommonJobsTests
{
    [Theory]
    [InlineData(M.RST, 1, "RST1", "TRACKING", null)]
    [InlineData(M.SUNTECH, 333, "STC333", "IGNIÇÃO LIGADA", Reason.IGNITION_ON)]
    [InlineData(M.MAXTRACK, 1, "MXT1", "MÓDULO ENERGIZADO", Reason.DEVICE_POWER_ON)]
    [InlineData(M.XIRGO, 2, "EVT2", "IGNIÇÃO DESLIGADA", null)]
    [InlineData(M.NEW_TEC, 1, "NTC1", "IGNIÇÃO LIGADA", null)]
    [InlineData(M.V_MAIS, 1, "V+1", "V+", null)]
    public void Vendor_reason_codes_give_key_description_and_event(M maker, long code, string key, string text, Reason? reason) =>
        Assert.Equal((new KeyValuePair<string, string>(key, text), reason), (DeviceTransmissionReason.Get(maker, code), DeviceTransmissionReason.GetEvent(maker, code)));

    [Fact]
    public void Reason_lists_leave_out_unlisted_makers_and_zero_codes()
    {
        Assert.Equal(new KeyValuePair<string, string>("EVT1", "IGNIÇÃO LIGADA"), DeviceTransmissionReason.GetDeviceMessage(1));
        Assert.Equal((null, null), (DeviceTransmissionReason.Get(M.JIMI, 1), DeviceTransmissionReason.GetCodes(M.JIMI)));
        Assert.Equal(127, DeviceTransmissionReason.GetCodes(M.TELTONIKA).Count); // 128 Evt rows, one of them 0
    }

    [Fact]
    public void Names_units_and_colours_follow_the_machine_kind()
    {
        Assert.Equal([Info.Odometer, Info.EngineOilTemperature], Mapping.TelemetryMapping(Can.ODO | Can.TOIL | Can.THDR | Can.SEED).Order());
        Assert.Equal(("Rotação do disco", "Rotação do extrator", "[Não Mapeado]"), (Can.RPMX.GetName(true), Can.RPMX.GetName(), Can.PVFR.GetName(true)));
        Assert.Equal(("kg/ha", "l/ha", "PVFR"), (Can.PVVZ.GetUnit(true), Can.PVVZ.GetUnit(), Can.PVFR.GetField()));
        Assert.Equal(EnumFipeType.CARRETA, EnumFipeSubType.DOLLY.GetDeviceType()); // first of CARRETA and IMPLEMENTO

        var rate = Info.ApplicationRate;
        Assert.Equal(("Taxa de aplicação", "Taxa de distribuição", "Taxa de fertilização"), (rate.GetName(), rate.GetName(isSpreader: true), rate.GetName(isPlanter: true, isMarchesan: true)));
        Assert.Equal(("L/ha", "Kg/ha", "Kg/ha"), (rate.GetUnit(), rate.GetUnit(isPlanter: true, isMarchesan: true), rate.GetUnit(isSpreader: true)));
        Assert.Equal(("#177539", "#2ecc71"), (Reason.POSITION_ACCEPTED.GetPositionStatusColor(), Reason.POSITION_ACCEPTED.GetPositionStatusColor("kuhn")));
    }

    [Fact]
    public void Reset_commands_follow_each_makers_protocol()
    {
        static Device D(M m, int product = 1, bool blocker = false) =>
            new() { Manufacturer = (int)m, ID_Product = product, SerialNumber = "77", IsElectronicBlocker = blocker };
        Assert.Equal(["0000,77,11", "0000,77,9"], EnumNames.GetResetCommand(D(M.MAXTRACK), CommandType.REBOOT));
        Assert.Equal(["ST419CMD,77,02;Reboot"], EnumNames.GetResetCommand(D(M.SUNTECH, (int)EnumProduct.IX419), CommandType.REBOOT));
        Assert.Equal(["0000,output 1 1"], EnumNames.GetResetCommand(D(M.MAXTRACK, (int)EnumProductIdMaxtrack.MXT130, true), CommandType.UNBLOCK));
    }

    [Theory]
    [InlineData("8955 0642 1070 0123 4567", "VIVO")]
    [InlineData("89551805000003046003", "VODAFONE(Onlink)")] // on the Onlink chip list
    [InlineData("89551805000009999999", "VODAFONE")]
    [InlineData("8999999999999999", "8999999999999")]
    [InlineData("12345", "Não encontrado")]
    public void An_iccid_names_its_carrier(string iccid, string carrier) => Assert.Equal(carrier, ProviderTelecom.GetName(iccid));

    [Fact]
    public void Banks_come_sorted_by_name_keeping_shared_codes()
    {
        var banks = Banks.Get();
        Assert.Equal(("121", "Agibank"), (banks[0].Code, banks[0].Name));
        Assert.Equal(["Banco Bradesco", "Next"], banks.Where(b => b.Code == "237").Select(b => b.Name).Order());
    }

    [Fact]
    public void Farm_rates_quartiles_and_deviation()
    {
        // 18 km/h = 5 m/s on a 10 m bar: 50 m²/s; 360 kg/h = 0.1 kg/s; 0.1 / 50 = 0.002 kg/m² = 20 kg/ha.
        Assert.Equal(20m, Calculator.KilogramPerHa(18m, 360m, 3600, 10m));
        Assert.Equal(24.2m, Calculator.BagPerBushel(18m, 10800m, 3600, 10m)); // 600 kg/ha = 10 bags/ha
        Assert.Equal(6m, new List<decimal> { 10, 12, 11, 15 }.GetSumOfAbsolutes(true, false)); // rises 2 + 4
        Assert.Equal((2.0, 6.0), (Seq(7).GetLowerQuartile(), Seq(7).GetUpperQuartile()));
        Assert.Equal((1.25, 3.75), (Seq(4).GetLowerQuartile(), Seq(4).GetUpperQuartile()));
        // 2,4,4,4,5,5,7,9: mean 5, squares sum 32, sample deviation sqrt(32/7).
        Assert.Equal(Math.Sqrt(32.0 / 7), new List<int> { 2, 4, 4, 4, 5, 5, 7, 9 }.GetStandardDeviation(), 12);
        Assert.Equal(5 + 2 * Math.Sqrt(32.0 / 7), new List<double> { 9, 2, 4, 4, 4, 5, 5, 7 }.GetDeviationOuter2(), 12);
        Assert.Equal([2.0, 3, 4, 5, 6, 7, 8, 9], new List<double> { 10, 1, 9, 2, 8, 3, 7, 4, 6, 5 }.ClearOutSider(10));
        static List<double> Seq(int n) => Enumerable.Range(1, n).Select(i => (double)i).ToList();
    }

    [Fact]
    public void Spray_sections_give_the_open_width_of_each_side()
    {
        // 24000 mm in 8 sections is 3 m each; mode "8": right bits 0-3 first set bit 2 (2 closed), left bits 4-7 bit 0.
        Assert.Equal([6.0, 12.0], Calculator.SpraySectionBar(new Device { SpraySectionsMode = "8" }, null, 0b0011_0100, 24000));
        Assert.Equal([6.0, 12.0], Calculator.SpraySectionBar(new Device(), null, 0b1000_0100, 24000));
        Assert.Equal([12.0, 0.0], Calculator.SpraySectionBar(new Device { Manufacturer = (int)M.XIRGO, XirgoProfile = EnumXirgoProfile.KUHN_DISTR_ACCURA }, null, 0b100, 24000));
        // A side with every section closed is 0 m wide; nine sections with S9 closed are not all open.
        Assert.Equal([0.0, 12.0], Calculator.SpraySectionBar(new Device { SpraySectionsMode = "8" }, null, 0b0011_0000, 24000));
        Assert.NotEqual([12.0, 12.0], Calculator.SpraySectionBar(new Device(), EnumBelbeVikEvent.EVNT_KUHN_FT01, 0b0_1111_1111, 24000));
        Assert.Equal(0D, new double?[] { null }.MaxZero());

        var detector = new SpraySectionDetector(null, 0b0001_0010, 24000);
        Assert.Equal((9.0, 3.0, false), (detector.LeftBarWidth, detector.RigthBarWidth, detector.AllSections));
    }

    [Fact]
    public void Coordinates_are_checked_and_places_written_for_display()
    {
        Assert.Equal((true, false), (Validate.IsLatLngValid(0.03, -51.07), Validate.IsLatLngValid(0, -51.07))); // Macapá, just north of the equator
        Assert.Equal("23º 30'' 45' S, 51º 10'' 0' W", DataDisplayFormat.FormatCoordinate(new() { Latitude = -23.5125, Longitude = -51.1667 }));
        Assert.Equal("Sede, Talhão", DataDisplayFormat.EncodeLocationContext(new() { Name = "Sede" }, new() { Name = "Talhão" }, false));
    }

    [Fact]
    public void Periods_road_speeds_maintenance_and_ibutton_crc()
    {
        var period = new Period { Enabled = true, Start = 8, End = 18 };
        static DateTime At(int h, int m = 0) => new(2024, 3, 1, h, m, 0);
        Assert.Equal((false, true, true), (Utils.IsOutsidePeriod(period, At(8)), Utils.IsOutsidePeriod(period, At(18)), Utils.IsOutsidePeriod(new(), At(9))));
        Assert.Equal((true, false), (Utils.IsOutsidePeriodTime(period, At(8)), Utils.IsOutsidePeriodTime(period, At(8, 1))));
        var urban = new LocationNew { RoadType = EnumRoadType.URBAN_ROAD, RoadInfo = new() { Speed = 0 } };
        Assert.Equal(50.0, Utils.GetMaxSpeedByRoute(new() { SpeedSetting = EnumFleetPolicySpeedSetting.HYBRID, UrbanRoad = 50 }, urban, 90));
        Assert.Equal("Faltam 2 km para a próxima manutenção", Utils.GetMaintenancePendingText(EnumMaintenancePreventiveType.KM, 2500));
        Assert.Equal("Próxima manutenção em 3 dias", Utils.GetMaintenancePendingText(EnumMaintenancePreventiveType.DATE, TimeSpan.FromDays(3).Ticks));
        // Weeks run Monday to Saturday; the last one, from Monday the 8th, ends on the interval's last day, Thursday the 11th.
        var weeks = Utils.WeeklyIntervals(new(new DateTime(2024, 4, 1, 3, 0, 0, DateTimeKind.Utc), new DateTime(2024, 4, 11, 3, 0, 0, DateTimeKind.Utc)));
        Assert.Equal([(1, 6), (8, 11)], weeks.Select(w => (w.Start.ToLocal().Day, w.End.ToLocal().Day)));
        Assert.Equal(0xA2, Utils.CRCiButton([0x02, 0x1C, 0xB8, 0x01, 0, 0, 0])); // the 1-Wire ROM 02 1C B8 01 and its CRC
    }

    [Fact]
    public void Files_are_written_read_moved_logged_and_zipped()
    {
        var dir = Directory.CreateTempSubdirectory("common-jobs").FullName;
        try
        {
            string a = Path.Combine(dir, "a.txt"), b = Path.Combine(dir, "b.txt"), zip = Path.Combine(dir, "pack.zip");
            Assert.True(FileManager.Write("linha um", a));
            Assert.Equal("linha um" + Environment.NewLine, FileManager.Read(a));
            Assert.Equal(["linha um"], FileManager.Lines(a));
            Assert.True(FileManager.Write(Encoding.UTF8.GetBytes("Talhão + 1"), b));
            Assert.Equal(["Talhão + 1"], FileManager.Lines(b));
            Assert.Equal("Talhão + 1", new StreamReader(FileManager.ReadToStream(b)).ReadToEnd());
            Assert.True(FileManager.Write(Encoding.ASCII.GetBytes("outro"), b));
            Assert.False(FileManager.Move(a, b)); // the target exists
            Assert.True(FileManager.Delete(b) && FileManager.Move(a, b));
            Assert.Equal((false, true), (FileManager.Exists(a), FileManager.Exists(b)));
            Assert.True(FileManager.WriteLog("evento", a));
            Assert.Matches(@"^\d{2}/\d{2}/\d{4} \d{2}:\d{2}:\d{2}\.\d{4} evento\r?\n$", FileManager.Read(a));

            ZipManager.AddFile(zip, b);
            ZipManager.AddFile(zip, a);
            File.WriteAllText(b, "novo");
            ZipManager.AddFile(zip, b); // the same name replaces the part
            using var archive = ZipFile.OpenRead(zip);
            Assert.Equal(["a.txt", "b.txt"], archive.Entries.Select(e => e.FullName).Where(n => n.EndsWith(".txt")).Order());
            Assert.Equal("novo", new StreamReader(archive.GetEntry("b.txt")!.Open()).ReadToEnd());
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void Visits_and_journeys_export_in_their_fixed_layouts()
    {
        List<dynamic> visits = [new object[] { "Sede", 3, "01:10", "02/03 08:00", "02/03 09:10", "01:10" }];
        Assert.Equal(["#Nome;Nº de Visitas;Tempo Total", "Sede;3;01:10"], Lines(TextReport.Visits(visits, true)));
        Assert.Equal("Sede;01:10;02/03 08:00;02/03 09:10;01:10", Lines(TextReport.Visits(visits, false))[1]);

        var ana = new Driver { Enrolment = "4321", PIS = "12345678901" };
        var office = new Branch { Document = "123.456.789-01", Name = "Fazenda Boa Vista" }; // a CPF: code "1234"
        static DateTime T(int d, int h, int m = 0) => new(2024, 3, d, h, m, 0);
        List<DriverJourneyDataNew> days =
        [
            new() { StartTrip = T(1, 7, 5), EndTrip = T(1, 17, 30), MealIntervals = [new() { Start = T(1, 12), End = T(1, 13) }] },
            new() { StartTrip = T(2, 8), EndTrip = T(2, 9), IsFault = true },
            new() { StartTrip = T(4, 6), EndTrip = T(4, 14) },
        ];
        // Start, meal start and end, end of each day but the fault, as ddMMyyyyHHmm.
        string[] marks = ["010320240705", "010320241200", "010320241300", "010320241730", "040320240600", "040320241400"];

        // Branch(4), clock 000000, time, enrolment padded to 12; with no branch the code is 00001.
        Assert.Equal(marks.Select(m => "1234000000" + m + "000000004321").Prepend("#Identificação Filial(4) Número do Relógio(6) Data e Hora(12) Número do PIS(12)"), Lines(TextReport.Journey(ana, office, days)));
        Assert.Equal("00001000000010320240705000000004321", Lines(TextReport.Journey(ana, null, days))[1]);
        Assert.Equal(marks.Select(m => m + "12345678901"), Lines(TextReport.JourneyIntegrationWK(ana, office, days)));

        var afd = Lines(TextReport.JourneyAFD(ana, office, days));
        // Header: NSR, type 1, id type 1, CPF, CEI, name(150), REP, first and last day, time written.
        var head = "000000000" + "1" + "1" + "12345678901" + "000000000000" + "Fazenda Boa Vista".PadRight(150) + "00001000010000001" + "01032024" + "04032024";
        Assert.Equal(head, afd[0][..head.Length]);
        Assert.Matches(@"^\d{12}$", afd[0][head.Length..]);
        // Type 3: NSR(9), 3, time, PIS padded to 12; the trailer counts the six type-3 rows.
        Assert.Equal(marks.Select((m, i) => $"{i + 1:D9}3{m}012345678901"), afd[1..7]);
        Assert.Equal(["999999999" + "000000000" + "000000006" + "000000000" + "000000000" + "0000000009"], afd[7..]);
        static string[] Lines(MemoryStream ms) => new StreamReader(ms).ReadToEnd().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void Mobile_codes_name_the_first_listed_operator()
    {
        Assert.Equal(("Claro", "Brazil", "Afghanistan"), (CellInfo.Get(724, 5).NetworkName, CellInfo.Get(724, 5).Country, CellInfo.Get(901, 5).Country));
        Assert.Equal((null, null), (CellInfo.Get(724, null), CellInfo.Get(999, 999)));
    }

    [Fact]
    public async Task Tcp_client_sends_sanitised_ascii_and_reads_a_local_servers_answer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var server = Task.Run(async () =>
        {
            using var peer = await listener.AcceptTcpClientAsync();
            var buffer = new byte[64];
            var n = await peer.GetStream().ReadAsync(buffer);
            await peer.GetStream().WriteAsync((byte[])[.. "eco:"u8, .. buffer[..n]]);
        });
        using var tcp = new Tcp(5000);
        tcp.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        tcp.Send("<a>olá\u0001</a>");
        Assert.Equal("eco:<a>ol?</a>", tcp.Read());
        await server;
        listener.Stop();
    }

    [Fact]
    public async Task Http_requests_return_the_body_on_ok_and_the_status_name_otherwise()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/"; // a free port
        probe.Stop();
        using var http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        _ = Task.Run(async () =>
        {
            while (http.IsListening)
            {
                var ctx = await http.GetContextAsync();
                var (req, body) = (ctx.Request, await new StreamReader(ctx.Request.InputStream).ReadToEndAsync());
                ctx.Response.StatusCode = req.Url!.AbsolutePath == "/ok" ? 200 : 404;
                await ctx.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes($"{req.HttpMethod} {body} {req.Headers["Authorization"]}"));
                ctx.Response.Close();
            }
        });

        Assert.Equal("POST ping Bearer tok", await new HttpRequest("tok").SendHttpClientRequest(HttpMethod.Post, new StringContent("ping"), url + "ok"));
        Assert.Equal("NotFound", await new HttpRequest().SendHttpClientRequest(HttpMethod.Get, null, url + "missing"));
        Assert.Equal("GET  ", Encoding.UTF8.GetString(FileManager.Download(url + "ok")));
        http.Stop();
    }
}
