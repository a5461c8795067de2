/*
 * Builds three Excel workbooks with EPPlus and returns each one as a MemoryStream. The first is a
 * per-vehicle summary by road type, the second a per-vehicle idleness summary, and the third a
 * list of speed events ending in a totals row. All three follow the same sequence: add a worksheet
 * named after the title, write the title in row 1, the period in row 4 and a black header band in
 * row 6, then one data row per item from row 7. Each then bolds the row after the data, auto-fits
 * the columns, calls InsertLogo and saves. The running row and column counters are shared by all
 * these steps, so the last header column also sets the width that is styled and auto-fitted.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using OfficeOpenXml.Style;
using OfficeOpenXml;
using System.Drawing;
using _torveRen.Common.Device.Trip.Dto;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Writes one sheet row per RoadData entry of each trip, so a vehicle name repeats once per
        /// road type, and a trip with an empty RoadsSummary adds no row. The start and end dates
        /// arrive as strings and are copied into the sheet as they are.
        /// </summary>
        public static MemoryStream SpeedByRoadSummary(Company company, string title, List<DeviceTrip> deviceTrip, string startDate, string endDate)
        {
            // Receives the finished bytes; it is created outside the using block so it outlives
            // the package.
            MemoryStream memoryStream = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                // The title serves as both the worksheet name and the row-1 heading, so EPPlus
                // must accept it as a sheet name.
                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(title);

                //Título
                worksheet.Cells[1, 1].Value = title;
                // The title is merged across columns A to H, a fixed span that does not follow the
                // number of header columns.
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                #region Período
                // Rows 2, 3 and 5 stay blank as spacing; the period reads label, start date, the
                // word 'até' and end date across columns A to D.
                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                worksheet.Cells[4, 2].Value = startDate;

                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;
                worksheet.Cells[4, 4].Value = endDate;
                #endregion

                int row;

                //Cabeçalho
                int column = 1;
                // column is incremented before each later header, so after the seventh header it
                // holds 7, and the header range and AutoFit loop use that value as the last
                // column.
                worksheet.Cells[6, column].Value = "Veículo";

                column++;
                worksheet.Cells[6, column].Value = "Tipo Via";

                column++;
                worksheet.Cells[6, column].Value = "Distância(Km)";

                column++;
                worksheet.Cells[6, column].Value = "Duração Total";

                column++;
                worksheet.Cells[6, column].Value = "Vel. Méd";

                column++;
                worksheet.Cells[6, column].Value = "Vel. Máx. atingida";

                column++;
                worksheet.Cells[6, column].Value = "Qtd";


                // Styles the header band from A6 to the last header column; the styles stay on the
                // cells after the range is disposed.
                using (var range = worksheet.Cells[6, 1, 6, column])
                {
                    range.Style.Font.Bold = true;
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                // Data starts directly under the header; from here on, row always names the next
                // free row.
                row = 7;


                // Rows follow input order with no sorting or grouping. For example, two trips with
                // three and two road entries fill rows 7 to 11 and leave row at 12.
                foreach (DeviceTrip item in deviceTrip)
                {
                    foreach (DeviceTrip.RoadData roadsSummary in item.RoadsSummary)
                    {
                        // column restarts at 1 on every row so the values line up under the seven
                        // headers in the same order.
                        column = 1;
                        worksheet.Cells[row, column].Value = item.GenericName;
                        worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        column++;
                        worksheet.Cells[row, column].Value = roadsSummary.RoadTypeName;
                        worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                        column++;
                        // Distance and duration come from DistanceFormatted and TimeFormatted
                        // rather than raw values, so each cell shows whatever those properties
                        // return.
                        worksheet.Cells[row, column].Value = roadsSummary.DistanceFormatted;
                        worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                        column++;
                        worksheet.Cells[row, column].Value = roadsSummary.TimeFormatted;
                        worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                        column++;
                        // Average speed, top speed and count are written as the raw property
                        // values, right-aligned like the other figures.
                        worksheet.Cells[row, column].Value = roadsSummary.AverageSpeed;
                        worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                        column++;
                        worksheet.Cells[row, column].Value = roadsSummary.MaxSpeed;
                        worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                        column++;
                        worksheet.Cells[row, column].Value = roadsSummary.Count;
                        worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        // Advancing row here leaves it, after both loops, pointing at the first
                        // empty row below the data.
                        row++;
                    }
                }
                // Bolds the row just below the last data row, or row 7 if nothing was written. If
                // no row was written, column still holds 7 from the header.
                using (var range = worksheet.Cells[row, 1, row, column])
                {
                    range.Style.Font.Bold = true;
                }

                // Runs after all values are in place, so the widths reflect the data as well as
                // the headers.
                for (int i = 1; i <= column; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                // InsertLogo receives the company and the filled worksheet, after the column
                // widths have been set.
                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(memoryStream);
            }
            // Save writes the workbook into package.Stream, which is rewound to 0 so that CopyTo
            // reads it from the start. The copy is needed because the package and its stream are
            // disposed when the using block ends. CopyTo leaves memoryStream positioned at its
            // end, so a caller must reset Position before reading.
            return memoryStream;
        }

        /// <summary>
        /// Writes exactly one row per DeviceTripSummaryDto and reads every figure from its
        /// SummaryData; the title, period and header layout match SpeedByRoadSummary.
        /// </summary>
        public static MemoryStream FleetIdlenessSummary(Company company, string title, List<DeviceTripSummaryDto> deviceTripSummary, string startDate, string endDate)
        {
            MemoryStream memoryStream = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(title);

                //Título
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                #region Período
                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                worksheet.Cells[4, 2].Value = startDate;

                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;
                worksheet.Cells[4, 4].Value = endDate;
                #endregion

                int row;

                //Cabeçalho
                int column = 1;
                // Again seven headers, so column ends at 7 and sets the width of the header band,
                // the bold row and the AutoFit loop.
                worksheet.Cells[6, column].Value = "Veículo";

                column++;
                worksheet.Cells[6, column].Value = "Percentual não Utilizado";

                column++;
                worksheet.Cells[6, column].Value = "Ignição Lig. (H. Permitido)";

                column++;
                worksheet.Cells[6, column].Value = "Ignição Lig. (H. não Permitido)";

                column++;
                worksheet.Cells[6, column].Value = "Ligado Parado";

                column++;
                worksheet.Cells[6, column].Value = "Motor Ocioso";

                column++;
                worksheet.Cells[6, column].Value = "Eventos Totais";


                using (var range = worksheet.Cells[6, 1, 6, column])
                {
                    range.Style.Font.Bold = true;
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }
                row = 7;


                foreach (DeviceTripSummaryDto item in deviceTripSummary)
                {
                    // Each summary fills columns 1 to 7 of one row; only the first two cells are
                    // left-aligned.
                    column = 1;
                    worksheet.Cells[row, column].Value = item.DeviceName;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                    column++;
                    // The cells map in header order: EngineOff under the second header, then
                    // IgnitionOn and IgnitionOnOutsidePeriod under the third and fourth.
                    worksheet.Cells[row, column].Value = item.SummaryData.EngineOff;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                    column++;
                    worksheet.Cells[row, column].Value = item.SummaryData.IgnitionOn;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    worksheet.Cells[row, column].Value = item.SummaryData.IgnitionOnOutsidePeriod;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    worksheet.Cells[row, column].Value = item.SummaryData.IdlingFormatted;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    worksheet.Cells[row, column].Value = item.SummaryData.IdlingTolerance;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    // IdlingEventsCount + DirectionEventsCount is evaluated first and then turned
                    // into text, giving one combined figure per vehicle.
                    worksheet.Cells[row, column].Value = (item.SummaryData.IdlingEventsCount + item.SummaryData.DirectionEventsCount).ToString();
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    row++;
                }
                // row now points just under the last vehicle row, and this bolds that row across
                // all seven columns.
                using (var range = worksheet.Cells[row, 1, row, column])
                {
                    range.Style.Font.Bold = true;
                }
                for (int i = 1; i <= column; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(memoryStream);
            }

            // Uses the same save, rewind and copy sequence as SpeedByRoadSummary, and the returned
            // stream is likewise left at its end.
            return memoryStream;
        }
        /// <summary>
        /// Lists one row per event that has a Location. The row right after the list then holds
        /// totals: the event count, the summed duration and the summed distance.
        /// </summary>
        public static MemoryStream SpeedByRoadEvents(Company company, string title, List<DeviceEventLog> speedByRoadEvents, string startDate, string endDate)
        {
            MemoryStream memoryStream = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(title);

                //Título
                worksheet.Cells[1, 1].Value = title;
                // The merged title still spans A to H, while this header runs to column J.
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                #region Período
                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                worksheet.Cells[4, 2].Value = startDate;

                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;
                worksheet.Cells[4, 4].Value = endDate;
                #endregion

                int row;

                //Cabeçalho
                int column = 1;
                // Ten headers here, so column ends at 10, and the header band, the bold row and
                // AutoFit all reuse that value.
                worksheet.Cells[6, column].Value = "Veículo";

                column++;
                worksheet.Cells[6, column].Value = "Data";

                column++;
                worksheet.Cells[6, column].Value = "Tipo via";

                column++;
                worksheet.Cells[6, column].Value = "Motorista";

                column++;
                worksheet.Cells[6, column].Value = "Max. via";

                column++;
                worksheet.Cells[6, column].Value = "Duração";

                column++;
                worksheet.Cells[6, column].Value = "Dist.(Km)";

                column++;
                worksheet.Cells[6, column].Value = "Vel. med.";

                column++;
                worksheet.Cells[6, column].Value = "Vel. max.";

                column++;
                worksheet.Cells[6, column].Value = "Endereço";

                using (var range = worksheet.Cells[6, 1, 6, column])
                {
                    range.Style.Font.Bold = true;
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                row = 7;

                foreach (DeviceEventLog item in speedByRoadEvents)
                {
                    // Events with no Location are skipped because several cells read Location
                    // members; a skipped event leaves no row and does not advance row.
                    if (item.Location == null) { continue; }

                    // Start and end are joined with " - " into one text cell, using the default
                    // string form of LocalStartTime and LocalEndTime.
                    string dateRange = item.LocalStartTime + " - " + item.LocalEndTime;

                    column = 1;
                    worksheet.Cells[row, column].Value = item.DeviceName;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    column++;
                    worksheet.Cells[row, column].Value = dateRange;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    worksheet.Cells[row, column].Value = item.Location.RoadTypeName;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                    column++;
                    worksheet.Cells[row, column].Value = item.DriverName;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                    column++;
                    // The 'Max. via' cell comes from Location.RoadInfo.Speed as text, while the
                    // 'Vel. max.' cell further on takes item.Speed.
                    worksheet.Cells[row, column].Value = item.Location.RoadInfo.Speed.ToString();
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    worksheet.Cells[row, column].Value = item.TotalTimeInTimeSpan;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    // A null distance or average speed counts as 0; the value is rounded to two
                    // decimals and stored as text in the current culture. For example, 12.3456
                    // becomes "12.35", or "12,35" under a comma-decimal culture.
                    worksheet.Cells[row, column].Value = $"{Math.Round(item.TotalDistance.GetValueOrDefault(), 2)}";
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    worksheet.Cells[row, column].Value = $"{Math.Round(item.AverageSpeed.GetValueOrDefault(), 2)}";
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    worksheet.Cells[row, column].Value = item.Speed;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    column++;
                    worksheet.Cells[row, column].Value = item.Location.FullAddress;
                    worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    row++;
                }
                // Bolds the row after the last event row; the totals are written into that same
                // row below, so they appear bold.
                using (var range = worksheet.Cells[row, 1, row, column])
                {
                    range.Style.Font.Bold = true;
                }
                // AutoFit runs before the totals are written, so the widths come from the header
                // and event rows only.
                for (int i = 1; i <= column; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                // events is the whole input list, so the count and sums include events skipped
                // above for a null Location. For instance, 5 events with one lacking a Location
                // give 4 rows but "Total de eventos: 5".
                List<DeviceEventLog> events = speedByRoadEvents ?? [];
                column = 1;
                worksheet.Cells[row, column].Value = $"Total de eventos: {events.Count}";
                column++;
                // Columns 2 to 5 of the totals row are set to empty strings so the two sums land
                // in columns 6 and 7, under Duração and Dist.(Km).
                worksheet.Cells[row, column].Value = string.Empty;
                column++;
                worksheet.Cells[row, column].Value = string.Empty;
                column++;
                worksheet.Cells[row, column].Value = string.Empty;
                column++;
                worksheet.Cells[row, column].Value = string.Empty;
                column++;
                // Adds the Ticks of each TotalTimeSpan and rebuilds a single TimeSpan, so 1:30:00
                // plus 0:45:00 gives 2:15:00; GetFormattedTimeSpan then turns it into text with
                // the flags shown.
                worksheet.Cells[row, column].Value = DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromTicks(events.Sum(x => x.TotalTimeSpan.Ticks)), false, true, false, false, false);
                worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                column++;
                // Sums each TotalDistance, counting null as 0, and rounds once at the end. For
                // example, 12.341 and 3.1 give 15.441, shown as "15.44".
                worksheet.Cells[row, column].Value = $"{Math.Round(events.Sum(x => x.TotalDistance.GetValueOrDefault()), 2)}";
                worksheet.Cells[row, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(memoryStream);
            }

            // The returned stream holds the saved workbook bytes and is positioned after them.
            return memoryStream;
        }
    }
}
