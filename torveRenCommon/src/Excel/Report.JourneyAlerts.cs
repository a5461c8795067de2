/*
 * Builds two Excel workbooks in memory with EPPlus, one of per-driver journey alert totals and one
 * of a per-driver ranking, and returns each as a MemoryStream. Both methods use the same layout: a
 * merged bold title on row 1, the date range on row 3, a black header bar with white text on row
 * 5, and one row per list item from row 6 down. Each list item is read dynamically by integer
 * index, so the caller must supply indexable items whose elements are in column order. After the
 * data is written, the columns are auto-fitted, InsertLogo from the base class is called, and the
 * saved package bytes are copied out.
 */
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Reports = _torveRen.Resources.Tracking.Reports;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        public static MemoryStream JourneyAlerts(Company company, string title, string startDate, string endDate, List<object> list)
        {
            // Created outside the package's using block so it outlives the package's disposal and
            // can be returned.
            var stream = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);

                worksheet.Cells[1, 1].Value = title;
                // The title merge spans eight columns however many data columns follow.
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                // These labels come from the localized report resources, while the column headers
                // below are literal Portuguese strings.
                worksheet.Cells[3, 1].Value = Reports.Detailed.BetweenDates;
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = startDate;
                worksheet.Cells[3, 3].Value = Reports.Detailed.And;
                worksheet.Cells[3, 3].Style.Font.Bold = true;
                worksheet.Cells[3, 4].Value = endDate;

                worksheet.Cells[5, 1].Value = "Motorista";
                worksheet.Cells[5, 2].Value = "Normal";
                worksheet.Cells[5, 3].Value = "Extra";
                worksheet.Cells[5, 4].Value = "Descanso Tempo de Direção";
                worksheet.Cells[5, 5].Value = "Interjornada";

                using (var range = worksheet.Cells[5, 1, 5, 5])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid; 
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White); 
                }

                int row = 6;
                // Items are dynamic, so item[0] to item[4] are bound at run time, and an item with
                // fewer than five indexable elements throws when its row is written. With three
                // items, rows 6, 7 and 8 are filled and row ends at 9.
                foreach (dynamic item in list)
                {
                    worksheet.Cells[row, 1].Value = item[0];
                    worksheet.Cells[row, 2].Value = item[1];
                    worksheet.Cells[row, 3].Value = item[2];
                    worksheet.Cells[row, 4].Value = item[3];
                    worksheet.Cells[row, 5].Value = item[4];

                    row++;
                }

                // row now points one past the last data row, or stays at 6 for an empty list, so
                // this bolds the row directly under the data.
                using (var range = worksheet.Cells[row, 1, row, 5])
                {
                    range.Style.Font.Bold = true;
                }

                for (int i = 1; i <= 5; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                // After the logo step, the package is saved and its stream is rewound to position
                // 0 before copying, because Save leaves that stream at its end and CopyTo would
                // otherwise copy nothing.
                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            // CopyTo leaves this stream's position at its end, so a reader must rewind it before
            // reading.
            return stream;
        }

        /// <summary>
        /// Uses the same layout as JourneyAlerts but writes twenty columns per item.
        /// </summary>
        public static MemoryStream DriverRank(Company company, string title, string startDate, string endDate, List<object> list, bool groupedDrivers)
        {
            var stream = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);
                
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = Reports.Detailed.BetweenDates;
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = startDate;
                worksheet.Cells[3, 3].Value = Reports.Detailed.And;
                worksheet.Cells[3, 3].Style.Font.Bold = true;
                worksheet.Cells[3, 4].Value = endDate;

                worksheet.Cells[5, 1].Value = "Motorista";
                worksheet.Cells[5, 2].Value = "Ligado";
                worksheet.Cells[5, 3].Value = "Movendo";
                worksheet.Cells[5, 4].Value = "Km";
                worksheet.Cells[5, 5].Value = "Média Km/l";
                worksheet.Cells[5, 6].Value = "Vel. Máx.";
                worksheet.Cells[5, 7].Value = "N° Multas";
                worksheet.Cells[5, 8].Value = "N° Exc. Vel.";
                worksheet.Cells[5, 9].Value = "N° Exc. Vel. Via";
                worksheet.Cells[5, 10].Value = "N° Acel. Brusca";
                worksheet.Cells[5, 11].Value = "N° Freada Brusca";
                worksheet.Cells[5, 12].Value = "N° Curva Brusca";
                worksheet.Cells[5, 13].Value = "N° Acel. Crítica";
                worksheet.Cells[5, 14].Value = "N° Freada Crítica";
                worksheet.Cells[5, 15].Value = "N° Curva Crítica";
                worksheet.Cells[5, 16].Value = "Nº Direção Máx. Exc.";
                worksheet.Cells[5, 17].Value = "N° Motor Ocioso";
                worksheet.Cells[5, 18].Value = "Total Infrações";
                worksheet.Cells[5, 19].Value = "Km rodado por infração";
                worksheet.Cells[5, 20].Value = "Pontuação";

                using (var range = worksheet.Cells[5, 1, 5, 20])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid; 
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White); 
                }

                int row = 6;

                foreach (dynamic item in list)
                {
                    // Copies item[0] to item[19] into columns 1 to 20, so each item needs at least
                    // twenty indexable elements.
                    for (int col = 0; col < 20; col++)
                    {
                        worksheet.Cells[row, col + 1].Value = item[col];

                        // Column 1 holds the driver name, and every other column is right-aligned
                        // as a figure.
                        if (col > 0)
                        {
                            worksheet.Cells[row, col + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        }
                    }

                    row++;
                }

                // Only the first nine columns of the row after the data are bolded.
                using (var range = worksheet.Cells[row, 1, row, 9])
                {
                    range.Style.Font.Bold = true;
                }

                for (int i = 1; i <= 20; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                // The save, rewind and copy steps after this call follow the same order as in
                // JourneyAlerts, for the same reason.
                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            return stream;
        }
    }
}
