/*
 * Builds a one-sheet Excel usage-history report for one device with EPPlus and returns it as a
 * MemoryStream. The sheet has a title and device/period block at the top, a black header row at
 * row 6, one data row per metrics entry from row 7, and, unless simplified is set, a bold totals
 * row. The simplified flag drops the Ligado-to-Hor. Final columns and Km Fora do Hor.; complete
 * adds five stop-time and speed columns. The header, data and totals blocks each apply these flags
 * in the same order, so a column change must be made in all three.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;

namespace _torveRen.Common.Excel;

public partial class Report : ExcelBase
{
    /// <summary>
    /// Each metrics item and the total are read by fixed index, so a flag that drops columns skips
    /// those indexes instead of shifting the later ones. An item needs indexes 0 to 16, and total
    /// needs 0 to 13.
    /// </summary>
    public static MemoryStream UsageHistory(Company company, string title, string deviceName, string startDate, string endDate, List<dynamic> metrics, dynamic total, bool simplified = false, bool complete = false)
    {
        // The package is disposed at the end of the using block, so its bytes are copied into this
        // separate stream, which outlives it.
        var ms = new MemoryStream();
        using (var package = new ExcelPackage())
        {
            var worksheet = package.Workbook.Worksheets.Add(deviceName);

            worksheet.Cells[1, 1].Value = title;
            // The title is merged across columns 1 to 10 whatever the flags are, so it can be
            // wider or narrower than the table.
            worksheet.Cells[1, 1, 1, 10].Merge = true;
            worksheet.Cells[1, 1, 1, 10].Style.Font.Bold = true;
            worksheet.Cells[1, 1, 1, 10].Style.Font.Size = 16;

            worksheet.Cells[3, 1].Value = "Veículo";
            worksheet.Cells[3, 1].Style.Font.Bold = true;
            worksheet.Cells[3, 2].Value = deviceName;
            worksheet.Cells[3, 2, 3, 10].Merge = true;

            worksheet.Cells[4, 1].Value = "Período";
            worksheet.Cells[4, 1].Style.Font.Bold = true;
            worksheet.Cells[4, 2].Value = startDate;
            worksheet.Cells[4, 3].Value = "até";
            worksheet.Cells[4, 3].Style.Font.Bold = true;
            worksheet.Cells[4, 4].Value = endDate;

            // col is the next free column. After each block below it stops on the Alertas column
            // rather than past it.
            int col = 1;
            worksheet.Cells[6, col].Value = "Data";
            col++;

            if (!simplified)
            {
                worksheet.Cells[6, col].Value = "Ligado";
                col++;
                worksheet.Cells[6, col].Value = "Motor Ligado";
                col++;
                worksheet.Cells[6, col].Value = "Motor Ocioso";
                col++;
                worksheet.Cells[6, col].Value = "Movendo";
                col++;
                worksheet.Cells[6, col].Value = "Distância";
                col++;
                worksheet.Cells[6, col].Value = "Odo. Final";
                col++;
                worksheet.Cells[6, col].Value = "Hor. Final";
                col++;
            }
            // Column counts: with neither flag, Veloc. Máx. is column 9 and Alertas is 12. With
            // simplified alone they are 2 and 4. With complete alone, Alertas moves to 17.
            worksheet.Cells[6, col].Value = "Veloc. Máx.";
            col++;

            if (!simplified)
            {
                worksheet.Cells[6, col].Value = "Km Fora do Hor.";
                col++;
            }

            if (complete)
            {
                worksheet.Cells[6, col].Value = "Tempo médio parado";
                col++;
                worksheet.Cells[6, col].Value = "Temp. min. parado";
                col++;
                worksheet.Cells[6, col].Value = "Temp. max. parado";
                col++;
                worksheet.Cells[6, col].Value = "Vel. média";
                col++;
                worksheet.Cells[6, col].Value = "Max. motor ocioso";
                col++;
            }

            worksheet.Cells[6, col].Value = "Visitas";
            col++;
            worksheet.Cells[6, col].Value = "Alertas";
            // Alertas covers two cells, col and col + 1. The data rows use the same merge, so that
            // column is two cells wide.
            worksheet.Cells[6, col, 6, col + 1].Merge = true;

            using (var range = worksheet.Cells[6, 1, 6, col])
            {
                range.Style.Font.Bold = true;
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                range.Style.Font.Color.SetColor(Color.White);
            }

            // Row 7 is the first data row. It sits right under the header row 6, and row 5 is left
            // blank.
            int row = 7;
            foreach (var item in metrics)
            {
                col = 1;
                var oCell = worksheet.Cells[row, col];
                // item[0] fills the Data column, and values are written as they come, so each
                // cell's type follows the dynamic value.
                oCell.Value = item[0];
                col++;

                if (!simplified)
                {
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[1];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[2];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[3];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[4];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[5];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[6];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[7];
                    col++;
                }

                // item[8] is Veloc. Máx. It is written in every mode; with simplified it lands in
                // column 2 right after Data.
                oCell = worksheet.Cells[row, col];
                oCell.Value = item[8];
                col++;

                if (!simplified)
                {
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[9];
                    col++;
                }

                if (complete)
                {
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[10];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[11];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[12];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[13];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = item[14];
                    col++;
                }

                // item[15] and item[16] are Visitas and Alertas. Alertas is merged over two cells
                // to match the header.
                oCell = worksheet.Cells[row, col];
                oCell.Value = item[15];
                col++;
                oCell = worksheet.Cells[row, col];
                oCell.Value = item[16];
                worksheet.Cells[row, col, row, col + 1].Merge = true;
                // After the loop, row is one past the last data row. With an empty metrics list
                // that is row 7.
                row++;
            }

            // The totals row is only written when not simplified. With simplified, row still
            // points past the data and only gets the bold style below.
            if (!simplified)
            {
                col = 1;
                worksheet.Cells[row, col].Value = string.Empty;
                col++;
                var oCell = worksheet.Cells[row, col];
                // total[0] to total[4] line up under Ligado to Distância, columns 2 to 6. Columns
                // 7 and 8 (Odo. Final, Hor. Final) stay empty.
                oCell.Value = total[0];
                col++;
                oCell = worksheet.Cells[row, col];
                oCell.Value = total[1];
                col++;
                oCell = worksheet.Cells[row, col];
                oCell.Value = total[2];
                col++;
                oCell = worksheet.Cells[row, col];
                oCell.Value = total[3];
                col++;
                oCell = worksheet.Cells[row, col];
                oCell.Value = total[4];
                col++;
                worksheet.Cells[row, col].Value = string.Empty;
                col++;
                worksheet.Cells[row, col].Value = string.Empty;
                col++;
                oCell = worksheet.Cells[row, col];
                // total[5] and total[6] go under Veloc. Máx. and Km Fora do Hor., columns 9 and
                // 10.
                oCell.Value = total[5];
                col++;
                oCell = worksheet.Cells[row, col];
                oCell.Value = total[6];
                col++;

                if (complete)
                {
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = total[7];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = total[8];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = total[9];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = total[10];
                    col++;
                    oCell = worksheet.Cells[row, col];
                    oCell.Value = total[11];
                    col++;
                }

                // total[12] and total[13] go under Visitas and Alertas. Without complete they land
                // in columns 11 and 12, and total[7] to total[11] are not read.
                oCell = worksheet.Cells[row, col];
                oCell.Value = total[12];
                col++;
                oCell = worksheet.Cells[row, col];
                oCell.Value = total[13];
            }

            // This bolds row, which is the totals row, up to col, the Alertas column.
            using (var range = worksheet.Cells[row, 1, row, col])
            {
                range.Style.Font.Bold = true;
            }

            // Autofit runs up to col, which is the Alertas column here, so the second merged
            // Alertas cell is not sized on its own.
            for (int column = 1; column <= col; column++)
            {
                worksheet.Column(column).AutoFit();
            }

            // The logo is inserted after autofit, so adding it does not change the column widths
            // set above.
            InsertLogo(company, worksheet);

            package.Save();

            package.Stream.Position = 0;
            package.Stream.CopyTo(ms);
        }
        // CopyTo leaves the returned stream positioned after the copied bytes, so a caller reading
        // it needs to move back to the start.
        return ms;
    }
}
