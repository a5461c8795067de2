/*
 * Builds a lead time report as an in-memory Excel workbook with EPPlus. It creates one worksheet
 * named by the title, with a bold merged title row, the period in row 4, a black header in row 6
 * and one row per item from row 7 on. Each item is read by position as ten values converted to
 * strings. Finally the company logo is inserted and the saved package is copied into a new stream,
 * which is returned.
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
        /// Each entry of items must be indexable from 0 to 9. Each value is converted to string at
        /// runtime, so a value with no conversion to string throws when it is read.
        /// </summary>
        public static MemoryStream LeadTimeReport(Company company, string title, DateTime startDate, DateTime endDate, List<dynamic> items)
        {
            // The result stream is created outside the package's using block, so it outlives the
            // package once the package is disposed.
            var stream = new MemoryStream();

            using (var package = new OfficeOpenXml.ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);

                worksheet.Cells[1, 1].Value = title;
                // The merge covers columns 1 to 8, while the header below uses ten columns.
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                // In this format '/' is replaced by the current culture's date separator, and HH
                // gives a 24-hour clock.
                worksheet.Cells[4, 2].Value = startDate.ToString("dd/MM/yyyy HH:mm");
                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;
                worksheet.Cells[4, 4].Value = endDate.ToString("dd/MM/yyyy HH:mm");

                // c is a running column counter. After the last header it stays at 10, the final
                // column rather than one past it, so the styled range spans exactly the ten
                // headers.
                var c = 1;
                worksheet.Cells[6, c++].Value = "Veículo";
                worksheet.Cells[6, c++].Value = "Rota";
                worksheet.Cells[6, c++].Value = "Motorista";
                worksheet.Cells[6, c++].Value = "Saída Estimada";
                worksheet.Cells[6, c++].Value = "Saída Realizada";
                worksheet.Cells[6, c++].Value = "Chegada Estimada";
                worksheet.Cells[6, c++].Value = "Chegada Realizada";
                worksheet.Cells[6, c++].Value = "Atraso na Saída";
                worksheet.Cells[6, c++].Value = "Tempo de execução";
                worksheet.Cells[6, c].Value = "m³";

                using (var range = worksheet.Cells[6, 1, 6, c])
                {
                    range.Style.Font.Bold = true;
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }
                
                
                // l is the next row to write, starting directly under the header.
                var l = 7;
                foreach (var item in items)
                {
                    // Values are read by position in header order: index 0 is the vehicle and 9 is
                    // the volume.
                    string vehicle = item[0];
                    string route = item[1];
                    string driver = item[2];
                    string estimatedDeparture = item[3];
                    string actualDeparture = item[4];
                    string estimatedArrival = item[5];
                    string actualArrival = item[6];
                    string departureDelay = item[7];
                    string executionTime = item[8];
                    string volume = item[9];

                    c = 1;
                    // Only column 1 keeps the default alignment. Every later value is written
                    // first, then right-aligned, and c advances only on the alignment line.
                    worksheet.Cells[l, c++].Value = vehicle;
                    worksheet.Cells[l, c].Value = route;
                    worksheet.Cells[l, c++].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[l, c].Value = driver;
                    worksheet.Cells[l, c++].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[l, c].Value = estimatedDeparture;
                    worksheet.Cells[l, c++].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[l, c].Value = actualDeparture;
                    worksheet.Cells[l, c++].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[l, c].Value = estimatedArrival;
                    worksheet.Cells[l, c++].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[l, c].Value = actualArrival;
                    worksheet.Cells[l, c++].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[l, c].Value = departureDelay;
                    worksheet.Cells[l, c++].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[l, c].Value = executionTime;
                    worksheet.Cells[l, c++].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[l, c].Value = volume;
                    // This column has no increment, which leaves c at 10 for the range after the
                    // loop.
                    worksheet.Cells[l, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    l++;
                }

                // After the loop, l is one past the last item row, or 7 for an empty list. This
                // bolds that following row across all ten columns.
                using (var range = worksheet.Cells[l, 1, l, c])
                {
                    range.Style.Font.Bold = true;
                }

                // The logo is inserted before Save, so it is part of the copied output.
                InsertLogo(company, worksheet);

                package.Save();

                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            // CopyTo leaves the returned stream's Position at its end, so a reader must rewind the
            // stream before reading it.
            return stream;
        }
    }
}
