/*
 * Builds two single-sheet Excel reports with EPPlus and returns each as a MemoryStream. Both
 * methods use the same layout: a title merged across row 1, the date range on row 3, a bold
 * white-on-black header on row 5, one row per item from row 6, and a bold summary row straight
 * after the data. Columns are auto-fitted and InsertLogo is called before the package is saved and
 * copied out. The returned stream's position is left at the end of the copied bytes, so a reader
 * has to rewind it first.
 */
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Reports = _torveRen.Resources.Tracking.Reports;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Each element of visits is read through a dynamic indexer at positions 0 to 2, so every
        /// item must support that indexer with at least three entries or a runtime binder exception
        /// is thrown. The summary row shows visits.Count and the totalTimeIn string passed in,
        /// which is not computed here.
        /// </summary>
        public static MemoryStream PoiGrouped(Company company, string title, string startDate, string endDate, List<dynamic> visits, string totalTimeIn, string type)
        {
            var stream = new MemoryStream();
            // The copy into the returned stream happens inside this using block, because the
            // package and its internal stream are disposed when the block ends.
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);

                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 3].Merge = true;
                worksheet.Cells[1, 1, 1, 3].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 3].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = Reports.Detailed.BetweenDates;
                worksheet.Cells[3, 1].Style.Font.Bold = true;

                worksheet.Cells[3, 2].Value = startDate;

                worksheet.Cells[3, 3].Value = Reports.Detailed.And;
                worksheet.Cells[3, 3].Style.Font.Bold = true;

                worksheet.Cells[3, 4].Value = endDate;

                // The comparison is exact and case-sensitive: only "area" gives the "Ponto"
                // heading, while "Area", null or any other value gives "Tipo Área".
                worksheet.Cells[5, 1].Value = type == "area" ? "Ponto" : "Tipo Área";
                worksheet.Cells[5, 2].Value = "Veículo";
                worksheet.Cells[5, 3].Value = "Total";

                using (var totalRange = worksheet.Cells[5, 1, 5, 3])
                {
                    totalRange.Style.Font.Bold = true;
                    totalRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    totalRange.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    totalRange.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // Data starts on the row below the header, and rowIndex ends one past the last
                // data row. For example, three visits fill rows 6 to 8 and the summary lands on
                // row 9, while an empty list puts the summary on row 6.
                var rowIndex = 6;
                foreach (var item in visits)
                {
                    worksheet.Cells[rowIndex, 1].Value = item[0];
                    worksheet.Cells[rowIndex, 2].Value = item[1];
                    worksheet.Cells[rowIndex, 3].Value = item[2];
                    worksheet.Cells[rowIndex, 4].Value = string.Empty;
                    rowIndex++;
                }

                // The count is the number of rows written, one per list item, so duplicate entries
                // are each counted.
                worksheet.Cells[rowIndex, 1].Value = $"Total de areas visitas {visits.Count}";
                worksheet.Cells[rowIndex, 2].Value = string.Empty;
                worksheet.Cells[rowIndex, 3].Value = totalTimeIn;
                worksheet.Cells[rowIndex, 4].Value = string.Empty;
                using (var totalRange = worksheet.Cells[rowIndex, 1, rowIndex, 4])
                {
                    totalRange.Style.Font.Bold = true;
                }

                // AutoFit runs after every value is written, so the column widths reflect both the
                // data and the summary text.
                for (int columnIndex = 1; columnIndex <= 6; columnIndex++)
                {
                    worksheet.Column(columnIndex).AutoFit();
                }
                // This call comes before Save, so anything it adds to the worksheet is included in
                // the saved bytes.
                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            return stream;
        }
        /// <summary>
        /// Each element of permanence is read through a dynamic indexer at positions 0 to 6, one
        /// per column from 1 to 7. The summary row only echoes the distinctVehicles string given by
        /// the caller.
        /// </summary>
        public static MemoryStream Permanence(Company company, string title, string startDate, string endDate, List<dynamic> permanence, string distinctVehicles)
        {
            var stream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);

                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = Reports.Detailed.BetweenDates;
                worksheet.Cells[3, 1].Style.Font.Bold = true;

                worksheet.Cells[3, 2].Value = startDate;

                worksheet.Cells[3, 3].Value = Reports.Detailed.And;
                worksheet.Cells[3, 3].Style.Font.Bold = true;

                worksheet.Cells[3, 4].Value = endDate;

                worksheet.Cells[5, 1].Value = "Data";
                worksheet.Cells[5, 2].Value = "Tipo de área";
                worksheet.Cells[5, 3].Value = "Área";
                worksheet.Cells[5, 4].Value = "Veículo";
                worksheet.Cells[5, 5].Value = "Período Permitido";
                worksheet.Cells[5, 6].Value = "Tempo Total";
                worksheet.Cells[5, 7].Value = "Utilização sob tempo permitido";

                using (var totalRange = worksheet.Cells[5, 1, 5, 7])
                {
                    totalRange.Style.Font.Bold = true;
                    totalRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    totalRange.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    totalRange.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // As in PoiGrouped, rowIndex finishes on the first free row. For example, two
                // items occupy rows 6 and 7 and the summary goes on row 8.
                var rowIndex = 6;
                foreach (var item in permanence)
                {
                    worksheet.Cells[rowIndex, 1].Value = item[0];
                    worksheet.Cells[rowIndex, 2].Value = item[1];
                    worksheet.Cells[rowIndex, 3].Value = item[2];
                    worksheet.Cells[rowIndex, 4].Value = item[3];
                    worksheet.Cells[rowIndex, 5].Value = item[4];
                    worksheet.Cells[rowIndex, 6].Value = item[5];
                    worksheet.Cells[rowIndex, 7].Value = item[6];
                    rowIndex++;
                }
                // String concatenation treats a null distinctVehicles as empty, so only the label
                // text appears.
                worksheet.Cells[rowIndex, 1].Value = "Total de veículos distintos " + distinctVehicles;

                worksheet.Cells[rowIndex, 2].Value = string.Empty;
                worksheet.Cells[rowIndex, 3].Value = string.Empty;
                worksheet.Cells[rowIndex, 4].Value = string.Empty;
                worksheet.Cells[rowIndex, 5].Value = string.Empty;
                worksheet.Cells[rowIndex, 6].Value = string.Empty;
                worksheet.Cells[rowIndex, 7].Value = string.Empty;

                // Bolding spans the full seven-column width of the summary row, matching the cells
                // blanked above it.
                using (var totalRange = worksheet.Cells[rowIndex, 1, rowIndex, 7])
                {
                    totalRange.Style.Font.Bold = true;
                }
                for (int columnIndex = 1; columnIndex <= 7; columnIndex++)
                {
                    worksheet.Column(columnIndex).AutoFit();
                }

                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            return stream;
        }
    }
}
