/*
 * Builds an EPPlus workbook holding one worksheet named after the driver, and returns its bytes in
 * a new MemoryStream. The sheet is filled top to bottom with a single running row counter. The
 * order is: title, employer or branch identity, driver details and period, an optional
 * bank-of-hours block, an 18-column black header, one row per journey day, two totals rows
 * (formatted, then decimal), two signature rows and the logo. Branch data, when present, replaces
 * the employer's document and address, while the employer's name is still used for the signatures.
 * The `total` argument is read unconditionally for the totals rows, so it must not be null.
 */
using _torveRen.Common.Data;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        public static MemoryStream JourneyAnalytic(Company company, string title, string startDate, string endDate, Domain.Driver driver, User employer, 
            UserAddress employerAddress, List<DriverJourneyDataNew> journey, DriverJourneySummaryData summary, DriverJourneyDataNew total, bool includeAlerts, Branch branch)
        {
            // Created outside the package's using block so it outlives the package's disposal and
            // can be returned to the caller.
            MemoryStream stream = new MemoryStream();

            string branchName = "-";
            string employerName = employer.Name;
            string employerDocument = employer.Document;
            string employerStreet = employerAddress.Street;
            string employerCity = employerAddress.City;

            // A branch counts as present only when its formatted name is non-empty. In that case
            // its document, street and city override the employer's, but `employerName` keeps the
            // employer's value.
            if (!string.IsNullOrEmpty(branch?.NameFormatted))
            {
                branchName = branch.NameFormatted;
                employerDocument = branch.Document;
                employerStreet = branch.Street;
                employerCity = branch.City;
            }

            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet wsAnalytic = package.Workbook.Worksheets.Add(driver.Name);
                var currentRow = 1;

                // Row 1 holds the title merged across columns 1 to 15. Several later merge ranges
                // use fixed row numbers (3, 4, 5, 6, 8, 9, 10) that equal `currentRow` at that
                // point, so adding or removing a header row means updating those literals too.
                wsAnalytic.Cells[currentRow, 1].Value = title;
                wsAnalytic.Cells[currentRow, 1, 1, 15].Merge = true;
                wsAnalytic.Cells[currentRow, 1, 1, 15].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 1, 1, 15].Style.Font.Size = 16;

                currentRow += 2;
                // Rows 3 and 4 are mutually exclusive. Without a branch, row 3 shows "Empregador"
                // with the employer name and row 4 stays blank. With a branch, row 3 is blank and
                // row 4 shows "Filial" with the branch name.
                wsAnalytic.Cells[currentRow, 1].Value = string.IsNullOrEmpty(branch?.NameFormatted) ? "Empregador" : "";
                wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 2].Value = string.IsNullOrEmpty(branch?.NameFormatted) ? employerName : "";
                wsAnalytic.Cells[currentRow, 2, 3, 15].Merge = true;

                currentRow++;
                wsAnalytic.Cells[currentRow, 1].Value = string.IsNullOrEmpty(branch?.NameFormatted) ? "" : "Filial";
                wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 2].Value = string.IsNullOrEmpty(branch?.NameFormatted) ? "" : branchName;
                wsAnalytic.Cells[currentRow, 2, 4, 15].Merge = true;

                currentRow++;
                // The document shown here comes from the branch when one is present, otherwise
                // from the employer.
                wsAnalytic.Cells[currentRow, 1].Value = "CNPJ";
                wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 2].Value = employerDocument;
                wsAnalytic.Cells[currentRow, 2, 5, 15].Merge = true;

                currentRow++;
                // Row 6 splits into two merged areas: street in columns 2 to 5, and city in
                // columns 7 to 15 after the "Cidade" label in column 6.
                wsAnalytic.Cells[currentRow, 1].Value = "Endereço";
                wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 2].Value = employerStreet;
                wsAnalytic.Cells[currentRow, 2, 6, 5].Merge = true;
                wsAnalytic.Cells[currentRow, 6].Value = "Cidade";
                wsAnalytic.Cells[currentRow, 6].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 7].Value = employerCity;
                wsAnalytic.Cells[currentRow, 7, 6, 15].Merge = true;

                currentRow += 2;
                // Driver details start at row 8, leaving row 7 empty as a separator.
                wsAnalytic.Cells[currentRow, 1].Value = "Condutor";
                wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 2].Value = driver.Name;
                wsAnalytic.Cells[currentRow, 2, 8, 15].Merge = true;

                currentRow++;
                wsAnalytic.Cells[currentRow, 1].Value = "Matrícula";
                wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 2].Value = driver.Enrolment;
                wsAnalytic.Cells[currentRow, 2, 9, 5].Merge = true;
                wsAnalytic.Cells[currentRow, 6].Value = "CNH";
                wsAnalytic.Cells[currentRow, 6].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 7].Value = driver.DocumentId;
                wsAnalytic.Cells[currentRow, 7, 9, 15].Merge = true;

                currentRow++;
                wsAnalytic.Cells[currentRow, 1].Value = "Período";
                wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                // Dates are inserted exactly as the caller formatted them, joined by " à ".
                wsAnalytic.Cells[currentRow, 2].Value = (startDate + " à " + endDate);
                wsAnalytic.Cells[currentRow, 2, 10, 15].Merge = true;

                // Moves to row 12. Without a summary the column header lands here; with one, the
                // four summary rows use 12 to 15 and the header moves to row 17.
                currentRow += 2;
                if (summary != null)
                {
                    wsAnalytic.Cells[currentRow, 1].Value = "Banco Anterior";
                    wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                    // Only strictly positive values are shown; zero and negative balances both
                    // display "----". Note that rows 2 and 3 of this block read from `total`, not
                    // `summary`.
                    wsAnalytic.Cells[currentRow, 2].Value = summary.TotalBankOfHours > 0 ? summary.TotalBankOfHoursFormatted : "----";

                    currentRow++;
                    wsAnalytic.Cells[currentRow, 1].Value = "Banco do Mês";
                    wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                    wsAnalytic.Cells[currentRow, 2].Value = total.BankOfHours.TotalMinutes > 0 ? total.BankOfHoursFormatted : "----";

                    currentRow++;
                    wsAnalytic.Cells[currentRow, 1].Value = "Horas Compensadas";
                    wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                    wsAnalytic.Cells[currentRow, 2].Value = total.CompensationHours.TotalMinutes > 0 ? total.CompensationHoursFormatted : "----";

                    currentRow++;
                    wsAnalytic.Cells[currentRow, 1].Value = "Saldo";
                    wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                    wsAnalytic.Cells[currentRow, 2].Value = summary.BalanceBankOfHours > 0 ? summary.BalanceBankOfHoursFormatted : "----";

                    currentRow += 2;
                }

                // The header spans 18 columns, three more than the 15-column merges used above it.
                wsAnalytic.Cells[currentRow, 1].Value = "Data";
                wsAnalytic.Cells[currentRow, 2].Value = "Dia Sem.";
                wsAnalytic.Cells[currentRow, 3].Value = "Jornada";
                wsAnalytic.Cells[currentRow, 4].Value = "H. Dispensa";
                wsAnalytic.Cells[currentRow, 5].Value = "H.E 50%";
                wsAnalytic.Cells[currentRow, 6].Value = "H.E 50% Not.";
                wsAnalytic.Cells[currentRow, 7].Value = "H.E 50% Total";
                wsAnalytic.Cells[currentRow, 8].Value = "H.E 100%";
                wsAnalytic.Cells[currentRow, 9].Value = "H.E 100% Not.";
                wsAnalytic.Cells[currentRow, 10].Value = "H.E 100% Total";
                wsAnalytic.Cells[currentRow, 11].Value = "Espera 30%";
                wsAnalytic.Cells[currentRow, 12].Value = "Ad. Noturno";
                wsAnalytic.Cells[currentRow, 13].Value = "Refeição";
                wsAnalytic.Cells[currentRow, 14].Value = "Descanso Tempo de Direção";
                wsAnalytic.Cells[currentRow, 15].Value = "Interj.";
                wsAnalytic.Cells[currentRow, 16].Value = "Interj. Comp.";
                wsAnalytic.Cells[currentRow, 17].Value = "Banco Horas";
                wsAnalytic.Cells[currentRow, 18].Value = "Direção";

                // Styles the whole header row at once: bold white text on a solid black fill.
                using (var range = wsAnalytic.Cells[currentRow, 1, currentRow, 18])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                currentRow++;
                foreach (DriverJourneyDataNew item in journey)
                {
                    string jornada;
                    // Days flagged as faults show only their fault message in the journey column;
                    // every other day gets a composed time line.
                    if (!item.IsFault)
                    {
                        List<string> intervalsStart = new List<string>();
                        List<string> intervalsEnd = new List<string>();
                        // All meal interval starts are listed first and then all ends, so they are
                        // not paired. For example, start 07:00, intervals 12:00–13:00 and
                        // 18:00–18:15, end 19:00 gives "07:00  12:00 18:00  13:00 18:15  19:00 = "
                        // followed by the normal-hours text.
                        if(item.MealIntervals != null && item.MealIntervals.Count > 0)
                        {
                            foreach (DriverJourneyInterval interval in item.MealIntervals)
                            {
                                intervalsStart.Add(interval.Start.ToString("HH:mm"));
                                intervalsEnd.Add(interval.End.ToString("HH:mm"));
                            }
                        }
                        else
                        {
                            // With no intervals, or a null list, a single "--:--" placeholder
                            // fills each of the start and end slots, so the line keeps the same
                            // shape.
                            intervalsStart.Add("--:--");
                            intervalsEnd.Add("--:--");
                        }

                        // In .NET custom formats ":" is the culture's time separator, so "HH:mm"
                        // produces 24-hour time using the current culture's separator.
                        jornada = $"{item.StartTrip:HH:mm}  {string.Join(" ", intervalsStart)}  {string.Join(" ", intervalsEnd)}  " +
                                      $"{item.EndTrip:HH:mm} = {item.NormalHourFormatted}";

                        if (item.IsCompensation)
                        {
                            // Compensation days keep the composed time line and append the
                            // compensated hours in parentheses.
                            jornada = jornada + " Compensação (" + item.CompensationHoursFormatted + " horas)";
                        }
                    }
                    else
                    {
                        jornada = item.FaultMessage;
                    }

                    // A leading "*" marks days flagged as `HumanChanged`. The "/" in the format is
                    // the current culture's date separator, not always a literal slash.
                    wsAnalytic.Cells[currentRow, 1].Value = (item.HumanChanged ? "*" : string.Empty) + item.Date.ToString("dd/MM/yyyy");
                    wsAnalytic.Cells[currentRow, 2].Value = item.DayName;
                    wsAnalytic.Cells[currentRow, 3].Value = jornada;
                    wsAnalytic.Cells[currentRow, 4].Value = item.MissingHoursFormatted;
                    wsAnalytic.Cells[currentRow, 5].Value = item.ExtraHourFiftyFormatted;
                    wsAnalytic.Cells[currentRow, 6].Value = item.ExtraHourFiftyNocturneFormatted;
                    wsAnalytic.Cells[currentRow, 7].Value = item.ExtraHourFiftyTotalFormatted;
                    wsAnalytic.Cells[currentRow, 8].Value = item.ExtraHourHundredFormatted;
                    wsAnalytic.Cells[currentRow, 9].Value = item.ExtraHourHundredNocturneFormatted;
                    wsAnalytic.Cells[currentRow, 10].Value = item.ExtraHourHundredTotalFormatted;
                    wsAnalytic.Cells[currentRow, 11].Value = item.ExtraHourThirtyFormatted;
                    wsAnalytic.Cells[currentRow, 12].Value = item.NightTripFormatted;
                    wsAnalytic.Cells[currentRow, 13].Value = item.MealHourFormatted;
                    wsAnalytic.Cells[currentRow, 14].Value = item.RestHourFormatted;
                    // The interjourney column is left blank when a fault message exists or the day
                    // is a compensation day. This tests `FaultMessage` for null rather than
                    // `IsFault`.
                    wsAnalytic.Cells[currentRow, 15].Value = (item.FaultMessage == null) && !item.IsCompensation ? item.OvernightFormatted : ""; //Overnight é diferente de nocturno!
                    wsAnalytic.Cells[currentRow, 16].Value = item.ComplementaryBreakFormatted;
                    wsAnalytic.Cells[currentRow, 17].Value = item.BankOfHoursFormatted;
                    wsAnalytic.Cells[currentRow, 18].Value = item.DirectionHourFormatted;

                    currentRow++;
                }

                // First totals row, using formatted values. Column 1, under "Data", holds total
                // compensation hours, and column 3, under "Jornada", holds total normal hours.
                // Each cell falls back to "0" when the string it checks is empty. Some cells check
                // the Decimal property but write the Formatted one.
                wsAnalytic.Cells[currentRow, 1].Value = total.CompensationHoursFormatted == "" ? "0" : total.CompensationHoursFormatted;
                wsAnalytic.Cells[currentRow, 2].Value = "";
                wsAnalytic.Cells[currentRow, 3].Value = total.NormalHourDecimal == "" ? "0" : total.NormalHourFormatted;
                wsAnalytic.Cells[currentRow, 4].Value = total.MissingHoursFormatted == "" ? "0" : total.MissingHoursFormatted;
                wsAnalytic.Cells[currentRow, 5].Value = total.ExtraHourFiftyDecimal == "" ? "0" : total.ExtraHourFiftyFormatted;
                wsAnalytic.Cells[currentRow, 6].Value = total.ExtraHourFiftyNocturneDecimal == "" ? "0" : total.ExtraHourFiftyNocturneFormatted;
                wsAnalytic.Cells[currentRow, 7].Value = total.ExtraHourFiftyTotalFormatted == "" ? "0" : total.ExtraHourFiftyTotalFormatted;
                wsAnalytic.Cells[currentRow, 8].Value = total.ExtraHourHundredDecimal == "" ? "0" : total.ExtraHourHundredFormatted;
                wsAnalytic.Cells[currentRow, 9].Value = total.ExtraHourHundredNocturneDecimal == "" ? "0" : total.ExtraHourHundredNocturneFormatted;
                wsAnalytic.Cells[currentRow, 10].Value = total.ExtraHourHundredTotalFormatted == "" ? "0" : total.ExtraHourHundredTotalFormatted;
                wsAnalytic.Cells[currentRow, 11].Value = total.ExtraHourThirtyDecimal == "" ? "0" : total.ExtraHourThirtyFormatted;
                wsAnalytic.Cells[currentRow, 12].Value = total.NightTripDecimal == "" ? "0" : total.NightTripFormatted;
                wsAnalytic.Cells[currentRow, 13].Value = total.MealHourDecimal == "" ? "0" : total.MealHourFormatted;
                wsAnalytic.Cells[currentRow, 14].Value = total.RestHourDecimal == "" ? "0" : total.RestHourFormatted;
                // The interjourney column has no total in either totals row.
                wsAnalytic.Cells[currentRow, 15].Value = "";
                wsAnalytic.Cells[currentRow, 16].Value = total.ComplementaryBreakDecimal == "" ? "0" : total.ComplementaryBreakFormatted;
                wsAnalytic.Cells[currentRow, 17].Value = total.BankOfHoursDecimal == "" ? "0" : total.BankOfHoursFormatted;
                wsAnalytic.Cells[currentRow, 18].Value = total.DirectionHourDecimal == "" ? "0" : total.DirectionHourFormatted;

                currentRow++;
                // Second totals row, using the decimal forms with a "0.00" fallback. Columns 7 and
                // 10 take the NormalAndNocturne decimal properties to match the combined 50% and
                // 100% totals above them.
                wsAnalytic.Cells[currentRow, 1].Value = total.CompensationHoursFormatted == "" ? "0.00" : total.CompensationHoursDecimal;
                wsAnalytic.Cells[currentRow, 2].Value = "";
                wsAnalytic.Cells[currentRow, 3].Value = total.NormalHourDecimal == "" ? "0.00" : total.NormalHourDecimal;
                wsAnalytic.Cells[currentRow, 4].Value = total.MissingHoursFormatted == "" ? "0.00" : total.MissingHoursDecimal;
                wsAnalytic.Cells[currentRow, 5].Value = total.ExtraHourFiftyDecimal == "" ? "0.00" : total.ExtraHourFiftyDecimal;
                wsAnalytic.Cells[currentRow, 6].Value = total.ExtraHourFiftyNocturneDecimal == "" ? "0.00" : total.ExtraHourFiftyNocturneDecimal;
                wsAnalytic.Cells[currentRow, 7].Value = total.ExtraHourFiftyTotalFormatted == "" ? "0.00" : total.ExtraHourFiftyNormalAndNocturneDecimal;
                wsAnalytic.Cells[currentRow, 8].Value = total.ExtraHourHundredDecimal == "" ? "0.00" : total.ExtraHourHundredDecimal;
                wsAnalytic.Cells[currentRow, 9].Value = total.ExtraHourHundredNocturneDecimal == "" ? "0.00" : total.ExtraHourHundredNocturneDecimal;
                wsAnalytic.Cells[currentRow, 10].Value = total.ExtraHourHundredTotalFormatted == "" ? "0.00" : total.ExtraHourHundredNormalAndNocturneDecimal;
                wsAnalytic.Cells[currentRow, 11].Value = total.ExtraHourThirtyDecimal == "" ? "0.00" : total.ExtraHourThirtyDecimal;
                wsAnalytic.Cells[currentRow, 12].Value = total.NightTripDecimal == "" ? "0.00" : total.NightTripDecimal;
                wsAnalytic.Cells[currentRow, 13].Value = total.MealHourDecimal == "" ? "0.00" : total.MealHourDecimal;
                wsAnalytic.Cells[currentRow, 14].Value = total.RestHourDecimal == "" ? "0.00" : total.RestHourDecimal;
                wsAnalytic.Cells[currentRow, 15].Value = "";
                wsAnalytic.Cells[currentRow, 16].Value = total.ComplementaryBreakDecimal == "" ? "0.00" : total.ComplementaryBreakDecimal;
                wsAnalytic.Cells[currentRow, 17].Value = total.BankOfHoursDecimal == "" ? "0.00" : total.BankOfHoursDecimal;
                wsAnalytic.Cells[currentRow, 18].Value = total.DirectionHourDecimal == "" ? "0.00" : total.DirectionHourDecimal;

                // The range is taken after the row counter advanced, so only the decimal totals
                // row is bolded, not the formatted one.
                using (var range = wsAnalytic.Cells[currentRow, 1, currentRow, 18])
                {
                    range.Style.Font.Bold = true;
                }

                // Autofit runs before the signature rows exist, so those cells are empty at this
                // point and do not affect the column widths.
                for (int columnNumber = 1; columnNumber <= 18; columnNumber++)
                {
                    wsAnalytic.Column(columnNumber).AutoFit();
                }

                // Leaves three empty rows between the totals and the signature area.
                currentRow += 4;
                // Signature line for the employer: underscores in column 1 and the employer name
                // in column 2, then columns 1 to 15 of the row are merged.
                wsAnalytic.Cells[currentRow, 1].Value = "___________________________________________________";
                wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 2].Value = employerName;
                wsAnalytic.Cells[currentRow, 2].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                wsAnalytic.Cells[currentRow, 1, currentRow, 15].Merge = true;

                currentRow++;
                // The second signature row puts the driver's name in column 1 and the employer
                // name again in column 2, merged the same way as the row above.
                wsAnalytic.Cells[currentRow, 1].Value = driver.Name;
                wsAnalytic.Cells[currentRow, 1].Style.Font.Bold = true;
                wsAnalytic.Cells[currentRow, 2].Value = employerName;
                wsAnalytic.Cells[currentRow, 2].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                wsAnalytic.Cells[currentRow, 1, currentRow, 15].Merge = true;

                // Called after all cell content is written, passing the company and the finished
                // worksheet.
                InsertLogo(company, wsAnalytic);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }

            // After `CopyTo` the returned stream's position is at the end of the copied bytes, so
            // callers that read from it must set `Position` back to 0 first.
            return stream;
        }
    }
}
