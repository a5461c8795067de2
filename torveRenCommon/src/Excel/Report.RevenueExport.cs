/*
 * Builds two single-sheet Excel workbooks with EPPlus and returns each one as a MemoryStream. Both
 * methods follow the same path. They write a merged 16-point title in row 1 and a black-and-white
 * header in row 5, then one row per list element from row 6 down. A bold row goes under the data,
 * the columns are auto-fitted, and InsertLogo is called with the company before the package is
 * saved and copied out. Rows are read through a dynamic indexer, so each element must answer [0]
 * to [7] at run time. The calls share no state, and each one builds and disposes its own package.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using Reports = _torveRen.Resources.Tracking.Reports;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// The title is used both as the worksheet name and as the heading text. The copy leaves
        /// the returned stream's position at its end, so a caller must set Position to 0 before
        /// reading it.
        /// </summary>
        public static MemoryStream RevenueExport(Company company, string title, List<object> list)
        {
            var stream = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                var sheet = package.Workbook.Worksheets.Add(title);

                sheet.Cells[1, 1].Value = title;
                // The title is merged across columns A to H, which matches the eight header
                // columns below.
                sheet.Cells[1, 1, 1, 8].Merge = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                sheet.Cells[5, 1].Value = "Fornecedor";
                sheet.Cells[5, 2].Value = "Produtos";
                sheet.Cells[5, 3].Value = "N° Recibo";
                sheet.Cells[5, 4].Value = "Veículo";
                sheet.Cells[5, 5].Value = "Motorista";
                sheet.Cells[5, 6].Value = "Peso (Kg)";
                sheet.Cells[5, 7].Value = "Valor";
                sheet.Cells[5, 8].Value = "Data";

                // The using block only scopes the range object; the styles are already written to
                // the sheet when it ends.
                using (var columnNames = sheet.Cells[5, 1, 5, 8])
                {
                    columnNames.Style.Font.Bold = true;
                    columnNames.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    columnNames.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    columnNames.Style.Font.Color.SetColor(Color.White);
                }

                // Data starts at row 6, just below the row 5 header, and rows 2 to 4 stay empty.
                var row = 6;

                // Each element is bound at run time. An element with no indexer, or with fewer
                // than eight entries, throws a binder exception here rather than at compile time.
                foreach (dynamic item in list)
                {
                    sheet.Cells[row, 1].Value = item[0];
                    sheet.Cells[row, 2].Value = item[1];
                    sheet.Cells[row, 3].Value = item[2];
                    sheet.Cells[row, 4].Value = item[3];
                    sheet.Cells[row, 5].Value = item[4];
                    sheet.Cells[row, 6].Value = item[5];
                    sheet.Cells[row, 7].Value = item[6];
                    sheet.Cells[row, 8].Value = item[7];

                    row += 1;
                }

                // After the loop, row points one past the last data row. With three items, rows 6
                // to 8 are filled and row 9 is bolded; with an empty list, row 6 is bolded.
                using (var end = sheet.Cells[row, 1, row, 9])
                {
                    end.Style.Font.Bold = true;
                }

                // AutoFit runs after all values are in place, so the widths reflect the data.
                for (var i = 1; i <= 8; i++) { sheet.Column(i).AutoFit(); }

                // This is called before Save, so anything it adds to the sheet ends up in the
                // saved package.
                InsertLogo(company, sheet);

                package.Save();

                package.Stream.Position = 0;

                package.Stream.CopyTo(stream);
            }

            return stream;
        }

        public static MemoryStream Poi(Company company, string title, string startDate, string endDate, List<object> visits,
            string totalTimeIn)
        {
            var stream = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                var sheet = package.Workbook.Worksheets.Add(title);

                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 8].Merge = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                // Row 3 reads label, start date, label, end date across columns A to D. The dates
                // are written as the strings passed in, not as Excel date values.
                sheet.Cells[3, 1].Value = Reports.Detailed.BetweenDates;
                sheet.Cells[3, 1].Style.Font.Bold = true;
                sheet.Cells[3, 2].Value = startDate;
                sheet.Cells[3, 3].Value = Reports.Detailed.And;
                sheet.Cells[3, 3].Style.Font.Bold = true;
                sheet.Cells[3, 4].Value = endDate;

                sheet.Cells[5, 1].Value = "Ponto";
                sheet.Cells[5, 2].Value = "Tipo Área";
                sheet.Cells[5, 3].Value = "Veículo";
                sheet.Cells[5, 4].Value = "Grupo do Veículo";
                sheet.Cells[5, 5].Value = "Motorista";
                sheet.Cells[5, 6].Value = "Entrada";
                sheet.Cells[5, 7].Value = "Saída";
                sheet.Cells[5, 8].Value = "Total";

                using (var columnNames = sheet.Cells[5, 1, 5, 8])
                {
                    columnNames.Style.Font.Bold = true;
                    columnNames.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    columnNames.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    columnNames.Style.Font.Color.SetColor(Color.White);
                }

                var row = 6;

                foreach (dynamic poi in visits)
                {
                    sheet.Cells[row, 1].Value = poi[0];
                    sheet.Cells[row, 2].Value = poi[1];
                    sheet.Cells[row, 3].Value = poi[2];
                    sheet.Cells[row, 4].Value = poi[3];
                    sheet.Cells[row, 5].Value = poi[4];
                    sheet.Cells[row, 6].Value = poi[5];
                    sheet.Cells[row, 7].Value = poi[6];
                    sheet.Cells[row, 8].Value = poi[7];

                    row += 1;
                }

                // The summary row sits directly under the last visit and counts the list elements.
                // With four visits it lands on row 10 and reads "Total de visitas 4", with
                // totalTimeIn placed in column H as given.
                sheet.Cells[row, 1].Value = $"Total de visitas {visits.Count}";
                sheet.Cells[row, 2].Value = string.Empty;
                sheet.Cells[row, 3].Value = string.Empty;
                sheet.Cells[row, 4].Value = string.Empty;
                sheet.Cells[row, 5].Value = string.Empty;
                sheet.Cells[row, 6].Value = string.Empty;
                sheet.Cells[row, 7].Value = string.Empty;
                sheet.Cells[row, 8].Value = totalTimeIn;
                sheet.Cells[row, 9].Value = string.Empty;

                using (var end = sheet.Cells[row, 1, row, 8])
                {
                    end.Style.Font.Bold = true;
                }

                // Nine columns are fitted here because the summary row also writes into column I.
                for (var i = 1; i <= 9; i++) { sheet.Column(i).AutoFit(); }

                InsertLogo(company, sheet);

                package.Save();

                package.Stream.Position = 0;

                package.Stream.CopyTo(stream);
            }

            return stream;
        }
    }
}
