/*
 * Builds Excel reports with EPPlus, one worksheet each, and returns them as in-memory streams.
 * Each method lays out the same way: a merged title across columns A–I, a black header row with
 * white text, one row per dynamic item read by position, then autofit and InsertLogo. The package
 * is saved to its own stream, rewound, and copied into a new MemoryStream. That stream outlives
 * the disposed package.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Each element of waitingLiberation must be indexable, with positions 0–2 filling Nome,
        /// Valor and Vencimento. An empty list yields only the title, the header and one blank row.
        /// </summary>
        public static MemoryStream WaitingLiberation(Company company, string title, List<dynamic> waitingLiberation)
        {
            var file = new MemoryStream();
            using (var excelPackage = new ExcelPackage())
            {
                var sheet = excelPackage.Workbook.Worksheets.Add("Payments");
                sheet.Cells[1, 1].Value = title;
                // Merging A1:I1 lets the title span nine columns, even though this sheet fills
                // only three.
                sheet.Cells[1, 1, 1, 9].Merge = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                sheet.Cells[6, 1].Value = "Nome";
                sheet.Cells[6, 2].Value = "Valor";
                sheet.Cells[6, 3].Value = "Vencimento";

                using (var range = sheet.Cells[6, 1, 6, 3])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    range.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // Data starts directly under the header on row 6. With two items it fills rows
                // 7–8, and the blank row lands on row 9.
                int rowNum = 7;
                foreach (var w in waitingLiberation)
                {
                    sheet.Cells[rowNum, 1].Value = w[0];
                    sheet.Cells[rowNum, 2].Value = w[1];
                    sheet.Cells[rowNum, 3].Value = w[2];
                    rowNum++;
                }

                // Writing an empty string makes the row after the data exist in the sheet.
                // Incrementing afterwards leaves rowNum one past it, so rowNum - 1 below refers to
                // that blank row.
                sheet.Cells[rowNum, 1].Value = "";
                rowNum++;

                using (var range = sheet.Cells[rowNum - 1, 1, rowNum - 1, 3])
                {
                    range.Style.Font.Bold = true;
                }

                for (int c = 1; c <= 3; c++)
                    sheet.Column(c).AutoFit();

                InsertLogo(company, sheet);

                excelPackage.Save();
                // Save leaves the package stream positioned at its end, so it is rewound before
                // copying. CopyTo leaves file positioned at its end too, so a reader must reset
                // Position first.
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(file);
            }
            return file;
        }

        /// <summary>
        /// Columns come from positions 0–5 of each dynamic item. startDate and endDate are written
        /// as given, as text, in row 3.
        /// </summary>
        public static MemoryStream Macros(Company company, string title, string startDate, string endDate, List<dynamic> macros)
        {
            var file = new MemoryStream();
            using (var excelPackage = new ExcelPackage())
            {
                var sheet = excelPackage.Workbook.Worksheets.Add("Macros");
                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 9].Merge = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                sheet.Cells[3, 1].Value = "Período";
                sheet.Cells[3, 1].Style.Font.Bold = true;
                sheet.Cells[3, 2].Value = startDate;
                sheet.Cells[3, 3].Value = "até";
                sheet.Cells[3, 3].Style.Font.Bold = true;
                sheet.Cells[3, 4].Value = endDate;

                sheet.Cells[5, 1].Value = "Veículo";
                sheet.Cells[5, 2].Value = "Operação Corrente";
                sheet.Cells[5, 3].Value = "Descrição da Operação";
                sheet.Cells[5, 4].Value = "Duração";
                sheet.Cells[5, 5].Value = "Data/Hora Início";
                sheet.Cells[5, 6].Value = "Data/Hora Fim";

                using (var range = sheet.Cells[5, 1, 5, 6])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    range.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                int rowNum = 6;
                foreach (var m in macros)
                {
                    sheet.Cells[rowNum, 1].Value = m[0];
                    // m[1] must be a string at runtime for PadLeft to bind. "7" becomes "007", and
                    // values of three or more characters are left unchanged.
                    sheet.Cells[rowNum, 2].Value = m[1].PadLeft(3, '0');
                    sheet.Cells[rowNum, 3].Value = m[2];
                    sheet.Cells[rowNum, 4].Value = m[3];
                    // Only the first ten characters of the start and end values are kept. A value
                    // shorter than ten characters throws ArgumentOutOfRangeException.
                    sheet.Cells[rowNum, 5].Value = m[4].Substring(0, 10);
                    sheet.Cells[rowNum, 6].Value = m[5].Substring(0, 10);
                    rowNum++;
                }

                sheet.Cells[rowNum, 1].Value = "";
                rowNum++;

                // The Total row sits after the blank row, and its count is the number of items,
                // including any duplicates. With five items it lands on row 12 and shows 5.
                sheet.Cells[rowNum, 1].Value = "Total";
                sheet.Cells[rowNum, 2].Value = macros.Count();

                using (var range = sheet.Cells[rowNum - 1, 1, rowNum - 1, 9])
                {
                    range.Style.Font.Bold = true;
                }

                // Autofit covers all nine columns spanned by the title, not just the six data
                // columns.
                for (int c = 1; c <= 9; c++)
                    sheet.Column(c).AutoFit();

                InsertLogo(company, sheet);

                excelPackage.Save();
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(file);
            }
            return file;
        }
    }
}
