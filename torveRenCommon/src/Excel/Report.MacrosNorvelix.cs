/*
 * Builds a one-sheet EPPlus workbook with a merged title, a period line, a six-column header and
 * one row per entry of macros, followed by a count row. It then adds the company logo and copies
 * the saved package bytes into a new MemoryStream, which is returned. The running row index k
 * decides where the total row lands.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        public static MemoryStream MacrosNorvelix(Company company, string title, string startDate, string endDate, List<dynamic> macros)
        {
            var data = new MemoryStream();

            // The package is disposed at the end of this block, so its bytes must be copied into
            // data before the block ends.
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Macros");

                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 9].Merge = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Período";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = startDate;
                worksheet.Cells[3, 3].Value = "até";
                worksheet.Cells[3, 3].Style.Font.Bold = true;
                worksheet.Cells[3, 4].Value = endDate;

                worksheet.Cells[5, 1].Value = "Veículo";
                worksheet.Cells[5, 2].Value = "Operação Corrente";
                worksheet.Cells[5, 3].Value = "Descrição da Operação";
                worksheet.Cells[5, 4].Value = "Duração";
                worksheet.Cells[5, 5].Value = "Data/Hora Início";
                worksheet.Cells[5, 6].Value = "Data/Hora Fim";

                using (var rangeHeader = worksheet.Cells[5, 1, 5, 6])
                {
                    rangeHeader.Style.Font.Bold = true;
                    rangeHeader.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    rangeHeader.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    rangeHeader.Style.Font.Color.SetColor(Color.White);
                }

                // Data starts at row 6, directly under the header in row 5.
                var k = 6;
                foreach (var macro in macros)
                {
                    worksheet.Cells[k, 1].Value = macro[0];
                    // The operation code is left-padded with zeros to three characters, so "7"
                    // becomes "007". The dynamic value must support PadLeft, as a string does.
                    worksheet.Cells[k, 2].Value = macro[1].PadLeft(3, '0');
                    worksheet.Cells[k, 3].Value = macro[2];
                    worksheet.Cells[k, 4].Value = macro[3];
                    worksheet.Cells[k, 5].Value = macro[4];
                    worksheet.Cells[k, 6].Value = macro[5];
                    k++;
                }

                // One blank row separates data from the total. With three macros, data fills rows
                // 6 to 8, row 9 stays blank and the total sits in row 10 with the value 3.
                worksheet.Cells[k, 1].Value = "";
                k++;
                worksheet.Cells[k, 1].Value = "Total";
                worksheet.Cells[k, 2].Value = macros.Count();

                using (var r = worksheet.Cells[k - 1, 1, k - 1, 9])
                {
                    r.Style.Font.Bold = true;
                }

                // Nine columns are auto-fitted, matching the width of the merged title.
                for (var colNum = 1; colNum <= 9; colNum++)
                {
                    worksheet.Column(colNum).AutoFit();
                }

                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(data);
            }

            return data;
        }
    }
}
