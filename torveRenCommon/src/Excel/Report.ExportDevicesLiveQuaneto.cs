/*
 * Builds an in-memory Excel workbook with one worksheet listing live trip rows. The sheet has a
 * merged title, a generation date, a styled header row of twelve columns, and then one row per
 * list item, with each value read by reflection from a named property. After the rows are written,
 * the columns are autofitted and InsertLogo is called with the company. The package is then saved
 * and copied into a new MemoryStream for the caller.
 */
using _torveRen.Common.Data;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using DateTime = System.DateTime;
using DateTimeUtil = _torveRen.Common.Utilities.DateTimeUtil;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Every item in list must expose public properties with the names read below. For a
        /// missing name, GetProperty returns null, and the GetValue call on it throws a
        /// NullReferenceException. An empty list produces a sheet with only the title, date and
        /// header rows.
        /// </summary>
        public static MemoryStream ExportDevicesLiveQuaneto(Company company, string title, List<dynamic> list)
        {
            // This stream is created outside the package's using block, so it is still open after
            // the package is disposed.
            var stream = new MemoryStream();
            {
                using (var package = new ExcelPackage())
                {
                    var worksheet = package.Workbook.Worksheets.Add("Odometro da Frota");

                    worksheet.Cells[1, 1].Value = title;
                    // The title is merged across columns A and B only, not across the full width
                    // of the table.
                    worksheet.Cells[1, 1, 1, 2].Merge = true;
                    worksheet.Cells[1, 1, 1, 2].Style.Font.Bold = true;
                    worksheet.Cells[1, 1, 1, 2].Style.Font.Size = 16;

                    worksheet.Cells[3, 1].Value = "Data";
                    worksheet.Cells[3, 1].Style.Font.Bold = true;
                    // When FormatToDate returns null, the cell gets an empty string instead.
                    worksheet.Cells[3, 2].Value = DateTimeUtil.FormatToDate(DateTimeUtil.Now) ?? "";

                    // After the header cells are written, colIndex ends at 12. That value then
                    // sets the width of the header styling range and the upper bound of the
                    // autofit loop.
                    int colIndex = 1;

                    worksheet.Cells[5, colIndex].Value = "FROTA";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "VEÍCULO";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "N° SM";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "EMPRESA";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "MOTORISTA";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "DATA (VIAGEM INICIADA)";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "STATUS CARGA";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "ORIGEM";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "DESTINO";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "ÁREA DE CONTROLE";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "ÚLTIMA LOCALIZAÇÃO";
                    colIndex++;
                    worksheet.Cells[5, colIndex].Value = "ÚLTIMA COMUNICAÇÃO";

                    // This range covers row 5, columns 1 to 12, so the black fill and white bold
                    // font apply to exactly the header cells.
                    using (ExcelRange cells = worksheet.Cells[5, 1, 5, colIndex])
                    {
                        cells.Style.Font.Bold = true;
                        cells.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        cells.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                        cells.Style.Font.Color.SetColor(System.Drawing.Color.White);
                    }

                    // Data starts at row 6, which leaves rows 2 and 4 blank between the title, the
                    // date and the header.
                    int rowIndex = 6;

                    foreach (var item in list)
                    {
                        // DateTime is read first but written to the last column, under the
                        // last-communication header.
                        var date = ((dynamic)item).GetType().GetProperty("DateTime").GetValue(item, null);

                        // colIndex is reset for each row and ends at 12 again, so the autofit loop
                        // below covers the same columns whether or not the list is empty.
                        colIndex = 1;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("DeviceGroupName").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("DeviceName").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("SMNumber").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("Branch").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("DriverName").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("DateTravelStartLocalFormatted").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("FreightIndicatorDescription").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("OriginCustomer").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("DestinationCustomer").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("ControlArea").GetValue(item, null);

                        colIndex++;
                        worksheet.Cells[rowIndex, colIndex].Value = ((dynamic)item).GetType().GetProperty("Address").GetValue(item, null);

                        colIndex++;
                        // Interpolation turns the value into a string using its ToString, and a
                        // null value becomes an empty string.
                        worksheet.Cells[rowIndex, colIndex].Value = $"{date}";

                        rowIndex++;
                    }

                    // Autofit runs after every row is written, so each column width accounts for
                    // both the header and the data.
                    for (var col = 1; col <= colIndex; col++)
                    {
                        worksheet.Column(col).AutoFit();
                    }

                    // InsertLogo is called before Save, so anything it adds to the worksheet is
                    // included in the saved package.
                    InsertLogo(company, worksheet);

                    package.Save();
                    package.Stream.Position = 0;

                    package.Stream.CopyTo(stream);
                }
            }
            // The stream is returned with its position at the end of the copied data.
            return stream;
        }
    }
}
