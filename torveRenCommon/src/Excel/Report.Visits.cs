/*
 * Builds an Excel workbook in memory that lists vehicle visits to areas and returns it as a
 * stream. A flag picks one of two layouts: a three-column summary per area or an eight-column
 * detail per visit. Both layouts share a title row, a query-date row, a styled header on row 5,
 * data from row 6, and a bold totals row directly after the data. Each row of `visits` is read
 * through dynamic indexing, so its shape is checked only at run time. Column widths are then
 * fitted, the company logo is added, and the saved package is copied into the returned stream.
 */
using OfficeOpenXml;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using DateTimeUtil = _torveRen.Common.Utilities.DateTimeUtil;

namespace _torveRen.Common.Excel;
public partial class Report : ExcelBase
{
    /// <summary>
    /// Each item in `visits` must support indexing: indexes 0–2 in area mode and 0–7 in detail
    /// mode. A missing index or a non-indexable item fails at run time. The totals are written
    /// exactly as passed, as preformatted strings.
    /// </summary>
    public static MemoryStream Visits(Company company, string title, string startDate, string endDate, List<object> visits, string totalTimeIn, string totalDistance, string totalTimeOut, bool showByArea)
    {
        var stream = new MemoryStream();
        // Criando um novo pacote Excel
        using (var package = new ExcelPackage())
        {
            // Adicionando uma nova planilha
            var worksheet = package.Workbook.Worksheets.Add(title);

            // Adicionando título
            worksheet.Cells[1, 1].Value = title;
            // The title is merged across eight columns in both modes, so in area mode it spans
            // past the three data columns.
            worksheet.Cells[1, 1, 1, 8].Merge = true;
            worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
            worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

            worksheet.Cells[3, 1].Value = "Data da consulta";
            worksheet.Cells[3, 1].Style.Font.Bold = true;
            // The date written is the day the report is generated, formatted like 25/03/2024.
            worksheet.Cells[3, 2].Value = DateTimeUtil.Now.ToString("dd/MM/yyyy");

            // The column count (3 or 8) chosen here is repeated in the header style, the totals
            // row and the auto-fit loop, so all four must change together.
            if (showByArea)
            {
                worksheet.Cells[5, 1].Value = "Nome";
                worksheet.Cells[5, 2].Value = "Nº de Visitas";
                worksheet.Cells[5, 3].Value = "Tempo Total";
            }
            else
            {

                worksheet.Cells[5, 1].Value = "Veículo";
                worksheet.Cells[5, 2].Value = "Motorista";
                worksheet.Cells[5, 3].Value = "Nome";
                worksheet.Cells[5, 4].Value = "Entrada";
                worksheet.Cells[5, 5].Value = "Saída";
                worksheet.Cells[5, 6].Value = "Visita";
                worksheet.Cells[5, 7].Value = "Distância (área anterior)";
                worksheet.Cells[5, 8].Value = "Tempo Deslc. (área anterior)";
            }

            // Estilizando cabeçalho
            using (var headerRange = worksheet.Cells[5, 1, 5, showByArea ? 3: 8])
            {
                headerRange.Style.Font.Bold = true;
                headerRange.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                headerRange.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                headerRange.Style.Font.Color.SetColor(System.Drawing.Color.White);
            }

            // Adicionando dados
            var row = 6;
            if (showByArea)
            {
                // In area mode each row holds a name, a visit count and a total time.
                foreach (dynamic visit in visits)
                {
                    worksheet.Cells[row, 1].Value = visit[0];
                    worksheet.Cells[row, 2].Value = visit[1];
                    worksheet.Cells[row, 3].Value = visit[2];

                    row++;
                }
                // The totals row lands right after the last data row: three items fill rows 6–8
                // and put totals on row 9. An empty list leaves the row at 6 and writes "Total de
                // visitas 0". The count is list items, which in area mode means areas, not the sum
                // of column 2.
                worksheet.Cells[row, 1].Value = $"Total de visitas {visits.Count}";
                worksheet.Cells[row, 3].Value = totalTimeIn;
            }
            else
            {
                foreach (dynamic visit in visits)
                {
                    var ttlout = (string)visit[2];
                    worksheet.Cells[row, 1].Value = visit[0];
                    worksheet.Cells[row, 2].Value = visit[1];
                    // Index 2 must be a string, since the cast throws otherwise. Any "&gt;" left
                    // from HTML encoding is turned back into ">" so the area name reads plainly in
                    // the cell.
                    worksheet.Cells[row, 3].Value = ttlout.Replace("&gt;", ">");
                    worksheet.Cells[row, 4].Value = visit[3];
                    worksheet.Cells[row, 5].Value = visit[4];
                    worksheet.Cells[row, 6].Value = visit[5];
                    worksheet.Cells[row, 7].Value = visit[6];
                    worksheet.Cells[row, 8].Value = visit[7];

                    row++;
                }
                worksheet.Cells[row, 1].Value = $"Total de visitas {visits.Count}";
                // The totals sit under their matching columns: visit time in 6, distance in 7,
                // travel time in 8.
                worksheet.Cells[row, 6].Value = totalTimeIn;
                worksheet.Cells[row, 7].Value = totalDistance;
                worksheet.Cells[row, 8].Value = totalTimeOut;
            }

            // Estilizando linhas de total
            using (var headerRange = worksheet.Cells[row, 1, row, showByArea ? 3: 8])
            {
                headerRange.Style.Font.Bold = true;
            }

            // Auto ajuste de colunas
            for (int col = 1; col <= (showByArea ? 3 : 8); col++)
            {
                // Auto-fit runs after every cell is filled, so the widths also cover the totals
                // row.
                worksheet.Column(col).AutoFit();
            }

            InsertLogo(company, worksheet);

            // Salvando o arquivo
            package.Save();

            package.Stream.Position = 0;

            package.Stream.CopyTo(stream);
        }
        // `CopyTo` leaves this stream's position at its end, so callers must set `Position` to 0
        // before reading it.
        return stream;
    }
}
