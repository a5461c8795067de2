/*
 * Builds an Excel workbook with EPPlus and returns it as a MemoryStream. The single sheet has a
 * large title, a user row, and a black header row of 11 columns at row 6. Each item in the list
 * fills one data row from its indexed values. Columns are auto-fitted, the logo is added, and the
 * saved package is copied into the stream that is returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using _torveRen.Common.Domain;
using OfficeOpenXml.Style;

namespace _torveRen.Common.Excel
{
    public partial class Report: ExcelBase
    {
        public static MemoryStream DevicesInfo(Company company, string title, string userName, List<object> list)
        {
            // This stream is created outside the using block, so it stays usable after the package
            // is disposed.
            var stream = new MemoryStream();
            using (var excel = new OfficeOpenXml.ExcelPackage())
            {
                var worksheet = excel.Workbook.Worksheets.Add(userName);
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 9].Merge = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Usuário";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = userName;
                worksheet.Cells[3, 2, 3, 8].Merge = true;

                worksheet.Cells[6, 1].Value = "Nome";
                worksheet.Cells[6, 2].Value = "Chassi";
                worksheet.Cells[6, 3].Value = "Modelo";
                worksheet.Cells[6, 4].Value = "Serial";
                worksheet.Cells[6, 5].Value = "ICCID";
                worksheet.Cells[6, 6].Value = "Empresa";
                worksheet.Cells[6, 7].Value = "Provedora";
                worksheet.Cells[6, 8].Value = "Componentes";
                worksheet.Cells[6, 9].Value = "Status";
                worksheet.Cells[6, 10].Value = "Instalado em";
                worksheet.Cells[6, 11].Value = "Observação";
                using(var range = worksheet.Cells[6, 1, 6, 11])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                // Data starts directly under the header, so the third item (index 2) lands on row
                // 9.
                var rowIndex = 7;
                foreach (var item in list)
                {
                    // Each item is indexed at runtime. It must support integer indexing with at
                    // least 11 elements, or the binder throws for that row.
                    dynamic obj = item;

                    worksheet.Cells[rowIndex, 1].Value = obj[0];
                    worksheet.Cells[rowIndex, 2].Value = obj[1];
                    worksheet.Cells[rowIndex, 3].Value = obj[2];
                    worksheet.Cells[rowIndex, 4].Value = obj[3];
                    worksheet.Cells[rowIndex, 5].Value = obj[4];
                    worksheet.Cells[rowIndex, 6].Value = obj[5];
                    worksheet.Cells[rowIndex, 7].Value = obj[6];
                    worksheet.Cells[rowIndex, 8].Value = obj[7];
                    worksheet.Cells[rowIndex, 9].Value = obj[8];
                    worksheet.Cells[rowIndex, 10].Value = obj[9];
                    worksheet.Cells[rowIndex, 11].Value = obj[10];
                    rowIndex += 1;
                }

                // Auto-fit runs after the data is written, so column widths reflect the cell
                // contents.
                for (int i = 1; i <= 17; i++) worksheet.Column(i).AutoFit();
                InsertLogo(company, worksheet);
                excel.Save();
                // CopyTo reads from the current position, so rewinding makes sure the whole saved
                // workbook is copied.
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(stream);
            }

            // After CopyTo the returned stream sits at its end, so callers must rewind it before
            // reading.
            return stream;
        }
    }
}
