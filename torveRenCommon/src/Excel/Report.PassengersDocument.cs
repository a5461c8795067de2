/*
 * Builds a one-sheet Excel workbook listing passengers and returns it as an in-memory stream. A
 * title and the current date head the sheet, a styled header row sits on row 5, and each passenger
 * follows on its own row from row 6. The package is saved and copied into a separate stream before
 * it is disposed.
 */
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using OfficeOpenXml;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Each passenger must support indexing at positions 0 through 6, resolved at runtime
        /// through dynamic, one value per column.
        /// </summary>
        public static MemoryStream PassengersDocument(Company company, List<dynamic> passengers)
        {
            var stream = new MemoryStream();
            using (var excelPackage = new ExcelPackage())
            {
                var worksheet = excelPackage.Workbook.Worksheets.Add("Passageiros");

                worksheet.Cells[1, 1].Value = "Passageiros";
                // The title is merged across columns 1 to 8.
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Data da consulta";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = DateTimeUtil.Now.ToString("dd/MM/yyyy");

                worksheet.Cells[5, 1].Value = "Matrícula";
                worksheet.Cells[5, 2].Value = "Identificação";
                worksheet.Cells[5, 3].Value = "CPF";
                worksheet.Cells[5, 4].Value = "Nome";
                worksheet.Cells[5, 5].Value = "Telefone";
                worksheet.Cells[5, 6].Value = "Cadastrado";
                worksheet.Cells[5, 7].Value = "Situação";

                using (var range = worksheet.Cells[5, 1, 5, 7])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    range.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // Data starts directly below the header row; an empty list leaves just the title,
                // date and header.
                int passengerPosition = 6;
                foreach (var passenger in passengers)
                {
                    worksheet.Cells[passengerPosition, 1].Value = passenger[0];
                    worksheet.Cells[passengerPosition, 2].Value = passenger[1];
                    worksheet.Cells[passengerPosition, 3].Value = passenger[2];
                    worksheet.Cells[passengerPosition, 4].Value = passenger[3];
                    worksheet.Cells[passengerPosition, 5].Value = passenger[4];
                    worksheet.Cells[passengerPosition, 6].Value = passenger[5];
                    worksheet.Cells[passengerPosition, 7].Value = passenger[6];
                    passengerPosition++;
                }

                // Auto-fitting runs after the data is written, so widths cover both header labels
                // and values.
                for (int i = 1; i <= 7; i++)
                    worksheet.Column(i).AutoFit();

                InsertLogo(company, worksheet);

                excelPackage.Save();
                // Rewinding the package stream is needed so CopyTo copies from the start rather
                // than from the end left by Save.
                excelPackage.Stream.Position = 0;
                // Copying into a separate stream keeps the bytes available after the package is
                // disposed when the using block ends.
                excelPackage.Stream.CopyTo(stream);
            }

            // CopyTo leaves this stream's position at its end, so a caller must reset it to 0
            // before reading.
            return stream;
        }
    }
}
