/*
 * Builds an Excel workbook in memory that summarizes driver expenses over a period and returns it
 * as a MemoryStream. It uses EPPlus: a title row, a period row, a styled header row, then one row
 * per item starting at row 7. After column auto-fit and the company logo, the package is saved and
 * its bytes are copied into a stream that outlives the package.
 */
namespace _torveRen.Common.Excel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using OfficeOpenXml;
    using OfficeOpenXml.Style;
    using _torveRen.Common.Data.Device;
    using _torveRen.Common.Domain;

    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Relatório Sintético de Despesas de Motorista
        /// </summary>
        public static MemoryStream DriverExpenseSynthetic(Company company, string title, DateTime startDate, DateTime endDate, List<DriverExpenseData> items)
        {
            // Created outside the using block so it still holds the workbook bytes after the
            // package is disposed.
            var a = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                // The title names the worksheet and is also written in A1, merged across columns 1
                // to 8 in bold 16 pt.
                var sheet = package.Workbook.Worksheets.Add(title);
                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 08].Merge = true;
                sheet.Cells[1, 1, 1, 08].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 08].Style.Font.Size = 16;

                sheet.Cells[4, 1].Value = "Período";
                sheet.Cells[4, 1].Style.Font.Bold = true;
                // Both dates are written as formatted text, so these cells hold strings rather
                // than Excel dates.
                sheet.Cells[4, 2].Value = startDate.ToString("dd/MM/yyyy HH:mm");
                sheet.Cells[4, 3].Value = "até";
                sheet.Cells[4, 3].Style.Font.Bold = true;
                sheet.Cells[4, 4].Value = endDate.ToString("dd/MM/yyyy HH:mm");

                // c is a column cursor. After the nine headers it stays at 9, and the header
                // styling, the row after the data and the auto-fit loop all reuse it as the last
                // column.
                var c = 1;
                sheet.Cells[6, c].Value = "Filial"; c++;
                sheet.Cells[6, c].Value = "Embarcador"; c++;
                sheet.Cells[6, c].Value = "Data Inicial"; c++;
                sheet.Cells[6, c].Value = "Data  Final"; c++;
                sheet.Cells[6, c].Value = "Locais"; c++;
                sheet.Cells[6, c].Value = "Tipo"; c++;
                sheet.Cells[6, c].Value = "Subtotal"; c++;
                sheet.Cells[6, c].Value = "Total"; c++;
                sheet.Cells[6, c].Value = "Alertas";

                using (var range = sheet.Cells[6, 1, 6, c])
                {
                    range.Style.Font.Bold = true;
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                // l is the row cursor. With three items, rows 7 to 9 are filled and l ends at 10.
                var l = 7;
                // Each item is read as dynamic, so its indexer is found at run time. An element
                // whose value can't convert to string or int throws a RuntimeBinderException.
                foreach (dynamic item in items)
                {
                    string branch = item[0];
                    string originator = item[1];
                    string start = item[2];
                    string end = item[3];
                    string localization = item[4];
                    string type = item[5];
                    // Subtotal and total are stored as text and only right-aligned to look
                    // numeric. Alerts stays an int, so its cell is numeric.
                    string subTotal = item[6].ToString();
                    string total = item[7].ToString();
                    int alerts = item[8];

                    c = 1;
                    sheet.Cells[l, c].Value = branch;
                    sheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    c++;
                    sheet.Cells[l, c].Value = originator;
                    sheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    c++;
                    sheet.Cells[l, c].Value = start;
                    sheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    c++;
                    sheet.Cells[l, c].Value = end;
                    sheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    c++;
                    sheet.Cells[l, c].Value = localization;
                    sheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    c++;
                    sheet.Cells[l, c].Value = type;
                    sheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    c++;
                    sheet.Cells[l, c].Value = subTotal;
                    sheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    c++;
                    sheet.Cells[l, c].Value = total;
                    sheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    c++;
                    sheet.Cells[l, c].Value = alerts;
                    sheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                    l++;
                }

                using (var range = sheet.Cells[l, 1, l, c])
                {
                    range.Style.Font.Bold = true;
                }

                // Auto-fit runs after every value is written because widths are measured from cell
                // content.
                for (int i = 1; i <= c; i++)
                {
                    sheet.Column(i).AutoFit();
                }

                // The logo comes from a helper in ExcelBase, which receives the company and the
                // finished sheet.
                InsertLogo(company, sheet);

                package.Save();

                package.Stream.Position = 0;
                package.Stream.CopyTo(a);
            }

            // CopyTo leaves this stream's position at its end, so a reader must set Position to 0
            // before reading.
            return a;
        }
    }
}
