/*
 * Builds a one-sheet Excel workbook in memory, with header values in row 1 styled white-on-black,
 * data values in row 2, and auto-fitted columns, then returns its bytes as a stream.
 */
#nullable disable

using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Drawing;
using System.IO;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        public static MemoryStream GenericForImportExample(string title, dynamic header, dynamic data)
        {
            var memoryStream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);
                var linha = 1;

                // The header length alone sets the styled and auto-fitted width. With 3 headers
                // and 5 data values, columns 4 and 5 get values but are neither styled nor
                // auto-fitted.
                int tamanho = header.Length;

                for (var f = 0; f < tamanho; f++)
                    worksheet.Cells[linha, f + 1].Value = header[f];

                // Every data value goes into row 2, one per column.
                for (var dataTamanho = 0; dataTamanho < data.Length; dataTamanho++)
                    worksheet.Cells[2, dataTamanho + 1].Value = data[dataTamanho];

                using (var range = worksheet.Cells[linha, 1, linha, tamanho])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                for (var i = 1; i <= tamanho; i++)
                    worksheet.Column(i).AutoFit();

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(memoryStream);
            }
            // CopyTo leaves the stream positioned at its end, so callers must reset Position to 0
            // before reading.
            return memoryStream;
        }
    }
}
