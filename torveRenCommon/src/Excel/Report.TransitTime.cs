/*
 * Builds a one-sheet Excel workbook with EPPlus and returns it as a MemoryStream. The title goes
 * in a merged bold row 1 and the start and end dates in row 4. Row 6 holds 17 header cells in
 * white on black, and each element of items fills one row from row 7 down. After the rows are
 * written, the columns are auto-sized and InsertLogo is called. The saved package stream is then
 * copied into the returned stream.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace _torveRen.Common.Excel;

public partial class Report : ExcelBase
{
    /// <summary>
    /// Each item must be indexable from 0 to 16. Indices 12 to 15 must convert to int and the rest
    /// to string. The conversions are bound at runtime, so a value of another type throws when its
    /// row is reached, not at the call.
    /// </summary>
    public static MemoryStream TransitTime(Company company, string title, DateTime startDate, DateTime endDate, List<dynamic> items)
    {
        // Created outside the using block so that it outlives the package, which is disposed
        // before the return.
        MemoryStream stream = new();

        using (ExcelPackage package = new())
        {
            var ws = package.Workbook.Worksheets.Add(title);

            ws.Cells[1, 1].Value = title;
            // The merge spans only columns 1 to 8, not all 17 header columns.
            ws.Cells[1, 1, 1, 8].Merge = true;
            ws.Cells[1, 1, 1, 8].Style.Font.Bold = true;
            ws.Cells[1, 1, 1, 8].Style.Font.Size = 16;

            ws.Cells[4, 1].Value = "Período";
            ws.Cells[4, 1].Style.Font.Bold = true;
            // Both dates are written as preformatted text, not as Excel date values.
            ws.Cells[4, 2].Value = startDate.ToString("dd/MM/yyyy HH:mm");
            ws.Cells[4, 3].Value = "até";
            ws.Cells[4, 3].Style.Font.Bold = true;
            ws.Cells[4, 4].Value = endDate.ToString("dd/MM/yyyy HH:mm");

            int col = 1;

            ws.Cells[6, col++].Value = "Rota";
            ws.Cells[6, col++].Value = "Veículo";
            ws.Cells[6, col++].Value = "Motorista Esperado";
            ws.Cells[6, col++].Value = "Motorista Real";
            ws.Cells[6, col++].Value = "Saída Estimada";
            ws.Cells[6, col++].Value = "Saída Realizada";
            ws.Cells[6, col++].Value = "Chegada Estimada";
            ws.Cells[6, col++].Value = "Chegada Realizada";
            ws.Cells[6, col++].Value = "KM Estimado";
            ws.Cells[6, col++].Value = "KM Realizado";
            ws.Cells[6, col++].Value = "Tempo Estimado";
            ws.Cells[6, col++].Value = "Tempo Realizado";
            ws.Cells[6, col++].Value = "Qtd. de Áreas";
            ws.Cells[6, col++].Value = "Áreas Visitadas";
            ws.Cells[6, col++].Value = "Carregamentos Realizados";
            ws.Cells[6, col++].Value = "Carregamentos Entregues";
            ws.Cells[6, col].Value = "Data de Criação";

            // col is 17 here, so this styles exactly A6:Q6.
            using (ExcelRange r = ws.Cells[6, 1, 6, col])
            {
                r.Style.Font.Bold = true;
                r.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                r.Style.Fill.PatternType = ExcelFillStyle.Solid;
                r.Style.Fill.BackgroundColor.SetColor(Color.Black);
                r.Style.Font.Color.SetColor(Color.White);
            }

            // Data starts at row 7, which leaves row 5 blank between the period line and the
            // headers.
            int row = 7;
            foreach (var item in items)
            {
                // col is reset for each row and ends at 17 after the last cell, so after the loop
                // it still names the last column, even when items is empty.
                col = 1;

                string route = item[0];
                string vehicle = item[1];
                string expectedSteersmanName = item[2];
                string executorSteersmanName = item[3];
                string estimatedStart = item[4];
                string realizedStart = item[5];
                string estimatedArrival = item[6];
                string realizedArrival = item[7];
                string estimatedKm = item[8];
                string realizedKm = item[9];
                string estimatedTime = item[10];
                string realizedTime = item[11];
                // These four counts are written as numbers. Every other cell, including the times
                // and dates, is stored as text.
                int qauntityAreas = item[12];
                int visitedAreas = item[13];
                int completedLoads = item[14];
                int finishedLoads = item[15];
                string createdDate = item[16];

                // The route cell keeps the default alignment, and every later cell in the row is
                // set to left.
                ws.Cells[row, col].Value = route;
                col++;
                ws.Cells[row, col].Value = vehicle;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = expectedSteersmanName;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = executorSteersmanName;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = estimatedStart;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = realizedStart;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = estimatedArrival;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = realizedArrival;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                // Appending "km" turns the distance into text, so an estimate of "12.5" is stored
                // as the string "12.5km", not a number.
                ws.Cells[row, col].Value = estimatedKm + "km";
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = realizedKm + "km";
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = estimatedTime;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = realizedTime;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = qauntityAreas;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = visitedAreas;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = completedLoads;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = finishedLoads;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                col++;
                ws.Cells[row, col].Value = createdDate;
                ws.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                // After the loop, row points one past the last data row, so it is 7 plus the item
                // count.
                row++;
            }

            // This bolds row 7 plus the item count across columns 1 to 17. For three items that is
            // row 10, which the loop has not written to.
            using (ExcelRange r = ws.Cells[row, 1, row, col])
            {
                r.Style.Font.Bold = true;
            }

            // Auto-fitting runs after all rows are written, so the widths reflect both the headers
            // and the data.
            for (int i = 1; i <= col; i++)
            {
                ws.Column(i).AutoFit();
            }

            // company is used only here, after the columns have been sized.
            InsertLogo(company, ws);

            package.Save();

            package.Stream.Position = 0;
            package.Stream.CopyTo(stream);
        }

        // CopyTo leaves the stream's Position at its end, so a reader must set Position back to 0
        // before reading.
        return stream;
    }
}
