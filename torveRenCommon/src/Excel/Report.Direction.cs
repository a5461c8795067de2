/*
 * Builds a one-sheet Excel workbook in memory for a fleet period report and returns it as a
 * MemoryStream; the two methods differ only in header labels and in where the totals row starts.
 * Each method writes a title, the period, a styled header on row 5, one row per list item from row
 * 6, and a bold totals row directly under the last item. It then auto-fits the columns, calls
 * InsertLogo, saves the package and copies its bytes into the returned stream.
 */
using _torveRen.Common.Domain;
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
        /// Each list item must be indexable from 0 to 6, one value per header column, and total
        /// must be indexable from 0 to 3.
        /// </summary>
        public static MemoryStream Direction(Company company, String title, string startDate, string endDate, List<dynamic> list, dynamic total)
        {
            var stream = new MemoryStream();

            using (var package = new OfficeOpenXml.ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Odometro da Frota");

                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 2].Merge = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Perído";
                worksheet.Cells[3, 1].Style.Font.Bold = true;

                // A null date is written as an empty string so the cell still exists.
                worksheet.Cells[3, 2].Value = startDate ?? "";
                worksheet.Cells[3, 3].Value = "a";
                worksheet.Cells[3, 4].Value = endDate ?? "";

                // The post-increment leaves column at 7 after the last header, so the styled range
                // below spans exactly the seven header cells A5:G5.
                var column = 1;
                worksheet.Cells[5, column++].Value = "VEÍCULO";
                worksheet.Cells[5, column++].Value = "DATA";
                worksheet.Cells[5, column++].Value = "JORNADA";
                worksheet.Cells[5, column++].Value = "LIGADO";
                worksheet.Cells[5, column++].Value = "Motor Ligado";
                worksheet.Cells[5, column++].Value = "MOVENDO";
                worksheet.Cells[5, column].Value = "KM";

                using (var cells = worksheet.Cells[5, 1, 5, column])
                {
                    cells.Style.Font.Bold = true;
                    cells.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    cells.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    cells.Style.Font.Color.SetColor(Color.White);
                }

                // Data starts on row 6, leaving row 4 blank between the period and the header.
                var row = 6;

                foreach (var item in list)
                {
                    column = 1;
                    // The loop always copies seven values, whatever the item's actual length.
                    for (int i = 0; i < 7; i++)
                    {
                        worksheet.Cells[row, column].Value = item [i];
                        column++;
                    }
                    row++;
                }

                // The totals row reuses row, which now points just past the last item. With an
                // empty list, that is row 6. The four totals fill columns 4 to 7, under LIGADO,
                // Motor Ligado, MOVENDO and KM.
                column = 4;
                for (int i = 0; i < 4; i++)
                {
                    worksheet.Cells[row, column].Value = total[i];
                    worksheet.Cells[row, column].Style.Font.Bold = true;
                    column++;
                }

                // After the totals loop, column is 8, so columns 1 to 8 are auto-fitted. That is
                // one more than the header width.
                for (int i = 1; i <= column; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                // InsertLogo runs after auto-fit, so its effect on the sheet does not feed into
                // the computed column widths.
                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            // The copy leaves the stream's position at its end.
            return stream;
        }


        /// <summary>
        /// This is the same layout as Direction, but the first column is MOTORISTA, there is no
        /// Motor Ligado column, and total is read only at indexes 0 to 2.
        /// </summary>
        public static MemoryStream DirectionDriver(Company company, String title, string startDate, string endDate, List<dynamic> list, dynamic total)
        {
            var stream = new MemoryStream();

            using (var package = new OfficeOpenXml.ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Odometro da Frota");

                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 2].Merge = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Perído";
                worksheet.Cells[3, 1].Style.Font.Bold = true;

                worksheet.Cells[3, 2].Value = startDate ?? "";
                worksheet.Cells[3, 3].Value = "a";
                worksheet.Cells[3, 4].Value = endDate ?? "";

                var column = 1;
                worksheet.Cells[5, column++].Value = "MOTORISTA";
                worksheet.Cells[5, column++].Value = "VEÍCULO";
                worksheet.Cells[5, column++].Value = "DATA";
                worksheet.Cells[5, column++].Value = "JORNADA";
                worksheet.Cells[5, column++].Value = "LIGADO";
                worksheet.Cells[5, column++].Value = "MOVENDO";
                worksheet.Cells[5, column].Value = "KM";

                using (var cells = worksheet.Cells[5, 1, 5, column])
                {
                    cells.Style.Font.Bold = true;
                    cells.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    cells.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    cells.Style.Font.Color.SetColor(Color.White);
                }

                var row = 6;

                foreach (var item in list)
                {
                    column = 1;
                    for (int i = 0; i < 7; i++)
                    {
                        worksheet.Cells[row, column].Value = item[i];
                        column++;
                    }
                    row++;
                }

                // The three totals fill columns 5 to 7, under LIGADO, MOVENDO and KM. The row
                // after the last item is left blank in columns 1 to 4.
                column = 5;
                for (int i = 0; i < 3; i++)
                {
                    worksheet.Cells[row, column].Value = total[i];
                    worksheet.Cells[row, column].Style.Font.Bold = true;
                    column++;
                }

                // As in Direction, column ends at 8 (5 + 3), so columns 1 to 8 are auto-fitted.
                for (int i = 1; i <= column; i++)
                {
                    worksheet.Column(i).AutoFit();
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
