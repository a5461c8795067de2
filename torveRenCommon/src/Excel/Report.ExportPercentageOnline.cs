/*
 * Builds two fleet reports as single-sheet .xlsx workbooks with EPPlus and returns each as an
 * in-memory stream. Both methods work in the same order: a merged bold title in row 1, the period
 * in row 3, a black header row with white bold text, one data row per list item, autofit of the
 * used columns, a call to InsertLogo with the company and sheet, and then saving. Each package is
 * saved, its internal stream is rewound and the stream is copied out before the using block
 * disposes the package. The percentage report reads item fields by reflection, while the
 * accelerometer report reads them by position.
 */
using OfficeOpenXml;
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Transactions;
using OfficeOpenXml.Drawing;
using System.Reflection;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Exportar relatório de porcentagem online da Frota.
        /// </summary>
        /// <param name="company">Company</param>
        /// <param name="title">Título</param>
        /// <param name="startDate">Data inicial da consulta</param>
        /// <param name="endDate">Data final da consulta</param>
        /// <param name="list">Lista de itens do relatório</param>
        /// <returns>Arquivo .xlsx</returns>
        public static MemoryStream ExportPercentageOnline(Company company, string title, string startDate, string endDate, List<dynamic> list)
        {
            // CopyTo leaves this stream positioned at its end, so a caller must set Position to 0
            // before reading it.
            MemoryStream memoryStream = new MemoryStream();

            using (ExcelPackage excel = new ExcelPackage())
            {
                //Adiciona a aba da planilha
                var worksheet = excel.Workbook.Worksheets.Add("Porcentagem online da Frota");

                //Título do relatório
                worksheet.Cells[1, 1].Value = title;
                // The title spans columns 1 and 2. The merge and the font settings target the same
                // range, so the bold 16pt font applies to the merged cell.
                worksheet.Cells[1, 1, 1, 2].Merge = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Size = 16;

                //Período
                worksheet.Cells[3, 1].Value = "Perído";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = startDate ?? "";
                worksheet.Cells[3, 3].Value = "a";
                worksheet.Cells[3, 4].Value = endDate ?? "";

                //Título das coluna
                int count = 1;
                worksheet.Cells[5, count].Value = "VEÍCULO";
                count++;
                worksheet.Cells[5, count].Value = "GRUPO DO VEÍCULO";
                count++;
                worksheet.Cells[5, count].Value = "PORCENTAGEM ONLINE";
                count++;
                worksheet.Cells[5, count].Value = "DATA DA ÚLTIMA POSIÇÃO";
                
                // count is 4 here, so the styled range is columns 1 to 4 of row 5, matching
                // exactly the headers written above.
                using (var r = worksheet.Cells[5, 1, 5, count])
                {
                    r.Style.Font.Bold = true;
                    r.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    r.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    r.Style.Font.Color.SetColor(Color.White);
                }

                //Item
                int index = 6;
                foreach (var item in list)
                {
                    // Each item must expose public properties named DateTime, DeviceName,
                    // DeviceGroupName and PercentageOnline. GetProperty returns null for a missing
                    // name, and the GetValue call on that null then throws.
                    var lastPositionDate = item.GetType().GetProperty("DateTime").GetValue(item, null);

                    count = 1;
                    worksheet.Cells[index, count].Value = item.GetType().GetProperty("DeviceName").GetValue(item, null);
                    count++;
                    worksheet.Cells[index, count].Value = item.GetType().GetProperty("DeviceGroupName").GetValue(item, null);
                    count++;
                    worksheet.Cells[index, count].Value = item.GetType().GetProperty("PercentageOnline").GetValue(item, null);
                    count++;
                    // The date is stored as its ToString text rather than as a date value, and a
                    // null date gives an empty string. The next line right-aligns the cell because
                    // text would otherwise align left.
                    worksheet.Cells[index, count].Value = lastPositionDate?.ToString() ?? "";
                    worksheet.Cells[index, count].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
                    index++;
                }


                // count is 4 after the loop. It is also 4 when the list is empty, because the
                // header code left it there, so columns 1 to 4 are autofitted either way.
                for (int i = 1; i <= count; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                InsertLogo(company, worksheet);

                // Save writes into the package's own stream and leaves that stream at its end, so
                // without rewinding to 0 CopyTo would copy nothing.
                excel.Save();
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(memoryStream);
            }
            return memoryStream;
        }


        /// <summary>
        /// Exportar relatório de eventos do acelerômetro da Frota.
        /// </summary>
        /// <param name="company">Company</param>
        /// <param name="title">Título</param>
        /// <param name="startDate">Data inicial da consulta</param>
        /// <param name="endDate">Data final da consulta</param>
        /// <param name="list">Lista de eventos do acelerômetro</param>
        /// <param name="total">Totais de eventos por tipo</param>
        /// <returns>Arquivo .xlsx</returns>
        public static MemoryStream AccelerometerEvents(Company company, string title, string startDate, string endDate, List<dynamic> list, List<dynamic> total)
        {
            MemoryStream memoryStream = new MemoryStream();

            using (ExcelPackage excel = new ExcelPackage())
            {
                //Adiciona a aba da planilha
                var worksheet = excel.Workbook.Worksheets.Add("Odometro da Frota");

                //Título do relatório
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 2].Merge = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 2].Style.Font.Size = 16;

                //Período
                worksheet.Cells[3, 1].Value = "Perído";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = startDate ?? "";
                worksheet.Cells[3, 3].Value = "a";
                worksheet.Cells[3, 4].Value = endDate ?? "";

                //Totais
                worksheet.Cells[5, 1].Value = "Eventos de Aceleração Leve";
                worksheet.Cells[5, 1].Style.Font.Bold = true;
                // total must hold at least six entries, read at indexes 0 to 5 for the six rows,
                // and fewer entries throw. Interpolation stores each total as text.
                worksheet.Cells[5, 2].Value = $"{total[0]}";

                worksheet.Cells[6, 1].Value = "Eventos de Aceleração Crítica";
                worksheet.Cells[6, 1].Style.Font.Bold = true;
                worksheet.Cells[6, 2].Value = $"{total[1]}";

                worksheet.Cells[7, 1].Value = "Eventos de Freada Leve";
                worksheet.Cells[7, 1].Style.Font.Bold = true;
                worksheet.Cells[7, 2].Value = $"{total[2]}";

                worksheet.Cells[8, 1].Value = "Eventos de Freada Crítica";
                worksheet.Cells[8, 1].Style.Font.Bold = true;
                worksheet.Cells[8, 2].Value = $"{total[3]}";

                worksheet.Cells[9, 1].Value = "Eventos de Curva Leve";
                worksheet.Cells[9, 1].Style.Font.Bold = true;
                worksheet.Cells[9, 2].Value = $"{total[4]}";

                worksheet.Cells[10, 1].Value = "Eventos de Curva Crítica";
                worksheet.Cells[10, 1].Style.Font.Bold = true;
                worksheet.Cells[10, 2].Value = $"{total[5]}";

                //Título das coluna
                int count = 1;
                worksheet.Cells[12, count].Value = "VEÍCULO";
                count++;
                worksheet.Cells[12, count].Value = "MOTORISTA";
                count++;
                worksheet.Cells[12, count].Value = "ENDEREÇO";
                count++;
                worksheet.Cells[12, count].Value = "TIPO";
                count++;
                worksheet.Cells[12, count].Value = "DATA";

                // count is 5 here, so the header range covers columns 1 to 5 of row 12.
                using (var r = worksheet.Cells[12, 1, 12, count])
                {
                    r.Style.Font.Bold = true;
                    r.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    r.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    r.Style.Font.Color.SetColor(Color.White);
                }

                //Item
                int index = 13;
                foreach (var item in list)
                {
                    count = 1;
                    // Each item must be indexable at positions 0 to 4, which fill the vehicle,
                    // driver, address, type and date columns in that order. Every value is written
                    // as text.
                    for (int i = 0; i < 5; i++)
                    {
                        //Adiciona o conteudo do item
                        worksheet.Cells[index, count].Value = $"{item[i]}";
                        count++;
                    }
                    index++;
                }

                //Faz dimencionamento automatico das colunas com base no tamanho do cabeçalho
                for (int i = 1; i <= count; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                InsertLogo(company, worksheet);

                // This is the same save, rewind and copy sequence as in the percentage report, and
                // it must run inside the using block, before the package is disposed.
                excel.Save();
                excel.Stream.Position = 0;
                excel.Stream.CopyTo(memoryStream);
            }
            return memoryStream;
        }
    }
}
