/*
 * Builds a one-sheet Excel workbook in memory with OfficeOpenXml (EPPlus) and returns it as a
 * stream. The sheet shows a driver's journeys over a period: a header with employer or branch and
 * driver details, an optional hour-bank summary, then an eleven-column table with one row per
 * journey day. Below the table come a formatted totals row, a decimal totals row, two signature
 * rows and the company logo. A single row counter `i` moves down the sheet, so each block's
 * position depends on how many rows the blocks above it used.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Builds the report from already-formatted start and end date strings, the driver's
        /// per-day journeys and their aggregate `total`. `employer`, `employerAddress`, `driver`
        /// and `total` are dereferenced without null checks, so each must be non-null. `summary`
        /// and `branch` may be null.
        /// </summary>
        public static System.IO.MemoryStream JourneyAnalyticNocturne(
            Company company,
            String title,
            String startDate,
            String endDate,
            Domain.Driver driver,
            User employer,
            UserAddress employerAddress,
            List<DriverJourneyDataNew> journey,
            DriverJourneySummaryData summary,
            DriverJourneyDataNew total,
            Boolean includeAlerts,
            Branch branch
        )
        {
            // Created outside the package's `using` block so that it outlives the package, whose
            // saved bytes are copied into it before disposal.
            var stream = new System.IO.MemoryStream();

            var employerName = employer.Name;
            var docCNPJ = employer.Document;
            var street = employerAddress.Street;
            var city = employerAddress.City;
            // A null `branch` makes `?.` yield null, so the employer's data is kept. A branch
            // whose `NameFormatted` is non-empty replaces all four header values together.
            if (!string.IsNullOrEmpty(branch?.NameFormatted))
            {
                employerName = branch.Name;
                docCNPJ = branch.Document;
                street = branch.Street;
                city = branch.City;
            }

            using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage())
            {
                //Create a sheet
                OfficeOpenXml.ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(driver.Name);

                // Row cursor. EPPlus rows and columns are 1-based. Every later block writes at `i`
                // and then advances it.
                var i = 1;
                worksheet.Cells[i, 1].Value = title;
                // Cell ranges here are (fromRow, fromCol, toRow, toCol), so this merges A1:I1 for
                // the title.
                worksheet.Cells[i, 1, 1, 9].Merge = true;
                worksheet.Cells[i, 1, 1, 9].Style.Font.Bold = true;
                worksheet.Cells[i, 1, 1, 9].Style.Font.Size = 16;

                i += 2;
                worksheet.Cells[i, 1].Value = "Empregador";
                worksheet.Cells[i, 1].Style.Font.Bold = true;
                worksheet.Cells[i, 2].Value = employerName;
                // The merge ranges in the header use literal row numbers (3, 4, 5, 7, 8, 9) that
                // equal `i` only because the header rows are fixed. If you insert or move a header
                // row, update these literals too. Here `i` is 3, giving B3:H3.
                worksheet.Cells[i, 2, 3, 8].Merge = true;

                i++;
                worksheet.Cells[i, 1].Value = "CNPJ";
                worksheet.Cells[i, 1].Style.Font.Bold = true;
                worksheet.Cells[i, 2].Value = docCNPJ;
                worksheet.Cells[i, 2, 4, 8].Merge = true;

                i++;
                worksheet.Cells[i, 1].Value = "Endereço";
                worksheet.Cells[i, 1].Style.Font.Bold = true;
                worksheet.Cells[i, 2].Value = street;
                // Street spans B5:E5, leaving F5 for the "Cidade" label and G5:H5 for the city.
                worksheet.Cells[i, 2, 5, 5].Merge = true;

                worksheet.Cells[i, 6].Value = "Cidade";
                worksheet.Cells[i, 6].Style.Font.Bold = true;
                worksheet.Cells[i, 7].Value = city;
                worksheet.Cells[i, 7, 5, 8].Merge = true;

                i += 2;

                worksheet.Cells[i, 1].Value = "Condutor";
                worksheet.Cells[i, 1].Style.Font.Bold = true;
                worksheet.Cells[i, 2].Value = driver.Name;
                worksheet.Cells[i, 2, 7, 8].Merge = true;

                i++;
                worksheet.Cells[i, 1].Value = "Matrícula";
                worksheet.Cells[i, 1].Style.Font.Bold = true;
                worksheet.Cells[i, 2].Value = driver.Enrolment;
                worksheet.Cells[i, 2, 8, 5].Merge = true;

                worksheet.Cells[i, 6].Value = "CNH";
                worksheet.Cells[i, 6].Style.Font.Bold = true;
                worksheet.Cells[i, 7].Value = driver.DocumentId;
                worksheet.Cells[i, 7, 8, 8].Merge = true;

                i++;
                worksheet.Cells[i, 1].Value = "Período";
                worksheet.Cells[i, 1].Style.Font.Bold = true;
                worksheet.Cells[i, 2].Value = startDate + " à " + endDate;
                worksheet.Cells[i, 2, 9, 8].Merge = true;

                // The cursor is now 11, so without a summary the table header lands on row 11.
                i += 2;

                // Each figure shows only when it is strictly positive. Zero or negative values
                // print "----", so a negative balance is never displayed. The block takes four
                // rows plus one blank row, and the table header then starts at row 16.
                if (summary != null)
                {
                    worksheet.Cells[i, 1].Value = "Banco Anterior";
                    worksheet.Cells[i, 1].Style.Font.Bold = true;
                    worksheet.Cells[i, 2].Value = summary.TotalBankOfHours > 0 ? summary.TotalBankOfHoursFormatted : "----";

                    i++;
                    worksheet.Cells[i, 1].Value = "Banco do Mês";
                    worksheet.Cells[i, 1].Style.Font.Bold = true;
                    worksheet.Cells[i, 2].Value = total.BankOfHours.TotalMinutes > 0 ? total.BankOfHoursFormatted : "----";

                    i++;
                    worksheet.Cells[i, 1].Value = "Horas Compensadas";
                    worksheet.Cells[i, 1].Style.Font.Bold = true;
                    worksheet.Cells[i, 2].Value = total.CompensationHours.TotalMinutes > 0 ? total.CompensationHoursFormatted : "----";

                    i++;
                    worksheet.Cells[i, 1].Value = "Saldo";
                    worksheet.Cells[i, 1].Style.Font.Bold = true;
                    worksheet.Cells[i, 2].Value = summary.BalanceBankOfHours > 0 ? summary.BalanceBankOfHoursFormatted : "----";

                    i += 2;
                }

                worksheet.Cells[i, 1].Value = "Data";
                worksheet.Cells[i, 2].Value = "Jornada";
                worksheet.Cells[i, 3].Value = "H. Dispensa";
                worksheet.Cells[i, 4].Value = "H.E 50%";
                worksheet.Cells[i, 5].Value = "H.E 50% Not.";
                worksheet.Cells[i, 6].Value = "H.E 100%";
                worksheet.Cells[i, 7].Value = "H.E 100% Not.";
                worksheet.Cells[i, 8].Value = "Espera";
                worksheet.Cells[i, 9].Value = "Ad. Noturno";
                worksheet.Cells[i, 10].Value = "Interj.";
                worksheet.Cells[i, 11].Value = "Interj. C.";
                // Header styling covers A..K, the same eleven columns written above.
                using (var range = worksheet.Cells[i, 1, i, 11])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                i = i + 1;

                foreach (var item in journey)
                {
                    // Days edited by hand get a leading "*" before the dd/MM/yyyy date.
                    String date = item.HumanChanged ? "*" + item.Date.ToString("dd/MM/yyyy") : item.Date.ToString("dd/MM/yyyy");
                    String data;
                    // Fault days show only `FaultMessage` in the Jornada column, but their hour
                    // columns are still filled below.
                    if (!item.IsFault)
                    {
                        List<String> listIn = new List<string>();
                        List<String> listOut = new List<string>();

                        // All meal starts are listed first, then all meal ends. With no intervals,
                        // a single "--:--" placeholder stands in for each list.
                        if (item.MealIntervals != null && item.MealIntervals.Count > 0)
                        {
                            foreach (var intervalItem in item.MealIntervals)
                            {
                                listIn.Add(intervalItem.Start.ToString("HH:mm"));
                                listOut.Add(intervalItem.End.ToString("HH:mm"));
                            }
                        }
                        else
                        {
                            listIn.Add("--:--");
                            listOut.Add("--:--");
                        }

                        // Example: start 08:00, meals 12:00–13:00 and 16:00–16:15, end 18:00 give
                        // "08:00  12:00 16:00  13:00 16:15  18:00 = " followed by
                        // `NormalHourFormatted`.
                        data = $"{item.StartTrip:HH:mm}  {string.Join(" ", listIn)}  {string.Join(" ", listOut)}  {item.EndTrip:HH:mm} = {item.NormalHourFormatted}";
                        if (item.IsCompensation)
                        {
                            data = data + " Compensação (" + item.CompensationHoursFormatted + " horas)";
                        }
                    }
                    else
                    {
                        data = item.FaultMessage;
                    }
                    // Columns follow the header order. "Espera" (column 8) is filled from the
                    // `ExtraHourThirty` value.
                    worksheet.Cells[i, 1].Value = date;
                    worksheet.Cells[i, 2].Value = data;
                    worksheet.Cells[i, 3].Value = item.MissingHoursFormatted;
                    worksheet.Cells[i, 4].Value = item.ExtraHourFiftyFormatted;
                    worksheet.Cells[i, 5].Value = item.ExtraHourFiftyNocturneFormatted;
                    worksheet.Cells[i, 6].Value = item.ExtraHourHundredFormatted;
                    worksheet.Cells[i, 7].Value = item.ExtraHourHundredNocturneFormatted;
                    worksheet.Cells[i, 8].Value = item.ExtraHourThirtyFormatted;
                    worksheet.Cells[i, 9].Value = item.NightTripFormatted;
                    worksheet.Cells[i, 10].Value = item.OvernightFormatted;
                    worksheet.Cells[i, 11].Value = item.ComplementaryBreakFormatted;

                    i++;
                }

                //formatted total
                worksheet.Cells[i, 1].Value = total.CompensationHoursFormatted;
                // The first totals row sits directly under the last journey row. Column 1 holds
                // total compensation hours instead of a date, and column 2 holds total normal
                // hours.
                worksheet.Cells[i, 2].Value = total.NormalHourFormatted;
                worksheet.Cells[i, 3].Value = total.MissingHoursFormatted;
                worksheet.Cells[i, 4].Value = total.ExtraHourFiftyFormatted;
                worksheet.Cells[i, 5].Value = total.ExtraHourFiftyNocturneFormatted;
                worksheet.Cells[i, 6].Value = total.ExtraHourHundredFormatted;
                worksheet.Cells[i, 7].Value = total.ExtraHourHundredNocturneFormatted;
                worksheet.Cells[i, 8].Value = total.ExtraHourThirtyFormatted;
                worksheet.Cells[i, 9].Value = total.NightTripFormatted;
                worksheet.Cells[i, 10].Value = total.OvernightFormatted;
                worksheet.Cells[i, 11].Value = total.ComplementaryBreakFormatted;

                i++;

                //decimal total
                worksheet.Cells[i, 1].Value = total.CompensationHoursDecimal;
                // The second totals row repeats the same eleven totals as decimal numbers instead
                // of formatted strings.
                worksheet.Cells[i, 2].Value = total.NormalHourDecimal;
                worksheet.Cells[i, 3].Value = total.MissingHoursDecimal;
                worksheet.Cells[i, 4].Value = total.ExtraHourFiftyDecimal;
                worksheet.Cells[i, 5].Value = total.ExtraHourFiftyNocturneDecimal;
                worksheet.Cells[i, 6].Value = total.ExtraHourHundredDecimal;
                worksheet.Cells[i, 7].Value = total.ExtraHourHundredNocturneDecimal;
                worksheet.Cells[i, 8].Value = total.ExtraHourThirtyDecimal;
                worksheet.Cells[i, 9].Value = total.NightTripDecimal;
                worksheet.Cells[i, 10].Value = total.OvernightDecimal;
                worksheet.Cells[i, 11].Value = total.ComplementaryBreakDecimal;

                // Only the decimal totals row is bolded. The formatted totals row keeps normal
                // weight.
                using (var range = worksheet.Cells[i, 1, i, 11])
                {
                    range.Style.Font.Bold = true;
                }

                // Only columns 1–8 are auto-fitted, so columns 9–11 keep their default width. This
                // runs before the signature rows are written, so their long text does not affect
                // the widths.
                for (int col = 1; col <= 8; col++)
                {
                    worksheet.Column(col).AutoFit();
                }

                //Last Rows data of the spreadsheed. Signature of the driver.
                i = i + 4;
                // Three blank rows separate the totals from the signature line. The merge across
                // columns 1–11 makes Excel display only the top-left cell's content.
                worksheet.Cells[i, 1].Value = "___________________________________________________";
                worksheet.Cells[i, 1].Style.Font.Bold = true;
                worksheet.Cells[i, 2].Value = employerName;
                worksheet.Cells[i, 2].Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Top;
                worksheet.Cells[i, 1, i, 11].Merge = true;

                i = i + 1;

                // The driver's name goes under the signature line, and this row's merge runs
                // through column 12.
                worksheet.Cells[i, 1].Value = driver.Name;
                worksheet.Cells[i, 1].Style.Font.Bold = true;
                worksheet.Cells[i, 2].Value = employerName;
                worksheet.Cells[i, 2].Style.VerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment.Top;
                worksheet.Cells[i, 1, i, 12].Merge = true;

                // Called after all cells are written and before the package is saved, so the logo
                // is part of the saved bytes.
                InsertLogo(company, worksheet);

                package.Save();

                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            // The package has been disposed by now, and the returned stream holds its own copy of
            // the workbook. The caller owns the stream and must dispose it.
            return stream;
        }
    }
}
