/*
 * Builds an Excel workbook in memory and returns it as a stream. The workbook has one worksheet
 * containing a title, a reporting period, a seven-column header row, one row per metrics item and
 * an optional totals row. Each item is read through dynamic member access, so the column order
 * follows the fixed sequence of property reads. After the columns are auto-fitted and the company
 * logo is added, the saved package is copied into a new stream that outlives the package.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace _torveRen.Common.Excel
{    
    public partial class Report : ExcelBase
    {

        /// <summary>
        /// Each metrics item must expose DeviceName, DataFormatted, AreaName, the three time
        /// members and Distance, each with a Value member. A missing member fails at runtime, not
        /// at compile time.
        /// </summary>
        public static MemoryStream Work(Company company, string title, string startDate, string endDate, List<dynamic> metrics, DeviceMetric total)
        {
            // Created outside the using block so it survives the package's disposal.
            MemoryStream ms = new MemoryStream();

            using (ExcelPackage excel = new ExcelPackage())
            {
                ExcelWorksheet worksheet = excel.Workbook.Worksheets.Add("Múltiplos veículos");

                worksheet.Cells[1, 1].Value = title;
                // The title spans columns 1 to 10, wider than the seven data columns.
                worksheet.Cells[1, 1, 1, 10].Merge = true;
                worksheet.Cells[1, 1, 1, 10].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 10].Style.Font.Size = 16;

                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                worksheet.Cells[4, 2].Value = startDate;
                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;
                worksheet.Cells[4, 4].Value = endDate;

                // The column counter advances after each header, filling columns 1 to 7. The
                // styled range below hard-codes column 7, so adding a header means widening it
                // too.
                int col = 1;

                worksheet.Cells[6, col].Value = "Veículo"; col++;
                worksheet.Cells[6, col].Value = "Data"; col++;                
                worksheet.Cells[6, col].Value = "Áreas"; col++;
                worksheet.Cells[6, col].Value = "Ligado"; col++;
                worksheet.Cells[6, col].Value = "Motor"; col++;
                worksheet.Cells[6, col].Value = "Movendo"; col++;
                worksheet.Cells[6, col].Value = "Distância"; col++;

                using (var range = worksheet.Cells[6, 1, 6, 7])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    range.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // Data starts under header row 6. After the loop, line points one past the last
                // data row; for example, three items fill rows 7 to 9 and leave line at 10.
                int line = 7;

                foreach (var item in metrics)
                {
                    col = 1;

                    worksheet.Cells[line, col].Value = item.DeviceName.Value; col++;                    
                    worksheet.Cells[line, col].Value = item.DataFormatted.Value; col++;                    
                    worksheet.Cells[line, col].Value = item.AreaName.Value; col++;
                    worksheet.Cells[line, col].Value = item.IgnitionTimeFormatted.Value; worksheet.Cells[line, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center; col++;
                    worksheet.Cells[line, col].Value = item.EngineTimeFormatted.Value; worksheet.Cells[line, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center; col++;
                    worksheet.Cells[line, col].Value = item.MovingTimeFormatted.Value; worksheet.Cells[line, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center; col++;
                    // Distance is written as a string, so Excel stores it as text rather than a
                    // number.
                    worksheet.Cells[line, col].Value = item.Distance.Value.ToString(); worksheet.Cells[line, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center; col++;
                    line++;
                }

                col = 1;

                if (total != null)
                {
                    worksheet.Cells[line, col].Value = string.Empty; col++;
                    worksheet.Cells[line, col].Value = string.Empty; col++;
                    worksheet.Cells[line, col].Value = string.Empty; col++;
                    worksheet.Cells[line, col].Value = total.TotalTimeShort; col++;
                    worksheet.Cells[line, col].Value = total.TotalTimeEngineOnShort; col++;
                    worksheet.Cells[line, col].Value = total.TotalTimeMovingShort; col++;
                    // Rounded to two decimals, so 12.3456 becomes 12.35.
                    worksheet.Cells[line, col].Value = Math.Round(total.Distance, 2).ToString();
                }

                // Row line is bolded even when total is null, in which case that row is empty.
                using (var range = worksheet.Cells[line, 1, line, 7])
                {
                    range.Style.Font.Bold = true;
                }

                // Auto-fitting runs after all values are written, so the widths reflect the final
                // content.
                for (var i = 1; i <= 7; i++)
                    worksheet.Column(i).AutoFit();

                ExcelBase.InsertLogo(company, worksheet);

                excel.Save();

                // The package stream is rewound so the copy starts at the beginning, and the copy
                // runs before disposal ends the package.
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(ms);
            }

            return ms;
        }
    }
}
