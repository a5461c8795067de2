/*
 * Builds two Excel workbooks with EPPlus and returns each as a MemoryStream. PrescriptionExport
 * turns each prescription into one row per area and product. DeviceErrorCodeHistory writes
 * selected positions of each dynamic item as one row. Both methods follow the same order: create a
 * package with one worksheet, write a title and period block, write a header row, write the data
 * rows, call InsertLogo, save, then copy the package stream into a fresh MemoryStream.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

using OfficeOpenXml;
using OfficeOpenXml.Style;

using System.Drawing;

namespace _torveRen.Common.Excel;
public partial class Report : ExcelBase
{
    /// <summary>
    /// Builds the prescription sheet. The title goes in row 1, the period in row 4, headers in row
    /// 6, and data from row 7 down. Rows are the cross product of each prescription's Areas and its
    /// Sprays.Products. For example, 2 areas and 3 products give 6 rows (7 to 12). Each of those
    /// rows repeats the prescription-level number, dates, crop, operators and flow rate. A
    /// prescription with no areas or no products adds no rows.
    /// </summary>
    public static MemoryStream PrescriptionExport(Company company, string title,
            string startDate, string endDate, List<Prescription> prescriptions)
    {
        MemoryStream stream = new();

        using (ExcelPackage pck = new())
        {
            ExcelWorksheet ws = pck.Workbook.Worksheets.Add(title);

            ws.Cells[1, 1].Value = title;
            ws.Cells[1, 1].Style.Font.Bold = true;
            ws.Cells[1, 1].Style.Font.Size = 16;

            ws.Cells[4, 1].Value = "Período";
            ws.Cells[4, 1].Style.Font.Bold = true;
            ws.Cells[4, 2].Value = startDate;
            ws.Cells[4, 3].Value = "até";
            ws.Cells[4, 3].Style.Font.Bold = true;
            ws.Cells[4, 4].Value = endDate;

            // index is the running column number. It starts at 1 and is incremented after every
            // header except the last, so it ends at 14, on the Observação column.
            int index = 1;

            ws.Cells[6, index].Value = "Numero";
            index++;

            ws.Cells[6, index].Value = "Prescrição";
            ws.Column(index).Width = 12;
            index++;

            ws.Cells[6, index].Value = "Aplicação";
            ws.Column(index).Width = 12;
            index++;

            ws.Cells[6, index].Value = "Cultura";
            index++;

            ws.Cells[6, index].Value = "Operador";
            index++;

            ws.Cells[6, index].Value = "Area";
            ws.Column(index).Width = 30;
            index++;

            ws.Cells[6, index].Value = "Prescrito";
            index++;

            ws.Cells[6, index].Value = "Realizado";
            index++;

            ws.Cells[6, index].Value = "Produto";
            ws.Column(index).Width = 40;
            index++;

            ws.Cells[6, index].Value = "Unidade";
            index++;

            ws.Cells[6, index].Value = "Taxa";
            index++;

            ws.Cells[6, index].Value = "Dose/ha prescrita";
            index++;

            ws.Cells[6, index].Value = "Dose/ha realizado";
            index++;

            ws.Cells[6, index].Value = "Observação";
            ws.Column(index).Width = 40;

            // The styled range spans row 6, columns 1 to index. This only covers every header
            // because index is still 14 here. The range is disposed once its bold, centred,
            // white-on-black style is applied.
            using (var range = ws.Cells[6, 1, 6, index])
            {
                range.Style.Font.Bold = true;
                range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                range.Style.Font.Color.SetColor(Color.White);
            }

            // Data starts directly under the header row. Rows 2, 3 and 5 stay empty.
            int indexRow = 7;
            foreach (Prescription prescription in prescriptions)
            {
                foreach (var area in prescription.Areas)
                {
                    foreach (var product in prescription.Sprays.Products)
                    {
                        // The column counter is reset for every row, so each area/product pair
                        // fills columns 1 to 14 in the same order as the headers.
                        index = 1;

                        ws.Cells[indexRow, index].Value = prescription.Number;
                        index++;

                        // The prescription date is converted to local time in the South America
                        // zone and written as a short-date string ("d" pattern of the current
                        // culture), not as a date value.
                        ws.Cells[indexRow, index].Value = DateTimeUtil.ToLocal(prescription.DatePrescription, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("d");
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        ws.Cells[indexRow, index].Style.Numberformat.Format = "0.00";
                        index++;

                        // When DateRealized has no value, the cell gets null and stays empty. The
                        // right alignment and format are still applied.
                        ws.Cells[indexRow, index].Value = prescription.DateRealized.HasValue
                            ? DateTimeUtil.ToLocal(prescription.DateRealized.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("d")
                            : null;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        ws.Cells[indexRow, index].Style.Numberformat.Format = "0.00";
                        index++;

                        ws.Cells[indexRow, index].Value = prescription.CropTypeName;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                        // Joins operator names with a space after each one, so two operators named
                        // A and B give "A B ". No operators give an empty string.
                        string operators = "";
                        foreach (var op in prescription.Operators)
                        {
                            operators += op.Name + " ";
                        }

                        // This increment moves from the crop column (4) to the operators column
                        // (5). It sits after the name loop rather than right after the crop cell,
                        // but the column order is unchanged.
                        index++;
                        ws.Cells[indexRow, index].Value = operators;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        index++;

                        ws.Cells[indexRow, index].Value = area.Name;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        index++;

                        ws.Cells[indexRow, index].Value = area.AreaPrescription;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        index++;

                        ws.Cells[indexRow, index].Value = area.AreaRealized;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        index++;

                        ws.Cells[indexRow, index].Value = product.Name;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        index++;

                        ws.Cells[indexRow, index].Value = product.UnitName;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        index++;

                        // FlowRate belongs to the prescription's Sprays, not to the product, so
                        // every product row of the same prescription shows the same rate.
                        ws.Cells[indexRow, index].Value = prescription.Sprays.FlowRate;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        ws.Cells[indexRow, index].Style.Numberformat.Format = "0.00";
                        index++;

                        // Prescribed and realized doses use three decimals, while the rate column
                        // above uses two.
                        ws.Cells[indexRow, index].Value = product.DosePerHectare;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        ws.Cells[indexRow, index].Style.Numberformat.Format = "0.000";
                        index++;

                        ws.Cells[indexRow, index].Value = product.DosePerHectareRealized;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        ws.Cells[indexRow, index].Style.Numberformat.Format = "0.000";
                        index++;

                        ws.Cells[indexRow, index].Value = product.Observation;
                        ws.Cells[indexRow, index].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                        ws.Cells[indexRow, index].Style.Numberformat.Format = "0.000";

                        // Only here does the row advance, once per area/product pair.
                        indexRow++;
                    }
                }
            }

            // The logo is inserted after all cells are written, using the same worksheet.
            InsertLogo(company, ws);

            // Save writes the package into pck.Stream. The stream is then rewound to 0 so CopyTo
            // copies the whole workbook. The copy happens inside the using block, before the
            // package is disposed.
            pck.Save();
            pck.Stream.Position = 0;
            pck.Stream.CopyTo(stream);
        }

        // After CopyTo, the returned stream's position is at its end.
        return stream;
    }

    /// <summary>
    /// Writes the error history sheet. index counts rows in the header block: title merged across
    /// columns 1 to 10 in row 1, period in row 2, machine in row 3, chassis in row 4, an empty row
    /// 5, and column headers in row 6. Data starts in row 7.
    /// </summary>
    public static MemoryStream DeviceErrorCodeHistory(Company company, string reportName, string startDate, string endDate,
        string deviceName, string deviceChassi, List<dynamic> list)
    {
        MemoryStream stream = new();

        int index = 1;

        using (ExcelPackage pck = new())
        {
            ExcelWorksheet ws = pck.Workbook.Worksheets.Add("Historico");

            ws.Cells[index, 1].Value = reportName;
            // The title is written to the first cell before merging. The merged cells 1 to 10 then
            // show it across the top.
            ws.Cells[index, 1, index, 10].Merge = true;
            ws.Cells[index, 1, index, 10].Style.Font.Bold = true;
            ws.Cells[index, 1, index, 10].Style.Font.Size = 16;
            index++;

            ws.Cells[index, 1].Value = "Período";
            ws.Cells[index, 1].Style.Font.Bold = true;
            ws.Cells[index, 2].Value = startDate;
            ws.Cells[index, 3].Value = "até";
            ws.Cells[index, 3].Style.Font.Bold = true;
            ws.Cells[index, 4].Value = endDate;
            index++;

            ws.Cells[index, 1].Value = "Maquina";
            ws.Cells[index, 1].Style.Font.Bold = true;
            ws.Cells[index, 2].Value = deviceName;
            // The value cell spans columns 2 to 4, so long machine names are not cut off by column
            // 2's width.
            ws.Cells[index, 2, index, 4].Merge = true;
            index++;

            ws.Cells[index, 1].Value = "Chassi";
            ws.Cells[index, 1].Style.Font.Bold = true;
            ws.Cells[index, 2].Value = deviceChassi;
            ws.Cells[index, 2, index, 4].Merge = true;
            index++;

            // This second increment leaves row 5 blank between the chassis line and the headers.
            index++;

            ws.Cells[index, 1].Value = "Data";
            ws.Cells[index, 1].Style.Font.Bold = true;
            ws.Cells[index, 2].Value = "Hora";
            ws.Cells[index, 2].Style.Font.Bold = true;
            ws.Cells[index, 3].Value = "Horimetro";
            ws.Cells[index, 3].Style.Font.Bold = true;
            ws.Cells[index, 4].Value = "Source";
            ws.Cells[index, 4].Style.Font.Bold = true;
            ws.Cells[index, 5].Value = "SPN";
            ws.Cells[index, 5].Style.Font.Bold = true;
            ws.Cells[index, 6].Value = "FMI";
            ws.Cells[index, 6].Style.Font.Bold = true;
            ws.Cells[index, 7].Value = "OC";
            ws.Cells[index, 7].Style.Font.Bold = true;
            ws.Cells[index, 8].Value = "Status";
            ws.Cells[index, 8].Style.Font.Bold = true;
            index++;

            int indexRow = index;
            // Each item is indexed with the integer positions 2, 3, 6, 8, 10, 11, 12 and 14, which
            // go to columns 1 to 8 in that order. The positions in between are skipped. Because
            // item is dynamic, the indexer is bound at run time: an item that cannot be indexed up
            // to 14 fails only when its row is written. An empty list leaves only the headers.
            foreach (var item in list)
            {
                int indexColumn = 1;

                ws.Cells[indexRow, indexColumn].Value = item[2];
                indexColumn++;

                ws.Cells[indexRow, indexColumn].Value = item[3];
                indexColumn++;

                ws.Cells[indexRow, indexColumn].Value = item[6];
                indexColumn++;

                ws.Cells[indexRow, indexColumn].Value = item[8];
                indexColumn++;

                ws.Cells[indexRow, indexColumn].Value = item[10];
                indexColumn++;

                ws.Cells[indexRow, indexColumn].Value = item[11];
                indexColumn++;

                ws.Cells[indexRow, indexColumn].Value = item[12];
                indexColumn++;

                ws.Cells[indexRow, indexColumn].Value = item[14];
                indexColumn++;

                indexRow++;
            }

            // Columns 1 to 8 are auto-fitted after the data is written, so the widths take both
            // headers and values into account.
            for (int i = 1; i <= 8; i++)
            {
                ws.Column(i).AutoFit();
            }

            // As in the prescription export, the logo is added last, before saving and copying to
            // the returned stream.
            InsertLogo(company, ws);

            pck.Save();
            pck.Stream.Position = 0;
            pck.Stream.CopyTo(stream);
        }

        return stream;
    }

}
