/*
 * Builds an Excel payment report and returns it as an in-memory stream. A single "Payments" sheet
 * gets a merged title, a period line, a nine-column header row, one row per payment and a bold
 * total row. Each payment is a dynamic value read by index 0 through 8, so every item needs an
 * integer indexer with at least nine entries or the loop fails at run time. The saved package is
 * copied into a new stream for the caller.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        public static MemoryStream PaidMonitoring(Company company, string title, string startDate, string endDate, List<dynamic> payments)
        {
            MemoryStream stream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Payments");

                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 9].Merge = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 9].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Pagamentos";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2, 3, 8].Merge = true;

                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                // The dates are written as the strings given, with no parsing or date formatting.
                worksheet.Cells[4, 2].Value = startDate;
                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;
                worksheet.Cells[4, 4].Value = endDate;

                worksheet.Cells[6, 1].Value = "Cliente";
                worksheet.Cells[6, 2].Value = "Veículo";
                worksheet.Cells[6, 3].Value = "Placa";
                worksheet.Cells[6, 4].Value = "Nº Série";
                worksheet.Cells[6, 5].Value = "Instalado em";
                worksheet.Cells[6, 6].Value = "Faturamento";
                worksheet.Cells[6, 7].Value = "Mês Ref.";
                worksheet.Cells[6, 8].Value = "Valor Bruto";
                worksheet.Cells[6, 9].Value = "Valor V+";

                using (var rng = worksheet.Cells[6, 1, 6, 9])
                {
                    rng.Style.Font.Bold = true;
                    rng.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    rng.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    rng.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // Data starts right under header row 6, and line always points at the next free
                // row.
                var line = 7;
                // Values go to columns 1 to 9 in index order, so item[0] fills Cliente and item[8]
                // fills Valor V+.
                foreach (var item in payments)
                {
                    worksheet.Cells[line, 1].Value = item[0];
                    worksheet.Cells[line, 2].Value = item[1];
                    worksheet.Cells[line, 3].Value = item[2];
                    worksheet.Cells[line, 4].Value = item[3];
                    worksheet.Cells[line, 5].Value = item[4];
                    worksheet.Cells[line, 6].Value = item[5];
                    worksheet.Cells[line, 7].Value = item[6];
                    worksheet.Cells[line, 8].Value = item[7];
                    worksheet.Cells[line, 9].Value = item[8];

                    line += 1;
                }

                // One spacer row precedes the total. With three payments, rows 7 to 9 hold data,
                // row 10 stays empty and Total with count 3 lands on row 11; with none, Total
                // lands on row 8.
                worksheet.Cells[line, 1].Value = "";
                line += 1;
                worksheet.Cells[line, 1].Value = "Total";
                worksheet.Cells[line, 2].Value = payments.Count();
                using (var rng = worksheet.Cells[line, 1, line, 9])
                {
                    rng.Style.Font.Bold = true;
                }                

                for (int column = 1; column <= 10; column++)
                {
                    worksheet.Column(column).AutoFit();
                }

                // After saving, the package stream is rewound so that CopyTo copies the whole
                // file.
                InsertLogo(company, worksheet);
                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            // CopyTo leaves this stream positioned at its end, so the caller must set Position to
            // 0 before reading, and the caller owns its disposal.
            return stream;
        }
    }
}
