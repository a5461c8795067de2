/*
 * Builds a single-sheet Excel trip report with EPPlus and returns it as a MemoryStream. The sheet
 * has a title and header block, a black 14-column header row, one row per trip from the dynamic
 * list, and optional summary rows from total. It then bolds the last written row, auto-fits the
 * columns and passes the company and worksheet to InsertLogo. A non-empty driverName makes the
 * driver the subject of the report and turns the per-row column into the vehicle name; otherwise
 * the vehicle is the subject.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Drawing;
using OfficeOpenXml.Style;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Members of each dynamic item are resolved at run time, so every item needs a property
        /// with a Value for each column read below, and a missing one fails only when its row is
        /// written.
        /// </summary>
        public static System.IO.MemoryStream Trip(Company company, string title, Domain.Device device, string
            startDate, string endDate, List<dynamic> list, List<dynamic> total, string driverName = "")
        {
            var memoryStream = new System.IO.MemoryStream();
            // A non-empty driverName wins; otherwise a null device gives null. A null driverName
            // is not equal to the empty string, so it also takes the driver branch.
            var deviceInfo = driverName != "" ? driverName : device?.NameFormatted;
            using (var excelPackage = new ExcelPackage())
            {
                var worksheet = excelPackage.Workbook.Worksheets.Add(driverName != "" ? driverName : device?.Name);

                worksheet.Cells[1, 1].Value = title;
                // The title is merged across columns 1 to 9 only, although the table below spans
                // 14 columns.
                worksheet.Cells[1, 1, 1, 9].Merge = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = driverName != "" ? "Motorista" : "Veículo";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = deviceInfo;
                worksheet.Cells[3, 2, 3, 8].Merge = true;

                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                worksheet.Cells[4, 2].Value = startDate;
                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;
                worksheet.Cells[4, 4].Value = endDate;

                worksheet.Cells[6, 1].Value = driverName != "" ? "Veículo" : "Motorista";
                worksheet.Cells[6, 2].Value = "Ignição";
                worksheet.Cells[6, 3].Value = "Data";
                worksheet.Cells[6, 4].Value = "Início";
                worksheet.Cells[6, 5].Value = "Local inicial";
                worksheet.Cells[6, 6].Value = "Fim";
                worksheet.Cells[6, 7].Value = "Local Final";
                worksheet.Cells[6, 8].Value = "Total";
                worksheet.Cells[6, 9].Value = "Vel. Máx.";
                worksheet.Cells[6, 10].Value = "Distância";
                // With HourmeterEnabled true the labels for columns 11 and 12 switch from odometer
                // to hourmeter. A null device compares as not true and keeps the odometer labels.
                // The values still come from StartOdometer and EndOdometer either way.
                worksheet.Cells[6, 11].Value = device?.HourmeterEnabled == true ? "Hor. Inicial" : "Odo. Inicial";
                worksheet.Cells[6, 12].Value = device?.HourmeterEnabled == true ? "Hor. Final" : "Odo. Final";
                worksheet.Cells[6, 13].Value = "Área de Controle";
                worksheet.Cells[6, 14].Value = "Tempo movendo";

                using (var headerCells = worksheet.Cells[6, 1, 6, 14])
                {
                    headerCells.Style.Font.Bold = true;
                    headerCells.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    headerCells.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    headerCells.Style.Font.Color.SetColor(Color.White);
                }

                // Trips start directly under the header row. After each loop, row points one past
                // the last row written.
                int row = 7;
                foreach (var report in list)
                {
                    // This column holds the opposite of the subject in row 3: the vehicle name in
                    // driver mode and the driver name otherwise.
                    worksheet.Cells[row, 1].Value = driverName != "" ? report.DeviceName.Value : report.DriverName.Value;
                    worksheet.Cells[row, 2].Value = report.Ignition.Value;
                    worksheet.Cells[row, 3].Value = report.Date.Value;
                    worksheet.Cells[row, 4].Value = report.Start.Value;
                    worksheet.Cells[row, 5].Value = report.Place.Value;
                    worksheet.Cells[row, 6].Value = report.End.Value;
                    worksheet.Cells[row, 7].Value = report.EndAddress.Value;
                    worksheet.Cells[row, 8].Value = report.Total.Value;
                    worksheet.Cells[row, 9].Value = report.MaxSpeed.Value;
                    worksheet.Cells[row, 10].Value = report.Distance.Value;
                    worksheet.Cells[row, 11].Value = report.StartOdometer.Value;
                    worksheet.Cells[row, 12].Value = report.EndOdometer.Value;
                    worksheet.Cells[row, 13].Value = report.AreaName.Value;
                    worksheet.Cells[row, 14].Value = report.TotalTimeMovingInSeconds.Value;
                    row++;
                }

                if (total != null)
                {
                    // Summary rows follow the trips directly and fill only columns 7, 8 and 10
                    // (Ignition under "Local Final", Total under "Total", Distance under
                    // "Distância"), with every other cell set to an empty string.
                    foreach (var linha in total)
                    {
                        worksheet.Cells[row, 1].Value = string.Empty;
                        worksheet.Cells[row, 2].Value = string.Empty;
                        worksheet.Cells[row, 3].Value = string.Empty;
                        worksheet.Cells[row, 4].Value = string.Empty;
                        worksheet.Cells[row, 5].Value = string.Empty;
                        worksheet.Cells[row, 6].Value = string.Empty;
                        worksheet.Cells[row, 7].Value = linha.Ignition.Value;
                        worksheet.Cells[row, 8].Value = linha.Total.Value;
                        worksheet.Cells[row, 9].Value = string.Empty;
                        worksheet.Cells[row, 10].Value = linha.Distance.Value;
                        worksheet.Cells[row, 11].Value = string.Empty;
                        worksheet.Cells[row, 12].Value = string.Empty;
                        worksheet.Cells[row, 13].Value = string.Empty;
                        worksheet.Cells[row, 14].Value = string.Empty;
                        row++;
                    }
                }

                // Bolds the last written row. With 3 trips and 1 summary row, trips fill rows 7 to
                // 9, the summary fills row 10, row ends at 11, and row 10 is bolded. With no trips
                // and no summary, this lands on the header row at 6.
                using (var linha = worksheet.Cells[row - 1, 1, row - 1, 14])
                {
                    // Define o estilo da linha
                    linha.Style.Font.Bold = true;
                }

                // Auto-fit runs after every value is written, so the widths match the final
                // contents.
                for (int col = 1; col <= 14; col++)
                {
                    worksheet.Column(col).AutoFit();
                }

                InsertLogo(company, worksheet);
                excelPackage.Save();
                // Save leaves the package stream at its end. Rewinding it first lets CopyTo copy
                // the whole file rather than nothing.
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(memoryStream);
            }

            // The copy outlives the using block that disposes the package and its own stream.
            return memoryStream;
        }
    }
}
