/*
 * Builds two spreadsheet reports with EPPlus and returns each as an in-memory stream. Both report
 * methods follow the same order: add one worksheet, write a large bold title in row 1, a bold
 * caption in row 3, and a header row in row 6 with white text on black. Data rows start at row 7,
 * followed by one blank row and then a bold "Total" row holding the input count. Each method then
 * auto-fits some columns, calls InsertLogo, saves the package and copies its bytes out.
 * GetDiagnosticValue turns the nullable diagnostic flags into short cell text for the device
 * report.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Each entry in payments is read by position, so every item must support an integer
        /// indexer with at least 12 entries (0 to 11). Index i fills column i + 1 under the
        /// matching header. Because the items are dynamic, a wrong shape fails only at run time, on
        /// the first bad row.
        /// </summary>
        public static MemoryStream PaidPayments(Company company, string title, string startDate, string endDate, List<dynamic> payments)
        {
            // The result lives outside the package's using block because the package is disposed
            // before the method returns, so its bytes have to be copied out first.
            var stream = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Payments");

                // Row 2 and row 5 are left empty as spacing, which is why the caption sits in row
                // 3 and the headers in row 6.
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 9].Merge = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Pagamentos";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2, 3, 8].Merge = true;
                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                worksheet.Cells[4, 2].Value = startDate;
                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;
                worksheet.Cells[4, 4].Value = endDate;

                // Column 2 and column 5 both carry the header "Tipo". Each one labels a different
                // field of the item, at item[1] and item[4].
                worksheet.Cells[6, 1].Value = "Banco";
                worksheet.Cells[6, 2].Value = "Tipo";
                worksheet.Cells[6, 3].Value = "Pessoa";
                worksheet.Cells[6, 4].Value = "Nome";
                worksheet.Cells[6, 5].Value = "Tipo";
                worksheet.Cells[6, 6].Value = "Codigo";
                worksheet.Cells[6, 7].Value = "Nota";
                worksheet.Cells[6, 8].Value = "Valor bruto";
                worksheet.Cells[6, 9].Value = "Valor líquido";
                worksheet.Cells[6, 10].Value = "Valor Pago";
                worksheet.Cells[6, 11].Value = "Vencimento";
                worksheet.Cells[6, 12].Value = "Pagamento";
                // The header style covers exactly columns 1 to 12, the same span as the header
                // labels written above.
                using (var cells = worksheet.Cells[6, 1, 6, 12])
                {
                    cells.Style.Font.Bold = true;
                    cells.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    cells.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    cells.Style.Font.Color.SetColor(Color.White);
                }

                // Row 7 is the first row after the header. line always points to the next free
                // row, so after the loop it is one past the last payment.
                int line = 7;
                foreach (var item in payments)
                {
                    // Values are written as given. Whatever type item[k] has at run time (number,
                    // text, date) decides how Excel shows the cell, because no number format is
                    // set here.
                    worksheet.Cells[line, 1].Value = item[0];
                    worksheet.Cells[line, 2].Value = item[1];
                    worksheet.Cells[line, 3].Value = item[2];
                    worksheet.Cells[line, 4].Value = item[3];
                    worksheet.Cells[line, 5].Value = item[4];
                    worksheet.Cells[line, 6].Value = item[5];
                    worksheet.Cells[line, 7].Value = item[6];
                    worksheet.Cells[line, 8].Value = item[7];
                    worksheet.Cells[line, 9].Value = item[8];
                    worksheet.Cells[line, 10].Value = item[9];
                    worksheet.Cells[line, 11].Value = item[10];
                    worksheet.Cells[line, 12].Value = item[11];

                    line++;
                }

                // This leaves one blank row between the data and the total. With 3 payments the
                // data fills rows 7 to 9, row 10 stays blank and the total goes in row 11. With an
                // empty list the blank row is 7 and the total is in row 8.
                worksheet.Cells[line, 1].Value = "";

                line++;
                worksheet.Cells[line, 1].Value = "Total";
                // The total is the number of payment rows, not a sum of any value column.
                worksheet.Cells[line, 2].Value = payments.Count();

                using (var cells = worksheet.Cells[line, 1, line, 11])
                {
                    cells.Style.Font.Bold = true;
                }

                // AutoFit measures the content already in the cells, so it has to run after all
                // rows, including the total, have been written.
                for (int i = 1; i <= 11; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                // Acrescenta o logo da empresa
                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            // CopyTo leaves the returned stream's position at its end, so a caller must rewind it
            // (or use ToArray) before reading the file.
            return stream;
        }

        /// <summary>
        /// Each DeviceDiagnostic supplies a name and branch from DeviceInfo and a set of nullable
        /// flags from Diagnostic. It becomes one row of 16 columns, with each flag rendered as " -
        /// ", "X" or "Ok".
        /// </summary>
        public static MemoryStream DevicesWithoutSignal(Company company, string title, List<DeviceDiagnostic> data)
        {
            var stream = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Devices");

                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 9].Merge = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Veículos sem sinal";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2, 3, 8].Merge = true;

                worksheet.Cells[6, 1].Value = "Veículo";
                worksheet.Cells[6, 2].Value = "Cliente";
                worksheet.Cells[6, 3].Value = "Sinal";
                worksheet.Cells[6, 4].Value = "Lora";
                worksheet.Cells[6, 5].Value = "Gps";
                worksheet.Cells[6, 6].Value = "Bateria";
                worksheet.Cells[6, 7].Value = "Ignição";
                worksheet.Cells[6, 8].Value = "Bloqueio";
                worksheet.Cells[6, 9].Value = "Rfid";
                worksheet.Cells[6, 10].Value = "Rpm Can";
                worksheet.Cells[6, 11].Value = "V. Can";
                worksheet.Cells[6, 12].Value = "V. Precisão Can";
                worksheet.Cells[6, 13].Value = "Odo.Can";
                worksheet.Cells[6, 14].Value = "Odo. Precisão Can";
                worksheet.Cells[6, 15].Value = "N. Tnq.";
                worksheet.Cells[6, 16].Value = "Início";
                using (var cells = worksheet.Cells[6, 1, 6, 16])
                {
                    cells.Style.Font.Bold = true;
                    cells.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    cells.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    cells.Style.Font.Color.SetColor(Color.White);
                }

                // The layout of the data rows follows PaidPayments: they start at row 7 and line
                // ends one past the last device.
                int line = 7;
                foreach (var item in data)
                {
                    worksheet.Cells[line, 1].Value = item.DeviceInfo.Name;
                    worksheet.Cells[line, 2].Value = item.DeviceInfo.BranchName;
                    // Columns 3 to 15 are all centred because they hold only the short marker text
                    // produced by GetDiagnosticValue.
                    worksheet.Cells[line, 3].Value = GetDiagnosticValue(item.Diagnostic.Signal);
                    worksheet.Cells[line, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 4].Value = GetDiagnosticValue(item.Diagnostic.Lora);
                    worksheet.Cells[line, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 5].Value = GetDiagnosticValue(item.Diagnostic.Gps);
                    worksheet.Cells[line, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 6].Value = GetDiagnosticValue(item.Diagnostic.Battery);
                    worksheet.Cells[line, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 7].Value = GetDiagnosticValue(item.Diagnostic.Ignition);
                    worksheet.Cells[line, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 8].Value = GetDiagnosticValue(item.Diagnostic.Blocker);
                    worksheet.Cells[line, 8].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 9].Value = GetDiagnosticValue(item.Diagnostic.Rfid);
                    worksheet.Cells[line, 9].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    // When Diagnostic.Can is null, the null-conditional yields null, so columns 10
                    // to 15 all show " - " instead of throwing.
                    worksheet.Cells[line, 10].Value = GetDiagnosticValue(item.Diagnostic.Can?.Rpm);
                    worksheet.Cells[line, 10].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 11].Value = GetDiagnosticValue(item.Diagnostic.Can?.Speed);
                    worksheet.Cells[line, 11].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 12].Value = GetDiagnosticValue(item.Diagnostic.Can?.SpeedValidation);
                    worksheet.Cells[line, 12].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 13].Value = GetDiagnosticValue(item.Diagnostic.Can?.Odometer);
                    worksheet.Cells[line, 13].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 14].Value = GetDiagnosticValue(item.Diagnostic.Can?.OdometerValidation);
                    worksheet.Cells[line, 14].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Cells[line, 15].Value = GetDiagnosticValue(item.Diagnostic.Can?.FuelLevel);
                    worksheet.Cells[line, 15].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    // The date is stored as text, not as an Excel date, so the sheet cannot sort
                    // it chronologically. The "/" in the format is replaced by the current
                    // culture's date separator. A null ProblemFound leaves the cell empty.
                    worksheet.Cells[line, 16].Value = item.Diagnostic.ProblemFound?.ToString("dd/MM/yy");

                    line++;
                }

                // As in PaidPayments, this is a spacer row. With 2 devices the data uses rows 7
                // and 8, row 9 stays blank and the total is in row 10.
                worksheet.Cells[line, 1].Value = "";

                line++;
                worksheet.Cells[line, 1].Value = "Total";
                worksheet.Cells[line, 2].Value = data.Count();

                using (var cells = worksheet.Cells[line, 1, line, 11])
                {
                    cells.Style.Font.Bold = true;
                }

                // Only columns 1 to 6 are auto-fitted. The later columns keep the worksheet's
                // default width.
                for (int i = 1; i <= 6; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                // Acrescenta o logo da empresa
                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            return stream;
        }

        /// <summary>
        /// The mapping is three-way: null means no reading and becomes " - ", false becomes "X",
        /// true becomes "Ok". The spaces in " - " are part of the cell text.
        /// </summary>
        private static string GetDiagnosticValue(bool? value)
        {
            if (!value.HasValue)
            {
                return " - ";
            }

            // This check is reached only when a value is present, so reading Value here cannot
            // throw.
            if (!value.Value)
            {
                return "X";
            }

            return "Ok";
        }
    }
}
