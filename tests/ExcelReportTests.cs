using _torveRen.Common.Data.Device;
using _torveRen.Common.Device.Trip.Dto;
using _torveRen.Common.Domain;
using _torveRen.Common.Excel;
using Newtonsoft.Json.Linq;
using Xunit;
using static _torveRen.Tests.ReportInputs;

namespace _torveRen.Tests;

/// <summary>
/// Every Excel.Report method renders once on made-up rows (the logo comes from the CDN through the
/// outside-web stand-in); the workbook read back through ExcelConverter.ToList holds the title and
/// a value of a row.
/// </summary>
public class ExcelReportTests
{
    static readonly Company C = ReportInputs.Company;
    const string S = "01/03/2024", E = "02/03/2024";
    static readonly Device Device = Fill<Device>();
    static DateTime D => When;
    static JObject Telemetry(string moving = "'00:40'") => J("{DeviceName:'ABC1D23',DriverName:'Ana',LocalStartTime:'2024-03-01T10:00:00',LocalEndTime:'2024-03-01T11:00:00',EngineFormatted:'01:00',MovingFormatted:" + moving + ",IdlingToleranceFormatted:'00:05',FuelConsumption:3,IdlingFuelConsumption:1,AKilometersPerLiterverage:4.5,CO2Emission:7,NumberAccelerationExceed:0,NumberDecelerationExceed:0,NumberCurveExceed:0,NumberSpeedExceed:0,NumberIdlingTime:0,NumberRpmExceed:0,Score:9.5,TotalTimeFormatted:'01:00',TotalDays:1,TotalOdometer:40,RpmDangerFormatted:'',RpmDangerPercent:0,RpmPowerFormatted:'',RpmPowerPercent:0,RpmRetarderFormatted:'',RpmRetarderPercent:0,RpmSlowRunningFormatted:'',RpmSlowRunningPercent:0,RpmTorqueFormatted:'',RpmTorquePercent:0}");

    public record LiveRow(DateTime? DateTime, string DeviceGroupName, string DeviceName, string DriverName, string Address, string Branch, string ControlArea,
        string DateTravelStartLocalFormatted, string DestinationCustomer, string OriginCustomer, string FreightIndicatorDescription, string SMNumber, double PercentageOnline);

    static readonly LiveRow Live = new(When, "Grupo Sul", "ABC1D23", "Ana", "Rua Um", "Matriz", "Pátio", "01/03/2024", "Cliente B", "Cliente A", "Seco", "SM-9", 98.5);

