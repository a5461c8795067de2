using System.Collections;
using System.Reflection;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Device.Trip.Dto;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Pdf;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using Xunit;

namespace _torveRen.Tests;

/// <summary>
/// ReportInputs-up inputs shared by the report tests: every writable property gets a value (a string gets
/// its own name plus "1", so "DeviceName1" is the value a report prints), rows of text cells, and
/// JSON rows as the callers pass them (Newtonsoft objects read through dynamic).
/// </summary>
internal static class ReportInputs
{
    public const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAACCAIAAADq9gq6AAAAEUlEQVR4nGP4z8CAFWEXBSIAnqEP8daGrfcAAAAASUVORK5CYII=";
    public static readonly DateTime When = new(2024, 3, 1, 13, 30, 0, DateTimeKind.Utc);
    public static readonly Company Company = new() { Name = "Frota Teste", Label = "teste" };

    public static T Fill<T>(Action<T> set = null) where T : new()
    {
        var made = (T)Fill(typeof(T), 0);
        set?.Invoke(made);
        return made;
    }

    static object Fill(Type type, int depth)
    {
        var made = Activator.CreateInstance(type);
        foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            if (p.SetMethod?.IsPublic == true && p.GetIndexParameters().Length == 0 && Value(p.PropertyType, p.Name, depth) is { } value)
                p.SetValue(made, value);
        return made;
    }

    static object Value(Type type, string name, int depth)
    {
        var t = Nullable.GetUnderlyingType(type) ?? type;
        if (t == typeof(string)) return name + "1";
        if (t == typeof(DateTime)) return When;
        if (t == typeof(TimeSpan)) return TimeSpan.FromMinutes(90);
        if (t == typeof(ObjectId)) return ObjectId.GenerateNewId();
        if (t == typeof(bool)) return true;
        if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(12, t);
        if (depth >= 3) return null;
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(t);
            if (Value(t.GetGenericArguments()[0], name, depth) is { } item) list.Add(item);
            return list;
        }
        return t.IsClass && t.Namespace?.StartsWith("_torveRen") == true && t.GetConstructor(Type.EmptyTypes) != null ? Fill(t, depth + 1) : null;
    }

    /// <summary>One row of text cells "C0".."Cn-1".</summary>
    public static string[] Cells(int n) => Enumerable.Range(0, n).Select(i => $"C{i}").ToArray();
    public static List<dynamic> Table(int n) => [Cells(n)];
    public static List<dynamic> Rows(params object[] rows) => rows.ToList<dynamic>();
    /// <summary>One row of the given cells.</summary>
    public static List<dynamic> Row(params object[] cells) => [cells];
    public static JObject J(string json) => JObject.Parse(json);
    /// <summary>One trip row and its totals row, as the trip reports' callers pass them.</summary>
    public static List<dynamic> Trips() => Rows(J("{Ignition:'Ligado',Date:'01/03/2024',Start:'10:00',Place:'Rua Um',End:'11:00',EndAddress:'Rua Dois',Total:'01:00',MaxSpeed:80,Distance:30,StartOdometer:100,EndOdometer:130,AreaName:'Pátio',DeviceName:'ABC1D23',DriverName:'Ana',TotalTimeMovingInSeconds:3000}"));
    public static List<dynamic> TripTotals() => Rows(J("{Ignition:'Total',Total:'01:00',Distance:30}"));
}

/// <summary>
/// Every Pdf.Report method renders once on made-up rows; the text read back with PdfManager.Read
/// (PdfPig) holds the title drawn by the page event and a value of a row.
/// </summary>
public class PdfReportTests
{
    static readonly Company C = ReportInputs.Company;
    const string S = "01/03/2024", E = "02/03/2024", Png = ReportInputs.Png;
    static List<dynamic> Table(int n) => ReportInputs.Table(n);
    static string[] Cells(int n) => ReportInputs.Cells(n);
    static List<dynamic> Rows(params object[] rows) => ReportInputs.Rows(rows);
    static List<dynamic> Row(params object[] cells) => ReportInputs.Row(cells);
    static JObject J(string json) => ReportInputs.J(json);
    static T Fill<T>(Action<T> set = null) where T : new() => ReportInputs.Fill(set);
    static readonly Device Device = Fill<Device>();

