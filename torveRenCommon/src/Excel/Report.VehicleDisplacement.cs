/*
 * Builds a one-sheet Excel workbook with EPPlus that lists vehicle trips over a period, and
 * returns it as a MemoryStream. From top to bottom the sheet holds a black title bar and a period
 * line, a 17-column header, one row per DeviceTrip, a row with the summed kilometres, signature
 * lines, and then two total tables side by side: per driver in columns 1–6 and per vehicle in
 * columns 8–17. One row counter moves through these blocks, so where each block lands depends on
 * how many trips and drivers came before it. The boolOutsidePeriod flag switches almost every
 * per-trip value, and every kilometre sum, from the regular fields to their OutsidePeriod
 * versions.
 */
using _torveRen.Common.Utilities;
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static _torveRen.Common.Domain.DeviceTrip.Comment;
using System.IO;
using MongoDB.Bson;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Returns the saved workbook bytes in a new stream. The caller owns that stream. In
        /// outside-period mode every trip must have its OutsidePeriod start and end times set,
        /// because the code reads .Value on them without a check. In every mode each trip needs a
        /// non-null Distance for the detail rows.
        /// </summary>
        public static MemoryStream VehicleDisplacement(Company company, string title, string startDate, string endDate, List<DeviceTrip> data, bool boolOutsidePeriod)
        {
            // This stream is created outside the using block, so it outlives the ExcelPackage. The
            // package's own stream is copied into it just before the package is disposed.
            MemoryStream memoryStream = new MemoryStream();

            using (ExcelPackage excel = new ExcelPackage())
            {
                // The upper-cased title is used both as the worksheet name and, below, as the text
                // of the title bar.
                var workSheet = excel.Workbook.Worksheets.Add(title.ToUpper());
                workSheet.PrinterSettings.Orientation = eOrientation.Landscape;

                // Only columns 1–8 and 13 get explicit widths. Columns 9–12 and 14–17 keep the
                // default width.
                workSheet.Column(1).Width = 6;
                workSheet.Column(2).Width = 12;
                workSheet.Column(3).Width = 9;
                workSheet.Column(4).Width = 9;
                workSheet.Column(5).Width = 9;
                workSheet.Column(6).Width = 9;
                workSheet.Column(7).Width = 9;
                workSheet.Column(8).Width = 9;
                workSheet.Column(13).Width = 15;

                // row is the single cursor for the whole layout. Every block below either writes
                // at row + offset or advances row, so changing one block's height shifts
                // everything after it.
                int row = 1;
                int column = 7;

                DateTime now = DateTimeUtil.Now;

                int fontSizeSectionTitle = 8;
                int fontSizeReportTitle = 7;

                // 17 is the number of detail columns written in the header below, from VEÍCULO to
                // COMENTÁRIOS. Full-width bands merge up to this column so they line up with the
                // table.
                int mergeColumnsTo = 17;

                // company is passed only to InsertLogo. Nothing else in this method reads it, and
                // the call comes before any cell text is written.
                InsertLogo(company, workSheet);

                // TITULO DO RELATORIO

                workSheet.Cells[row, 1].Value = title.ToUpper();
                // The end row is the literal 1. It matches row only because row is still 1 at this
                // point.
                workSheet.Cells[row, 1, 1, mergeColumnsTo].Merge = true;
                workSheet.Cells[row, 1, 1, mergeColumnsTo].Style.Font.Bold = true;
                workSheet.Cells[row, 1, 1, mergeColumnsTo].Style.Font.Size = fontSizeSectionTitle;
                workSheet.Cells[row, 1, 1, mergeColumnsTo].Style.Font.VerticalAlign = ExcelVerticalAlignmentFont.Baseline;
                workSheet.Cells[row, 1, 1, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;

                workSheet.Cells[row, 1, 1, mergeColumnsTo].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                workSheet.Cells[row, 1, 1, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.Black);
                workSheet.Cells[row, 1, 1, mergeColumnsTo].Style.Font.Color.SetColor(Color.White);


                // MERGE E FORMATA LINHAS VAZIAS.
                workSheet.Cells[row + 1, 1, row + 1, mergeColumnsTo].Merge = true;

                // Rows 2 to 7 are each merged across all 17 columns and filled white. Row 6 (row +
                // 5) carries the period text and the others stay empty.
                workSheet.Cells[row + 2, 1, row + 2, mergeColumnsTo].Merge = true;
                workSheet.Cells[row + 2, 1, row + 2, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 2, 1, row + 2, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 3, 1, row + 3, mergeColumnsTo].Merge = true;
                workSheet.Cells[row + 3, 1, row + 3, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 3, 1, row + 3, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.White);

                workSheet.Cells[row + 4, 1, row + 4, mergeColumnsTo].Merge = true;
                workSheet.Cells[row + 4, 1, row + 4, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 4, 1, row + 4, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.White);

                // startDate and endDate are inserted exactly as given, with no parsing or
                // reformatting.
                workSheet.Cells[row + 5, 1].Value = @"Relatório de Utilização De " + startDate + " até " + endDate;
                workSheet.Cells[row + 5, 1].Style.Font.Size = fontSizeReportTitle;
                workSheet.Cells[row + 5, 1].Style.Font.Bold = true;
                workSheet.Cells[row + 5, 1, row + 5, mergeColumnsTo].Merge = true;
                workSheet.Cells[row + 5, 1, row + 5, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 5, 1, row + 5, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.White);

                workSheet.Cells[row + 6, 1, row + 6, mergeColumnsTo].Merge = true;
                workSheet.Cells[row + 6, 1, row + 6, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 6, 1, row + 6, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.White);

                // The two increments take row from 1 to 3 and then to 8. The column header
                // therefore sits on row 8, just below the blank row 7, and the first trip lands on
                // row 9.
                row += 2;
                // --------------------- FIM CAMPOS CABECALHO ---------------------- //

                row += 5;

                column = 1;

                // Each label takes the next column, so column ends at 17. The styled range that
                // follows reuses that final value as its right edge.
                workSheet.Cells[row, column].Value = "VEÍCULO";
                column++;
                workSheet.Cells[row, column].Value = "MOTORISTA";
                column++;
                workSheet.Cells[row, column].Value = "SAÍDA";
                column++;
                workSheet.Cells[row, column].Value = "HORA";
                column++;
                workSheet.Cells[row, column].Value = "KM SAÍDA";
                column++;
                workSheet.Cells[row, column].Value = "CHEGADA";
                column++;
                workSheet.Cells[row, column].Value = "HORA";
                column++;
                workSheet.Cells[row, column].Value = "KM CHEGADA";
                column++;
                workSheet.Cells[row, column].Value = "PERIODO";
                column++;
                workSheet.Cells[row, column].Value = "KM RODADO";
                column++;
                workSheet.Cells[row, column].Value = "VEL. MÉDIA";
                column++;
                workSheet.Cells[row, column].Value = "LIGADO PARADO";
                column++;
                workSheet.Cells[row, column].Value = "MOTOR OCIOSO";
                column++;
                workSheet.Cells[row, column].Value = "ORIGEM";
                column++;
                workSheet.Cells[row, column].Value = "DESTINO";
                column++;
                workSheet.Cells[row, column].Value = "GRUPO DE MOTORISTA";
                column++;
                workSheet.Cells[row, column].Value = "COMENTÁRIOS";

                // Styles the header row 8, columns 1 to column (17), as one range. Disposing the
                // range object does not remove the styles already applied.
                using (ExcelRange headerCells = workSheet.Cells[row, 1, row, column])
                {
                    headerCells.Style.Font.Bold = true;
                    headerCells.Style.Font.Size = fontSizeReportTitle;
                    headerCells.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    headerCells.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    headerCells.Style.Font.Color.SetColor(Color.White);
                }

                // Running total for the row under the detail table. It adds each trip's kilometres
                // as rounded to two decimals, not the raw values.
                double kmTotal = 0;

                // Writes one row per trip in list order. The list is not sorted or grouped here.
                // With an empty list nothing is written, row stays at 8, and the total row shows
                // 0,00.
                foreach (var tracker in data)
                {
                    row++;

                    // kms
                    var kmStr = !boolOutsidePeriod
                        ? tracker.Distance.Total.HasValue
                            ? Math.Round(tracker.Distance.Total.Value, 2).ToString()
                            : ""
                        : tracker.Distance.RunningOutsidePeriod.HasValue
                            ? Math.Round(tracker.Distance.RunningOutsidePeriod.Value, 2).ToString()
                            : "";

                    // VEÍCULO
                    workSheet.Cells[row, 1].Value = tracker.DeviceName;
                    workSheet.Cells[row, 1].Style.Font.Size = fontSizeReportTitle;

                    // MOTORISTA
                    workSheet.Cells[row, 2].Value = tracker.DriverName;
                    workSheet.Cells[row, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 2].Style.Font.Size = fontSizeReportTitle;

                    // SAÍDA
                    workSheet.Cells[row, 3].Value = !boolOutsidePeriod ? tracker.LocalStartTime.ToString("dd/MM/yyyy") : tracker.LocalStartTimeOutsidePeriod.Value.ToString("dd/MM/yyyy");
                    workSheet.Cells[row, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 3].Style.Font.Size = fontSizeReportTitle;

                    // HORA
                    workSheet.Cells[row, 4].Value = !boolOutsidePeriod ? tracker.LocalStartTime.ToString("HH:mm:ss") : tracker.LocalStartTimeOutsidePeriod.Value.ToString("HH:mm:ss");
                    workSheet.Cells[row, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 4].Style.Font.Size = fontSizeReportTitle;

                    // KM INICIAL
                    workSheet.Cells[row, 5].Value = !boolOutsidePeriod ?
                        tracker.Distance.StartOdometer.HasValue
                        ? Math.Round(tracker.Distance.StartOdometer.Value, 2).ToString()
                        : ""
                            : tracker.Distance.StartOdometerOutsidePeriod.HasValue
                            ? Math.Round(tracker.Distance.StartOdometerOutsidePeriod.Value, 2).ToString()
                            : "";
                    workSheet.Cells[row, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 5].Style.Font.Size = fontSizeReportTitle;

                    // CHEGADA
                    workSheet.Cells[row, 6].Value = !boolOutsidePeriod ? tracker.LocalEndTime.ToString("dd/MM/yyyy") : tracker.LocalEndTimeOutsidePeriod.Value.ToString("dd/MM/yyyy");
                    workSheet.Cells[row, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 6].Style.Font.Size = fontSizeReportTitle;

                    // HORA
                    workSheet.Cells[row, 7].Value = !boolOutsidePeriod ? tracker.LocalEndTime.ToString("HH:mm:ss") : tracker.LocalEndTimeOutsidePeriod.Value.ToString("HH:mm:ss");
                    workSheet.Cells[row, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 7].Style.Font.Size = fontSizeReportTitle;

                    // KM FINAL
                    workSheet.Cells[row, 8].Value = !boolOutsidePeriod ? tracker.Distance.EndOdometer.HasValue
                        ? Math.Round(tracker.Distance.EndOdometer.Value, 2).ToString()
                        : ""
                    : tracker.Distance.EndOdometerOutsidePeriod.HasValue
                        ? Math.Round(tracker.Distance.EndOdometerOutsidePeriod.Value, 2).ToString()
                        : "";
                    workSheet.Cells[row, 8].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    workSheet.Cells[row, 8].Style.Font.Size = fontSizeReportTitle;

                    // PERÍODO
                    workSheet.Cells[row, 9].Value = boolOutsidePeriod ? tracker.Duration != null ? tracker.Duration.RunningOutsidePeriodFormatted : "" : tracker.TotalTimeFormatted ?? "";
                    workSheet.Cells[row, 9].Style.Font.Size = fontSizeReportTitle - 1;

                    // KM RODADO
                    workSheet.Cells[row, 10].Value = (kmStr.Replace(".", ",") ?? "");
                    workSheet.Cells[row, 10].Style.Font.Size = fontSizeReportTitle - 1;

                    // VEL. MÉDIA
                    workSheet.Cells[row, 11].Value = boolOutsidePeriod ? tracker.Common != null && tracker.Common.AverageSpeedOutsidePeriod.HasValue ? Math.Round(tracker.Common.AverageSpeedOutsidePeriod.Value, 2).ToString() : string.Empty : tracker.Common != null && tracker.Common.AverageSpeed.HasValue ? Math.Round(tracker.Common.AverageSpeed.Value, 2).ToString() : string.Empty;
                    workSheet.Cells[row, 11].Style.Font.Size = fontSizeReportTitle - 1;

                    // LIGADO PARADO
                    workSheet.Cells[row, 12].Value = boolOutsidePeriod ? tracker.Duration?.IdlingOutsidePeriodFormatted ?? string.Empty : tracker.Duration?.IdlingFormatted ?? string.Empty;
                    workSheet.Cells[row, 12].Style.Font.Size = fontSizeReportTitle - 1;

                    // MOTOR OCIOSO
                    workSheet.Cells[row, 13].Value = boolOutsidePeriod ? tracker.Duration?.IdlingToleranceOutsidePeriodFormatted ?? string.Empty : tracker.Duration?.IdlingToleranceFormatted ?? string.Empty;
                    workSheet.Cells[row, 13].Style.Font.Size = fontSizeReportTitle - 1;

                    // ORIGEM
                    workSheet.Cells[row, 14].Value = boolOutsidePeriod ? tracker.Location?.StartOutsidePeriod?.FullAddress ?? "" : tracker.FirstArea?.Name ?? tracker.Location?.Start?.FullAddress ?? "";
                    workSheet.Cells[row, 14].Style.Font.Size = fontSizeReportTitle - 1;

                    // DESTINO
                    workSheet.Cells[row, 15].Value = boolOutsidePeriod ? tracker.Location?.EndOutsidePeriod?.FullAddress ?? "" : tracker.LastArea?.Name ?? tracker.Location?.End?.FullAddress ?? "";
                    workSheet.Cells[row, 15].Style.Font.Size = fontSizeReportTitle - 1;

                    // GRUPO DE MOTORISTA
                    workSheet.Cells[row, 16].Value = tracker.DriverGroup;
                    workSheet.Cells[row, 16].Style.Font.Size = fontSizeReportTitle - 1;

                    // All comment descriptions of the trip are joined with ", " into the
                    // COMENTÁRIOS column. A null or empty list gives an empty cell.
                    workSheet.Cells[row, 17].Value = (tracker.CommentsList != null && tracker.CommentsList.Count > 0) ? string.Join(", ", tracker.CommentsList.Select(x => x.DescriptionDecoded)) : string.Empty;
                    workSheet.Cells[row, 17].Style.Font.Size = fontSizeReportTitle - 1;

                    // The total is summed from the already rounded, current-culture-formatted string, so
                    // each trip counts as its 2-decimal value. For example 10.004 + 10.004 gives
                    // 20.00, not 20.008. The parse uses CurrentCulture because kmStr comes from
                    // ToString() under the current culture, so a comma decimal separator is read
                    // back as a decimal separator.
                    if (!string.IsNullOrEmpty(kmStr))
                        kmTotal += double.Parse(kmStr, System.Globalization.CultureInfo.CurrentCulture);
                }

                // linha vazia
                workSheet.Cells[row + 1, 1, row + 1, 6].Merge = true;
                workSheet.Cells[row + 1, 1, row + 1, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 1, 1, row + 1, 6].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 1, 1, row + 1, 6].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 1, row + 1, 6].Style.Border.Top.Color.SetColor(Color.LightGray);

                workSheet.Cells[row + 1, 8, row + 1, mergeColumnsTo].Merge = true;
                workSheet.Cells[row + 1, 8, row + 1, mergeColumnsTo].Style.Font.Size = fontSizeReportTitle;
                workSheet.Cells[row + 1, 8, row + 1, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 1, 8, row + 1, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 1, 8, row + 1, mergeColumnsTo].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 8, row + 1, mergeColumnsTo].Style.Border.Top.Color.SetColor(Color.LightGray);
                workSheet.Cells[row + 1, 8, row + 1, mergeColumnsTo].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 8, row + 1, mergeColumnsTo].Style.Border.Right.Color.SetColor(Color.LightGray);

                // total kms
                workSheet.Cells[row + 1, 7, row + 1, 7].Merge = true;
                // F2 always prints two decimals, so 20 becomes "20.00" and then "20,00" when the
                // culture uses a dot. The cell holds text, not a number.
                workSheet.Cells[row + 1, 7, row + 1, 7].Value = Math.Round(kmTotal, 2).ToString("F2").Replace(".", ",");

                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Font.Size = fontSizeReportTitle;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Fill.BackgroundColor.SetColor(Color.White);
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Left.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Left.Color.SetColor(Color.LightGray);
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Right.Color.SetColor(Color.LightGray);
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.Border.Top.Color.SetColor(Color.LightGray);
                workSheet.Cells[row + 1, 7, row + 1, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;


                // linha vazia
                workSheet.Cells[row + 2, 1, row + 3, mergeColumnsTo].Merge = true;
                workSheet.Cells[row + 1, 1, row + 3, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row + 1, 1, row + 3, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.White);

                // Adds a light-gray right border to every cell from the total row through row + 8,
                // which reaches down into the signature block.
                workSheet.Cells[row + 1, 1, row + 8, mergeColumnsTo].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                workSheet.Cells[row + 1, 1, row + 8, mergeColumnsTo].Style.Border.Right.Color.SetColor(Color.LightGray);


                // TEXTOS ADICIONAIS
                row += 4;

                // The underscore run and "OBSERVAÇÕES" below it form a signature-style line in
                // columns 1–4. Both rows are merged across those columns a few lines down.
                workSheet.Cells[row + 1, 1].Value = "__________________________________________________________________________________";
                workSheet.Cells[row + 1, 1].Style.Font.Bold = true;

                workSheet.Cells[row + 2, 1].Value = "OBSERVAÇÕES";
                workSheet.Cells[row + 2, 2].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                workSheet.Cells[row, 1, row, mergeColumnsTo].Merge = true;
                workSheet.Cells[row, 1, row, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.White);

                // 1 RESPONSAVEL LINHA 
                workSheet.Cells[row + 1, 1, row + 1, 4].Merge = true;
                workSheet.Cells[row + 2, 1, row + 2, 4].Merge = true;

                // Moves row onto the underline row, so the next two signature lines line up with
                // the OBSERVAÇÕES line: columns 5–9 and columns 10–17.
                row++;
                workSheet.Cells[row, 5].Value = "________________________________________________________________";
                workSheet.Cells[row, 5].Style.Font.Bold = true;

                workSheet.Cells[row + 1, 5].Value = "RESPONSÁVEL PELO VEÍCULO";
                workSheet.Cells[row + 1, 5].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                workSheet.Cells[row, 5, row, 9].Merge = true;
                workSheet.Cells[row + 1, 5, row + 1, 9].Merge = true;

                workSheet.Cells[row, mergeColumnsTo].Value = "______________________________________________________";
                workSheet.Cells[row, mergeColumnsTo].Style.Font.Bold = true;

                workSheet.Cells[row + 1, 10].Value = "TRANSPORTES";
                workSheet.Cells[row + 1, 10].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                workSheet.Cells[row, 10, row, mergeColumnsTo].Merge = true;
                workSheet.Cells[row + 1, 10, row + 1, mergeColumnsTo].Merge = true;


                // Two merged white spacer rows come first, then a full-width black bar marks the
                // end of the trip section.
                row += 2;
                workSheet.Cells[row, 1, row + 1, mergeColumnsTo].Merge = true;
                workSheet.Cells[row, 1, row + 1, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row + 1, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.White);

                row += 2;
                workSheet.Cells[row, 1, row, mergeColumnsTo].Merge = true;
                workSheet.Cells[row, 1, row, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.Black);

                // fim das linhas vazias
                row += 2;

                // ----------- INICIO TOTAIS POR MOTORISTA -------------

                // -------------- CONDUTOR ---------------

                workSheet.Cells[row, 1, row, 3].Merge = true;
                workSheet.Cells[row, 1, row, 3].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row, 3].Style.Fill.BackgroundColor.SetColor(Color.Black);

                // CONDUTOR
                workSheet.Cells[row, 1, row, 3].Value = "CONDUTOR";
                workSheet.Cells[row, 1, row, 3].Style.Font.Color.SetColor(Color.White);
                workSheet.Cells[row, 1, row, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                workSheet.Cells[row, 1, row, 3].Style.Font.Bold = true;
                workSheet.Cells[row, 1, row, 3].Style.Font.Size = fontSizeSectionTitle;

                // Total KM RODADO
                workSheet.Cells[row, 4, row, 6].Merge = true;
                workSheet.Cells[row, 4, row, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 4, row, 6].Style.Fill.BackgroundColor.SetColor(Color.Black);

                workSheet.Cells[row, 4, row, 6].Value = "Total KM";

                workSheet.Cells[row, 4, row, 6].Style.Font.Color.SetColor(Color.White);
                workSheet.Cells[row, 4, row, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                workSheet.Cells[row, 4, row, 6].Style.Font.Bold = true;
                workSheet.Cells[row, 4, row, 6].Style.Font.Size = fontSizeSectionTitle;


                // --------------- --------- -------------

                // ---------------- VEÍCULO ------------
                workSheet.Cells[row, 8, row, 10].Merge = true;
                workSheet.Cells[row, 8, row, 10].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 8, row, 10].Style.Fill.BackgroundColor.SetColor(Color.Black);

                workSheet.Cells[row, 8, row, 10].Value = "Veículo";

                workSheet.Cells[row, 8, row, 10].Style.Font.Color.SetColor(Color.White);
                workSheet.Cells[row, 8, row, 10].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                workSheet.Cells[row, 8, row, 10].Style.Font.Bold = true;
                workSheet.Cells[row, 8, row, 10].Style.Font.Size = fontSizeSectionTitle;

                // Total KM RODADO
                workSheet.Cells[row, 11, row, mergeColumnsTo].Merge = true;
                workSheet.Cells[row, 11, row, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 11, row, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.Black);

                workSheet.Cells[row, 11, row, mergeColumnsTo].Value = "Total KM";

                workSheet.Cells[row, 11, row, mergeColumnsTo].Style.Font.Color.SetColor(Color.White);
                workSheet.Cells[row, 11, row, mergeColumnsTo].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                workSheet.Cells[row, 11, row, mergeColumnsTo].Style.Font.Bold = true;
                workSheet.Cells[row, 11, row, mergeColumnsTo].Style.Font.Size = fontSizeSectionTitle;
                // ------------ --------- ------------


                var gaguina = data.GroupBy(y => new { y.DriverId })
                                  .Select(x => new
                                  {
                                      x.Key.DriverId,
                                      kmByDriver = !boolOutsidePeriod ? x.Sum(y => y.Distance?.Total ?? 0) : x.Sum(y => y.Distance?.RunningOutsidePeriod ?? 0),
                                      driverName = x.First().DriverName
                                  })
                                  .OrderByDescending(x => x.kmByDriver).ToList();

                // Sums the unrounded per-driver km, so this total can differ from kmTotal. For
                // example, two trips of 10.004 give kmTotal 20.00, but this total is 20.008, which
                // shows as 20.01.
                double totalKmCondutor = 0;

                foreach (var item in gaguina)
                {
                    row++;

                    // motorista
                    workSheet.Cells[row, 1].Value = item.driverName;
                    workSheet.Cells[row, 1].Style.Font.Size = fontSizeReportTitle;
                    workSheet.Cells[row, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    column++;
                    workSheet.Cells[row, 1, row, 3].Merge = true;

                    // km condutor
                    workSheet.Cells[row, 4].Value = Math.Round(item.kmByDriver, 2).ToString();
                    workSheet.Cells[row, 4].Style.Font.Size = fontSizeReportTitle;
                    workSheet.Cells[row, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    column++;
                    workSheet.Cells[row, 4, row, 6].Merge = true;

                    totalKmCondutor += item.kmByDriver;
                }

                // TOTAL KM CONDUTOR
                row++;
                workSheet.Cells[row, 1, row, 6].Merge = true;
                // The grand total is written as a rounded double rather than a string, so Excel
                // stores it as a number.
                workSheet.Cells[row, 1, row, 6].Value = Math.Round(totalKmCondutor, 2);
                workSheet.Cells[row, 1, row, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                workSheet.Cells[row, 1, row, 6].Style.Font.Bold = true;
                workSheet.Cells[row, 1, row, 6].Style.Font.Size = fontSizeSectionTitle;

                // separador de totais->condutor para totais->veículos
                row++;
                workSheet.Cells[row, 1, row, 6].Merge = true;
                workSheet.Cells[row, 1, row, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 1, row, 6].Style.Fill.BackgroundColor.SetColor(Color.Black);

                // Moves row back to the shared header row so the vehicle rows fill the same rows
                // as the driver rows. Example: with the header at R and 3 drivers, the driver
                // rows, total and separator end at R + 5. Subtracting 3 + 2 returns to R, and the
                // first vehicle lands on R + 1.
                row -= gaguina.Count() + 2;

                // totais por veiculo
                var listVehicle = data.GroupBy(y => new { y.DeviceId })
                               .Select(x => new
                               {
                                   x.Key.DeviceId,
                                   kmByDevice = !boolOutsidePeriod ? x.Sum(y => y.Distance?.Total ?? 0) : x.Sum(y => y.Distance?.RunningOutsidePeriod ?? 0),
                                   deviceName = x.First().DeviceName
                               })
                               .OrderByDescending(x => x.kmByDevice);

                // As with the driver total, this sums the unrounded per-vehicle km, so it matches
                // the driver total apart from float order effects.
                double totalKmVehicle = 0;

                foreach (var item in listVehicle)
                {
                    row++;

                    // nome do veiculo
                    workSheet.Cells[row, 8].Value = item.deviceName;
                    workSheet.Cells[row, 8].Style.Font.Size = fontSizeReportTitle;
                    workSheet.Cells[row, 8].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    column++;
                    workSheet.Cells[row, 8, row, 10].Merge = true;

                    // km do veiculo
                    workSheet.Cells[row, 11].Value = Math.Round(item.kmByDevice, 2).ToString();
                    workSheet.Cells[row, 11].Style.Font.Size = fontSizeReportTitle;
                    workSheet.Cells[row, 11].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    column++;
                    workSheet.Cells[row, 11, row, mergeColumnsTo].Merge = true;

                    totalKmVehicle += item.kmByDevice;
                }

                // The vehicle total row and black separator follow the vehicle list. When driver
                // and vehicle counts differ, the two tables end on different rows.
                row++;
                workSheet.Cells[row, 8, row, mergeColumnsTo].Merge = true;
                workSheet.Cells[row, 8, row, mergeColumnsTo].Value = Math.Round(totalKmVehicle, 2);
                workSheet.Cells[row, 8, row, mergeColumnsTo].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                workSheet.Cells[row, 8, row, mergeColumnsTo].Style.Font.Bold = true;
                workSheet.Cells[row, 8, row, mergeColumnsTo].Style.Font.Size = fontSizeSectionTitle;

                row++;
                workSheet.Cells[row, 8, row, mergeColumnsTo].Merge = true;
                workSheet.Cells[row, 8, row, mergeColumnsTo].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[row, 8, row, mergeColumnsTo].Style.Fill.BackgroundColor.SetColor(Color.Black);

                // ---------------- FIM TOTAIS POR MOTORISTA -------------

                excel.Save();
                // Save writes the workbook into the package stream. Rewinding it first lets CopyTo
                // copy all the bytes. The returned stream's Position is left at its end, so a
                // reader must reset it to 0 before reading.
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(memoryStream);
            }

            return memoryStream;
        }
    }
}
