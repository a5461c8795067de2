/*
 * Builds a one-sheet Excel workbook that summarizes kilometres driven per driver and vehicle for
 * each month of a year, and returns it as an in-memory stream. The sheet is laid out top to
 * bottom: a title bar, a spacer, a two-row header, one row per summary entry, a totals row, a
 * spacer and a closing black bar. Two running cursors, startRow and column, place every block.
 * Many cell ranges change these cursors with pre- and post-increments inside their index
 * expressions, so moving, adding or dropping a block shifts every block after it.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Lays out a fixed 21-column grid: driver A–C, model D–E, fleet F, sector G–H, the twelve
        /// months I–T and the accumulated total U. Rows are the title (1), a spacer (2), the header
        /// (3–4), data from row 5, then the totals, a two-row spacer and a black bar.
        /// </summary>
        public static MemoryStream DriverYearlyOwnFleetSummary(Company company, string title, List<Data.Device.DriverDataSummary> data, string year)
        {
            // The stream is created outside the package's using block because the package is
            // disposed at the end of that block, so the workbook bytes are copied into this stream
            // before that happens.
            var stream = new MemoryStream();

            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add("Utilização Anual");

                int startRow = 1;
                // 21 columns are 8 descriptive columns, 12 month columns and 1 accumulated column;
                // the title, spacer and footer bars are merged across all of them.
                int endColumn = 21;
                var now = DateTimeUtil.Now;

                // Row 1 is the title: merged over all columns, upper-cased, bold, size 16, white
                // on black.
                using (var range = sheet.Cells[startRow, 1, startRow, endColumn])
                {
                    range.Value = title.ToUpper();
                    range.Style.Font.Bold = true;
                    range.Merge = true;
                    range.Style.Font.Size = 16;
                    range.Style.Font.VerticalAlign = ExcelVerticalAlignmentFont.Baseline;

                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    range.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // Row 2 is an empty white spacer with dotted light-gray right and bottom borders.
                startRow += 1;
                using (var range = sheet.Cells[startRow, 1, startRow, endColumn])
                {
                    range.Merge = true;

                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);

                    range.Style.Border.Right.Style = ExcelBorderStyle.Dotted;
                    range.Style.Border.Right.Color.SetColor(System.Drawing.Color.LightGray);
                    range.Style.Border.Bottom.Style = ExcelBorderStyle.Dotted;
                    range.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.LightGray);
                }

                startRow += 1;
                int column = 1;
                // C# evaluates index arguments left to right: column++ yields 1 and leaves 2, then
                // ++column yields 3, so this header covers A3:C4 and leaves column at 3.
                using (var range = sheet.Cells[startRow, column++, startRow + 1, ++column])
                {
                    range.Merge = true;
                    range.Style.Font.Bold = true;
                    range.Value = "MOTORISTA/RESPONSÁVEL";
                    range.Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(237, 66, 48));
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                }

                // ++column twice gives 4 and 5, so MODELO covers D3:E4.
                using (var range = sheet.Cells[startRow, ++column, startRow + 1, ++column])
                {
                    range.Merge = true;
                    range.Style.Font.Bold = true;
                    range.Value = "MODELO";
                    range.Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(237, 66, 48));
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                }

                // One increment gives 6, and the second argument reads column without changing it,
                // so FROTA is the single column F3:F4.
                using (var range = sheet.Cells[startRow, ++column, startRow + 1, column])
                {
                    range.Merge = true;
                    range.Style.Font.Bold = true;
                    range.Value = "FROTA";
                    range.Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(237, 66, 48));
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                }

                // The increments give 7 and 8, so SETOR covers G3:H4 and column is left at 8.
                using (var range = sheet.Cells[startRow, ++column, startRow + 1, ++column])
                {
                    range.Merge = true;
                    range.Style.Font.Bold = true;
                    range.Value = "SETOR";
                    range.Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(237, 66, 48));
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                }

                // Column becomes 9, and this caption spans I3:U3 on row 3 only, leaving row 4
                // below it for the month and accumulated labels.
                using (var range = sheet.Cells[startRow, ++column, startRow, endColumn])
                {
                    range.Merge = true;
                    range.Style.Font.Bold = true;
                    range.Value = "KM RODADO - ANO DE " + year;
                    range.Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(237, 66, 48));
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                }

                startRow += 1;
                // column enters the loop at 9, so months 1 to 12 land in columns 9 to 20 of row 4,
                // and it leaves the loop at 21.
                for (int i = 1; i <= 12; i++)
                {
                    using (var range = sheet.Cells[startRow, column, startRow, column])
                    {
                        range.Merge = true;
                        range.Style.Font.Bold = true;
                        // The month name comes from DateTimeUtil for index i and is upper-cased;
                        // it is written in font size 8 so it fits the narrow column.
                        range.Value = DateTimeUtil.GetMonthName(i).ToUpper();
                        range.Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(237, 66, 48));
                        range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        range.Style.Font.Size = 8;
                    }
                    column++;
                }

                // column is 21 here, so ACUMULADO sits under the last column of the year caption.
                using (var range = sheet.Cells[startRow, column, startRow, column])
                {
                    range.Merge = true;
                    range.Style.Font.Bold = true;
                    range.Value = "ACUMULADO";
                    range.Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(237, 66, 48));
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    range.Style.Font.Size = 8;
                }

                foreach (var summary in data)
                {
                    // The first summary is written on row 5, because startRow was 4 after the
                    // month labels.
                    startRow++;
                    column = 1;
                    // The data cells use the same cursor steps as the header (A–C, D–E, F, G–H),
                    // but each one covers a single row.
                    using (var range = sheet.Cells[startRow, column++, startRow, ++column])
                    {
                        range.Merge = true;
                        range.Value = summary.DriverName;
                        range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    }

                    using (var range = sheet.Cells[startRow, ++column, startRow, ++column])
                    {
                        range.Merge = true;
                        range.Value = summary.DeviceModel;
                        range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    }

                    using (var range = sheet.Cells[startRow, ++column, startRow, column])
                    {
                        range.Merge = true;
                        range.Value = summary.DeviceName;
                        range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    }

                    using (var range = sheet.Cells[startRow, ++column, startRow, ++column])
                    {
                        range.Merge = true;
                        range.Value = summary.DeviceGroup;
                        range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    }

                    // Monthly values are placed by their position in the list, not by item.Month.
                    // Twelve entries fill columns 9 to 20 and put the accumulated cell at 21; any
                    // other count moves the accumulated cell along with them.
                    foreach (var item in summary.SummaryMonthly)
                    {
                        using (var range = sheet.Cells[startRow, ++column, startRow, column])
                        {
                            range.Merge = true;
                            // A formatted odometer of exactly "0" is left blank, so months with no
                            // distance show as empty cells.
                            range.Value = item.OdometerFormatted == "0" ? "" : item.OdometerFormatted;
                            range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                            range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        }
                    }

                    using (var range = sheet.Cells[startRow, ++column, startRow, column])
                    {
                        range.Merge = true;
                        // Each month is floored before summing, then formatted with invariant N0
                        // and its commas turned into dots. For example, 1234.7 and 500.9 become
                        // 1234 + 500 = 1734, then "1,734", then "1.734". The cell holds text, not
                        // a number, and a zero total is written as "0" rather than left blank.
                        range.Value = summary.SummaryMonthly.Sum(x => Math.Floor(x.Odometer)).ToString("N0", System.Globalization.CultureInfo.InvariantCulture).Replace(",", ".");
                        range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    }
                }

                //Totais
                startRow++;
                // Setting column to 8 makes the first ++column below land on 9. Cells 1 to 8 of
                // the totals row are merged into one blank area.
                column = 8;
                using (var range = sheet.Cells[startRow, 1, startRow, column])
                {
                    range.Merge = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                    range.Style.Border.Right.Style = ExcelBorderStyle.Dotted;
                    range.Style.Border.Right.Color.SetColor(System.Drawing.Color.LightGray);
                    range.Style.Border.Top.Style = ExcelBorderStyle.Dotted;
                    range.Style.Border.Top.Color.SetColor(System.Drawing.Color.Gray);
                }

                for (int i = 1; i <= 12; i++)
                {
                    // Each month's total sums the floored odometers of every entry, across all
                    // summaries, whose Month field equals i. A month with no matching entries sums
                    // to 0 and is shown blank.
                    var total = data.SelectMany(y => y.SummaryMonthly).Where(x => x.Month == i).Sum(x => Math.Floor(x.Odometer)).ToString("N0", System.Globalization.CultureInfo.InvariantCulture).Replace(",", ".");
                    using (var range = sheet.Cells[startRow, ++column, startRow, column])
                    {
                        range.Merge = true;
                        range.Style.Font.Bold = true;
                        range.Value = total == "0" ? "" : total;
                        range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        range.Style.Border.Top.Style = ExcelBorderStyle.Dotted;
                        range.Style.Border.Top.Color.SetColor(System.Drawing.Color.Gray);
                    }
                }

                // The grand total sums every monthly entry of every summary, whatever its Month
                // value, and is written to column 21.
                var total2 = data.SelectMany(y => y.SummaryMonthly).Sum(x => Math.Floor(x.Odometer)).ToString("N0", System.Globalization.CultureInfo.InvariantCulture).Replace(",", ".");
                using (var range = sheet.Cells[startRow, ++column, startRow, column])
                {
                    range.Merge = true;
                    range.Style.Font.Bold = true;
                    range.Value = total2 == "0" ? "" : total2;
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    range.Style.Border.Top.Style = ExcelBorderStyle.Dotted;
                    range.Style.Border.Top.Color.SetColor(System.Drawing.Color.Gray);
                }

                startRow++;
                // The arguments are evaluated in order: the first reads startRow as r, then
                // ++startRow gives r+1. That merges two rows into one white spacer and leaves
                // startRow on the second of them.
                using (var range = sheet.Cells[startRow, 1, ++startRow, endColumn])
                {
                    range.Merge = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);

                    range.Style.Border.Right.Style = ExcelBorderStyle.Dotted;
                    range.Style.Border.Right.Color.SetColor(System.Drawing.Color.LightGray);
                    range.Style.Border.Bottom.Style = ExcelBorderStyle.Dotted;
                    range.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.LightGray);

                    range.Style.Border.Top.Style = ExcelBorderStyle.Dotted;
                    range.Style.Border.Top.Color.SetColor(System.Drawing.Color.Gray);
                }

                startRow++;
                // The sheet ends with a solid black bar across all 21 columns, one row below the
                // spacer.
                using (var range = sheet.Cells[startRow, 1, startRow, endColumn])
                {
                    range.Merge = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                }

                // Only column 7 is auto-fitted; all other columns keep their default width.
                sheet.Column(7).AutoFit();

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            // CopyTo leaves this stream's position at its end, so a caller must rewind it before
            // reading the workbook.
            return stream;
        }
    }
}
