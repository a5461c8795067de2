/*
 * Builds three Excel reports with EPPlus (temperature readings grouped by device, one device's
 * trips, and per-device speed and idling limits) and returns each as a new MemoryStream. Every
 * method follows the same sequence: create a package with one worksheet, write a bold merged title
 * in row 1, period or label cells in rows 3–4, a bold white-on-black header in row 6, and data
 * from row 7 down. It then calls InsertLogo from the base class, saves the package, rewinds the
 * package stream and copies it into the returned stream.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using _torveRen.Common.Utilities;
using _torveRen.Common.Security;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace _torveRen.Common.Excel
{
    /// <summary>    
    /// Representa a classe responsável por gerenciar os relatórios para clientes
    /// </summary>
    public partial class Report : ExcelBase
    {
        /// <summary>    
        /// Gera o relatório de temperatura da empresa
        /// </summary>   
        public static MemoryStream Temperature(Company company, string title, List<Domain.Device> deviceList, List<List<DeviceMessageNew>> agroupPositions, string startDate, string endDate, string reportType)
        {
            // The returned stream is separate from the package stream, so it is still usable after
            // the using block disposes the package.
            MemoryStream stream = new MemoryStream();

            using (ExcelPackage package = new ExcelPackage())
            {
                var sheet = package.Workbook.Worksheets.Add(title);

                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 9].Merge = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                // B3:H3 is merged but nothing is written into it here, because this report has no
                // single-vehicle line.
                sheet.Cells[3, 2, 3, 8].Merge = true;
                sheet.Cells[4, 1].Value = "Período";
                sheet.Cells[4, 1].Style.Font.Bold = true;
                sheet.Cells[4, 2].Value = startDate;
                sheet.Cells[4, 3].Value = "até";
                sheet.Cells[4, 3].Style.Font.Bold = true;
                sheet.Cells[4, 4].Value = endDate;

                // Tracks the last header column: it ends at 10, or at 11 when reportType is
                // "complete". The header styling range and the AutoFit loop both depend on this
                // value.
                int column = 1;

                sheet.Cells[6, column].Value = "Veículo";
                column++;
                sheet.Cells[6, column].Value = "Data/Hora";
                column++;
                sheet.Cells[6, column].Value = "Ignição";
                column++;
                sheet.Cells[6, column].Value = "Bateria";
                column++;
                sheet.Cells[6, column].Value = "Velocidade";
                column++;
                sheet.Cells[6, column].Value = "KM";
                column++;
                sheet.Cells[6, column].Value = "Motor";
                column++;
                sheet.Cells[6, column].Value = "Temperatura Sensor 1 (Cº)";
                column++;
                sheet.Cells[6, column].Value = "Temperatura Sensor 2 (Cº)";
                column++;
                sheet.Cells[6, column].Value = "Endereço";

                // This is an exact, case-sensitive string match, and any other value gives the
                // 10-column layout. The same test at the row level must stay in step with this
                // one.
                if (reportType == "complete")
                {
                    column++;

                    sheet.Cells[6, column].Value = "Área de controle";
                }

                using (ExcelRange range = sheet.Cells[6, 1, 6, column])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                int contentRow = 7;

                // Each inner list is one group of messages written on consecutive rows. An empty
                // group writes no rows but still leaves a blank row, because the increment after
                // the inner loop runs anyway.
                agroupPositions.ForEach(x =>
                {
                    x.ForEach(data =>
                    {
                        var col = 1;

                        // The device is resolved from the group's first message, so every row in a
                        // group shows that device. The lookup is repeated for each row. Comparing
                        // IDs as strings lets it work even when the two ID types differ.
                        Domain.Device device = deviceList.Where(w => w.ID.ToString() == x.First().DeviceId.ToString()).FirstOrDefault();

                        sheet.Cells[contentRow, col].Value = device?.NameFormatted ?? "Veículo não encontrado";
                        col++;
                        sheet.Cells[contentRow, col].Value = data.LocalPositionDateTime.ToString();
                        col++;
                        // A missing ignition flag prints "Desligado", the same as false. The
                        // engine column below follows the same rule.
                        sheet.Cells[contentRow, col].Value = data.Flag.Ignition.HasValue ? (data.Flag.Ignition.Value ? "Ligado" : "Desligado") : "Desligado";
                        col++;
                        // Missing voltage is written as the number 0, missing speed as "----" and
                        // missing odometer as an empty string, so these columns can mix numbers
                        // and text.
                        sheet.Cells[contentRow, col].Value = data.Info.InputVoltage.HasValue ? Calculator.Round(data.Info.InputVoltage, 2) : 0;
                        col++;
                        sheet.Cells[contentRow, col].Value = data.Telemetry.Speed.HasValue ? (object)Calculator.Round(data.Telemetry.Speed.Value, 2) : "----";
                        col++;
                        sheet.Cells[contentRow, col].Value = data.Telemetry.Odometer.HasValue ? (object)Calculator.Round(data.Telemetry.Odometer.Value, 2) : "";
                        col++;
                        sheet.Cells[contentRow, col].Value = data.Flag.Engine.HasValue ? (data.Flag.Engine.Value ? "Ligado" : "Desligado") : "Desligado";
                        col++;
                        // Only the first two sensors are reported. A message with one sensor fills
                        // column 8 and leaves column 9 empty.
                        sheet.Cells[contentRow, col].Value = data.Sensors.Count > 0 ? (object)Calculator.Round(data.Sensors[0].Temperature, 2) : "";
                        col++;
                        sheet.Cells[contentRow, col].Value = data.Sensors.Count > 1 ? (object)Calculator.Round(data.Sensors[1].Temperature, 2) : "";
                        col++;
                        sheet.Cells[contentRow, col].Value = data.Location != null ? data.Location.FullAddress : "";

                        if (reportType == "complete")
                        {
                            col++;

                            // This column exists only in "complete" mode, which matches the extra
                            // header cell.
                            sheet.Cells[contentRow, col].Value = data.Area != null ? data.Area.Name : "";
                        }

                    contentRow++;
                    });

                    // This second increment leaves a blank separator row. For example, groups of 2
                    // and 3 messages fill rows 7–8, leave 9 blank, fill 10–12 and leave 13 blank.
                    contentRow++;
                });

                // AutoFit runs after all rows are written, so widths reflect the data as well as
                // the headers.
                for (int i = 1; i <= column; i++)
                {
                    sheet.Column(i).AutoFit();
                }

                // This is called after the column widths are fitted and before saving.
                InsertLogo(company, sheet);

                package.Save();

                package.Stream.Position = 0;

                package.Stream.CopyTo(stream);
            }

            return stream;
        }

        /// <summary>
        /// Writes one row per trip of a single device. Dates are written as formatted text, and the
        /// other values are passed through unchanged.
        /// </summary>
        public static MemoryStream TripForCompute(Company company, string title, Domain.Device device, string startDate, string endDate, List<DeviceReportTripData> list)
        {
            MemoryStream stream = new MemoryStream();

            // When device is null, place stays null and the vehicle cell in B3 is left empty.
            string place = device  == null ? null : device.NameFormatted;


            using (ExcelPackage package = new ExcelPackage())
            {
                // The sheet is named from the device's Name, while the vehicle cell shows
                // NameFormatted.
                var sheet = package.Workbook.Worksheets.Add(device?.Name);

                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 9].Merge = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                sheet.Cells[3, 1].Value = "Veículo";
                sheet.Cells[3, 1].Style.Font.Bold = true;
                sheet.Cells[3, 2].Value = place;
                sheet.Cells[3, 2, 3, 8].Merge = true;
                sheet.Cells[4, 1].Value = "Período";
                sheet.Cells[4, 1].Style.Font.Bold = true;
                sheet.Cells[4, 2].Value = startDate;
                sheet.Cells[4, 3].Value = "até";
                sheet.Cells[4, 3].Style.Font.Bold = true;
                sheet.Cells[4, 4].Value = endDate;

                sheet.Cells[6, 1].Value = "Data Início Direção";
                sheet.Cells[6, 2].Value = "Data Fim Direção";
                sheet.Cells[6, 3].Value = "Tempo Direção";
                sheet.Cells[6, 4].Value = "Distância";
                sheet.Cells[6, 5].Value = "Endereço Partida";

                using (ExcelRange range = sheet.Cells[6, 1, 6, 5])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                int row = 7;

                foreach (var data in list)
                {
                    // The "dd/MM/yyyy HH:mm" format turns start and end into text strings, so
                    // Excel does not treat these cells as dates.
                    sheet.Cells[row, 1].Value = data.Start.ToString("dd/MM/yyyy HH:mm");
                    sheet.Cells[row, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    sheet.Cells[row, 2].Value = data.End.ToString("dd/MM/yyyy HH:mm");
                    sheet.Cells[row, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    // Total and Distance are stored as whatever values the trip data holds. Any
                    // formatting or units come from the caller.
                    sheet.Cells[row, 3].Value = data.Total;
                    sheet.Cells[row, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    sheet.Cells[row, 4].Value = data.Distance;
                    sheet.Cells[row, 5].Value = data.Place;

                    row++;
                }

                // This is fixed at 5 to match the five header cells written above.
                int column = 5;

                for (int i = 1; i <= column; i++)
                {
                    sheet.Column(i).AutoFit();
                }

                InsertLogo(company, sheet);

                package.Save();

                package.Stream.Position = 0;

                package.Stream.CopyTo(stream);
            }

            return stream;
        }

        /// <summary>
        /// Lists each device with its MaxSpeed and MaxIdlingTime. Unlike the other two reports, it
        /// has no period line and does not call AutoFit, so columns keep their default widths.
        /// </summary>
        public static MemoryStream MaxSpeed(Company company, string title, List<Domain.Device> list)
        {
            MemoryStream stream = new MemoryStream();

            using (ExcelPackage package = new ExcelPackage())
            {
                // The sheet name is fixed rather than taken from the title.
                var sheet = package.Workbook.Worksheets.Add("Veiculos");

                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 9].Merge = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;
                sheet.Cells[3, 1].Value = "Veículos";
                sheet.Cells[3, 1].Style.Font.Bold = true;

                sheet.Cells[6, 1].Value = "Veículo";
                sheet.Cells[6, 2].Value = "Velocidade Máxima";
                sheet.Cells[6, 3].Value = "Tempo Máximo ocioso";

                using (ExcelRange range = sheet.Cells[6, 1, 6, 3])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                int row = 7;

                // An empty list produces only the title, label and header rows.
                foreach (var device in list)
                {
                    sheet.Cells[row, 1].Value = device.NameFormatted;
                    sheet.Cells[row, 2].Value = device.MaxSpeed;
                    sheet.Cells[row, 3].Value = device.MaxIdlingTime;

                    row++;
                }

                // The logo is inserted after the last data row, the same as in the other reports.
                InsertLogo(company, sheet);

                package.Save();

                package.Stream.Position = 0;

                package.Stream.CopyTo(stream);
            }

            return stream;
        }
    }
}
