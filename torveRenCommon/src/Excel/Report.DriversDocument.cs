/*
 * Builds an in-memory Excel workbook with one "Motoristas" sheet listing drivers. The sheet has a
 * title, the query date, a 16-column styled header on row 5, and one row per driver from row 6.
 * After the columns are auto-sized and the company logo is added, the saved package is copied into
 * a fresh MemoryStream that the caller owns.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Excel;
using _torveRen.Common.Utilities;
using OfficeOpenXml;

namespace _torveRen.Common.Excel;

public partial class Report : ExcelBase
{
    /// <summary>
    /// Each drivers item must be indexable at positions 0 to 15, in the header's column order;
    /// being dynamic, a shorter item fails only at runtime, and an empty list yields just the
    /// header.
    /// </summary>
    public static MemoryStream DriversDocument(Company company, List<dynamic> drivers)
    {
        // Created outside the using block so it survives disposal of the package.
        var stream = new MemoryStream();
        using (var excelPackage = new ExcelPackage())
        {
            var workSheet = excelPackage.Workbook.Worksheets.Add("Motoristas");

            workSheet.Cells[1, 1].Value = $"Motoristas";
            workSheet.Cells[1, 1, 1, 8].Merge = true;
            workSheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
            workSheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

            workSheet.Cells[3, 1].Value = "Data da consulta";
            workSheet.Cells[3, 1].Style.Font.Bold = true;
            workSheet.Cells[3, 2].Value = DateTimeUtil.Now.ToString("dd/MM/yyyy");

            workSheet.Cells[5, 1].Value = "Matrícula";
            workSheet.Cells[5, 2].Value = "Identificação";
            workSheet.Cells[5, 3].Value = "Nome";
            workSheet.Cells[5, 4].Value = "Empresa";
            workSheet.Cells[5, 5].Value = "Grupo";
            workSheet.Cells[5, 6].Value = "Telefone";
            workSheet.Cells[5, 7].Value = "CNH";
            workSheet.Cells[5, 8].Value = "CPF";
            workSheet.Cells[5, 9].Value = "Tipo de Licença";
            workSheet.Cells[5, 10].Value = "Validade";
            workSheet.Cells[5, 11].Value = "Primera CNH";
            workSheet.Cells[5, 12].Value = "Validade Curso Direção Defensiva";
            workSheet.Cells[5, 13].Value = "Validade Exame Toxicológico";
            workSheet.Cells[5, 14].Value = "PIS";
            workSheet.Cells[5, 15].Value = "Data Identificação";
            workSheet.Cells[5, 16].Value = "Descrição";
            // Header styling is applied once to the whole row 5 range, columns 1 to 16.
            using (var range = workSheet.Cells[5, 1, 5, 16])
            {
                range.Style.Font.Bold = true;
                range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                range.Style.Font.Color.SetColor(System.Drawing.Color.White);
            }

            // Data starts directly below the header, so the third driver lands on row 8.
            var row = 6;
            foreach (var item in drivers)
            {
                // Item index k always goes to column k+1.
                workSheet.Cells[row, 1].Value = item[0];
                workSheet.Cells[row, 2].Value = item[1];
                workSheet.Cells[row, 3].Value = item[2];
                workSheet.Cells[row, 4].Value = item[3];
                workSheet.Cells[row, 5].Value = item[4];
                workSheet.Cells[row, 6].Value = item[5];
                workSheet.Cells[row, 7].Value = item[6];
                workSheet.Cells[row, 8].Value = item[7];
                workSheet.Cells[row, 9].Value = item[8];
                workSheet.Cells[row, 10].Value = item[9];
                workSheet.Cells[row, 11].Value = item[10];
                workSheet.Cells[row, 12].Value = item[11];
                workSheet.Cells[row, 13].Value = item[12];
                workSheet.Cells[row, 14].Value = item[13];
                workSheet.Cells[row, 15].Value = item[14];
                workSheet.Cells[row, 16].Value = item[15];

                row++;
            }

            // Sizing runs after the data is written so that widths reflect the driver values, not
            // only the headers.
            for (var i = 1; i <= 16; i++)
            {
                workSheet.Column(i).AutoFit();
            }

            InsertLogo(company, workSheet);

            excelPackage.Save();
            // The package stream is left at its end after Save, so it is rewound before copying;
            // the returned stream is left at its end and must be rewound before reading.
            excelPackage.Stream.Position = 0;
            excelPackage.Stream.CopyTo(stream);
        }

        return stream;
    }
}
