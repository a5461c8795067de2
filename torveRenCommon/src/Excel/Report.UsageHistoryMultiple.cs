/*
 * Builds an Excel report in memory and returns its bytes as a MemoryStream. One worksheet, named
 * with the startDate text, gets these parts in order: a title, a period row, a black header row,
 * one row per entry in list, and a bold totals row. The simplified flag drops eight detail columns
 * and the complete flag adds five more. The same flags drive the header, data and totals loops, so
 * the column counter c stays aligned across all three. After the totals, the columns are
 * auto-fitted, a logo is inserted, and the package is saved and copied into the returned stream.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Entries in list and total are read by fixed index, so their positions never shift with
        /// the flags. An entry always needs indices 0, 1, 10, 16 and 17, needs 2 to 9 unless
        /// simplified, and needs 11 to 15 if complete. Total is read the same way over indices 0 to
        /// 13.
        /// </summary>
        public static MemoryStream UsageHistoryMultiple(Company company, string title, string startDate, string endDate, List<dynamic> list, dynamic total, bool simplified = false, bool complete = false)
        {
            // The result stream is created outside the using block so it outlives the package,
            // which is disposed once its content has been copied.
            MemoryStream stream = new MemoryStream();

            using (var excel = new ExcelPackage())
            {
                var worksheet = excel.Workbook.Worksheets.Add(startDate);

                worksheet.Cells[1, 1].Value = title;
                // The title merge always covers columns 1 to 8, whatever the number of data
                // columns.
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Período";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = startDate;
                worksheet.Cells[3, 3].Value = "até";
                worksheet.Cells[3, 3].Style.Font.Bold = true;
                worksheet.Cells[3, 4].Value = endDate;

                // c holds the next free column. With both flags at their defaults, the header runs
                // from Veículo in 1 to Alertas in 13, and c ends at 14.
                int c = 1;
                worksheet.Cells[5, c++].Value = "Veículo";
                worksheet.Cells[5, c++].Value = "Grupo";
                if (!simplified)
                {
                    worksheet.Cells[5, c++].Value = "Ligado";
                    worksheet.Cells[5, c++].Value = "Motor Ligado";
                    worksheet.Cells[5, c++].Value = "Motor Ocioso";
                    worksheet.Cells[5, c++].Value = "Movendo";
                    worksheet.Cells[5, c++].Value = "Distância";
                    worksheet.Cells[5, c++].Value = "Odo. Final";
                    worksheet.Cells[5, c++].Value = "Hor. Final";
                    worksheet.Cells[5, c++].Value = "Km Fora Hor.";
                }
                worksheet.Cells[5, c++].Value = "Veloc. Máx.";
                if (complete)
                {
                    worksheet.Cells[5, c++].Value = "Tempo médio parado";
                    worksheet.Cells[5, c++].Value = "Temp. min. parado";
                    worksheet.Cells[5, c++].Value = "Temp. max. parado";
                    worksheet.Cells[5, c++].Value = "Vel. média";
                    worksheet.Cells[5, c++].Value = "Max. motor ocioso";
                }
                worksheet.Cells[5, c++].Value = "Visitas";
                worksheet.Cells[5, c++].Value = "Alertas";
                // A blank cell after Alertas is merged with it, so that header spans two columns
                // (13 and 14 with the defaults). The black fill then covers columns 1 to c,
                // including the spare column.
                worksheet.Cells[5, c].Value = "";
                worksheet.Cells[5, c - 1, 5, c].Merge = true;
                using (var range = worksheet.Cells[5, 1, 5, c])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                // Data starts on row 6, under the header on row 5. With an empty list, the totals
                // row lands on row 6.
                int i = 6;
                foreach (var control in list)
                {
                    c = 1;
                    worksheet.Cells[i, c++].Value = control[0];
                    worksheet.Cells[i, c++].Value = control[1];
                    if (!simplified)
                    {
                        worksheet.Cells[i, c++].Value = control[2];
                        worksheet.Cells[i, c++].Value = control[3];
                        worksheet.Cells[i, c++].Value = control[4];
                        worksheet.Cells[i, c++].Value = control[5];
                        worksheet.Cells[i, c++].Value = control[6];
                        worksheet.Cells[i, c++].Value = control[7];
                        worksheet.Cells[i, c++].Value = control[8];
                        worksheet.Cells[i, c++].Value = control[9];
                    }
                    worksheet.Cells[i, c++].Value = control[10];
                    if (complete)
                    {
                        worksheet.Cells[i, c++].Value = control[11];
                        worksheet.Cells[i, c++].Value = control[12];
                        worksheet.Cells[i, c++].Value = control[13];
                        worksheet.Cells[i, c++].Value = control[14];
                        worksheet.Cells[i, c++].Value = control[15];
                    }
                    worksheet.Cells[i, c++].Value = control[16];
                    worksheet.Cells[i, c++].Value = control[17];
                    i++;
                }

                // The totals row leaves the vehicle and group columns blank. It also blanks the
                // two columns under Odo. Final and Hor. Final, so total[5] lands under Km Fora
                // Hor.
                c = 1;
                worksheet.Cells[i, c++].Value = string.Empty;
                worksheet.Cells[i, c++].Value = string.Empty;
                if (!simplified)
                {
                    worksheet.Cells[i, c++].Value = total[0];
                    worksheet.Cells[i, c++].Value = total[1];
                    worksheet.Cells[i, c++].Value = total[2];
                    worksheet.Cells[i, c++].Value = total[3];
                    worksheet.Cells[i, c++].Value = total[4];
                    worksheet.Cells[i, c++].Value = string.Empty;
                    worksheet.Cells[i, c++].Value = string.Empty;
                    worksheet.Cells[i, c++].Value = total[5];
                }
                worksheet.Cells[i, c++].Value = total[6];
                if (complete)
                {
                    worksheet.Cells[i, c++].Value = total[7];
                    worksheet.Cells[i, c++].Value = total[8];
                    worksheet.Cells[i, c++].Value = total[9];
                    worksheet.Cells[i, c++].Value = total[10];
                    worksheet.Cells[i, c++].Value = total[11];
                }
                worksheet.Cells[i, c++].Value = total[12];
                worksheet.Cells[i, c++].Value = total[13];
                // Here c is again one past the last written column, matching the header's c, so
                // the bold range reaches the merged spare column too.
                using (var range = worksheet.Cells[i, 1, i, c])
                {
                    range.Style.Font.Bold = true;
                }

                // Every column from 1 to c is auto-fitted, including the spare column.
                for (int h = 1; h <= c; h++)
                {
                    worksheet.Column(h).AutoFit();
                }

                InsertLogo(company, worksheet);

                // Save writes the workbook into the package's own stream and leaves its position
                // at the end. The stream is rewound to 0 before CopyTo because CopyTo reads from
                // the current position.
                excel.Save();

                excel.Stream.Position = 0;
                excel.Stream.CopyTo(stream);
            }

            // After the copy, the returned stream's position is at its end, so a caller reading it
            // must seek to 0 first.
            return stream;
        }
    }
}
