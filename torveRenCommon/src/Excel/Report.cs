/*
 * Builds an Excel workbook in memory that lists drivers for import. A header row is written from
 * the given header array, then one row per driver, with each driver's device IDs turned into
 * plates by lookup in the devices list. The header cells are then styled and those columns
 * auto-fitted. The saved package is copied into a new MemoryStream before the package is disposed.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Cells are written by position, so header entries must line up with the 21 driver columns
        /// written below. Header is dynamic and must support Length and indexing at runtime.
        /// </summary>
        public static MemoryStream GenericForImportExampleDriver(string title, dynamic header, List<Domain.Driver> drivers, List<Domain.Device> devices)
        {
            var stream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);


                var rowNumber = 1;

                // Length is read once and bounds the header cells, the header styling and the
                // column auto-fit.
                int headerLength = (header.Length);

                for (int i = 0; i < headerLength; i++)
                {
                    var cell = worksheet.Cells[rowNumber, i + 1];

                    cell.Value = header[i];
                }


                // Row 1 holds the header, so the first driver goes on row 2; for example, three
                // drivers fill rows 2 to 4.
                for (int i = 0; i < drivers.Count; i++)
                {
                    var driver = drivers[i];
                    int j = 1;
                    rowNumber++;

                    List<string> listDevices = new List<string>();

                    // A driver with null DriverDevices gets an empty devices cell.
                    if (driver.DriverDevices != null)
                    {
                        foreach (var deviceId in driver.DriverDevices)
                        {
                            // Each ID is looked up with a linear scan. IDs with no matching device
                            // are skipped, and an ID listed twice adds its plate twice.
                            var device = devices.FirstOrDefault(x => x.ID_String == deviceId);
                            if (device != null)
                            {
                                listDevices.Add(device.Plate);
                            }
                        }
                    }


                    worksheet.Cells[rowNumber, j].Value = driver.Enrolment; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.iButton; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.Name; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.BranchName; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.ManagementName; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.Role; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.Email; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.Telephone; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.TelephoneHome; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.DocumentId; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.Document; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.DocumentIdType; j++;
                    // Null dates become empty text; other dates are stored as dd/MM/yyyy strings,
                    // not as Excel dates.
                    worksheet.Cells[rowNumber, j].Value = driver.LocalDocumentIdExpiration?.ToString("dd/MM/yyyy") ?? ""; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.LocalDateFirsCNH?.ToString("dd/MM/yyyy") ?? ""; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.LocalDefensiveDirectionCourseExpiration?.ToString("dd/MM/yyyy") ?? ""; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.ToxicologicalExamExpiration?.ToString("dd/MM/yyyy") ?? ""; j++;
                    worksheet.Cells[rowNumber, j].Value = driver.PIS; j++;
                    // Plates are joined with semicolons, for example "ABC1234;XYZ9876".
                    worksheet.Cells[rowNumber, j].Value = string.Join(";", listDevices); j++;
                    worksheet.Cells[rowNumber, j].Value = driver.Description; j++;
                    // Booleans are written as the text "Sim" or "Não", and the final column is
                    // always "Não".
                    worksheet.Cells[rowNumber, j].Value = driver.EnableDriverApp ? "Sim" : "Não"; j++;
                    worksheet.Cells[rowNumber, j].Value = "Não"; j++;
                }

                using (var range = worksheet.Cells[1, 1, 1, headerLength])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }
                // Only the first headerLength columns are auto-fitted, so driver columns beyond
                // the header keep their default width.
                for (int i = 1; i <= headerLength; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            // The stream is filled inside the using block, so it outlives the package. After
            // CopyTo its position is at the end of the data.
            return stream;

        }
    }
}
