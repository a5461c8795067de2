/*
 * Builds a one-sheet Excel workbook that summarizes machine statistics and returns it as a
 * MemoryStream. ExportStatisticsResume is the only entry point: it reads the caller's lists of
 * nested DTOs and writes them in a fixed grid. Column A holds the labels, one column follows per
 * machine, then come the percentage, average and total columns. An optional block of named rows
 * with per-column sums goes underneath. All values reach the sheet as ready-formatted strings,
 * except the macro block, whose strings are parsed as pt-BR decimals to produce the sums.
 */
using _torveRen.Common.Domain;
using ExcelDataReader;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// One machine's row of results as display strings; ExportStatisticsResume writes
        /// DeviceName as the header in row 5 and the values one per row down to row 17 in that
        /// machine's own column.
        /// </summary>
        public class EntityStatisticsResumeReport
        {
            public string DeviceName { get; set; }
            public string IgnitionOff { get; set; }
            public string IgnitionOn { get; set; }
            public string Work { get; set; }
            public string Maneuver { get; set; }
            public string Moving { get; set; }
            public string EngineIdle { get; set; }
            public string SpeedWork { get; set; }
            public string RpmWork { get; set; }
            public string Fuel { get; set; }
            public string FuelLH { get; set; }
            public string FuelLHA { get; set; }
            public string ApplicationLKG { get; set; }
            public string ApplicationLKGHA { get; set; }
            public string Odometer { get; set; }
            public string Area { get; set; }
            public string AreaHAH { get; set; }
        }

        /// <summary>
        /// Totals strings for the "Totais" column; TotalDays is also joined into the label in
        /// column A row 18 for every element of the list.
        /// </summary>
        public class EntityStatisticsResumeReportTotals
        {
            public string IgnitionOffTotals { get; set; }
            public string IgnitionOnTotals { get; set; }
            public string WorkTotals { get; set; }
            public string ManeuverTotals { get; set; }
            public string MovingTotals { get; set; }
            public string EngineIdleTotals { get; set; }
            public string SpeedWorkTotals { get; set; }
            public string RpmWorkTotals { get; set; }
            public string FuelTotals { get; set; }
            public string FuelLHTotals { get; set; }
            public string FuelLHATotals { get; set; }
            public string ApplicationLKGTotals { get; set; }
            public string ApplicationLKGHATotals { get; set; }
            public string OdometerTotals { get; set; }
            public string AreaTotals { get; set; }
            public string AreaHAHTotals { get; set; }
            public string TotalDays { get; set; }
        }

        /// <summary>
        /// Averages strings for the "Média" column, which is written only when there is more than
        /// one machine.
        /// </summary>
        public class EntityStatisticsResumeReportAverages
        {
            public string IgnitionOffAverages { get; set; }
            public string IgnitionOnAverages { get; set; }
            public string WorkAverages { get; set; }
            public string ManeuverAverages { get; set; }
            public string MovingAverages { get; set; }
            public string EngineIdleAverages { get; set; }
            public string SpeedWorkAverages { get; set; }
            public string RpmWorkAverages { get; set; }
            public string FuelAverages { get; set; }
            public string FuelLHAverages { get; set; }
            public string FuelLHAAverages { get; set; }
            public string ApplicationLKGAverages { get; set; }
            public string ApplicationLKGHAAverages { get; set; }
            public string OdometerAverages { get; set; }
            public string AreaAverages { get; set; }
            public string AreaHAHAverages { get; set; }
        }

        /// <summary>
        /// Holds only the six time-based measures, so the "Horas em porcentagem" column fills rows
        /// 6 to 11 and leaves the lower rows empty.
        /// </summary>
        public class EntityStatisticsResumeReportPercent
        {
            public string IgnitionOffPercent { get; set; }
            public string IgnitionOnPercent { get; set; }
            public string WorkPercent { get; set; }
            public string ManeuverPercent { get; set; }
            public string MovingPercent { get; set; }
            public string EngineIdlePercent { get; set; }
        }

        /// <summary>
        /// One named line of the "Apontamentos" block, with its name in column A and each entry of
        /// Values in the next columns.
        /// </summary>
        public class EntityStatistcsResumeReportMacros
        {
            public string Name { get; set; }
            /// <summary>
            /// Each entry must be "-" or a number in pt-BR form such as "1.234,5", or the export
            /// throws while summing.
            /// </summary>
            public List<string> Values { get; set; }
        }

        /// <summary>
        /// Returns a new stream holding the saved workbook. The stream's position is at its end, so
        /// a reader must rewind it first. Every list argument must be non-null, because each one is
        /// enumerated even when it is empty.
        /// </summary>
        public static MemoryStream ExportStatisticsResume(Company company, string title, List<EntityStatisticsResumeReport> listMachine, List<EntityStatisticsResumeReportPercent> listPercentages, List<EntityStatisticsResumeReportAverages> listAverages, List<EntityStatisticsResumeReportTotals> listTotals, List<EntityStatistcsResumeReportMacros> listMacros)
        {
            // Filled only after the package is saved, by copying from the package's own stream.
            MemoryStream listStreamReport = new MemoryStream();

            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);

                // The title goes into A1, and the merged range A1:H1 carries the bold 16-point
                // style.
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                // The company name is merged across B3:D3; the same company object is also passed
                // to InsertLogo at the end.
                worksheet.Cells[3, 2].Value = company.Name;
                worksheet.Cells[3, 2, 3, 4].Merge = true;

                // The labels start at row 6 so that they line up with the data rows, which start
                // one row under the row 5 headers.
                int row = 6;
                int col = 1;

                worksheet.Cells[row, col].Value = "Desligado";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Ligado";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Trabalho";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Manobra";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Deslocamento";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Motor Ocioso";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Velocidade Trabalho";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Rpm Trabalho";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Combustível (L - L/h - L/Ha)";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Aplicação (L ou Kg - L/Ha ou Kg/Ha)";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Odômetro";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, col].Value = "Área (Ha - Ha/h)";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;

                // Example: TotalDays values "3" and "5" give the label "Total: 3, 5". This label
                // lands in row 18, one row below the last data row.
                worksheet.Cells[row, col].Value = $"Total: {string.Join(", ", listTotals.Select(x => x.TotalDays))}";
                worksheet.Cells[row, col].Style.Font.Bold = true;

                // Row 18 is remembered as the anchor for the macro block, which starts two rows
                // below it.
                var totalRow = row;

                row++;
                row++;

                // Data columns begin at B, with each column's header in row 5 and its values from
                // row 6 down.
                row = 5;
                col = 2;

                // Each machine gets one column, so after this loop col points at column 2 plus the
                // number of machines. For example, 3 machines put the percentage column in E.
                for (int i = 0; i < listMachine.Count; i++)
                {
                    // The order of the assignments below must match the label order in column A.
                    // Fuel, ApplicationLKG and Area fill the rows whose labels list several units,
                    // as one string each.
                    worksheet.Cells[row, col].Value = listMachine[i].DeviceName;
                    worksheet.Cells[row, col].Style.Font.Bold = true;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].IgnitionOff;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].IgnitionOn;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].Work;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].Maneuver;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].Moving;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].EngineIdle;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].SpeedWork;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].RpmWork;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].Fuel;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].ApplicationLKG;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].Odometer;
                    row++;
                    worksheet.Cells[row, col].Value = listMachine[i].Area;

                    // Moving to the next column and back to row 5 lets the next machine reuse the
                    // same row layout.
                    col++;
                    row = 5;
                }

                // The percentage column is always written, even when listMachine is empty; in that
                // case it lands in column B.
                row = 5;

                worksheet.Cells[row, col].Value = "Horas em porcentagem";
                worksheet.Cells[row, col].Style.Font.Bold = true;
                row++;
                // Every element of listPercentages is joined into one cell. For example, two
                // entries with IgnitionOffPercent "40" and "55" give "40, 55", and an empty list
                // gives an empty string.
                worksheet.Cells[row, col].Value = string.Join(", ", listPercentages.Select(x => x.IgnitionOffPercent));
                row++;
                worksheet.Cells[row, col].Value = string.Join(", ", listPercentages.Select(x => x.IgnitionOnPercent));
                row++;
                worksheet.Cells[row, col].Value = string.Join(", ", listPercentages.Select(x => x.WorkPercent));
                row++;
                worksheet.Cells[row, col].Value = string.Join(", ", listPercentages.Select(x => x.ManeuverPercent));
                row++;
                worksheet.Cells[row, col].Value = string.Join(", ", listPercentages.Select(x => x.MovingPercent));
                row++;
                worksheet.Cells[row, col].Value = string.Join(", ", listPercentages.Select(x => x.EngineIdlePercent));

                // col now points past the percentage column, whether or not the average and total
                // columns below are written.
                col++;

                // With one machine or none, both the average and the total columns are left out.
                // Their data lists are then not read, though listTotals still feeds the row 18
                // label.
                if (listMachine.Count() > 1)
                {
                    row = 5;

                    worksheet.Cells[row, col].Value = "Média";
                    worksheet.Cells[row, col].Style.Font.Bold = true;
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.IgnitionOffAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.IgnitionOnAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.WorkAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.ManeuverAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.MovingAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.EngineIdleAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.SpeedWorkAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.RpmWorkAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.FuelAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.ApplicationLKGAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.OdometerAverages));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listAverages.Select(x => x.AreaAverages));

                    col++;

                    row = 5;

                    // The total column sits to the right of the average column and uses the same
                    // row layout, rows 6 to 17.
                    worksheet.Cells[row, col].Value = "Totais";
                    worksheet.Cells[row, col].Style.Font.Bold = true;
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.IgnitionOffTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.IgnitionOnTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.WorkTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.ManeuverTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.MovingTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.EngineIdleTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.SpeedWorkTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.RpmWorkTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.FuelTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.ApplicationLKGTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.OdometerTotals));
                    row++;
                    worksheet.Cells[row, col].Value = string.Join(", ", listTotals.Select(x => x.AreaTotals));
                }

                // The block is skipped for an empty list, which also keeps Max below from running
                // on an empty sequence, where it would throw.
                if (listMacros.Any())
                {
                    // Here totalRow is 18, so the "Apontamentos" header goes into row 20 of column
                    // A.
                    row = totalRow + 2;
                    col = 1;

                    worksheet.Cells[row, col].Value = "Apontamentos";
                    worksheet.Cells[row, col].Style.Font.Bold = true;

                    // One decimal slot per column position, as many as the longest Values list;
                    // shorter lists leave the remaining slots untouched.
                    var listTotalsRow = new List<decimal>(new decimal[listMacros.Max(item => item.Values.Count)]);

                    // Sums are computed by column position across all macros before any macro row
                    // is written.
                    foreach (var row1 in listMacros)
                        for (int i = 0; i < row1.Values.Count; i++)
                        {
                            // A "-" counts as no value. Any other text that is not a pt-BR number
                            // throws a FormatException and ends the export. Example: ["1,5","-"]
                            // and ["2","3,25"] give sums [3.5, 3.25].
                            if (row1.Values[i] != "-")
                                listTotalsRow[i] += decimal.Parse(row1.Values[i], CultureInfo.GetCultureInfo("pt-BR"));
                        }

                    // Each macro takes the next row below the header, with its name in A and its
                    // raw strings from B onward.
                    foreach (var item in listMacros)
                    {
                        row += 1;
                        worksheet.Cells[row, col].Value = item.Name;
                        col += 1;
                        for (int i = 0; i < item.Values.Count(); i++)
                        {
                            worksheet.Cells[row, col].Value = item.Values[i];
                            col += 1;
                        }

                        col = 1;
                        // totalRow ends up on the last macro row, so the sums row goes directly
                        // beneath the block.
                        totalRow = row;
                    }

                    // The sums row is labelled "Totais" like the summary column, but here it runs
                    // across the columns instead of down.
                    row = totalRow + 1;
                    col = 1;

                    worksheet.Cells[row, col].Value = "Totais";
                    worksheet.Cells[row, col].Style.Font.Bold = true;

                    // Sum i goes into column i + 2, under the i-th value of each macro. After this
                    // loop col equals 1 plus the number of sums.
                    for (int i = 0; i < listTotalsRow.Count; i++)
                    {
                        col += 1;
                        // Written as a decimal, unlike every other value, which is written as a
                        // string.
                        worksheet.Cells[row, col].Value = listTotalsRow[i];
                    }
                }

                // Fits widths from column A up to the current value of col. That value is set by
                // whichever section wrote last: the sums row when macros exist, otherwise the
                // summary columns.
                for (int aux = 1; aux <= col; aux++)
                {
                    worksheet.Column(aux).AutoFit();
                }

                // Runs after the cells are written and the widths fitted, and before the package
                // is saved.
                InsertLogo(company, worksheet);

                package.Save();

                package.Stream.Position = 0;
                package.Stream.CopyTo(listStreamReport);
            }

            // The package had no backing stream, so Save wrote into its internal stream, which was
            // rewound and copied here. The returned stream's position is left at its end.
            return listStreamReport;
        }

        /// <summary>
        /// A private pair of a name and a decimal sum, with settable properties and no behaviour.
        /// </summary>
        private class Resultado
        {
            public string Name { get; set; }
            public decimal Soma { get; set; }
        }
    }
}