    static readonly Dictionary<string, (Func<MemoryStream> Render, string Row, string Title)> Cases = new()
    {
        ["GenericForImportExampleDriver"] = (() => Report.GenericForImportExampleDriver("GenericForImportExampleDriver", new[] { "Nome", "Placa" }, [Fill<Driver>()], [Device]), "Enrolment1", "Nome"),
        ["ExportDevicesLive"] = (() => Report.ExportDevicesLive(C, "ExportDevicesLive", Table(9), false), "C1", null),
        ["ExportDevicesLiveQuaneto"] = (() => Report.ExportDevicesLiveQuaneto(C, "ExportDevicesLiveQuaneto", [Live]), "Cliente B", null),
        ["ExportPercentageOnline"] = (() => Report.ExportPercentageOnline(C, "ExportPercentageOnline", S, E, [Live]), "ABC1D23", null),
        ["AccelerometerEvents"] = (() => Report.AccelerometerEvents(C, "AccelerometerEvents", S, E, Table(5), Cells(6).ToList<dynamic>()), "C1", null),
        ["Direction"] = (() => Report.Direction(C, "Direction", S, E, Table(8), Cells(8)), "C1", null),
        ["DirectionDriver"] = (() => Report.DirectionDriver(C, "DirectionDriver", S, E, Table(8), Cells(8)), "C1", null),
        ["UsageSummary"] = (() => Report.UsageSummary(C, "UsageSummary", [new Dictionary<string, object> { ["Date"] = "01/03/2024 10:00", ["TotalTimeInSeconds"] = 3600, ["TotalTimOnMovingInSeconds"] = 1800, ["Distance"] = 42.5m, ["DistanceOutOfAllowedPeriod"] = 0m, ["NumberOfSpeedExceed"] = 1, ["NumberIdlingTimeAlerts"] = 2, ["NumberOfRpmMovingExceed"] = 3 }]), "01/03/2024", null),
        ["Detailed"] = (() => Report.Detailed(C, "Detailed", Device, S, E, [Cells(4), Cells(4)], true), "C1", null),
        ["ExportSimcardList"] = (() => Report.ExportSimcardList(C, "ExportSimcardList", [Cells(20)]), "C1", null),
        ["ExportSimcardListSingle"] = (() => Report.ExportSimcardListSingle(C, "ExportSimcardListSingle", [Cells(12)]), "C3", null),
        ["AccessByUser"] = (() => Report.AccessByUser(C, "AccessByUser", S, E, [Cells(4)]), "C1", null),
        ["SensorMultiple"] = (() => Report.SensorMultiple(C, "SensorMultiple", S, E, [Fill<DeviceSensorReport>()]), "PointOfInterest1", null),
        ["History"] = (() => Report.History(C, "History", "ABC1D23", S, E, [Cells(9)], true), "C1", null),
        ["PrescriptionExport"] = (() => Report.PrescriptionExport(C, "PrescriptionExport", S, E, [Fill<Prescription>()]), "Observation1", null),
        ["DeviceErrorCodeHistory"] = (() => Report.DeviceErrorCodeHistory(C, "DeviceErrorCodeHistory", S, E, "ABC1D23", "9BW", Table(15)), "C2", null),
        ["UsageHistory"] = (() => Report.UsageHistory(C, "UsageHistory", "ABC1D23", S, E, Table(17), Cells(14), false, true), "C1", null),
        ["Work"] = (() => Report.Work(C, "Work", S, E, Rows(J("{DeviceName:'ABC1D23',DataFormatted:'01/03/2024',AreaName:'Talhão 1',IgnitionTimeFormatted:'01:00',EngineTimeFormatted:'00:50',MovingTimeFormatted:'00:40',Distance:12.5}")), Fill<DeviceMetric>()), "Talhão 1", null),
        ["UsageCustomHistory"] = (() => Report.UsageCustomHistory(C, "UsageCustomHistory", S, E, Table(10), Cells(8)), "C1", null),
        ["UsageCustomHistoryGrouppedByWeek"] = (() => Report.UsageCustomHistoryGrouppedByWeek(C, "UsageCustomHistoryGrouppedByWeek", S, E, [Cells(20)], true), "C1", null),
        ["UsageCustomHistoryGrouppedByWeek.OneValuePerHeader"] = (() => Report.UsageCustomHistoryGrouppedByWeek(C, "UsageCustomHistoryGrouppedByWeek", S, E, [Cells(9)], false), "C8", "UsageCustomHistoryGrouppedByWeek"),
        ["UsageHistoryMultiple"] = (() => Report.UsageHistoryMultiple(C, "UsageHistoryMultiple", S, E, Table(18), Cells(14), false, true), "C1", null),
        ["Delivery"] = (() => Report.Delivery(C, "Delivery", "ABC1D23", S, E, [Fill<Delivery>()]), "ABC1D23", null),
        ["DeviceAlert"] = (() => Report.DeviceAlert(C, "DeviceAlert", [Fill<DeviceAlert>()]), "Description1", null),
        ["AreaAlert"] = (() => Report.AreaAlert(C, "AreaAlert", [Fill<AreaAlert>()]), "Description1", null),
        ["Events"] = (() => Report.Events(C, "Events", S, E, [Fill<DeviceEventReport>()]), "Device1", null),
        ["EventsByFilter"] = (() => Report.EventsByFilter(C, "EventsByFilter", S, E, [Fill<DeviceEventLog>()]), "DeviceName1", null),
        ["EventsQuaneto"] = (() => Report.EventsQuaneto(C, "EventsQuaneto", S, E, [Fill<DeviceEventReport>(r => r.TotalTime = "01:00:00")]), "Origin1", null),
        ["Passengers"] = (() => Report.Passengers(C, "Passengers", S, E, Table(4)), "C1", null),
        ["UsersActivities"] = (() => Report.UsersActivities(C, "UsersActivities", S, E, Table(4)), "C3", null),
        ["RevenueExport"] = (() => Report.RevenueExport(C, "RevenueExport", [Cells(8)]), "C1", null),
        ["Poi"] = (() => Report.Poi(C, "Poi", S, E, [Cells(8)], "01:00"), "C1", null),
        ["PoiGrouped"] = (() => Report.PoiGrouped(C, "PoiGrouped", S, E, Table(3), "01:00", "Área"), "C1", null),
        ["Permanence"] = (() => Report.Permanence(C, "Permanence", S, E, Table(7), "1"), "C1", null),
        ["JourneySummary"] = (() => Report.JourneySummary(C, "JourneySummary", S, E,
            Rows(J("{DriverName:'Ana',NormalHourFormatted:'08:00',ExtraHourFiftyFormatted:'01:00',ExtraHourHundredFormatted:'00:00',ExtraHourThirtyFormatted:'00:00',NightTripFormatted:'00:00',TotalBankOfHoursFormatted:'01:00',TotalCompensationHoursFormatted:'00:00',TotalTrips:2,NormalHour:480,ExtraHourFifty:60,ExtraHourHundred:0,ExtraHourThirty:0,NightTrip:0,TotalBankOfHours:60,TotalCompensationHours:0}"))), "Ana", null),
        ["JourneyAlerts"] = (() => Report.JourneyAlerts(C, "JourneyAlerts", S, E, [Cells(5)]), "C1", null),
        ["DriverRank"] = (() => Report.DriverRank(C, "DriverRank", S, E, [Cells(20)], true), "C1", null),
        ["PaidMonitoring"] = (() => Report.PaidMonitoring(C, "PaidMonitoring", S, E, Table(9)), "C1", null),
        ["PaidPayments"] = (() => Report.PaidPayments(C, "PaidPayments", S, E, Table(12)), "C1", null),
        ["DevicesWithoutSignal"] = (() => Report.DevicesWithoutSignal(C, "DevicesWithoutSignal", [Fill<DeviceDiagnostic>()]), "BranchName1", null),
        ["WaitingLiberation"] = (() => Report.WaitingLiberation(C, "WaitingLiberation", Table(8)), "C1", null),
        ["Macros"] = (() => Report.Macros(C, "Macros", S, E, Row("C0", "7", "C2", "C3", "01/03/2024 10:00", "01/03/2024 11:00")), "C2", null),
        ["MacrosNorvelix"] = (() => Report.MacrosNorvelix(C, "MacrosNorvelix", S, E, Row("C0", "7", "C2", "C3", "01/03/2024 10:00", "01/03/2024 11:00")), "C2", null),
        ["Trip"] = (() => Report.Trip(C, "Trip", Device, S, E, ReportInputs.Trips(), ReportInputs.TripTotals(), "Ana"), "Rua Dois", null),
        ["Trip.DriverWithoutDevice"] = (() => Report.Trip(C, "Trip", null, S, E, ReportInputs.Trips(), ReportInputs.TripTotals(), "Ana"), "Rua Dois", "Trip"),
        ["Temperature"] = (() => Report.Temperature(C, "Temperature", [Device], new List<List<DeviceMessageNew>> { new() { Fill<DeviceMessageNew>() } }, S, E, "1"), "Street1", null),
        ["TripForCompute"] = (() => Report.TripForCompute(C, "TripForCompute", Device, S, E, [Fill<DeviceReportTripData>()]), "Place1", null),
        ["MaxSpeed"] = (() => Report.MaxSpeed(C, "MaxSpeed", [Device]), "Name1", null),
        ["DevicesInfo"] = (() => Report.DevicesInfo(C, "DevicesInfo", "Ana", [Cells(11)]), "C1", null),
        ["Devices"] = (() => Report.Devices(C, "Devices", Table(9)), "C1", null),
        ["DriverTrip"] = (() => Report.DriverTrip(C, Fill<Driver>(), S, E, [Fill<DeviceMetric>()]), "Document1", "Name1"),
        ["JourneyAnalytic"] = (() => Report.JourneyAnalytic(C, "JourneyAnalytic", S, E, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), [Fill<DriverJourneyDataNew>()], Fill<DriverJourneySummaryData>(), Fill<DriverJourneyDataNew>(), true, Fill<Branch>()), "Enrolment1", null),
        ["JourneyReduced"] = (() => Report.JourneyReduced(C, "JourneyReduced", S, E, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), ["Data", "Dia", "Jornada"], [Fill<DriverJourneyDataNew>()], Fill<DriverJourneySummaryData>(), Cells(4).ToList<object>(), Cells(4).ToList<object>(), true, Fill<Branch>()), "Enrolment1", null),
        ["JourneyAnalyticNocturne"] = (() => Report.JourneyAnalyticNocturne(C, "JourneyAnalyticNocturne", S, E, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), [Fill<DriverJourneyDataNew>()], Fill<DriverJourneySummaryData>(), Fill<DriverJourneyDataNew>(), true, Fill<Branch>()), "Enrolment1", null),
        ["JourneySyntheticTotals"] = (() => Report.JourneySyntheticTotals(C, "JourneySyntheticTotals", S, E, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), [Fill<DriverJourneyDataNew>()], Fill<DriverJourneySummaryData>(), Fill<DriverJourneyDataNew>(), Fill<Branch>(), true), "Enrolment1", null),
        ["DriversDocument"] = (() => Report.DriversDocument(C, Table(16)), "C1", ""),
        ["PassengersDocument"] = (() => Report.PassengersDocument(C, Table(7)), "C1", ""),
        ["Visits"] = (() => Report.Visits(C, "Visits", S, E, [Cells(8)], "01:00", "12", "00:30", false), "C1", null),
        ["SpeedByRoadSummary"] = (() => Report.SpeedByRoadSummary(C, "SpeedByRoadSummary", [Fill<DeviceTrip>()], S, E), "GenericName1", null),
        ["FleetIdlenessSummary"] = (() => Report.FleetIdlenessSummary(C, "FleetIdlenessSummary", [Fill<DeviceTripSummaryDto>()], S, E), "DeviceName1", null),
        ["SpeedByRoadEvents"] = (() => Report.SpeedByRoadEvents(C, "SpeedByRoadEvents", [Fill<DeviceEventLog>()], S, E), "DeviceName1", null),
        ["FleetIdlenessEvents"] = (() => Report.FleetIdlenessEvents(C, "FleetIdlenessEvents", [Fill<DeviceEventLog>()], S, E), "DeviceName1", null),
        ["TransitTime"] = (() => Report.TransitTime(C, "TransitTime", D, D.AddDays(1), Row("C0", "C1", "C2", "C3", "C4", "C5", "C6", "C7", "C8", "C9", "C10", "C11", 3, 2, 1, 1, "01/03/2024")), "C1", null),
        ["VehicleDisplacement"] = (() => Report.VehicleDisplacement(C, "VehicleDisplacement", S, E, [Fill<DeviceTrip>()], false), "DeviceName1", null),
        ["VehicleDisplacementIdleness"] = (() => Report.VehicleDisplacement(C, "VehicleDisplacementIdleness", S, E, [Fill<DeviceIdlenessTripMetric>()]), "DeviceName1", null),
        ["DriverRankingSingleMinerel"] = (() => Report.DriverRankingSingleMinerel(C, "DriverRankingSingleMinerel", Fill<DriverRankData>(), S, E), "DriverName1", null),
        ["DriverRankingMultipleMinerel"] = (() => Report.DriverRankingMultipleMinerel(C, "DriverRankingMultipleMinerel", [Fill<DriverRankData>()], [Fill<DriverRankData>()], S, E), "DriverName1", null),
        ["DriverRankingMultipleMinerel.NoScore"] = (() => Report.DriverRankingMultipleMinerel(C, "DriverRankingMultipleMinerel", [Fill<DriverRankData>(d => d.User = null)], [Fill<DriverRankData>(d => d.User = null)], S, E), "DriverName1", "DriverRankingMultipleMinerel"),
        ["DriverYearlyOwnFleetSummary"] = (() => Report.DriverYearlyOwnFleetSummary(C, "DriverYearlyOwnFleetSummary", [Fill<DriverDataSummary>()], "2024"), "DriverName1", null),
        ["LeadTimeReport"] = (() => Report.LeadTimeReport(C, "LeadTimeReport", D, D.AddDays(1), Table(10)), "C1", null),
        ["DriverExpense"] = (() => Report.DriverExpense(C, "DriverExpense", D, D.AddDays(1), Row("ABC1D23", "Ana", 10, 2, "Atraso", "01/03/2024")), "Atraso", null),
        ["DriverExpenseAnalytic"] = (() => Report.DriverExpenseAnalytic(C, "DriverExpenseAnalytic", D, D.AddDays(1), new[] { Fill<DriverExpense>(x => (x.AlertsQuantity, x.Value[0].Expense.Subtotal, x.Value[0].Expense.Total) = ("2", "10", "20")) }.GroupBy(x => "Ana").ToList()), "DriverName1", null),
        ["DriverExpenseSynthetic"] = (() => Report.DriverExpenseSynthetic(C, "DriverExpenseSynthetic", D, D.AddDays(1), []), "DriverExpenseSynthetic", null),
        ["ReportTelemetryTripForExcel"] = (() => Report.ReportTelemetryTripForExcel(C, "ReportTelemetryTripForExcel", [Telemetry()], false), "ABC1D23", null),
        ["ReportTelemetryTripForExcel.NoMovingTime"] = (() => Report.ReportTelemetryTripForExcel(C, "ReportTelemetryTripForExcel", [Telemetry("null")], false), "ABC1D23", "ReportTelemetryTripForExcel"),
        ["StatisticsPerArea"] = (() => Report.StatisticsPerArea(C, "StatisticsPerArea", S, E,
            [J("{AreaName:'Talhão 1',DeviceName:'ABC1D23',DataFormatted:'01/03/2024',IgnitionTimeFormatted:'01:00',MovingTimeFormatted:'00:40',WorkingTimeFormatted:'00:30',AverageSpeed:8,AverageRpm:1500,AreaTotal:3.5,ApplicationTotalVolume:100}")]), "Talhão 1", null),
        ["GenericForImportExample"] = (() => Report.GenericForImportExample("GenericForImportExample", new[] { "Placa", "Modelo" }, new[] { "ABC1D23", "Uno" }), "Uno", "Placa"),
        ["ExportStatisticsResume"] = (() => Report.ExportStatisticsResume(C, "ExportStatisticsResume", [Fill<Report.EntityStatisticsResumeReport>()], [Fill<Report.EntityStatisticsResumeReportPercent>()], [Fill<Report.EntityStatisticsResumeReportAverages>()], [Fill<Report.EntityStatisticsResumeReportTotals>()], [Fill<Report.EntityStatistcsResumeReportMacros>(m => m.Values = ["1,5", "-"])]), "DeviceName1", null),
        ["Billing.Description"] = (() => Billing.Description(C, Fill<Bill>(), Fill<User>(), Fill<UserAddress>(), Fill<UserTelephone>(), Fill<UserTelephone>(), Fill<UserTelephone>(), [Fill<DeviceMessageNewSingle>()]), "Description1", "Name1"),
        ["Expense"] = (() => _torveRen.Common.Excel.Expense.Create(C, "Expense", D, D.AddDays(1), [Fill<_torveRen.Common.Domain.Expense>()], Fill<FieldsToExportDto>()), "DriverName1", null),
    };

    public static TheoryData<string> Names => new(Cases.Keys);

    [Theory, MemberData(nameof(Names))]
    public void Report_renders_a_workbook_with_its_title_and_rows(string name)
    {
        var (render, row, title) = Cases[name];
        var cells = ExcelConverter.ToList(new MemoryStream(render().ToArray())).SelectMany(r => r).ToList();
        Assert.Contains(cells, c => c.Contains(title ?? name, StringComparison.OrdinalIgnoreCase));
        Assert.Contains(cells, c => c.Contains(row));
    }

    [Fact]
    public void JourneyAnalytic_writes_the_50_and_100_percent_totals_as_decimal_hours_in_the_decimal_totals_row()
    {
        var total = Fill<DriverJourneyDataNew>(t => (t.ExtraHourFifty, t.ExtraHourFiftyNocturne, t.ExtraHourHundred, t.ExtraHourHundredNocturne) = (TimeSpan.FromHours(1), TimeSpan.FromMinutes(15), TimeSpan.FromHours(2), TimeSpan.FromMinutes(30)));
        var stream = Report.JourneyAnalytic(C, "JourneyAnalytic", S, E, Fill<Driver>(), Fill<User>(), Fill<UserAddress>(), [Fill<DriverJourneyDataNew>()], Fill<DriverJourneySummaryData>(), total, true, Fill<Branch>());
        using var package = new OfficeOpenXml.ExcelPackage(new MemoryStream(stream.ToArray()));
        var sheet = package.Workbook.Worksheets.First();
        // The decimal totals row is the one holding the 50% nocturne total in hours (".25").
        var decimals = Enumerable.Range(1, sheet.Dimension.End.Row).Single(r => sheet.Cells[r, 6].Text == total.ExtraHourFiftyNocturneDecimal);

        Assert.Equal(("1.25", "2.5"), (sheet.Cells[decimals, 7].Text, sheet.Cells[decimals, 10].Text));
    }

    [Fact]
    public void Trip_writes_the_summary_row_values_under_the_local_final_total_and_distance_headers()
    {
        var stream = Report.Trip(C, "Trip", Device, S, E, ReportInputs.Trips(), ReportInputs.TripTotals(), "Ana");
        using var package = new OfficeOpenXml.ExcelPackage(new MemoryStream(stream.ToArray()));
        var sheet = package.Workbook.Worksheets.First();
        var last = sheet.Dimension.End.Row;

        // The header is on row 7: InsertLogo adds a row above the title.
        Assert.Equal(("Local Final", "Total", "Distância"), (sheet.Cells[7, 7].Text, sheet.Cells[7, 8].Text, sheet.Cells[7, 10].Text));
        Assert.Equal(("Total", "01:00", "", "30"), (sheet.Cells[last, 7].Text, sheet.Cells[last, 8].Text, sheet.Cells[last, 9].Text, sheet.Cells[last, 10].Text));
    }
}
