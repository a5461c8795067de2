/*
 * Builds single-sheet Excel reports with EPPlus and returns each one as a new MemoryStream. Every
 * method follows the same path. It writes a merged, bold, size-16 title across columns 1 to 8 of
 * row 1 and adds any period or vehicle lines. It styles a header row white on black and fills the
 * rows below it by index from dynamic items in the list. It then auto-fits the used columns, calls
 * InsertLogo with the company, saves the package and copies its bytes out. The list items must
 * support integer indexing, and each method expects its own minimum item length.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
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
        /// Uses the device's formatted name both as the sheet name and in the vehicle line, and the
        /// two date strings as given. The hasDrivers flag is not read here.
        /// </summary>
        public static MemoryStream Detailed(Company company, string title, Domain.Device device, string startDate, string endDate, List<object> list, bool hasDrivers)
        {
            MemoryStream stream = new MemoryStream();

            using (var excel = new ExcelPackage())
            {
                // The sheet name must satisfy Excel's worksheet naming rules, so an unsuitable
                // device name will fail here.
                var sheet = excel.Workbook.Worksheets.Add(device.NameFormatted);

                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 8].Merge = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                sheet.Cells[3, 1].Value = "Veículo";
                sheet.Cells[3, 1].Style.Font.Bold = true;
                sheet.Cells[3, 2].Value = device.NameFormatted;
                sheet.Cells[3, 2, 3, 8].Merge = true;

                sheet.Cells[4, 1].Value = "Período";
                sheet.Cells[4, 1].Style.Font.Bold = true;
                sheet.Cells[4, 2].Value = startDate;
                sheet.Cells[4, 3].Value = "até";
                sheet.Cells[4, 3].Style.Font.Bold = true;
                sheet.Cells[4, 4].Value = endDate;

                int rowIndex = 6;
                // The column count comes from the first item's Length, so an empty list throws
                // before any row is written. Later items with fewer elements throw in the inner
                // loop, and longer ones are cut off.
                int lenght = ((dynamic)list[0]).Length;

                // Items are written in list order starting at row 6. For example, with 3 items of
                // Length 5, they fill columns A to E of rows 6, 7 and 8.
                foreach (dynamic data in list)
                {
                    for (int i = 0; i < lenght; i++)
                    {
                        sheet.Cells[rowIndex, i + 1].Value = data[i];
                    }

                    rowIndex++;
                }

                // Row 6 holds the first list item, so this styling makes that item the visible
                // column header. Callers must therefore put the headings first in the list.
                using (var range = sheet.Cells[6, 1, 6, lenght])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                for (int i = 1; i <= lenght; i++)
                {
                    sheet.Column(i).AutoFit();
                }

                InsertLogo(company, sheet);

                // Save writes the workbook into the package's own stream. Rewinding it to 0 lets
                // CopyTo read it from the start. The copy is needed because the package and its
                // stream are released when the using block ends.
                excel.Save();
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(stream);

            }

            return stream;
        }

        /// <summary>
        /// Writes a fixed 13-column SIM card listing under the title, with headings in row 4 and
        /// data from row 5.
        /// </summary>
        public static MemoryStream ExportSimcardList(Company company, string title, List<object> list)
        {
            MemoryStream stream = new MemoryStream();

            using (var excel = new ExcelPackage())
            {
                var sheet = excel.Workbook.Worksheets.Add("Simcard");

                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 8].Merge = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                // The column counter is incremented after every heading except the last, so it
                // ends at 13. The header range and the data loop both rely on it being the final
                // column number.
                int i = 1;

                sheet.Cells[4, i].Value = ""; i++;
                sheet.Cells[4, i].Value = "Restrição"; i++;
                sheet.Cells[4, i].Value = "Can"; i++;
                sheet.Cells[4, i].Value = "Provedora"; i++;
                sheet.Cells[4, i].Value = "Consumo"; i++;
                sheet.Cells[4, i].Value = "ICCID"; i++;
                sheet.Cells[4, i].Value = "Rastreador"; i++;
                sheet.Cells[4, i].Value = "N° Série"; i++;
                sheet.Cells[4, i].Value = "Usuário"; i++;
                sheet.Cells[4, i].Value = "Ativação"; i++;
                sheet.Cells[4, i].Value = "Último acesso"; i++;
                sheet.Cells[4, i].Value = "Atualização"; i++;
                sheet.Cells[4, i].Value = "P. Cance/Suspen.";

                using (var range = sheet.Cells[4, 1, 4, i])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                int j = 5;

                foreach (dynamic data in list)
                {
                    // Reads data[1] through data[13], skipping index 0. Each item therefore needs
                    // at least 14 elements, and element k lands in column k, under the blank first
                    // heading for k equal to 1.
                    for (int col = 0; col < i; col++)
                    {
                        sheet.Cells[j, col + 1].Value = data[col + 1];
                    }

                    j++;
                }

                for (int col = 1; col <= i; col++)
                {
                    sheet.Column(col).AutoFit();
                }

                InsertLogo(company, sheet);

                excel.Save();
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(stream);

            }

            return stream;
        }

        /// <summary>
        /// Writes an 8-column view of a single SIM card listing, with headings in row 4 and data
        /// from row 5.
        /// </summary>
        public static MemoryStream ExportSimcardListSingle(Company company, string title, List<object> list)
        {
            MemoryStream stream = new MemoryStream();

            using (var excel = new ExcelPackage())
            {
                var sheet = excel.Workbook.Worksheets.Add("Simcard");

                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 8].Merge = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                int i = 1;

                sheet.Cells[4, i].Value = "Situação"; i++;
                sheet.Cells[4, i].Value = "Restrição"; i++;
                sheet.Cells[4, i].Value = "Estoque"; i++;
                sheet.Cells[4, i].Value = "ICCID"; i++;
                sheet.Cells[4, i].Value = "MSISDN"; i++;
                sheet.Cells[4, i].Value = "Ativação"; i++;
                sheet.Cells[4, i].Value = "Acesso"; i++;
                // The counter stops at 8 here, so the styled header range covers A4 to H4.
                sheet.Cells[4, i].Value = "Pedido Cancelamento";

                using (var range = sheet.Cells[4, 1, 4, i])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                int j = 5;

                foreach (dynamic data in list)
                {
                    // The same counter is reused with a hard-coded bound of 8. Each row copies
                    // data[3] through data[10] into columns A to H, so every item needs at least
                    // 11 elements.
                    for (i = 0; i < 8; i++)
                    {
                        sheet.Cells[j, i + 1].Value = data[i + 3];
                    }
                    j++;
                }

                // Only the 8 written columns are auto-fitted, which matches the fixed width of the
                // data loop above.
                for (i = 1; i <= 8; i++)
                {
                    sheet.Column(i).AutoFit();
                }

                InsertLogo(company, sheet);

                excel.Save();
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(stream);

            }

            return stream;
        }

        /// <summary>
        /// The title doubles as the worksheet name, so it must also be a valid sheet name. The
        /// period sits in row 3, the headings in row 5 and the data from row 6.
        /// </summary>
        public static MemoryStream AccessByUser(Company company, string title, string startDate, string endDate, List<object> list)
        {
            MemoryStream stream = new MemoryStream();

            using (var excel = new ExcelPackage())
            {
                var sheet = excel.Workbook.Worksheets.Add(title);

                sheet.Cells[1, 1].Value = title;
                sheet.Cells[1, 1, 1, 8].Merge = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                sheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                sheet.Cells[3, 1].Value = "Período";
                sheet.Cells[3, 1].Style.Font.Bold = true;
                sheet.Cells[3, 2].Value = startDate;
                sheet.Cells[3, 3].Value = "até";
                sheet.Cells[3, 3].Style.Font.Bold = true;
                sheet.Cells[3, 4].Value = endDate;

                int i = 1;

                sheet.Cells[5, i].Value = "Nome"; i++;
                sheet.Cells[5, i].Value = "Data"; i++;
                sheet.Cells[5, i].Value = "Total"; i++;
                sheet.Cells[5, i].Value = "Empresa";

                using (var range = sheet.Cells[5, 1, 5, i])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                int j = 6;

                foreach (dynamic data in list)
                {
                    // Resets the column to 1 for each item and copies data[0] through data[3] into
                    // Nome, Data, Total and Empresa. Items with fewer than 4 elements throw.
                    i = 1;
                    sheet.Cells[j, i].Value = data[0]; i++;
                    sheet.Cells[j, i].Value = data[1]; i++;
                    sheet.Cells[j, i].Value = data[2]; i++;
                    sheet.Cells[j, i].Value = data[3];
                    j++;
                }

                // The column count is fixed at 4 to match the four headings, since the counter was
                // reused by the data loop.
                for (i = 1; i <= 4; i++)
                {
                    sheet.Column(i).AutoFit();
                }

                InsertLogo(company, sheet);

                // This is the same save, rewind and copy sequence as in the other methods, so the
                // returned stream outlives the disposed package.
                excel.Save();
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(stream);

            }

            return stream;
        }
    }
}
