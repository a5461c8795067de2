/*
 * Builds two Excel reports in memory with EPPlus and returns each as a MemoryStream. Both methods
 * follow the same path: a merged bold title in row 1, a period line, a black header row with white
 * text, one sheet row per list item, bold styling on the row just below the data, auto-fitted
 * column widths, the company logo, and finally a copy of the saved package. The returned stream's
 * position is left at its end by the copy.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Data.Device;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Writes one row per sensor entry under five headers: vehicle, sensor, date, total and
        /// control areas.
        /// </summary>
        public static MemoryStream SensorMultiple(Company company, string title, string startDate, string endDate, List<DeviceSensorReport> list)
        {
            MemoryStream mst = new MemoryStream();

            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet sheet = excelPackage.Workbook.Worksheets.Add(title);

                sheet.Cells[1, 1].Value = title;
                // The title merges A1:H1, which is wider than the five columns this report fills.
                sheet.Cells[1, 1, 1, 8].Merge = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                sheet.Cells[4, 1].Value = "Período";
                sheet.Cells[4, 1].Style.Font.Bold = true;
                sheet.Cells[4, 2].Value = startDate;
                sheet.Cells[4, 3].Value = "até";
                sheet.Cells[4, 3].Style.Font.Bold = true;
                sheet.Cells[4, 4].Value = endDate;

                // cellNumber tracks the current column, so after the headers it is 5 and the
                // header style covers columns 1 to 5.
                int cellNumber = 1;

                sheet.Cells[6, cellNumber].Value = "Veículo";
                cellNumber++;
                sheet.Cells[6, cellNumber].Value = "Sensor";
                cellNumber++;
                sheet.Cells[6, cellNumber].Value = "Data";
                cellNumber++;
                sheet.Cells[6, cellNumber].Value = "Total";
                cellNumber++;
                sheet.Cells[6, cellNumber].Value = "Áreas de Controle";

                using (var range = sheet.Cells[6, 1, 6, cellNumber])
                {
                    range.Style.Font.Bold = true;
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                int rowNumber = 7;

                // Data starts at row 7. Every row ends with an extra increment, so after any item
                // cellNumber is 6, not 5. With three items, rows 7 to 9 hold data and rowNumber
                // ends at 10.
                foreach (var item in list)
                {
                    cellNumber = 1;
                    sheet.Cells[rowNumber, cellNumber].Value = item.DeviceName;
                    sheet.Cells[rowNumber, cellNumber].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    cellNumber++;
                    sheet.Cells[rowNumber, cellNumber].Value = item.Name;
                    sheet.Cells[rowNumber, cellNumber].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    cellNumber++;
                    sheet.Cells[rowNumber, cellNumber].Value = item.Date;
                    sheet.Cells[rowNumber, cellNumber].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    cellNumber++;
                    sheet.Cells[rowNumber, cellNumber].Value = item.Total;
                    sheet.Cells[rowNumber, cellNumber].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    cellNumber++;
                    sheet.Cells[rowNumber, cellNumber].Value = item.PointOfInterest;
                    sheet.Cells[rowNumber, cellNumber].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    cellNumber++;

                    rowNumber++;
                }

                // This targets the empty row below the last item, such as row 10 for three items,
                // or row 7 when the list is empty. Its width is 6 columns with data and 5 without.
                using (var range = sheet.Cells[rowNumber, 1, rowNumber, cellNumber])
                {
                    range.Style.Font.Bold = true;
                }

                // Columns 1 to cellNumber are auto-fitted, which is 6 columns after data rows and
                // 5 for an empty list.
                for (int i = 1; i <= cellNumber; i++)
                {
                    sheet.Column(i).AutoFit();
                }

                InsertLogo(company, sheet);

                // Save writes into the package's own stream. Position is reset to 0 because CopyTo
                // reads from the current position and would otherwise copy nothing. The copy must
                // happen inside the using block, before the package is disposed.
                excelPackage.Save();
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(mst);
            }

            // Callers must set Position back to 0 before reading the result.
            return mst;
        }

        /// <summary>
        /// Each list item is read at runtime as a dynamic, indexable row. When groupByIgnition is
        /// true, a ninth "Tempo parado" column is added and a ninth value is read from each item.
        /// </summary>
        public static MemoryStream History(Company company, string title, string deviceName, string startDate, string endDate, List<object> list, bool groupByIgnition)
        {
            MemoryStream mst = new MemoryStream();

            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet sheet = excelPackage.Workbook.Worksheets.Add(title);

                sheet.Cells[1, 1].Value = title;
                // The title spans 9 columns with the extra column and 8 without.
                sheet.Cells[1, 1, 1, groupByIgnition ? 9 : 8].Merge = true;
                sheet.Cells[1, 1, 1, groupByIgnition ? 9 : 8].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, groupByIgnition ? 9 : 8].Style.Font.Size = 16;

                sheet.Cells[4, 1].Value = "Veículo";
                sheet.Cells[4, 1].Style.Font.Bold = true;
                sheet.Cells[4, 2].Value = deviceName;
                // The device name is merged from column B to the last report column.
                sheet.Cells[4, 2, 4, groupByIgnition ? 9 : 8].Merge = true;

                sheet.Cells[5, 1].Value = "Período";
                sheet.Cells[5, 1].Style.Font.Bold = true;
                sheet.Cells[5, 2].Value = startDate;
                sheet.Cells[5, 3].Value = "até";
                sheet.Cells[5, 3].Style.Font.Bold = true;
                sheet.Cells[5, 4].Value = endDate;

                int cellNumber = 1;

                sheet.Cells[7, cellNumber].Value = "Data/Hora";
                cellNumber++;
                sheet.Cells[7, cellNumber].Value = "Motorista";
                cellNumber++;
                sheet.Cells[7, cellNumber].Value = "Ignição";
                cellNumber++;
                sheet.Cells[7, cellNumber].Value = "Velocidade (KM)";
                cellNumber++;
                sheet.Cells[7, cellNumber].Value = "Endereço";
                cellNumber++;
                sheet.Cells[7, cellNumber].Value = "Área";
                cellNumber++;
                sheet.Cells[7, cellNumber].Value = "Latitude";
                cellNumber++;
                sheet.Cells[7, cellNumber].Value = "Longitude";
                if (groupByIgnition)
                {
                    cellNumber++;
                    sheet.Cells[7, cellNumber].Value = "Tempo parado";
                }

                using (var range = sheet.Cells[7, 1, 7, cellNumber])
                {
                    range.Style.Font.Bold = true;
                    range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                int rowNumber = 8;

                // Each item must support an integer indexer with at least 8 entries (9 when
                // grouping). This is resolved only at runtime, so a shorter or non-indexable item
                // fails during export.
                foreach (dynamic item in list)
                {
                    for (int i = 0; i <= (groupByIgnition ? 8 : 7); i++)
                    {
                        cellNumber = i + 1;
                        // Each value is turned into text and stripped of braces, so "{abc}"
                        // becomes "abc". Every cell therefore holds a string, numbers included.
                        sheet.Cells[rowNumber, cellNumber].Value = $"{item[i]}".Replace("{", "").Replace("}", "");
                    }

                    rowNumber++;
                }

                // cellNumber is 8 or 9 here, either from the header setup or from the last data
                // row. This bolds the empty row just below the data.
                using (var range = sheet.Cells[rowNumber, 1, rowNumber, cellNumber])
                {
                    range.Style.Font.Bold = true;
                }

                for (int i = 1; i <= cellNumber; i++)
                {
                    sheet.Column(i).AutoFit();
                }

                // The logo is inserted after the column widths have been fitted.
                InsertLogo(company, sheet);

                excelPackage.Save();
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(mst);
            }

            return mst;
        }
    }
}
