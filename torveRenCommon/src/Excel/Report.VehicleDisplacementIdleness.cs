/*
 * Builds a one-sheet Excel trip report with EPPlus and returns it as a MemoryStream. The single
 * method walks a running row counter down the sheet: a black title bar, the requested period, a
 * header row, one row per trip, a distance total, a signature block, and finally two summary
 * tables placed side by side. The side-by-side layout depends on rewinding the row counter after
 * the per-driver table so that the per-vehicle table starts on the same header row. All distance
 * totals come from the same input list, but the trip-table total adds rounded values while the
 * summaries add raw ones.
 */
using OfficeOpenXml;
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using OfficeOpenXml.Style;
using System.Drawing;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Writes every trip in data in list order; it does not sort or filter the trips. The trips
        /// are also regrouped twice for the summaries. startDate and endDate are printed exactly as
        /// passed, with no parsing. An empty list still yields the title, header, totals row
        /// (zero), signatures and empty summary tables, each with a zero total.
        /// </summary>
        public static MemoryStream VehicleDisplacement(Company company, string title, string startDate, string endDate, List<DeviceIdlenessTripMetric> data)
        {
            // Lives outside the using block so it outlasts the package. The workbook bytes are
            // copied into it just before the package is disposed.
            MemoryStream excelDocund = new MemoryStream();

            // Every cell write and style change below targets this package's single worksheet.
            // Nothing is written until Save at the end.
            using (ExcelPackage excel = new ExcelPackage())
            {
                // The sheet name is the upper-cased title, so the title must be a valid, non-empty
                // worksheet name.
                var workSheet = excel.Workbook.Worksheets.Add(title.ToUpper());
                workSheet.PrinterSettings.Orientation = eOrientation.Landscape;
                workSheet.Column(1).Width = 6;
                workSheet.Column(2).Width = 12;
                workSheet.Column(3).Width = 9;
                workSheet.Column(4).Width = 9;
                workSheet.Column(5).Width = 9;
                workSheet.Column(6).Width = 9;
                workSheet.Column(7).Width = 9;
                workSheet.Column(8).Width = 9;
                workSheet.Column(13).Width = 15;

                // row is the only cursor for vertical layout. Every block below is placed relative
                // to it, so changing one block's height shifts all later blocks.
                int row = 1;
                int col = 7;
                var dataAtual = DateTimeUtil.Now;
                var fontSizeTitle =8;
                var fontSize = 7;
                var lastCol = 13;

                // Called with row still at 1, before any text is placed, so the logo is added on
                // top of the title band. It goes through the base-class helper.
                InsertLogo(company, workSheet);

                workSheet.Cells[row, 1].Value = title.ToUpper();

                workSheet.Cells[row, 1, 1, lastCol].Merge = true;
                workSheet.Cells[row, 1, 1, lastCol].Style.Font.Bold = true;
                workSheet.Cells[row, 1, 1, lastCol].Style.Font.Size = fontSizeTitle;
                workSheet.Cells[row, 1, 1, lastCol].Style.Font.VerticalAlign = ExcelVerticalAlignmentFont.Baseline;
                workSheet.Cells[row, 1, 1, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, 1, lastCol].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                workSheet.Cells[row, 1, 1, lastCol].Style.Fill.BackgroundColor.SetColor(Color.Black);
                workSheet.Cells[row, 1, 1, lastCol].Style.Font.Color.SetColor(Color.White);

                // Rows 2 to 5 are merged full-width white bands that leave room under the title
                // bar.
                workSheet.Cells[row + 1, 1, row + 1, lastCol].Merge = true;
                workSheet.Cells[row + 2, 1, row + 2, lastCol].Merge = true;
                workSheet.Cells[row + 2, 1, row + 2, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 2, 1, row + 2, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 3, 1, row + 3, lastCol].Merge = true;
                workSheet.Cells[row + 3, 1, row + 3, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 3, 1, row + 3, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 4, 1, row + 4, lastCol].Merge = true;
                workSheet.Cells[row + 4, 1, row + 4, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 4, 1, row + 4, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);

                // Row 6 carries the period line built from the caller's raw date strings, followed
                // by one more white band on row 7.
                workSheet.Cells[row + 5, 1].Value = $"Relatório de Utilização De {startDate} até {endDate}";
                workSheet.Cells[row + 5, 1].Style.Font.Size = fontSize;
                workSheet.Cells[row + 5, 1].Style.Font.Bold = true;
                workSheet.Cells[row + 5, 1, row + 5, lastCol].Merge = true;
                workSheet.Cells[row + 5, 1, row + 5, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 5, 1, row + 5, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 6, 1, row + 6, lastCol].Merge = true;
                workSheet.Cells[row + 6, 1, row + 6, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 6, 1, row + 6, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);

                // The two additions move row from 1 to 8, which makes row 8 the column header row.
                row = row + 2;
                row = row + 5;

                // The headers fill columns 1 to 13 in order, leaving col at 13 so the styled range
                // below covers exactly the header cells.
                col = 1;
                workSheet.Cells[row, col].Value = "VEÍCULO";

                col++;
                workSheet.Cells[row, col].Value = "MOTORISTA";

                col++;
                workSheet.Cells[row, col].Value = "SAÍDA";

                col++;
                workSheet.Cells[row, col].Value = "HORA";

                col++;
                workSheet.Cells[row, col].Value = "KM SAÍDA";

                col++;
                workSheet.Cells[row, col].Value = "CHEGADA";

                col++;
                workSheet.Cells[row, col].Value = "HORA";

                col++;
                workSheet.Cells[row, col].Value = "KM CHEGADA";

                col++;
                workSheet.Cells[row, col].Value = "PERIODO";

                col++;
                workSheet.Cells[row, col].Value = "KM RODADO";

                col++;
                workSheet.Cells[row, col].Value = "ORIGEM";

                col++;
                workSheet.Cells[row, col].Value = "DESTINO";

                col++;
                workSheet.Cells[row, col].Value = "GRUPO DE MOTORISTA";

                using (var range = workSheet.Cells[row, 1, row, col])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Font.Size = fontSize;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                // Running sum of the trip distances after each has been rounded to two decimals.
                // It feeds only the total under the trip table.
                var totalKm = 0.0;

                foreach (var item in data)
                {
                    // Trips start on row 9. After the loop, row points at the last trip row, or
                    // stays at 8 when data is empty.
                    row++;
                    // Formats with invariant culture, so the text always has a dot decimal
                    // separator and exactly two decimals. For example, 12.345 becomes "12.35" (the
                    // exact digit depends on double rounding). This string is reused both for
                    // display and for the total.
                    string result = item.Distance.ToString("F2", CultureInfo.InvariantCulture).Replace(",", ".");

                    workSheet.Cells[row, 1].Value = item.DeviceName;
                    workSheet.Cells[row, 1].Style.Font.Size = fontSize;

                    workSheet.Cells[row, 2].Value = item.DriverName;
                    workSheet.Cells[row, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 2].Style.Font.Size = fontSize;

                    workSheet.Cells[row, 3].Value = item.LocalStartTime.ToString("dd/MM/yyyy");
                    workSheet.Cells[row, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 3].Style.Font.Size = fontSize;

                    workSheet.Cells[row, 4].Value = item.LocalStartTime.ToString("HH:mm:ss");
                    workSheet.Cells[row, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 4].Style.Font.Size = fontSize;

                    // Odometer readings are stored as text with a dot separator, not as numbers,
                    // so Excel will not sum or format them.
                    workSheet.Cells[row, 5].Value = Math.Round(item.StartOdometer, 2).ToString("F2", CultureInfo.InvariantCulture).Replace(",", ".");
                    workSheet.Cells[row, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 5].Style.Font.Size = fontSize;

                    workSheet.Cells[row, 6].Value = item.LocalEndTime.ToString("dd/MM/yyyy");
                    workSheet.Cells[row, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 6].Style.Font.Size = fontSize;

                    workSheet.Cells[row, 7].Value = item.LocalEndTime.ToString("HH:mm:ss");
                    workSheet.Cells[row, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 7].Style.Font.Size = fontSize;

                    workSheet.Cells[row, 8].Value = Math.Round(item.EndOdometer, 2).ToString("F2", CultureInfo.InvariantCulture).Replace(",", ".");
                    workSheet.Cells[row, 8].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 8].Style.Font.Size = fontSize;

                    // Shown with a font one point smaller than the other trip columns. A null
                    // period becomes an empty cell.
                    workSheet.Cells[row, 9].Value = item.PeriodJourney ?? "";
                    workSheet.Cells[row, 9].Style.Font.Size = fontSize - 1;

                    // The distance is displayed as text with a comma separator. For example,
                    // "12.35" becomes "12,35".
                    workSheet.Cells[row, 10].Value = result.Replace(".", ",") ?? "";
                    workSheet.Cells[row, 10].Style.Font.Size = fontSize - 1;

                    // Origin prefers the area name when it is non-empty. Otherwise it uses the
                    // start location's full address, and it falls back to an empty string when the
                    // location is null. Destination below follows the same rule.
                    workSheet.Cells[row, 11].Value = !string.IsNullOrEmpty(item.StartAreaName) ? item.StartAreaName : (item.StartLocation?.FullAddress ?? "");
                    workSheet.Cells[row, 11].Style.Font.Size = fontSize - 1;

                    workSheet.Cells[row, 12].Value = !string.IsNullOrEmpty(item.EndAreaName) ? item.EndAreaName : (item.EndLocation?.FullAddress ?? "");
                    workSheet.Cells[row, 12].Style.Font.Size = fontSize - 1;

                    workSheet.Cells[row, 13].Value = item.DriverGroup;
                    workSheet.Cells[row, 13].Style.Font.Size = fontSize - 1;

                    // Parses the dot-formatted string back with invariant culture, so the sum uses
                    // the two-decimal values. Distances 10.126 and 5.004 add up as 10.13 + 5.00 =
                    // 15.13.
                    totalKm = totalKm + Double.Parse(result, CultureInfo.InvariantCulture);
                }

                // Totals row (last trip row + 1): columns 1–6 and 8–13 become merged white blocks
                // with light grey top borders, which leaves column 7 free for the total.
                workSheet.Cells[row + 1, 1, row + 1, 6].Merge = true;
                workSheet.Cells[row + 1, 1, row + 1, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 1, 1, row + 1, 6].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 1, 1, row + 1, 6].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 1, row + 1, 6].Style.Border.Top.Color.SetColor(System.Drawing.Color.LightGray);
                workSheet.Cells[row + 1, 8, row + 1, lastCol].Merge = true;
                workSheet.Cells[row + 1, 8, row + 1, lastCol].Style.Font.Size = fontSize;
                workSheet.Cells[row + 1, 8, row + 1, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 1, 8, row + 1, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 1, 8, row + 1, lastCol].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 8, row + 1, lastCol].Style.Border.Top.Color.SetColor(System.Drawing.Color.LightGray);
                workSheet.Cells[row + 1, 8, row + 1, lastCol].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 8, row + 1, lastCol].Style.Border.Right.Color.SetColor(System.Drawing.Color.LightGray);

                workSheet.Cells[row + 1, 7, row + 1, 7].Merge = true;
                // The total is rounded and formatted with F2 under the current culture, and any
                // dot is then turned into a comma. 15.13 becomes "15,13". It sits in column 7, not
                // under the distance column.
                workSheet.Cells[row + 1, 7, row + 1, 7].Value = Math.Round(totalKm, 2).ToString("F2").Replace(".", ",");
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Font.Size = fontSize;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Left.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Left.Color.SetColor(System.Drawing.Color.LightGray);
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Right.Color.SetColor(System.Drawing.Color.LightGray);
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Top.Color.SetColor(System.Drawing.Color.LightGray);
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                // Rows +2 and +3 form one merged white spacer. The light grey right border runs
                // over eight rows from the totals row down through the signature area.
                workSheet.Cells[row + 2, 1, row + 3, lastCol].Merge = true;
                workSheet.Cells[row + 1, 1, row + 3, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 1, 1, row + 3, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 1, 1, row + 8, lastCol].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 1, row + 8, lastCol].Style.Border.Right.Color.SetColor(System.Drawing.Color.LightGray);

                // Moves row to last trip row + 4. The observation line goes one row below that,
                // and the "OBSERVAÇÕES" label two rows below, each merged over columns 1–4.
                row = row + 4;
                workSheet.Cells[row + 1, 1].Value = "__________________________________________________________________________________";
                workSheet.Cells[row + 1, 1].Style.Font.Bold = true;
                workSheet.Cells[row + 2, 1].Value = "OBSERVAÇÕES";
                workSheet.Cells[row + 2, 2].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                workSheet.Cells[row, 1, row, lastCol].Merge = true;
                workSheet.Cells[row, 1, row, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);

                workSheet.Cells[row + 1, 1, row + 1, 4].Merge = true;
                workSheet.Cells[row + 2, 1, row + 2, 4].Merge = true;

                // From here, row is last trip row + 5. The other two signature lines share this
                // row, with their labels one row below: columns 5–9 for "RESPONSÁVEL PELO VEÍCULO"
                // and columns 10–13 for "TRANSPORTES".
                row = row + 1;
                workSheet.Cells[row, 5].Value = "________________________________________________________________";
                workSheet.Cells[row, 5].Style.Font.Bold = true;
                workSheet.Cells[row + 1, 5].Value = "RESPONSÁVEL PELO VEÍCULO";
                workSheet.Cells[row + 1, 5].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                workSheet.Cells[row, 5, row, 9].Merge = true;
                workSheet.Cells[row + 1, 5, row + 1, 9].Merge = true;

                // The underline is written into column 13, and the range starting at column 10 is
                // then merged. In a merged range, Excel shows the top-left cell's content.
                workSheet.Cells[row, lastCol].Value = "______________________________________________________";
                workSheet.Cells[row, lastCol].Style.Font.Bold = true;
                workSheet.Cells[row + 1, 10].Value = "TRANSPORTES";
                workSheet.Cells[row + 1, 10].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                workSheet.Cells[row, 10, row, lastCol].Merge = true;
                workSheet.Cells[row + 1, 10, row + 1, lastCol].Merge = true;


                // Row moves to last trip row + 7, and that row plus the next are merged into a
                // white spacer below the signatures.
                row = row + 2;
                workSheet.Cells[row, 1, row + 1, lastCol].Merge = true;
                workSheet.Cells[row, 1, row + 1, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row + 1, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);

                // Row moves to last trip row + 9, a full-width black bar that separates the
                // signature block from the summary tables.
                row = row + 2;
                workSheet.Cells[row, 1, row, lastCol].Merge = true;
                workSheet.Cells[row, 1, row, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row, lastCol].Style.Fill.BackgroundColor.SetColor(Color.Black);
               
                // Row moves to last trip row + 11, the shared header row of both summary tables:
                // driver and total in columns 1–6, vehicle and total in columns 8–13. Column 7
                // stays empty as a gap.
                row = row + 2;
                workSheet.Cells[row, 1, row, 3].Merge = true;
                workSheet.Cells[row, 1, row, 3].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row, 3].Style.Fill.BackgroundColor.SetColor(Color.Black);
                workSheet.Cells[row, 1, row, 3].Value = "CONDUTOR";
                workSheet.Cells[row, 1, row, 3].Style.Font.Color.SetColor(Color.White);
                workSheet.Cells[row, 1, row, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                workSheet.Cells[row, 1, row, 3].Style.Font.Bold = true;
                workSheet.Cells[row, 1, row, 3].Style.Font.Size = fontSizeTitle;

                workSheet.Cells[row, 4, row, 6].Merge = true;
                workSheet.Cells[row, 4, row, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 4, row, 6].Style.Fill.BackgroundColor.SetColor(Color.Black);
                workSheet.Cells[row, 4, row, 6].Value = "Total KM";
                workSheet.Cells[row, 4, row, 6].Style.Font.Color.SetColor(Color.White);
                workSheet.Cells[row, 4, row, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                workSheet.Cells[row, 4, row, 6].Style.Font.Bold = true;
                workSheet.Cells[row, 4, row, 6].Style.Font.Size = fontSizeTitle;

                workSheet.Cells[row, 8, row, 10].Merge = true;
                workSheet.Cells[row, 8, row, 10].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 8, row, 10].Style.Fill.BackgroundColor.SetColor(Color.Black);
                workSheet.Cells[row, 8, row, 10].Value = "Veículo";
                workSheet.Cells[row, 8, row, 10].Style.Font.Color.SetColor(Color.White);
                workSheet.Cells[row, 8, row, 10].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                workSheet.Cells[row, 8, row, 10].Style.Font.Bold = true;
                workSheet.Cells[row, 8, row, 10].Style.Font.Size = fontSizeTitle;

                workSheet.Cells[row, 11, row, lastCol].Merge = true;
                workSheet.Cells[row, 11, row, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 11, row, lastCol].Style.Fill.BackgroundColor.SetColor(Color.Black);
                workSheet.Cells[row, 11, row, lastCol].Value = "Total KM";
                workSheet.Cells[row, 11, row, lastCol].Style.Font.Color.SetColor(Color.White);
                workSheet.Cells[row, 11, row, lastCol].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                workSheet.Cells[row, 11, row, lastCol].Style.Font.Bold = true;
                workSheet.Cells[row, 11, row, lastCol].Style.Font.Size = fontSizeTitle;

                // Groups trips by DriverId and sums the raw Distance values, without two-decimal
                // rounding. Each group is labelled with the name from its first trip, so trips
                // with the same id but different names show one name. The list is sorted by
                // distance, largest first, and materialized so Count below does not re-run the
                // query.
                var kmByDriver = data
                   .GroupBy(x => new { x.DriverId })
                   .Select(x => new
                   {
                       driverId = x.Key,
                       kmByDriver = x.Sum(y => y.Distance),
                       driverName = x.First().DriverName
                   })
                   .OrderByDescending(x => x.kmByDriver)
                   .ToList();
                // Sum of the per-driver totals, which is the sum of the raw distances. It can
                // differ slightly from the rounded trip-table total.
                var totalKmByDriver = 0.0;

                foreach (var item in kmByDriver)
                {
                    row = row + 1;
                    workSheet.Cells[row, 1].Value = item.driverName;
                    workSheet.Cells[row, 1].Style.Font.Size = fontSize;
                    workSheet.Cells[row, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    col++;
                    workSheet.Cells[row, 1, row, 3].Merge = true;

                    // Stored as a number, unlike the trip table's text distances, so Excel applies
                    // its own number display.
                    workSheet.Cells[row, 4].Value = item.kmByDriver;
                    workSheet.Cells[row, 4].Style.Font.Size = fontSize;
                    workSheet.Cells[row, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    col++;
                    workSheet.Cells[row, 4, row, 6].Merge = true;

                    totalKmByDriver = totalKmByDriver + item.kmByDriver;
                }

                // The driver total row directly follows the last driver row, merged over columns
                // 1–6 and right-aligned, with a black bar on the next row.
                row = row + 1;
                workSheet.Cells[row, 1, row, 6].Merge = true;
                workSheet.Cells[row, 1, row, 6].Value = totalKmByDriver;
                workSheet.Cells[row, 1, row, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                workSheet.Cells[row, 1, row, 6].Style.Font.Bold = true;
                workSheet.Cells[row, 1, row, 6].Style.Font.Size = fontSizeTitle;

                row = row + 1;
                workSheet.Cells[row, 1, row, 6].Merge = true;
                workSheet.Cells[row, 1, row, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row, 6].Style.Fill.BackgroundColor.SetColor(Color.Black);


                // Rewinds row to the summary header row. After the driver table, row = header +
                // drivers + 2 (total row and bar). Example: header 20 with 3 drivers ends at 25,
                // and 25 - 3 - 2 = 20. The vehicle rows then start at 21, beside the drivers.
                row = row - kmByDriver.Count() - 2;
                // Same aggregation as for drivers, keyed on DeviceId and named from each group's
                // first trip. This query is not materialized, so the foreach enumerates it once.
                var kmByDevice = data
                   .GroupBy(x => new { x.DeviceId})
                   .Select(x => new
                   {
                       deviceId = x.Key,
                       kmByDevice = x.Sum(y => y.Distance),
                       deviceName = x.First().DeviceName
                   })
                   .OrderByDescending(x => x.kmByDevice);
                var totalKmByDevice = 0.0;

                // Vehicle rows fill columns 8–13 on the same rows as the driver table. With a
                // different number of vehicles than drivers, the two tables end on different rows.
                foreach (var item in kmByDevice)
                {
                    row = row + 1;
                    workSheet.Cells[row, 8].Value = item.deviceName;
                    workSheet.Cells[row, 8].Style.Font.Size = fontSize;
                    workSheet.Cells[row, 8].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    col++;
                    workSheet.Cells[row, 8, row, 10].Merge = true;

                    workSheet.Cells[row, 11].Value = item.kmByDevice;
                    workSheet.Cells[row, 11].Style.Font.Size = fontSize;
                    workSheet.Cells[row, 11].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    col++;
                    workSheet.Cells[row, 11, row, lastCol].Merge = true;

                    totalKmByDevice = totalKmByDevice + item.kmByDevice;
                }

                // The vehicle total row and its black bar follow the last vehicle row, independent
                // of where the driver table ended.
                row = row + 1;
                workSheet.Cells[row, 8, row, lastCol].Merge = true;
                workSheet.Cells[row, 8, row, lastCol].Value = totalKmByDevice;
                workSheet.Cells[row, 8, row, lastCol].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                workSheet.Cells[row, 8, row, lastCol].Style.Font.Bold = true;
                workSheet.Cells[row, 8, row, lastCol].Style.Font.Size = fontSizeTitle;

                row = row + 1;
                workSheet.Cells[row, 8, row, lastCol].Merge = true;
                workSheet.Cells[row, 8, row, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 8, row, lastCol].Style.Fill.BackgroundColor.SetColor(Color.Black);

                // Save writes the workbook into the package's own stream. That stream is rewound
                // before copying so the copy starts at the first byte.
                excel.Save();
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(excelDocund);
            }

            // After CopyTo, the returned stream's position is at its end, so a caller must set
            // Position to 0 before reading it.
            return excelDocund;
        }
    }
}
