/*
 * Builds an Excel workbook in memory with EPPlus that lists weekly usage figures, one row per list
 * item, with an optional leading vehicle column. The title and reporting period go at the top, a
 * black header row sits on row 7, and data starts on row 8. Each item is read by zero-based index,
 * so its element order must match the header order. The saved package is copied into a new
 * MemoryStream, which is returned to the caller.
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
        /// company is only passed on to InsertLogo, startDate also names the worksheet, and every
        /// list item must support an integer indexer.
        /// </summary>
        public static MemoryStream UsageCustomHistoryGrouppedByWeek(Company company, string title, string startDate, string endDate, List<object> list, bool withDevice)
        {

            //create a MemoryStream that will store the bytes that represent the Excel file
            MemoryStream stream = new MemoryStream();
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add(startDate);
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Período";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = startDate;
                worksheet.Cells[3, 3].Value = "até";
                worksheet.Cells[3, 3].Style.Font.Bold = true;
                worksheet.Cells[3, 4].Value = endDate;

                // col tracks the current column; after the header it is 10 with the vehicle column
                // and 9 without, and that value sets the width of the black header range.
                int col = 1;
                //header
                if (withDevice)
                {
                    worksheet.Cells[7, col].Value = "Veículo";
                    col++;
                }
                worksheet.Cells[7, col].Value = "Dia da Seamana";
                col++;
                worksheet.Cells[7, col].Value = "Motor Lig.";
                col++;
                worksheet.Cells[7, col].Value = "Ligado Parado";
                col++;
                worksheet.Cells[7, col].Value = "Motor Ocioso";
                col++;
                worksheet.Cells[7, col].Value = "Distância";
                col++;
                worksheet.Cells[7, col].Value = "Km Fora Hor.";
                col++;
                worksheet.Cells[7, col].Value = "Veloc. Máx.";
                col++;
                worksheet.Cells[7, col].Value = "Excesso Velocidade";
                col++;
                worksheet.Cells[7, col].Value = "Excesso Motor Ocioso";

                using (var range = worksheet.Cells[7, 1, 7, col])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                var row = 8;
                foreach (dynamic item in list)
                {
                    col = 1;
                    if (withDevice)
                    {
                        // Column n takes element n-1, so with withDevice the vehicle is item[0]
                        // and the weekday item[1]; without it the weekday is item[0].
                        worksheet.Cells[row, col].Value = item[col - 1];
                        col++;
                    }
                    worksheet.Cells[row, col].Value = item[col - 1];
                    col++;
                    worksheet.Cells[row, col].Value = item[col - 1];
                    col++;
                    worksheet.Cells[row, col].Value = item[col - 1];
                    col++;
                    worksheet.Cells[row, col].Value = item[col - 1];
                    col++;
                    worksheet.Cells[row, col].Value = item[col - 1];
                    col++;
                    worksheet.Cells[row, col].Value = item[col - 1];
                    col++;
                    worksheet.Cells[row, col].Value = item[col - 1];
                    // The last two columns are written inside the try, so if an item throws on
                    // those indexes its earlier cells stay filled and col stays at the last column
                    // reached.
                    try
                    {
                        col++;
                        worksheet.Cells[row, col].Value = item[col - 1];
                        col++;
                        worksheet.Cells[row, col].Value = item[col - 1];
                    }
                    catch (Exception) { }
                    worksheet.Cells[row, col].Value = item[col - 1];
                    row++;
                }

                using (var range = worksheet.Cells[row, 1, row, col])
                {
                    range.Style.Font.Bold = true;
                }

                // This autofits up to the column count of the last row processed, or up to the
                // header count when the list is empty.
                for (var i = 1; i <= col; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                InsertLogo(company, worksheet);

                excelPackage.Save();
                // The package stream is rewound before the copy, but the returned stream is left
                // at its end, so a reader must seek to 0 first.
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(stream);
            }

            return stream;
        }
    }
}
