/*
 * Builds a one-sheet Excel workbook listing device events and returns it as a MemoryStream. The
 * sheet has a title at the top, the reporting period on row 4, a nine-column header on row 6 and
 * one row per event starting at row 9. A bold closing row holds the event count and the summed
 * durations. Column widths are fitted before that closing row is filled, and the package is saved
 * before its stream is copied out.
 */
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static _torveRen.Common.Domain.DeviceEventLog;
using DeviceEventLog=_torveRen.Common.Domain.DeviceEventLog;
using Company=_torveRen.Common.Domain.Company;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Writes events in the order given, with no sorting or filtering; the dates are placed as
        /// plain text exactly as passed in.
        /// </summary>
        public static MemoryStream FleetIdlenessEvents(Company company, string title, List<DeviceEventLog> events, string startDate, string endDate)
        {
            var result = new MemoryStream();

            using (var excelPackage = new ExcelPackage())
            {
                // The worksheet is named with the report title, so the title must be acceptable as
                // an Excel sheet name.
                var worksheet = excelPackage.Workbook.Worksheets.Add(title);

                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                
                worksheet.Cells[4, 2].Value = startDate;
                
                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;

                worksheet.Cells[4, 4].Value = endDate;

                // columnIndex is reused throughout. After the header it ends at 9, and the later
                // bold range and the AutoFit loop depend on that value.
                int columnIndex = 1;

                worksheet.Cells[6, columnIndex].Value = "Veículo";
                ++columnIndex;
                worksheet.Cells[6, columnIndex].Value = "Grupo de Veículo";
                ++columnIndex;
                worksheet.Cells[6, columnIndex].Value = "Motorista";
                ++columnIndex;
                worksheet.Cells[6, columnIndex].Value = "Grupo de Motorista";
                ++columnIndex;
                worksheet.Cells[6, columnIndex].Value = "Tipo";
                ++columnIndex;
                worksheet.Cells[6, columnIndex].Value = "Duração";
                ++columnIndex;
                worksheet.Cells[6, columnIndex].Value = "Data";
                ++columnIndex;
                worksheet.Cells[6, columnIndex].Value = "Endereço";
                ++columnIndex;
                worksheet.Cells[6, columnIndex].Value = "Área de controle";
                using (var header = worksheet.Cells[6, 1, 6, columnIndex])
                {
                    header.Style.Font.Bold = true;
                    header.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                    header.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    header.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    header.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // Data starts at row 9, so rows 7 and 8 stay blank between the header and the
                // first event.
                var rowIndex = 9;

                foreach (var item in events)
                {
                    // Each event restarts at column 1. The last column is not followed by an
                    // increment, so columnIndex is 9 again when the loop ends.
                    columnIndex = 1;

                    worksheet.Cells[rowIndex, columnIndex].Value = item.DeviceName;
                    worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                    ++columnIndex;

                    worksheet.Cells[rowIndex, columnIndex].Value = item.DeviceGroupName;
                    worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                    ++columnIndex;

                    worksheet.Cells[rowIndex, columnIndex].Value = item.DriverName;
                    worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                    ++columnIndex;

                    worksheet.Cells[rowIndex, columnIndex].Value = item.DriverGroupName;
                    worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                    ++columnIndex;

                    worksheet.Cells[rowIndex, columnIndex].Value = item.TypeName;
                    worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                    ++columnIndex;

                    // A duration is shown only when TotalTimeValue is positive; zero or negative
                    // values leave the cell empty.
                    worksheet.Cells[rowIndex, columnIndex].Value = item.TotalTimeValue > 0 ? item.TotalTimeInTimeSpan : "";
                    worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                    ++columnIndex;

                    // The date is written as formatted text rather than a date value, so Excel
                    // will not sort or filter it as a date.
                    worksheet.Cells[rowIndex, columnIndex].Value = item.LocalCreationTime.ToString("dd/MM/yyyy HH:mm");
                    worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                    ++columnIndex;

                    // A missing Location or address becomes an empty cell instead of a null value.
                    worksheet.Cells[rowIndex, columnIndex].Value = item.Location?.FullAddress ?? "";
                    worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                    ++columnIndex;

                    worksheet.Cells[rowIndex, columnIndex].Value = item.AreaName ?? "";
                    worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                    // Only the row advances here. For 3 events, rows 9 to 11 are filled and
                    // rowIndex ends at 12, the closing row.
                    ++rowIndex;
                }

                // Bolds the closing row across all nine columns. With no events this is row 9,
                // directly after the blank rows.
                using (var resume = worksheet.Cells[rowIndex, 1, rowIndex, columnIndex])
                {
                    resume.Style.Font.Bold = true;
                }

                // AutoFit runs before the closing row gets its text, so the long "Total de
                // eventos" label does not widen column 1.
                for (var col = 1; col <= columnIndex; col++)
                {
                    worksheet.Column(col).AutoFit();
                }

                // The closing row puts the count in column 1 and blanks columns 2 to 5, so the
                // duration total lands in column 6 under "Duração".
                columnIndex = 1;

                worksheet.Cells[rowIndex, columnIndex].Value = $"Total de eventos: {events.Count}";
                ++columnIndex;
                worksheet.Cells[rowIndex, columnIndex].Value = string.Empty;
                ++columnIndex;
                worksheet.Cells[rowIndex, columnIndex].Value = string.Empty;
                ++columnIndex;
                worksheet.Cells[rowIndex, columnIndex].Value = string.Empty;
                ++columnIndex;
                worksheet.Cells[rowIndex, columnIndex].Value = string.Empty;
                ++columnIndex;
                // The sum covers every event, including ones whose duration cell was left empty,
                // and is read as seconds. For example, 3600 + 1800 + 0 gives a TimeSpan of 5400
                // seconds, which is 1.5 hours.
                worksheet.Cells[rowIndex, columnIndex].Value = DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(events.Sum(x => x.TotalTimeValue)), false, true);
                worksheet.Cells[rowIndex, columnIndex].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;

                // The logo is added last, after all cell content and column widths are set.
                InsertLogo(company, worksheet);

                excelPackage.Save();

                // Saving writes the package into its own stream, which is then rewound so the
                // whole stream is copied into result.
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(result);
            }

            // CopyTo leaves result positioned at its end, so a caller reading it must first set
            // Position to 0.
            return result;
        }
    }
}