    public record Month(string MonthName, double Odometer, double TotalSpeedExceeded, double MaximumSpeed, string IdlingToleranceFormatted, double IdlingTimeConsumedInLiters, double ForbiddenKilometer);
    public record DeviceMonths(string DeviceName, List<Month> Summary);

    static readonly Dictionary<string, (Func<MemoryStream> Render, string Row, string Title)> Cases = new()
    {
        ["History"] = (() => Report.History(C, "History", "ABC1D23", S, E, Png,
            Rows(J("{Ignition:{Flag:true},Location:{FullAddress:'Rua Um'},Driver:{Name:'Ana'},LocalPositionDateTime:'2024-03-01T10:00:00',Telemetry:{Speed:50,Latitude:-23.1,Longitude:-51.1,Odometer:12.5},Info:{InputVoltage:12.1}}")), false, false), "Rua Um", null),
        ["VehicleDisplacement"] = (() => Report.VehicleDisplacement(C, "VehicleDisplacement", [Fill<DeviceTrip>()], false), "DeviceName1", null),
        ["VehicleDisplacementIdleness"] = (() => Report.VehicleDisplacement(C, "VehicleDisplacementIdleness", [Fill<DeviceIdlenessTripMetric>()]), "DeviceName1", null),
        ["Stops"] = (() => Report.Stops(C, "Stops", S, E, 5, [Fill<DeviceReportStopData>()]), "Address1", null),
        ["PositionHistory"] = (() => Report.PositionHistory(C, "PositionHistory", "ABC1D23", S, E, Table(8)), "C1", null),
        ["ComparativeAnalysisPerMonth"] = (() => Report.ComparativeAnalysisPerMonth(C, "ComparativeAnalysisPerMonth",
            new List<DeviceMonths> { new("ABC1D23", [new("Março", 10, 1, 90, "00:10", 2, 0)]) }), "Março", null),
        ["SpeedByRoadSummary"] = (() => Report.SpeedByRoadSummary(C, "SpeedByRoadSummary", [Fill<DeviceTrip>()], S, E), "GenericName1", null),
        ["FleetIdlenessSummary"] = (() => Report.FleetIdlenessSummary(C, "FleetIdlenessSummary", [Fill<DeviceTripSummaryDto>()], S, E), "DeviceName1", null),
        ["SpeedByRoadEvents"] = (() => Report.SpeedByRoadEvents(C, "SpeedByRoadEvents", [Fill<DeviceEventLog>()], S, E), "DeviceName1", null),
        ["FleetIdlenessEvents"] = (() => Report.FleetIdlenessEvents(C, "FleetIdlenessEvents", [Fill<DeviceEventLog>()], S, E), "DeviceName1", null),
        ["AccelerometerEvents"] = (() => Report.AccelerometerEvents(C, "AccelerometerEvents", S, E, Table(6), Cells(6).ToList<object>(), false), "C1", null),
        ["DeviceErrorCodeHistory"] = (() => Report.DeviceErrorCodeHistory(C, "DeviceErrorCodeHistory", S, E, "ABC1D23", "9BW", Table(14), t => t, p => p, false), "C3", null),
        ["DeviceErrorCodeHistoryForJob"] = (() => Report.DeviceErrorCodeHistoryForJob(C, "DeviceErrorCodeHistoryForJob", S, E, "ABC1D23", "9BW", Table(14), t => t, p => p, false), "C3", null),
        ["UsageHistory"] = (() => Report.UsageHistory(C, "UsageHistory", "ABC1D23", S, E, Table(17), Cells(14), false, true), "C1", null),
        ["Work"] = (() => Report.Work(C, "Work", S, E, Rows(J("{DeviceName:'ABC1D23',DataFormatted:'01/03/2024',AreaName:'Talhão 1',IgnitionTimeFormatted:'01:00',EngineTimeFormatted:'00:50',MovingTimeFormatted:'00:40',Distance:12.5}")), Fill<DeviceMetric>()), "Talhão 1", null),
        ["UsageCustomHistory"] = (() => Report.UsageCustomHistory(C, "UsageCustomHistory", S, E, Table(10), Cells(8)), "C1", null),
        ["UsageCustomHistoryGrouppedByWeek"] = (() => Report.UsageCustomHistoryGrouppedByWeek(C, "UsageCustomHistoryGrouppedByWeek", S, E, [Cells(10)], true), "C1", null),
        ["UsageHistoryMultiple"] = (() => Report.UsageHistoryMultiple(C, "UsageHistoryMultiple", S, E, Table(18), Cells(14), false, true), "C1", null),
        ["UsageHistoryMultipleReport"] = (() => Report.UsageHistoryMultipleReport(C, new Interval(ReportInputs.When, ReportInputs.When.AddDays(1)), [Fill<DeviceMetric>()], Fill<DeviceMetric>()), "DeviceName1", "Relatório de Utilização"),
        ["Detailed"] = (() => Report.Detailed(C, "Detailed", Device, S, E, Rows(Cells(3), Cells(3))), "C1", null),
        ["Hourmeter"] = (() => Report.Hourmeter(C, "Hourmeter", "ABC1D23", S, E, [Fill<DeviceReportHourmeterData>()]), "IgnitionOn1", null),
        ["Trip"] = (() => Report.Trip(C, "Trip", Device, S, E, ReportInputs.Trips(), ReportInputs.TripTotals(), "Ana"), "Rua Dois", null),
        ["Trip.DriverWithoutDevice"] = (() => Report.Trip(C, "Trip", null, S, E, ReportInputs.Trips(), ReportInputs.TripTotals(), "Ana"), "Rua Dois", "Trip"),
        ["Sensor"] = (() => Report.Sensor(C, "Sensor", Device, S, E, [Fill<DeviceSensorReport>()]), "Place1", null),
        ["SensorMultiple"] = (() => Report.SensorMultiple(C, "SensorMultiple", S, E, [Fill<DeviceSensorReport>()]), "PointOfInterest1", null),
        ["Macros"] = (() => Report.Macros(C, "Macros", S, E, Table(6)), "C1", null),
        ["Macros.Period"] = (() => Report.Macros(C, "Macros", S, E, Table(6)), E, "Macros"),
        ["Visits"] = (() => Report.Visits(C, "Visits", S, E, Png, [Cells(8)], "01:00", false), "C1", null),
        ["VisitsWithStatus"] = (() => Report.VisitsWithStatus(C, "VisitsWithStatus", S, E, Png, Table(7), "01:00"), "C1", null),
        ["Direction"] = (() => Report.Direction(C, "Direction", false, "ABC1D23", S, E, Row("C0", "01/03/2024 10:00", "C2", "C3", "C4", "C5", "C6"), Cells(4)), "01/03/24", null),
        ["DirectionDriver"] = (() => Report.DirectionDriver(C, "DirectionDriver", "Ana", S, E, Row("C0", "C1", "01/03/2024 11:00", "C3", "C4", "C5", "C6"), Cells(3)), "01/03/24", null),
        ["UsageSummary"] = (() => Report.UsageSummary(C, "UsageSummary", "Grupo Sul", S, E, Png, Png), "Grupo Sul", null),
        ["MacrosOverview"] = (() => Report.MacrosOverview(C, "MacrosOverview", "ABC1D23", S, E, Png), "ABC1D23", null),
        ["ComparativeAnalyseGraphics"] = (() => Report.ComparativeAnalyseGraphics(C, "ComparativeAnalyseGraphics", "Sem desvios", Png), "Sem desvios", null),
        ["Poi"] = (() => Report.Poi(C, "Poi", S, E, Row("C0", "C1", "C2", "C3", "C4", "C5", "C6", "C7", true), "01:00"), "C1", null),
        ["PoiGrouped"] = (() => Report.PoiGrouped(C, "PoiGrouped", S, E, [Cells(3)], "01:00", "Área"), "C1", null),
        ["CheckList"] = (() => Report.CheckList(C, "CheckList", [new CheckList(ObjectId.GenerateNewId().ToString(), "Saída", "[]", "[]", [new CheckListItem(ObjectId.GenerateNewId().ToString(), "Pneus")], 1, false, false, false, false, default, null, false, false, false, null, null, null)], 2), "Pneus", null),
        ["Permanence"] = (() => Report.Permanence(C, "Permanence", S, E, [Cells(7)], "1"), "C1", null),
        ["JourneySummary"] = (() => Report.JourneySummary(C, "JourneySummary", S, E,
            Rows(J("{DriverName:'Ana',NormalHourFormatted:'08:00',ExtraHourFiftyFormatted:'01:00',ExtraHourHundredFormatted:'00:00',ExtraHourThirtyFormatted:'00:00',NightTripFormatted:'00:00',TotalBankOfHoursFormatted:'01:00',TotalCompensationHoursFormatted:'00:00',TotalTrips:2,NormalHour:480,ExtraHourFifty:60,ExtraHourHundred:0,ExtraHourThirty:0,NightTrip:0,TotalBankOfHours:60,TotalCompensationHours:0}"))), "Ana", null),
        ["Devices"] = (() => Report.Devices(C, "Devices", Table(9), false), "C1", null),
        ["Events"] = (() => Report.Events(C, "Events", S, E, [Fill<DeviceEventReport>()]), "Device1", null),
        ["EventsQuaneto"] = (() => Report.EventsQuaneto(C, "EventsQuaneto", S, E, [Fill<DeviceEventReport>()]), "Origin1", null),
        ["Passengers"] = (() => Report.Passengers(C, "Passengers", S, E, Table(4)), "C1", null),
        ["UsersActivities"] = (() => Report.UsersActivities(C, "UsersActivities", S, E, Table(4)), "C3", null),
        ["Speed"] = (() => Report.Speed(C, "Speed", S, E, [Png]), S, null),
        ["Temperature"] = (() => Report.Temperature(C, "Temperature", S, E, [Png], new List<List<DeviceMessageNew>> { new() { Fill<DeviceMessageNew>() } }, [Device], "1"), S, null),
        ["Generic"] = (() => Report.Generic(C, "Generic", S, E, [Png]), S, null),
        ["GenericGrid"] = (() => Report.GenericGrid(C, "GenericGrid", S, E, Rows(Cells(3).ToList(), Cells(3).ToList())), "C1", null),
        ["GenericTemplate"] = (() => Report.GenericTemplate(C, "GenericTemplate", S, E, [100f, 100f, 100f], Rows(Cells(3).ToList(), Cells(3).ToList())), "C1", null),
        ["HeatMap"] = (() => Report.HeatMap(C, "HeatMap", "Frenagem", S, E, [Png]), "Frenagem", null),
        ["DeviceTyre"] = (() => Report.DeviceTyre(C, "DeviceTyre", S, E, [Png],
            Rows(J("{PositionName:'Dianteiro',Number:'P-77',Model:'R22',TypeName:'Novo',Observation:'',History:[],StartKm:10,StartGroove:8,StartDateLocal:'01/03/2024'}"))), "P-77", null),
        ["DeviceCanBusTrip"] = (() => Report.DeviceCanBusTrip(C, "DeviceCanBusTrip", S, E,
            Rows(J("{DeviceName:'ABC1D23',EngineFormatted:'01:00',MovingFormatted:'00:40',IdlingTimeFormatted:'00:20',IdlingToleranceFormatted:'00:05',SpeedExceedTimeFormatted:'00:00',StartOdometer:1,EndOdometer:2,TotalOdometer:1,StartHourmeter:1,EndHourmeter:2,TotalHourmeter:1,FuelConsumption:3,IdlingFuelConsumption:1,AKilometersPerLiterverage:4.5,CO2Emission:7,NumberAccelerationExceed:0,NumberDecelerationExceed:0,NumberCurveExceed:0,NumberSpeedExceed:0}"))), "ABC1D23", null),
        ["Usage"] = (() => Report.Usage(C, "Usage", "ABC1D23", S, E, Png, 3, 90, 45, 120, "05:00"), "ABC1D23", null),
        ["JourneyAnalytic"] = (() => Report.JourneyAnalytic(C, "JourneyAnalytic", S, E, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), [Fill<DriverJourneyDataNew>()], Fill<DriverJourneySummaryData>(), Fill<DriverJourneyDataNew>(), Fill<Branch>()), "Enrolment1", null),
        ["JourneyReduced"] = (() => Report.JourneyReduced(C, "JourneyReduced", S, E, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), ["Data", "Dia", "Jornada"], [Fill<DriverJourneyDataNew>()], Fill<DriverJourneySummaryData>(), Rows(Cells(4)), Rows(Cells(4)), Fill<Branch>()), "Enrolment1", "Frota Teste"),
        ["JourneyAnalyticNocturne"] = (() => Report.JourneyAnalyticNocturne(C, "JourneyAnalyticNocturne", S, E, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), [Fill<DriverJourneyDataNew>()], Fill<DriverJourneySummaryData>(), Fill<DriverJourneyDataNew>(), Fill<Branch>()), "Enrolment1", null),
        ["JourneyDetail"] = (() => Report.JourneyDetail(C, "JourneyDetail", S, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), Fill<JourneyDetailData>(), Fill<DriverJourneyDataNew>()), "Enrolment1", null),
        ["Rented"] = (() => Report.Rented(C, "Rented", Fill<Carsharing>(), Fill<Driver>(), Device), "Origin1", null),
        ["StatisticsPerArea"] = (() => Report.StatisticsPerArea(C, "StatisticsPerArea", S, E,
            Rows(J("{AreaName:'Talhão 1',DeviceName:'ABC1D23',DataFormatted:'01/03/2024',IgnitionTimeFormatted:'01:00',MovingTimeFormatted:'00:40',WorkingTimeFormatted:'00:30',AverageSpeed:8,AverageRpm:1500,AreaTotal:3.5,ApplicationTotalVolume:100}"))), "Talhão 1", null),
        ["MaintenanceOrder"] = (() => Report.MaintenanceOrder(C, "MaintenanceOrder", "1200", Device, Fill<Maintenance>()), "Provider1", null),
        ["CheckListReport"] = (() => Report.CheckListReport(C, "CheckListReport", [Fill<CheckListValidationData>()], false, true), "CheckListName1", null),
        ["Expense"] = (() => _torveRen.Common.Pdf.Expense.Create(C, "Expense", ReportInputs.When, ReportInputs.When.AddDays(1), [Fill<_torveRen.Common.Domain.Expense>()], Fill<FieldsToExportDto>()), "Driver", null),
        ["LeadTime"] = (() => _torveRen.Common.Pdf.LeadTime.Create(C, Device, Fill<_torveRen.Common.Domain.LeadTime>(), Png, [Fill<_torveRen.Common.Maps.GoogleNew.GoogleDirectionsRoutesLeg>()], EnumLeadTimeImpressionType.COMPLETE, ["Portão 2"]), "Code1", "Rota - Name1"),
        ["ServiceOrder"] = (() => _torveRen.Common.Pdf.ServiceOrder.Create(C, Fill<_torveRen.Common.Domain.ServiceOrder>(), Fill<User>()), "Name1", "Ordem de Serviço"),
        ["ProductionOrder"] = (() =>
        {
            var contract = Fill<_torveRen.Common.Domain.Contract>();
            var order = Fill<_torveRen.Common.Domain.ServiceOrder>(o => (o.Contract.ContractId, o.Contract.Term) = (contract.Id, null));
            return _torveRen.Common.Pdf.ServiceOrder.ProductionOrder(C, Fill<User>(), [order], [contract], true);
        }, "Name1", "ORDEM DE PRODUÇÃO"),
        ["PdfPrescription"] = (() => PdfPrescription.GenerateServiceOrder(C, Fill<Prescription>()), "Name1", "Ordem de Aplicação Nº 12"),
        ["Basic.Create"] = (() => Basic.Create(C, "Contrato", ["<p>Cláusula primeira</p>", "<ul><li>Item dois</li></ul>"], "42", new EventsRevision { Number = "3", Date = ReportInputs.When }), "Item dois", "Revisão 3"),
        ["Basic.Convert"] = (() => Basic.Convert("<p>Olá <b>mundo</b><br>fim</p>"), "mundo", "Olá"),
        ["Basic.Convert.SelfClosedBreaks"] = (() => Basic.Convert("<p>Olá<br/>mundo<br />meio<br>fim</p>"), "fim", "mundo"),
    };

    public static TheoryData<string> Names => new(Cases.Keys);

    [Theory, MemberData(nameof(Names))]
    public void Report_renders_its_title_and_rows(string name)
    {
        var (render, row, title) = Cases[name];
        using var pdf = new MemoryStream(render().ToArray());
        var text = PdfManager.Read(pdf);
        Assert.Contains(title ?? name, text);
        Assert.Contains(row, text);
    }

    [Fact]
    public void StatisticsPerArea_keeps_its_last_column_headers_on_the_landscape_page()
    {
        using var document = UglyToad.PdfPig.PdfDocument.Open(Cases["StatisticsPerArea"].Render().ToArray());
        var page = document.GetPage(1);
        var onPage = page.GetWords().Where(w => w.BoundingBox.Right <= page.Width).Select(w => w.Text).ToList();

        Assert.Contains("(ha)", onPage);
        Assert.Contains("aplicação", onPage);
    }

    [Fact]
    public void FleetIdlenessEvents_writes_the_total_duration_in_the_duration_column()
    {
        using var document = UglyToad.PdfPig.PdfDocument.Open(Cases["FleetIdlenessEvents"].Render().ToArray());
        var words = document.GetPage(1).GetWords().ToList();
        var header = words.Single(w => w.Text == "Duração").BoundingBox;
        var (type, date) = (words.Single(w => w.Text == "Tipo").BoundingBox, words.Single(w => w.Text == "Data" && Math.Abs(w.BoundingBox.Bottom - header.Bottom) < 1).BoundingBox);
        var totals = words.Single(w => w.Text == "eventos:").BoundingBox;
        var total = words.Where(w => Math.Abs(w.BoundingBox.Bottom - totals.Bottom) < 1).MaxBy(w => w.BoundingBox.Left)!.BoundingBox;

        Assert.True(total.Left > type.Right && total.Right < date.Left, $"{total} not between {type} and {date}");
    }

    [Fact]
    public void JourneyAnalytic_writes_the_50_and_100_percent_totals_as_decimal_hours_in_the_decimal_totals_row()
    {
        var total = Fill<DriverJourneyDataNew>(t => (t.ExtraHourFifty, t.ExtraHourFiftyNocturne, t.ExtraHourHundred, t.ExtraHourHundredNocturne) = (TimeSpan.FromHours(1), TimeSpan.FromMinutes(15), TimeSpan.FromHours(2), TimeSpan.FromMinutes(30)));
        var pdf = Report.JourneyAnalytic(C, "JourneyAnalytic", S, E, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), [Fill<DriverJourneyDataNew>()], Fill<DriverJourneySummaryData>(), total, Fill<Branch>());
        using var document = UglyToad.PdfPig.PdfDocument.Open(pdf.ToArray());
        var words = document.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text).ToList();

        // 1 h + 15 min nocturne and 2 h + 30 min nocturne, in hours.
        Assert.Contains("1.25", words);
        Assert.Contains("2.5", words);
    }

    [Fact]
    public void Image_documents_hold_the_picture_and_only_landscape_reports_read_as_not_portrait()
    {
        var image = System.Convert.FromBase64String(Png);
        foreach (var pdf in new[] { Boleto.Create(new MemoryStream(image)), Basic.ImageToPdf("Boleto", new MemoryStream(image)) })
        {
            var bytes = ((MemoryStream)pdf).ToArray();
            using (var document = UglyToad.PdfPig.PdfDocument.Open(bytes))
                Assert.Single(document.GetPage(1).GetImages());
            Assert.True(PdfManager.IsPortrat(new MemoryStream(bytes)));
        }

        var landscape = new MemoryStream();
        var page = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4.Rotate());
        iTextSharp.text.pdf.PdfWriter.GetInstance(page, landscape).CloseStream = false;
        page.Open();
        page.Add(new iTextSharp.text.Paragraph("x"));
        page.Close();
        landscape.Position = 0;
        Assert.False(PdfManager.IsPortrat(landscape));
    }

    [Fact]
    public async Task FromUrlNorvelix_returns_the_converted_pdf_and_throws_when_the_service_replies_with_an_error()
    {
        var url = "https://acme.example/report/" + Guid.NewGuid().ToString("N");
        Assert.Contains(url, PdfManager.Read(await Basic.FromUrlNorvelix(url)));

        var error = await Assert.ThrowsAsync<Exception>(() => Basic.FromUrlNorvelix(""));
        Assert.Contains("source is required", error.Message);
    }
}
