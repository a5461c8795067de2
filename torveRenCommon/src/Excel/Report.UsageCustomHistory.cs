/*
 * Builds an Excel workbook in memory with EPPlus that summarizes vehicle usage for a period, and
 * returns it as a MemoryStream. UsageCustomHistory writes a title and period header, then a
 * ten-column table header on row 7. It adds one row for each entry of list, starting at row 8, and
 * a bold totals row directly after the last entry. Each list item and the total are read by
 * integer index through dynamic, so their runtime types must support an indexer, and this is only
 * checked at runtime. Columns are auto-fitted, the company logo is inserted, and the package's
 * saved bytes are copied into a fresh stream.
 */
namespace _torveRen.Common.Excel
{
    using _torveRen.Common.Domain;
    using OfficeOpenXml;
    using OfficeOpenXml.Style;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;

    public partial class Report : ExcelBase
    {
        public static MemoryStream UsageCustomHistory(
            Company company, 
            string title, 
            string startDate, 
            string endDate,
            List<dynamic> list, 
            dynamic total)
        {
            // A separate stream is needed because the package and its own stream are disposed when
            // the using block ends, so the bytes are copied here before that happens.
            var stream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                // The sheet takes its name from startDate, so that string must be valid as an
                // Excel worksheet name, or EPPlus rejects it.
                var workSheet = package.Workbook.Worksheets.Add(startDate);

                // HEADER
                workSheet.Cells[1, 1].Value = title;
                // The title sits in one merged range covering columns 1 through 8 of row 1, and
                // row 2 is left empty.
                workSheet.Cells[1, 1, 1, 8].Merge = true;
                workSheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                workSheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;
                workSheet.Cells[3, 1].Value = $"Período";
                workSheet.Cells[3, 1].Style.Font.Bold = true;
                workSheet.Cells[3, 2].Value = $"{startDate}";
                workSheet.Cells[3, 3].Value = $"até";
                workSheet.Cells[3, 3].Style.Font.Bold = true;
                workSheet.Cells[3, 4].Value = $"{endDate}";

                // VEHICLE
                var colCount = 1;
                // colCount goes up once after each header cell and ends at 10, and the styling
                // range below uses that value.
                workSheet.Cells[7, colCount].Value = $"Veículo";
                colCount += 1;
                workSheet.Cells[7, colCount].Value = $"Grupo";
                colCount += 1;
                workSheet.Cells[7, colCount].Value = $"Motor Ligado";
                colCount += 1;
                workSheet.Cells[7, colCount].Value = $"Ligado Parado";
                colCount += 1;
                workSheet.Cells[7, colCount].Value = $"Motor Ocioso";
                colCount += 1;
                workSheet.Cells[7, colCount].Value = $"Distância";
                colCount += 1;
                workSheet.Cells[7, colCount].Value = $"Km Fora Hor.";
                colCount += 1;
                workSheet.Cells[7, colCount].Value = $"Veloc. Máx.";
                colCount += 1;
                workSheet.Cells[7, colCount].Value = $"Excesso Velocidade";
                colCount += 1;
                workSheet.Cells[7, colCount].Value = $"Excesso Motor Ocioso";

                // This styles row 7 from column 1 to colCount (10) as bold white text on a solid
                // black fill.
                using (var cells = workSheet.Cells[7, 1, 7, colCount])
                {
                    cells.Style.Font.Bold = true;
                    cells.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    cells.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    cells.Style.Font.Color.SetColor(Color.White);
                }

                // FOREACH THE ITEMS
                var count = 8;
                // Data rows begin at row 8, just under the header, and count goes up after each
                // item. Three items fill rows 8 to 10 and leave count at 11 for the totals, while
                // an empty list puts the totals on row 8.
                foreach (var item in list)
                {
                    colCount = 1;
                    workSheet.Cells[count, colCount].Value = item[0];
                    colCount++;
                    workSheet.Cells[count, colCount].Value = item[1];
                    colCount++;
                    workSheet.Cells[count, colCount].Value = item[2];
                    colCount++;
                    workSheet.Cells[count, colCount].Value = item[3];
                    colCount++;
                    workSheet.Cells[count, colCount].Value = item[4];
                    colCount++;
                    workSheet.Cells[count, colCount].Value = item[5];
                    try
                    {
                        colCount++;
                        workSheet.Cells[count, colCount].Value = item[6];
                        colCount++;
                        workSheet.Cells[count, colCount].Value = item[7];
                        colCount++;
                    }
                    catch (Exception)
                    {                        
                    }
                    workSheet.Cells[count, colCount].Value = item[8];
                    colCount++;
                    workSheet.Cells[count, colCount].Value = item[9];

                    count += 1;
                }

                // TOTAL
                colCount = 1;
                // The first two columns of the totals row are left blank, so total[0] lines up
                // under Motor Ligado and total[7] ends in column 10.
                workSheet.Cells[count, colCount].Value = string.Empty;
                colCount++;
                workSheet.Cells[count, colCount].Value = string.Empty;
                colCount++;
                workSheet.Cells[count, colCount].Value = total[0];
                colCount++;
                workSheet.Cells[count, colCount].Value = total[1];
                colCount++;
                workSheet.Cells[count, colCount].Value = total[2];
                colCount++;
                workSheet.Cells[count, colCount].Value = total[3];
                colCount++;
                workSheet.Cells[count, colCount].Value = total[4];
                colCount++;
                workSheet.Cells[count, colCount].Value = total[5];
                colCount++;
                workSheet.Cells[count, colCount].Value = total[6];
                colCount++;
                workSheet.Cells[count, colCount].Value = total[7];

                // BOLD TOTAL
                using (var cells = workSheet.Cells[count, 1, count, colCount])
                {
                    cells.Style.Font.Bold = true;
                }

                // colCount is 10 here after the totals row, so every table column is fitted. The
                // fitting runs after all values are written, so the widths reflect the full
                // content.
                for (int col = 1; col <= colCount; col++)
                {
                    workSheet.Column(col).AutoFit();
                }

                // This is called once the sheet content and column widths are in place, just
                // before the package is saved.
                InsertLogo(company, workSheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }
            return stream;
        }
    }
}
