/*
 * Builds an Excel workbook in memory with EPPlus and returns it as a MemoryStream. One worksheet
 * gets a merged black title row, then one block for each element of a list of dynamic trip
 * records. Each block has labelled summary rows followed by a small event table. The method then
 * calls InsertLogo from the ExcelBase parent with the company and the sheet, saves the package,
 * and copies its bytes out before the package is disposed.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// title names the worksheet and fills the header row. group picks whether each block is
        /// labelled by driver (true) or by device (false). data must not be null because its Count
        /// is read, and each element is used through dynamic binding, so a missing member fails at
        /// run time with a RuntimeBinderException.
        /// </summary>
        public static MemoryStream ReportTelemetryTripForExcel(Domain.Company company, String title, List<Object> data, Boolean group)
        {
            MemoryStream stream = new MemoryStream();
            // The package is disposed at the end of this block, which is why its bytes are copied
            // into a separate stream before it closes.
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet planilha = excelPackage.Workbook.Worksheets.Add(title);

                // linha is the single cursor for the current row and runs across all blocks, so
                // every later row number is relative to it.
                Int32 linha = 1;
                // 14 columns is the width of the title merge and of the border band around each
                // block.
                Int32 colunaFinal = 14;

                planilha.Cells[linha, 1].Value = title.ToUpper();
                planilha.Cells[linha, 1, linha, colunaFinal].Merge = true;
                planilha.Cells[linha, 1, linha, colunaFinal].Style.Font.Bold = true;
                planilha.Cells[linha, 1, linha, colunaFinal].Style.Font.Size = 8;
                planilha.Cells[linha, 1, linha, colunaFinal].Style.Fill.PatternType = ExcelFillStyle.Solid;
                planilha.Cells[linha, 1, linha, colunaFinal].Style.Fill.BackgroundColor.SetColor(Color.Black);
                planilha.Cells[linha, 1, linha, colunaFinal].Style.Font.Color.SetColor(Color.White);

                // With an empty list the sheet holds only the title row and whatever InsertLogo
                // adds.
                if (data.Count > 0)
                {
                    // Tracing the first element: linha becomes 2, and borders cover rows 2 to 11.
                    // The name and score go on row 5 and the four detail rows on 7 to 10. The
                    // slow-running band is on 11, the table header on 12, and the six event rows
                    // on 13 to 18. The next element therefore starts at row 19.
                    foreach (dynamic item in data)
                    {
                        ++linha;

                        // The ten-row range from linha to linha + 9 gets thin white right, bottom
                        // and top borders. The rows after it hold the event table and fall outside
                        // this range.
                        planilha.Cells[linha, 1, linha + 9, colunaFinal].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        planilha.Cells[linha, 1, linha + 9, colunaFinal].Style.Border.Right.Color.SetColor(Color.White);
                        planilha.Cells[linha, 1, linha + 9, colunaFinal].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                        planilha.Cells[linha, 1, linha + 9, colunaFinal].Style.Border.Bottom.Color.SetColor(Color.White);
                        planilha.Cells[linha, 1, linha + 9, colunaFinal].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                        planilha.Cells[linha, 1, linha + 9, colunaFinal].Style.Border.Top.Color.SetColor(Color.White);

                        // Skipping 3 rows leaves the first rows of the bordered band empty above
                        // the name line.
                        linha += 3;

                        // group decides which record member labels the block. An item whose chosen
                        // member is null shows "-".
                        planilha.Cells[linha, 1].Value = !group ? (item.DeviceName.Value ?? "-") : (item.DriverName.Value ?? "-");
                        planilha.Cells[linha, 1].Style.Font.Bold = true;
                        // The score is placed in column 12 of the name row and rounded to two
                        // decimals, so 7.456 prints as 7.46. A null score prints "-".
                        planilha.Cells[linha, 12].RichText.Add("Nota: ").Bold = true; planilha.Cells[linha, 12].RichText.Add(item.Score.Value != null ? Math.Round((Double)item.Score.Value, 2).ToString() : "-").Bold = false;
                        linha += 2;
                        // Each detail row puts four label/value pairs at columns 1, 4, 7 and 10,
                        // using rich text so only the label is bold. Dates print with day first
                        // and a 24-hour time.
                        planilha.Cells[linha, 1].RichText.Add("Data Início: ").Bold = true; planilha.Cells[linha, 1].RichText.Add(item.LocalStartTime.Value.ToString("dd/MM/yyyy HH:mm") ?? "-").Bold = false;
                        planilha.Cells[linha, 4].RichText.Add("Total: ").Bold = true; planilha.Cells[linha, 4].RichText.Add(item.TotalTimeFormatted.Value ?? "-").Bold = false;
                        planilha.Cells[linha, 7].RichText.Add("Consumo Total: ").Bold = true; planilha.Cells[linha, 7].RichText.Add(item.FuelConsumption.Value.ToString() ?? "-").Bold = false;
                        // An RPM band is shown only when its formatted time is non-empty, and it
                        // is then joined with its percentage. For example, "01:20" with 35 becomes
                        // "01:20 (35%)". Otherwise the cell shows "-".
                        planilha.Cells[linha, 10].RichText.Add("Faixa Vermelha: ").Bold = true; planilha.Cells[linha, 10].RichText.Add(!String.IsNullOrEmpty(item.RpmDangerFormatted.Value) ? item.RpmDangerFormatted.Value.ToString() + " (" + item.RpmDangerPercent.Value.ToString() + "%)" : "-").Bold = false;

                        linha++;
                        planilha.Cells[linha, 1].RichText.Add("Data Fim: ").Bold = true; planilha.Cells[linha, 1].RichText.Add(item.LocalEndTime.Value.ToString("dd/MM/yyyy HH:mm") ?? "-").Bold = false;
                        planilha.Cells[linha, 4].RichText.Add("Motor Ligado: ").Bold = true; planilha.Cells[linha, 4].RichText.Add(item.EngineFormatted.Value ?? "-").Bold = false;
                        planilha.Cells[linha, 7].RichText.Add("Consumo Ocioso: ").Bold = true; planilha.Cells[linha, 7].RichText.Add(item.IdlingFuelConsumption.Value.ToString() ?? "-").Bold = false;
                        planilha.Cells[linha, 10].RichText.Add("Faixa Verde: ").Bold = true; planilha.Cells[linha, 10].RichText.Add(!String.IsNullOrEmpty(item.RpmTorqueFormatted.Value) ? item.RpmTorqueFormatted.Value.ToString() + " (" + item.RpmTorquePercent.Value.ToString() + "%)" : "-").Bold = false;

                        linha++;
                        planilha.Cells[linha, 1].RichText.Add("Dias Operação: ").Bold = true; planilha.Cells[linha, 1].RichText.Add(item.TotalDays.Value.ToString() ?? "-").Bold = false;
                        planilha.Cells[linha, 4].RichText.Add("Motor Movendo: ").Bold = true; planilha.Cells[linha, 4].RichText.Add(item.MovingFormatted.Value ?? "-").Bold = false;
                        // The average is rounded to two decimals the same way as the score. For
                        // example, 3.14159 becomes 3.14.
                        planilha.Cells[linha, 7].RichText.Add("Média: ").Bold = true; planilha.Cells[linha, 7].RichText.Add(item.AKilometersPerLiterverage.Value != null ? Math.Round((Double)item.AKilometersPerLiterverage.Value, 2).ToString() : "-").Bold = false;
                        planilha.Cells[linha, 10].RichText.Add("Faixa Amarela: ").Bold = true; planilha.Cells[linha, 10].RichText.Add(!String.IsNullOrEmpty(item.RpmPowerFormatted.Value) ? item.RpmPowerFormatted.Value.ToString() + " (" + item.RpmPowerPercent.Value.ToString() + "%)" : "-").Bold = false;

                        linha++;
                        planilha.Cells[linha, 1].RichText.Add("KM Total: ").Bold = true; planilha.Cells[linha, 1].RichText.Add(item.TotalOdometer.Value.ToString() ?? "-").Bold = false;
                        planilha.Cells[linha, 4].RichText.Add("Motor Ocioso: ").Bold = true; planilha.Cells[linha, 4].RichText.Add(item.IdlingToleranceFormatted.Value ?? "-").Bold = false;
                        planilha.Cells[linha, 7].RichText.Add("CO2: ").Bold = true; planilha.Cells[linha, 7].RichText.Add(item.CO2Emission.Value.ToString() ?? "-").Bold = false;
                        planilha.Cells[linha, 10].RichText.Add("Freio Motor: ").Bold = true; planilha.Cells[linha, 10].RichText.Add(!String.IsNullOrEmpty(item.RpmRetarderFormatted.Value) ? item.RpmRetarderFormatted.Value.ToString() + " (" + item.RpmRetarderPercent.Value.ToString() + "%)" : "-").Bold = false;

                        linha++;
                        // The fifth RPM band sits alone on its own row in column 10, with the
                        // other three label columns left empty.
                        planilha.Cells[linha, 10].RichText.Add("Marcha Lenta: ").Bold = true; planilha.Cells[linha, 10].RichText.Add(!String.IsNullOrEmpty(item.RpmSlowRunningFormatted.Value) ? item.RpmSlowRunningFormatted.Value.ToString() + " (" + item.RpmSlowRunningPercent.Value.ToString() + "%)" : "-").Bold = false;

                        linha++;
                        // linhaInicial marks the header row so that the whole table can be centred
                        // in one range after its rows are written.
                        Int32 linhaInicial = linha;
                        Int32 coluna = 1;
                        // The table has four columns, each made of two merged cells: 1–2, 3–4, 5–6
                        // and 7–8. coluna moves by 2 after each one and is left at 7.
                        planilha.Cells[linha, coluna].Value = "Tipos"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "Qtde"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "Tempo Total"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "Máximo"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true;
                        // The header styling covers columns 1 to coluna, that is 1 to 7, which
                        // reaches the first cell of the last merged pair.
                        using (ExcelRange range = planilha.Cells[linha, 1, linha, coluna])
                        {
                            range.Style.Font.Bold = true;
                            range.Style.Font.Color.SetColor(Color.White);
                            range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                            range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                        }
                        linha++;
                        // coluna is reset to 1 at the start of every table row, because each row
                        // rebuilds the same four merged pairs from the left.
                        coluna = 1;
                        planilha.Cells[linha, coluna].Value = "Velocidade"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = item.NumberSpeedExceed.Value.ToString() ?? "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        // For this event type only the count comes from the record, and the time
                        // and maximum cells are fixed to "-".
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true;

                        linha++;
                        coluna = 1;
                        planilha.Cells[linha, coluna].Value = "Motor Ocioso"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = item.NumberIdlingTime.Value.ToString() ?? "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        // The idling row is the only one that fills the time column, using the
                        // same formatted idling value shown in the fourth detail row.
                        planilha.Cells[linha, coluna].Value = item.IdlingToleranceFormatted.Value ?? "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = item.NumberIdlingTime.Value.ToString() ?? "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true;

                        linha++;
                        coluna = 1;
                        planilha.Cells[linha, coluna].Value = "RPM"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = item.NumberRpmExceed.Value.ToString() ?? "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true;

                        linha++;
                        coluna = 1;
                        planilha.Cells[linha, coluna].Value = "Freadas"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = item.NumberDecelerationExceed.Value.ToString() ?? "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true;

                        linha++;
                        coluna = 1;
                        planilha.Cells[linha, coluna].Value = "Arrancadas"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = item.NumberAccelerationExceed.Value.ToString() ?? "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true;

                        linha++;
                        coluna = 1;
                        planilha.Cells[linha, coluna].Value = "Curva Brusca"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = item.NumberCurveExceed.Value.ToString() ?? "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true; coluna += 2;
                        planilha.Cells[linha, coluna].Value = "-"; planilha.Cells[linha, coluna, linha, coluna + 1].Merge = true;

                        // Centering covers the header and all six event rows, from linhaInicial to
                        // the last linha, across columns 1 to coluna.
                        using (ExcelRange range = planilha.Cells[linhaInicial, 1, linha, coluna])
                        {
                            range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        }
                    }
                }

                // InsertLogo runs after every block has been written, receiving the same company
                // and worksheet.
                InsertLogo(company, planilha);

                // Save writes the package into its own Stream. Rewinding that stream to position 0
                // is required, or CopyTo would start at the end and copy nothing.
                excelPackage.Save();
                excelPackage.Stream.Position = 0;
                excelPackage.Stream.CopyTo(stream);
            }
            // After CopyTo the returned stream's Position is at its end, so a reader has to set it
            // back to 0 before reading the workbook.
            return stream;
        }
    }
}
