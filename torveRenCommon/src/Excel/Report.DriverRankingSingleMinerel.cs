/*
 * Builds a one-sheet Excel workbook in memory with EPPlus that reports one driver's ranking for a
 * period, and returns it as a MemoryStream. A row counter (conter) and a column cursor (cell) move
 * down and across the sheet. They lay out, in order, a title band, a plate and period table with
 * one row per device, and a summary row of distance, infractions, infractions per 100 km and
 * score. Below that come a per-event table of counts and score impact, and a criteria table beside
 * an orange block of fixed calculation text. Each block starts where the one before it ended, so
 * its row depends on how many devices and event details came before, and the blocks must be
 * written in this order. Spacer rows and unused cells are merged and filled white, and the last
 * row is a full-width black band.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using System.IO;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Utilities;
using System;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// startDate and endDate are written exactly as given, as text, and no date handling is
        /// done here. title must not be null, because ToUpper is called on it. data.RankingScore
        /// and its EventsRankingDetails are read directly by the two event tables further down, so
        /// they must be present whenever the method is called.
        /// </summary>
        public static MemoryStream DriverRankingSingleMinerel(Domain.Company company, string title, DriverRankData data, string startDate, string endDate)
        {
            // Declared outside the using block so that it outlives the package, which is disposed
            // before the method returns; the workbook bytes are copied into it just before that
            // happens.
            MemoryStream outputStream = new MemoryStream();
            using (ExcelPackage package = new ExcelPackage())
            {
                // The worksheet is named after the driver, so DriverName has to be a string Excel
                // accepts as a sheet name.
                var worksheet = package.Workbook.Worksheets.Add(data.DriverName);
                worksheet.PrinterSettings.Orientation = eOrientation.Landscape;

                // Only columns 1 to 7 get explicit widths; columns 8 to 14, used by the period,
                // score, criteria and calculation blocks, keep the default width.
                worksheet.Column(1).Width = 7;
                worksheet.Column(2).Width = 6;
                worksheet.Column(3).Width = 9;
                worksheet.Column(4).Width = 9;
                worksheet.Column(5).Width = 6;
                worksheet.Column(6).Width = 12;
                worksheet.Column(7).Width = 12;

                // Current row; every address below is written relative to it, and it is advanced
                // after each block so the next block starts beneath.
                int conter = 1;
                int rowInit;
                // Column cursor; it starts at 7 because columns 1 to 6 of rows 3 and 4 are taken
                // by white merged spacers, and the plate column sits just to their right.
                int cell = 7;
                var dateNow = DateTimeUtil.Now;
                int cellIni;
                int fontSizeTile = 10;
                int fontSizDefault = 9;
                // Added when computing merge ends and next positions; with value 1, a range from
                // cell to cell + spaceBetweenCols + 1 covers three columns.
                int spaceBetweenCols = 1;
                // Used throughout as the last column of the layout (14), so every full-width band
                // and white filler ends at column 14.
                int spaceBetweenColsIni = 14;

                InsertLogo(company, worksheet);
                // Row 1 holds the upper-cased title merged across columns 1 to 14, in bold white
                // on black and centred horizontally and vertically.
                worksheet.Cells[conter, 1].Value = title.ToUpper();
                worksheet.Cells[conter, 1, 1, spaceBetweenColsIni].Merge = true;
                worksheet.Cells[conter, 1, 1, spaceBetweenColsIni].Style.Font.Bold = true;
                worksheet.Cells[conter, 1, 1, spaceBetweenColsIni].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, 1, 1, spaceBetweenColsIni].Style.Font.VerticalAlign = ExcelVerticalAlignmentFont.Baseline;
                worksheet.Cells[conter, 1, 1, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, 1, 1, spaceBetweenColsIni].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                worksheet.Cells[conter, 1, 1, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.Black);
                worksheet.Cells[conter, 1, 1, spaceBetweenColsIni].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, 1, 1, spaceBetweenColsIni].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                // Rows 2 to 4 are white spacers. Rows 3 and 4 cover only columns 1 to 6 because
                // columns 7 to 14 of those rows take the plate and period headers and the first
                // device row.
                worksheet.Cells[conter + 1, 1, conter + 1, spaceBetweenColsIni].Merge = true;
                worksheet.Cells[conter + 1, 1, conter + 1, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter + 1, 1, conter + 1, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                worksheet.Cells[conter + 2, 1, conter + 2, 6].Merge = true;
                worksheet.Cells[conter + 2, 1, conter + 2, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter + 2, 1, conter + 2, 6].Style.Fill.BackgroundColor.SetColor(Color.White);

                worksheet.Cells[conter + 3, 1, conter + 3, 6].Merge = true;
                worksheet.Cells[conter + 3, 1, conter + 3, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter + 3, 1, conter + 3, 6].Style.Fill.BackgroundColor.SetColor(Color.White);


                // Row 3 becomes the header row of the plate and period table.
                conter = conter + 2;

                // PLACA header in column 7; the one-cell merge below leaves the range as that
                // single cell.
                worksheet.Cells[conter, cell].Value = "PLACA";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.Black);
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, cell, conter, cell].Merge = true;


                // Remembered so that the period column can later be written into the same rows as
                // the plates.
                rowInit = conter;

                // One row per device under the header. With two devices, plates go into rows 4 and
                // 5 and conter ends at 5. A null Plate is written as an empty string instead of
                // leaving the cell unset.
                foreach (var item in data.DriverDevices)
                {
                    worksheet.Cells[conter + 1, cell].Value = (item.Plate ?? "");
                    worksheet.Cells[conter + 1, cell].Style.Font.Size = fontSizeTile;
                    worksheet.Cells[conter + 1, cell].Style.Font.Color.SetColor(Color.Black);
                    worksheet.Cells[conter + 1, cell, conter + 1, cell].Merge = true;

                    // Each pass fills the row white from column i through 14. After the six
                    // passes, the whole row from column 1 to 14 has a white fill, including the
                    // plate cell just written.
                    for (int i = 1; i < 7; i++)
                    {
                        cellIni = i;
                        if (cellIni < 7)
                        {
                            worksheet.Cells[conter + 1, cellIni, conter + 1, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            worksheet.Cells[conter + 1, cellIni, conter + 1, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                        }
                    }

                    conter++;
                }

                // Goes back to the header row and moves one column right to 8, so the period
                // values line up row for row with the plates.
                conter = rowInit;
                cell = cell + 1;

                worksheet.Cells[conter, cell].Value = "PERÍODO";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.Black);
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                // The PERÍODO header is merged over columns 8 to 10 (8 + 1 + 1), and the rest of
                // the header row, columns 11 to 14, becomes one white cell.
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 1)].Merge = true;

                worksheet.Cells[conter, (cell + spaceBetweenCols + 2), conter, spaceBetweenColsIni].Merge = true;
                worksheet.Cells[conter, (cell + spaceBetweenCols + 2), conter, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, (cell + spaceBetweenCols + 2), conter, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);


                // The devices are walked again only to set the row count. Each row gets the same
                // "start à end" text, so with two devices rows 4 and 5 show the same period. After
                // the loop conter equals rowInit plus the device count.
                foreach (var item in data.DriverDevices)
                {
                    worksheet.Cells[conter + 1, cell].Value = (startDate + " à " + endDate);
                    worksheet.Cells[conter + 1, cell].Style.Font.Size = fontSizeTile;
                    worksheet.Cells[conter + 1, cell].Style.Font.Color.SetColor(Color.Black);
                    worksheet.Cells[conter + 1, cell, conter + 1, (cell + spaceBetweenCols + 1)].Merge = true;

                    worksheet.Cells[conter + 1, (cell + spaceBetweenCols + 2), conter + 1, spaceBetweenColsIni].Merge = true;
                    worksheet.Cells[conter + 1, (cell + spaceBetweenCols + 2), conter + 1, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                    worksheet.Cells[conter + 1, (cell + spaceBetweenCols + 2), conter + 1, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                    conter++;
                }


                // One full-width white spacer row, then a three-row white block, both placed below
                // the last device row.
                worksheet.Cells[conter + 1, 1, conter + 1, spaceBetweenColsIni].Merge = true;
                worksheet.Cells[conter + 1, 1, conter + 1, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter + 1, 1, conter + 1, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                worksheet.Cells[conter + 2, 1, conter + 4, spaceBetweenColsIni].Merge = true;
                worksheet.Cells[conter + 2, 1, conter + 4, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter + 2, 1, conter + 4, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                cell = 1;
                // Skips the spacers. With one device, conter is 4 here, the spacers fill rows 5 to
                // 8, and the summary header lands on row 9.
                conter = conter + 5;


                // The summary header row and the value row under it share the same merges, left to
                // right: driver 1–5, distance 6–8, infractions 9–10, per 100 km 11–12, score
                // 13–14. Together they fill columns 1 to 14 exactly, so no white filler is needed
                // on these two rows.
                worksheet.Cells[conter, cell].Value = "MOTORISTA";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.Black);
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 3)].Merge = true;


                worksheet.Cells[conter + 1, cell].Value = data.DriverName;
                worksheet.Cells[conter + 1, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter + 1, cell].Style.Font.Color.SetColor(Color.Black);
                worksheet.Cells[conter + 1, cell, conter + 1, (cell + spaceBetweenCols + 3)].Merge = true;

                // 1 + 1 + 4 = 6, the first column after the five-column driver block; each later
                // step adds the width of the block just written.
                cell = cell + spaceBetweenCols + 4;

                worksheet.Cells[conter, cell].Value = "DISTÂNCIA PERCORRIDA";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.Black);
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 1)].Merge = true;

                // Distance is written as the raw value from data, with no unit or number format
                // applied here.
                worksheet.Cells[conter + 1, cell].Value = data.Distance;
                worksheet.Cells[conter + 1, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter + 1, cell].Style.Font.Color.SetColor(Color.Black);
                worksheet.Cells[conter + 1, cell, conter + 1, (cell + spaceBetweenCols + 1)].Merge = true;

                cell = cell + spaceBetweenCols + 2;

                worksheet.Cells[conter, cell].Value = "INFRAÇÕES";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.Black);
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols)].Merge = true;

                // The infraction total is the raw count carried by data; the sheet does not
                // recount it from the event details.
                worksheet.Cells[conter + 1, cell].Value = data.TotalInfractionsSingleAcelerometer;
                worksheet.Cells[conter + 1, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter + 1, cell].Style.Font.Color.SetColor(Color.Black);
                worksheet.Cells[conter + 1, cell, conter + 1, (cell + spaceBetweenCols)].Merge = true;

                cell = cell + spaceBetweenCols + 1;

                worksheet.Cells[conter, cell].Value = "INFRAÇÕES / 100 Km";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.Black);
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols)].Merge = true;

                // The per-100-km figure also arrives precomputed in data, and this method does no
                // arithmetic on it.
                worksheet.Cells[conter + 1, cell].Value = data.TotalInfractionsSingleAcelerometerBy100Km;
                worksheet.Cells[conter + 1, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter + 1, cell].Style.Font.Color.SetColor(Color.Black);
                worksheet.Cells[conter + 1, cell, conter + 1, (cell + spaceBetweenCols)].Merge = true;

                cell = cell + spaceBetweenCols + 1;

                worksheet.Cells[conter, cell].Value = "NOTA DO PERÍODO";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.Black);
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols)].Merge = true;

                // If RankingScore is null the cell gets an empty string. Otherwise the score is
                // turned into text, so the cell holds a string and not a number, which is why
                // right alignment is set explicitly so it sits like the numeric cells.
                worksheet.Cells[conter + 1, cell].Value = data.RankingScore?.Score.ToString() ?? "";
                worksheet.Cells[conter + 1, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter + 1, cell].Style.Font.Color.SetColor(Color.Black);
                worksheet.Cells[conter + 1, cell].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                worksheet.Cells[conter + 1, cell, conter + 1, (cell + spaceBetweenCols)].Merge = true;

                // Moves past the summary header and value rows to the two-row white divider.
                conter = conter + 2;

                // ******division******

                worksheet.Cells[conter, 1, conter + 1, spaceBetweenColsIni].Merge = true;
                worksheet.Cells[conter, 1, conter + 1, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, 1, conter + 1, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                // Moves past the divider to the header row of the per-event table.
                conter = conter + 2;

                cell = 1;

                // Event table header: event type 1–3, infraction count 4–6, score impact 7–8, then
                // columns 9 to 14 as one white cell.
                worksheet.Cells[conter, cell].Value = "TIPO DE EVENTO";
                worksheet.Cells[conter, cell, conter, (cell + 2)].Merge = true;
                cell = cell + 3;

                worksheet.Cells[conter, cell].Value = "QUANTIDADE DE INFRAÇÕES";
                worksheet.Cells[conter, cell, conter, (cell + 2)].Merge = true;
                cell = cell + 3;

                worksheet.Cells[conter, cell].Value = "IMPACTO NA NOTA";
                worksheet.Cells[conter, cell, conter, (cell + 1)].Merge = true;
                worksheet.Cells[conter, (cell + 2), conter, spaceBetweenColsIni].Merge = true;
                worksheet.Cells[conter, (cell + 2), conter, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, (cell + 2), conter, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                // Styles columns 1 to 7, which includes the top-left cell of each of the three
                // merged headers, and those cells set how each merged header looks. The range is
                // disposed once styling is done.
                using (var range = worksheet.Cells[conter, 1, conter, cell])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Font.Size = fontSizDefault;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                cell = 1;

                // The first detail row is directly under the header.
                conter++;

                // One row per event detail. The same collection is listed again in the criteria
                // table below, so both tables have the same number of rows.
                foreach (var itemEventsRankingDetail in data.RankingScore.EventsRankingDetails)
                {

                    cell = 1;


                    worksheet.Cells[conter, cell].Value = itemEventsRankingDetail.Name;
                    worksheet.Cells[conter, cell].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    worksheet.Cells[conter, cell].Style.Font.Size = fontSizDefault;
                    worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 1)].Merge = true;
                    // The cursor advances by spaceBetweenCols + 2 = 3, from 1 to 4 and then to 7,
                    // matching the three header merges above.
                    cell = cell + spaceBetweenCols + 2;

                    worksheet.Cells[conter, cell].Value = itemEventsRankingDetail.Quantity;
                    worksheet.Cells[conter, cell].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[conter, cell].Style.Font.Size = fontSizDefault;
                    worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 1)].Merge = true;
                    cell = cell + spaceBetweenCols + 2;

                    worksheet.Cells[conter, cell].Value = itemEventsRankingDetail.ScoreImpact;
                    worksheet.Cells[conter, cell].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    worksheet.Cells[conter, cell].Style.Font.Size = fontSizDefault;
                    worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols)].Merge = true;
                    // The rest of the row, columns 9 to 14 (7 + 1 + 1 onward), is merged into one
                    // white cell.
                    worksheet.Cells[conter, (cell + spaceBetweenCols + 1), conter, spaceBetweenColsIni].Merge = true;
                    worksheet.Cells[conter, (cell + spaceBetweenCols + 1), conter, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                    worksheet.Cells[conter, (cell + spaceBetweenCols + 1), conter, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                    conter++;
                }

                cell = 1;

                // ******division******


                worksheet.Cells[conter, 1, conter + 2, spaceBetweenColsIni].Merge = true;
                worksheet.Cells[conter, 1, conter + 2, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                // Three-row full-width white spacer between the event table and the criteria
                // section.
                worksheet.Cells[conter, 1, conter + 2, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                conter = conter + 3;

                // TITULO
                cell = 1;

                // Title row of the criteria section: the heading is merged over columns 1 to 8 (1
                // + 1 + 6) in dark orange and centred, and column 9 stays white as a gap.
                worksheet.Cells[conter, cell].Value = "CRITÉRIOS DE AVALIAÇÃO";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.DarkOrange);
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 6)].Merge = true;
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 6)].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                worksheet.Cells[conter, (cell + spaceBetweenCols + 7), conter, (cell + spaceBetweenCols + 7)].Merge = true;
                worksheet.Cells[conter, (cell + spaceBetweenCols + 7), conter, (cell + spaceBetweenCols + 7)].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, (cell + spaceBetweenCols + 7), conter, (cell + spaceBetweenCols + 7)].Style.Fill.BackgroundColor.SetColor(Color.White);

                // 1 + 1 + 8 = 10, so the calculation title occupies columns 10 to 14 (10 + 1 + 3)
                // on the same row as the criteria title.
                cell = cell + spaceBetweenCols + 8;

                worksheet.Cells[conter, cell].Value = "CÁLCULO DE CADA INFRAÇÃO";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.DarkOrange);
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 3)].Merge = true;
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 3)].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                // The four rows below the calculation title form one orange block in columns 10 to
                // 14: blank, the formula text, blank, blank. Each row is merged on its own.
                conter++;

                worksheet.Cells[conter, cell].Value = "";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell].Style.Fill.BackgroundColor.SetColor(Color.DarkOrange);
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 3)].Merge = true;
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 3)].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                // The formula is a fixed label only; the sheet contains no cell formula, and no
                // value here is computed from it.
                worksheet.Cells[conter + 1, cell].Value = "(INFRAÇÃO / DISTÂNCIA) X 100 X PESO INFRAÇÃO";
                worksheet.Cells[conter + 1, cell].Style.Font.Bold = true;
                worksheet.Cells[conter + 1, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter + 1, cell].Style.Fill.BackgroundColor.SetColor(Color.DarkOrange);
                worksheet.Cells[conter + 1, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter + 1, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter + 1, cell, conter + 1, (cell + spaceBetweenCols + 3)].Merge = true;
                worksheet.Cells[conter + 1, cell, conter + 1, (cell + spaceBetweenCols + 3)].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                worksheet.Cells[conter + 2, cell].Value = "";
                worksheet.Cells[conter + 2, cell].Style.Font.Bold = true;
                worksheet.Cells[conter + 2, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter + 2, cell].Style.Fill.BackgroundColor.SetColor(Color.DarkOrange);
                worksheet.Cells[conter + 2, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter + 2, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter + 2, cell, conter + 2, (cell + spaceBetweenCols + 3)].Merge = true;
                worksheet.Cells[conter + 2, cell, conter + 2, (cell + spaceBetweenCols + 3)].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                worksheet.Cells[conter + 3, cell].Value = "";
                worksheet.Cells[conter + 3, cell].Style.Font.Bold = true;
                worksheet.Cells[conter + 3, cell].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter + 3, cell].Style.Fill.BackgroundColor.SetColor(Color.DarkOrange);
                worksheet.Cells[conter + 3, cell].Style.Font.Color.SetColor(Color.White);
                worksheet.Cells[conter + 3, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter + 3, cell, conter + 3, (cell + spaceBetweenCols + 3)].Merge = true;
                worksheet.Cells[conter + 3, cell, conter + 3, (cell + spaceBetweenCols + 3)].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;


                // HEADER
                cell = 1;

                // conter was not advanced after the orange block, so the criteria header shares
                // its row with the first blank orange row and uses only columns 1 to 9.
                worksheet.Cells[conter, cell].Value = "TIPO DE EVENTO";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.Black);
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 1)].Merge = true;
                cell = cell + spaceBetweenCols + 2;

                worksheet.Cells[conter, cell].Value = "PARÂMETRO";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.Black);
                worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 2)].Merge = true;
                // 4 + 1 + 3 = 8, so PARÂMETRO spans 4 to 6 and column 7 is left out of the merge;
                // PESO then takes the single column 8.
                cell = cell + spaceBetweenCols + 3;

                worksheet.Cells[conter, cell].Value = "PESO";
                worksheet.Cells[conter, cell].Style.Font.Bold = true;
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                worksheet.Cells[conter, cell].Style.Font.Color.SetColor(Color.Black);
                worksheet.Cells[conter, cell].Style.Font.Size = fontSizeTile;
                // Column 9 is filled white as a separate cell, leaving columns 10 to 14 to the
                // orange block.
                cell = cell + 1;

                worksheet.Cells[conter, cell, conter, (cell)].Merge = true;
                worksheet.Cells[conter, cell, conter, (cell)].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, cell, conter, (cell)].Style.Fill.BackgroundColor.SetColor(Color.White);

                // conter now points to the first value row, one below the header, and the orange
                // block still has two more rows below this one.
                conter++;

                // Last row of the orange calculation block in columns 10 to 14.
                int calcEndRow = conter + 2;

                // VALUES

                foreach (var itemScoreMesure in data.RankingScore.EventsRankingDetails)
                {

                    // Each detail row mirrors the header: name in 1–3, description in 4–6 under
                    // PARÂMETRO, and weight in column 8 under PESO.
                    cell = 1;


                    worksheet.Cells[conter, cell].Value = itemScoreMesure.Name;
                    worksheet.Cells[conter, cell].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    worksheet.Cells[conter, cell].Style.Font.Size = fontSizDefault;
                    worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 1)].Merge = true;
                    cell = cell + spaceBetweenCols + 2;

                    worksheet.Cells[conter, cell].Value = itemScoreMesure.Description;
                    worksheet.Cells[conter, cell].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    worksheet.Cells[conter, cell].Style.Font.Size = fontSizDefault;
                    worksheet.Cells[conter, cell, conter, (cell + spaceBetweenCols + 2)].Merge = true;
                    cell = cell + spaceBetweenCols + 3;

                    // Punctuation goes into column 8 alone, not merged and left-aligned.
                    worksheet.Cells[conter, cell].Value = itemScoreMesure.Punctuation;
                    worksheet.Cells[conter, cell].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    worksheet.Cells[conter, cell].Style.Font.Size = fontSizDefault;

                    cell = cell + 1;

                    // Beside the calculation block, only column 9 is filled white. Below it, the
                    // white fill runs from column 9 to column 14.
                    var cellAux = conter > calcEndRow ? 14 : cell;

                    // With the header on row 30, calcEndRow is 33. Detail rows 31 to 33 merge only
                    // column 9, and a fourth detail on row 34 merges columns 9 to 14. Merging 9 to
                    // 14 on rows 31 to 33 would overlap the orange merged ranges in columns 10 to
                    // 14.
                    worksheet.Cells[conter, cell, conter, cellAux].Merge = true;
                    worksheet.Cells[conter, cell, conter, cellAux].Style.Fill.PatternType = ExcelFillStyle.Solid;
                    worksheet.Cells[conter, cell, conter, cellAux].Style.Fill.BackgroundColor.SetColor(Color.White);

                    conter++;
                }

                // ******division******


                worksheet.Cells[conter, 1, conter + 1, spaceBetweenColsIni].Merge = true;
                // Two-row full-width white spacer after the last criteria row.
                worksheet.Cells[conter, 1, conter + 1, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, 1, conter + 1, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.White);

                conter = conter + 2;

                // Closing full-width black band, the final row written to the sheet.
                worksheet.Cells[conter, 1, conter, spaceBetweenColsIni].Merge = true;
                worksheet.Cells[conter, 1, conter, spaceBetweenColsIni].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells[conter, 1, conter, spaceBetweenColsIni].Style.Fill.BackgroundColor.SetColor(Color.Black);


                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(outputStream);
            }

            // CopyTo leaves the stream positioned at its end, so a caller has to set Position back
            // to 0 before reading the workbook bytes from it.
            return outputStream;
        }


    }
}
