/*
 * Builds two Excel workbooks in memory with EPPlus from driver expense data and returns each one
 * as a MemoryStream. Both methods start the same way: a bold 16-point title merged across A1:H1,
 * then a period line on row 4 with the start and end dates. DriverExpense writes one black header
 * row and then one row per dynamic item. DriverExpenseAnalytic writes a separate block for each
 * group, each with its own header, entry rows and a TOTAL row. Each method calls InsertLogo only
 * after all cells are filled, then saves the package and copies its bytes into the returned
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Relatório DriverExpense
        /// </summary>
        /// <param name="company"></param>
        /// <param name="title"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static MemoryStream DriverExpense(Company company, string title, DateTime startDate, DateTime endDate, List<dynamic> items)
        {
            // The stream is created outside the using block so it outlives the disposed package,
            // and the caller owns it.
            var ms = new MemoryStream();

            using (var excelPackage = new ExcelPackage())
            {
                var sh = excelPackage.Workbook.Worksheets.Add(title);

                sh.Cells[1, 1].Value = title;
                // The merge always spans eight columns, however many columns the table below uses.
                sh.Cells[1, 1, 1, 8].Merge = true;
                sh.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                sh.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                sh.Cells[4, 1].Value = "Período";
                sh.Cells[4, 1].Style.Font.Bold = true;
                // Both dates are written as day-first text with a 24-hour time, not as Excel date
                // values.
                sh.Cells[4, 2].Value = startDate.ToString("dd/MM/yyyy HH:mm");
                sh.Cells[4, 3].Value = "até";
                sh.Cells[4, 3].Style.Font.Bold = true;
                sh.Cells[4, 4].Value = endDate.ToString("dd/MM/yyyy HH:mm");
                
                var col = 1;
                sh.Cells[6, col].Value = "Veículo"; col++;
                sh.Cells[6, col].Value = "Motorista"; col++;
                sh.Cells[6, col].Value = "Saldo"; col++;
                sh.Cells[6, col].Value = "Alertas"; col++;
                sh.Cells[6, col].Value = "Observação"; col++;
                // col is left at 6 here, so it bounds the styled header range and later the
                // autofit loop.
                sh.Cells[6, col].Value = "Data de Criação"; 
                using (var r = sh.Cells[6, 1, 6, col])
                {
                    r.Style.Font.Bold = true;
                    r.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    r.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    r.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    r.Style.Font.Color.SetColor(Color.White);
                }

                var row = 7;
                foreach (var item in items)
                {
                    // Each item is read by position, and assigning to typed locals converts
                    // through the dynamic binder at run time. An item with fewer than six
                    // elements, or with an element that can't convert, fails when its row is read.
                    string vehicle = item[0];
                    string driver = item[1];
                    int balance = item[2];
                    int alertsQuantity = item[3];
                    string message = item[4];
                    string createdAt = item[5];

                    col = 1;
                    sh.Cells[row, col].Value = vehicle; col++;
                    sh.Cells[row, col].Value = driver; sh.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; col++;
                    sh.Cells[row, col].Value = balance; sh.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; col++;
                    sh.Cells[row, col].Value = alertsQuantity; sh.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; col++;
                    sh.Cells[row, col].Value = message; sh.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; col++;
                    sh.Cells[row, col].Value = createdAt; sh.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    row++;
                }
                // After the loop, row points one past the last item (row 7 when items is empty),
                // and col is 6 in either case, so this bolds that row across the six table
                // columns.
                using (var r = sh.Cells[row, 1, row, col])
                {
                    r.Style.Font.Bold = true;
                }
                // Autofit runs only after every value is written, because the widths depend on the
                // cell contents.
                for (int i = 1; i <= col; i++)
                {
                    sh.Column(i).AutoFit();
                }
                InsertLogo(company, sh);
                excelPackage.Save();
                // Save writes to the package's own stream, which is rewound so CopyTo copies the
                // whole file. CopyTo leaves the returned stream positioned at its end, so a reader
                // must set Position to 0 first.
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(ms);
            }

            return ms;
        }

        /// <summary>
        /// Driver Expense Analytic
        /// </summary>
        /// <param name="company"></param>
        /// <param name="title"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static MemoryStream DriverExpenseAnalytic(Company company, string title, DateTime startDate, DateTime endDate, List<IGrouping<string, DriverExpense>> items)
        {
            var ms = new MemoryStream();

            using (var excelPackage = new ExcelPackage())
            {
                var sh = excelPackage.Workbook.Worksheets.Add(title);

                sh.Cells[1, 1].Value = title;
                sh.Cells[1, 1, 1, 8].Merge = true;
                sh.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                sh.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                sh.Cells[4, 1].Value = "Período";
                sh.Cells[4, 1].Style.Font.Bold = true;
                sh.Cells[4, 2].Value = startDate.ToString("dd/MM/yyyy HH:mm");
                sh.Cells[4, 3].Value = "até";
                sh.Cells[4, 3].Style.Font.Bold = true;
                sh.Cells[4, 4].Value = endDate.ToString("dd/MM/yyyy HH:mm");

                // row starts on the period row, and each group adds 4 to it. The first header
                // therefore lands on row 8, and each later header sits four rows below the
                // previous TOTAL row.
                var row = 4;
                foreach (var groupItem in items)
                {
                    // The group is materialized once, so the loop below enumerates a fixed list.
                    var list = groupItem.ToList();

                    var col = 1;
                    row = row + 4;
                    sh.Cells[row, col].Value = "Filial"; col++;
                    sh.Cells[row, col].Value = "Embarcador"; col++;
                    sh.Cells[row, col].Value = "Data Inicial"; col++;
                    sh.Cells[row, col].Value = "Data  Final"; col++;
                    sh.Cells[row, col].Value = "Locais"; col++;
                    sh.Cells[row, col].Value = "Tipo"; col++;
                    sh.Cells[row, col].Value = "Subtotal"; col++;
                    sh.Cells[row, col].Value = "Total"; col++;
                    // Alertas makes this header nine columns wide, one more than the merged title.
                    sh.Cells[row, col].Value = "Alertas";
                    using (var r = sh.Cells[row, 1, row, col])
                    {
                        r.Style.Font.Bold = true;
                        r.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        r.Style.Fill.PatternType = ExcelFillStyle.Solid;
                        r.Style.Fill.BackgroundColor.SetColor(Color.Black);
                        r.Style.Font.Color.SetColor(Color.White);
                    }

                    // hrow tracks this group's entry rows, while row stays on the header. Both
                    // move one row below the header.
                    var hrow = row = row + 1;
                    decimal subtotalSum = 0;
                    decimal totalSum = 0;
                    foreach (var item in list)
                    {
                        var branchName = item.BranchName;
                        var driverName = item.DriverName;
                        // Only the first element of Value and its first Area are read, so each
                        // entry needs at least one of each or the indexing throws. These dates use
                        // the invariant culture rather than the day-first pattern of the period
                        // line.
                        var dateTime = item.Value[0].DateTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        var dateTimeUntil = item.Value[0].DateTimeUntil.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        var areaName = item.Value[0].Areas[0].AreaName;
                        var name = item.Value[0].Expense.Name;
                        var subtotal = item.Value[0].Expense.Subtotal;
                        var total = item.Value[0].Expense.Total;
                        var alertsQuantity = Convert.ToInt32(item.AlertsQuantity);

                        col = 1;
                        sh.Cells[hrow, col].Value = branchName; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left; col++;
                        sh.Cells[hrow, col].Value = driverName; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left; col++;
                        sh.Cells[hrow, col].Value = dateTime; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center; col++;
                        sh.Cells[hrow, col].Value = dateTimeUntil; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center; col++;
                        sh.Cells[hrow, col].Value = areaName; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left; col++;
                        sh.Cells[hrow, col].Value = name; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left; col++;
                        // Raw subtotal and total go into the cells unscaled, and the sums below
                        // use the same scale, so the TOTAL row matches the listed entries.
                        sh.Cells[hrow, col].Value = subtotal; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; col++;
                        sh.Cells[hrow, col].Value = total; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; col++;
                        sh.Cells[hrow, col].Value = alertsQuantity; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        hrow++;

                        // The running sums are kept as decimal, whatever numeric type the expense
                        // fields hold.
                        subtotalSum = subtotalSum + Convert.ToDecimal(subtotal);
                        totalSum = totalSum + Convert.ToDecimal(total);
                    }
                    col = 1;
                    // This leaves one blank row before TOTAL. Example: a group with two entries
                    // has its header on row 8, entries on rows 9 and 10, hrow at 11 after the
                    // loop, and TOTAL on row 12. The next group's header then goes on row 16.
                    hrow++;
                    sh.Cells[hrow, col].Value = "TOTAL"; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    // col jumps from 1 to 7 so the sums sit under Subtotal and Total. col ends at
                    // 8, so the bold range and the autofit below cover columns 1 to 8.
                    col = col + 6;
                    sh.Cells[hrow, col].Value = subtotalSum; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; col++;
                    sh.Cells[hrow, col].Value = totalSum; sh.Cells[hrow, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    using (var r = sh.Cells[hrow, 1, hrow, col])
                    {
                        r.Style.Font.Bold = true;
                    }
                    // Autofit is repeated after each group, so later passes refit the columns
                    // using every block written so far.
                    for (int i = 1; i <= col; i++)
                    {
                        sh.Column(i).AutoFit();
                    }
                    // The next group's header is placed relative to this TOTAL row.
                    row = hrow;
                }
                InsertLogo(company, sh);
                // This repeats the save, rewind and copy sequence of DriverExpense, so the
                // returned stream again ends positioned at its end.
                excelPackage.Save();
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(ms);
            }

            return ms;
        }
    }
}
