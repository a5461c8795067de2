/*
 * Builds an Excel workbook with one worksheet that summarizes usage per day from a list of dynamic
 * rows, and returns it as a MemoryStream. The title goes in merged row 1, the black header bar in
 * row 5, and one data row per item from row 6 down. After the rows are written, the columns are
 * auto-fitted and the logo is inserted. The package is then saved and its bytes are copied into
 * the returned stream.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using _torveRen.Common.Utilities;
using OfficeOpenXml.Style;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        public static MemoryStream UsageSummary(Company company, string title, List<dynamic> list)
        {
            MemoryStream ms = new MemoryStream();
            var timezone = DateTimeUtil.Now;
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("Sumário");

                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 2].Merge = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Size = 16;

                // The running column index ends at 8 after the headers. That value sets the right
                // edge of the header range and how many columns are auto-fitted.
                int column = 1;
                worksheet.Cells[5, column].Value = "Data";
                column++;
                worksheet.Cells[5, column].Value = "Alerta de Velocidade";
                column++;
                worksheet.Cells[5, column].Value = "Alerta de Ociosidade";
                column++;
                worksheet.Cells[5, column].Value = "Alerta de Rpm";
                column++;
                worksheet.Cells[5, column].Value = "Km Total";
                column++;
                worksheet.Cells[5, column].Value = "Km não Permitido";
                column++;
                worksheet.Cells[5, column].Value = "Tempo Ligado";
                column++;
                worksheet.Cells[5, column].Value = "Tempo Movendo";

                //background color
                using (var range = worksheet.Cells[5, 1, 5, column])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                // Next free data row, just under the header row 5. It advances only after all
                // eight cells of an item have been written.
                var u = 6;

                foreach (var item in list)
                {
                    // An item that throws is skipped silently and leaves u unchanged. If the
                    // failure comes after some cells were written, the next item overwrites that
                    // partial row.
                    try
                    {
                        // Items are read by string key through dynamic binding. Date must be a
                        // string of at least 10 characters for the Substring below.
                        string dt = item["Date"];

                        // The seconds are turned into whole minutes before formatting, so 3725
                        // seconds gives 62 minutes.
                        var totalTimeOn = DateTimeUtil.FormatTime((int)(item["TotalTimeInSeconds"] / 60));

                        var timeOnMoving = DateTimeUtil.FormatTime((int)(item["TotalTimOnMovingInSeconds"] / 60));

                        // Math.Abs drops the sign and decimal.ToInt32 truncates toward zero, so
                        // -12.7 becomes 12.
                        var dist = decimal.ToInt32(Math.Abs(item["Distance"]));

                        var distNotallowed = decimal.ToInt32(Math.Abs(item["DistanceOutOfAllowedPeriod"]));

                        column = 1;
                        worksheet.Cells[u, column].Value = dt.Substring(0, 10);
                        worksheet.Cells[u, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        column++;
                        worksheet.Cells[u, column].Value = item["NumberOfSpeedExceed"];
                        worksheet.Cells[u, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        column++;
                        worksheet.Cells[u, column].Value = item["NumberIdlingTimeAlerts"];
                        worksheet.Cells[u, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        column++;
                        worksheet.Cells[u, column].Value = item["NumberOfRpmMovingExceed"];
                        worksheet.Cells[u, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        column++;
                        // The distances are written as interpolated strings, so Excel stores them
                        // as text rather than numbers.
                        worksheet.Cells[u, column].Value = $"{dist}";
                        worksheet.Cells[u, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        column++;
                        worksheet.Cells[u, column].Value = $"{distNotallowed}";
                        worksheet.Cells[u, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        column++;
                        worksheet.Cells[u, column].Value = totalTimeOn;
                        worksheet.Cells[u, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        column++;
                        worksheet.Cells[u, column].Value = timeOnMoving;
                        worksheet.Cells[u, column].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        u++;
                    }
                    catch (Exception)
                    {
                    }
                }
                // If the list is empty, column still holds 8 from the header pass, so all header
                // columns are fitted.
                for (int k = 1; k <= column; k++)
                {
                    worksheet.Column(k).AutoFit();
                }

                // The logo is inserted after auto-fitting, so it does not affect the computed
                // column widths.
                InsertLogo(company, worksheet);
                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(ms);
            }

            // The stream holds a copy of the saved package, because the package itself is disposed
            // when the using block ends.
            return ms;
        }
    }
}
