/*
 * Builds a one-sheet Excel workbook summarising a driver's journeys over a period and returns it
 * as a stream positioned at the start. The sheet has a header block with employer (or branch) and
 * driver details, a column-title row, one row per journey day, then two total rows (formatted time
 * and decimal hours). Journey and waiting totals are summed here from the non-fault days, while
 * the other totals come from the supplied total object. A signature block and the company logo
 * follow before the package is saved and copied out.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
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
        /// Static entry point; the caller owns and must dispose the returned MemoryStream. driver,
        /// employer, employerAddress, journey and total are dereferenced without null checks, while
        /// branch may be null.
        /// </summary>
        public static MemoryStream JourneySyntheticTotals(Company company, string title, string startDate, string endDate, Domain.Driver driver, User employer, UserAddress employerAddress, List<DriverJourneyDataNew> journey, DriverJourneySummaryData summary, DriverJourneyDataNew total, Branch branch, bool includeAlerts)
        {
            MemoryStream ms = new MemoryStream();

            // Employer details are the default source for the company block and the signature
            // line.
            String name = employer.Name;
            String document = employer.Document;
            String street = employerAddress.Street;
            String city = employerAddress.City;

            // A branch replaces all four employer fields only when its NameFormatted is non-empty;
            // with a null branch the null-conditional yields null, so the employer values are
            // kept.
            if (!String.IsNullOrEmpty(branch?.NameFormatted))
            {
                name = branch.Name;
                document = branch.Document;
                street = branch.Street;
                city = branch.City;
            }

            using (var excel = new ExcelPackage())
            {
                // The worksheet is named after the driver.
                var worksheetjourney = excel.Workbook.Worksheets.Add(driver.Name);

                int currentLine = 1;

                worksheetjourney.Cells[currentLine, 1].Value = title;
                worksheetjourney.Cells[currentLine, 1, 1, 9].Merge = true;
                worksheetjourney.Cells[currentLine, 1, 1, 9].Style.Font.Bold = true;
                worksheetjourney.Cells[currentLine, 1, 1, 9].Style.Font.Size = 16;

                currentLine += 2;
                worksheetjourney.Cells[currentLine, 1].Value = "Empresa";
                worksheetjourney.Cells[currentLine, 1].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 2].Value = name;
                // The merge uses the literal row 3, which equals currentLine here (1 + 2); the
                // header merges below also use literal rows 4, 5, 7 and 8 that match currentLine
                // only while these increments stay unchanged.
                worksheetjourney.Cells[currentLine, 2, 3, 8].Merge = true;

                currentLine++;
                worksheetjourney.Cells[currentLine, 1].Value = "CNPJ";
                worksheetjourney.Cells[currentLine, 1].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 2].Value = document;
                worksheetjourney.Cells[currentLine, 2, 4, 8].Merge = true;

                currentLine++;
                worksheetjourney.Cells[currentLine, 1].Value = "Endereço";
                worksheetjourney.Cells[currentLine, 1].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 2].Value = street;
                // Street spans columns 2 to 5 so that the city label and value fit in columns 6 to
                // 8 of the same row.
                worksheetjourney.Cells[currentLine, 2, 5, 5].Merge = true;

                worksheetjourney.Cells[currentLine, 6].Value = "Cidade";
                worksheetjourney.Cells[currentLine, 6].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 7].Value = city;
                worksheetjourney.Cells[currentLine, 7, 5, 8].Merge = true;

                currentLine += 2;
                worksheetjourney.Cells[currentLine, 1].Value = "Condutor";
                worksheetjourney.Cells[currentLine, 1].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 2].Value = driver.Name;
                worksheetjourney.Cells[currentLine, 2, 7, 8].Merge = true;

                currentLine++;
                worksheetjourney.Cells[currentLine, 1].Value = "Matrícula";
                worksheetjourney.Cells[currentLine, 1].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 2].Value = driver.Enrolment;
                worksheetjourney.Cells[currentLine, 2, 8, 5].Merge = true;

                worksheetjourney.Cells[currentLine, 6].Value = "CNH";
                worksheetjourney.Cells[currentLine, 6].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 7].Value = driver.DocumentId;
                worksheetjourney.Cells[currentLine, 7, 8, 8].Merge = true;

                currentLine++;
                worksheetjourney.Cells[currentLine, 1].Value = "Período";
                worksheetjourney.Cells[currentLine, 1].Style.Font.Bold = true;

                // The period is shown as the two date strings exactly as received, joined with " à
                // ".
                worksheetjourney.Cells[currentLine, 2].Value = startDate + " à " + endDate;
                worksheetjourney.Cells[currentLine, 2, currentLine, 5].Merge = true;

                worksheetjourney.Cells[currentLine, 6].Value = "PIS";
                worksheetjourney.Cells[currentLine, 6].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 7].Value = driver.PIS;
                worksheetjourney.Cells[currentLine, 7, currentLine, 8].Merge = true;

                // A blank row separates the header block from the table.
                currentLine += 2;
                worksheetjourney.Cells[currentLine, 1].Value = "Data";
                worksheetjourney.Cells[currentLine, 2].Value = "Jornada";
                worksheetjourney.Cells[currentLine, 3].Value = "Direção";
                worksheetjourney.Cells[currentLine, 4].Value = "H. Disposição (Espera)";
                worksheetjourney.Cells[currentLine, 5].Value = "Refeição";
                worksheetjourney.Cells[currentLine, 6].Value = "Ad. Noturno";
                worksheetjourney.Cells[currentLine, 7].Value = "Interj.";

                using (ExcelRange r = worksheetjourney.Cells[currentLine, 1, currentLine, 7])  // Máximo = 7 colunas
                {
                    r.Style.Font.Bold = true;
                    r.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    r.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    r.Style.Font.Color.SetColor(Color.White);
                }

                currentLine++;

                // Running totals in minutes, filled only from non-fault days and used for columns
                // 2 and 4 of the totals rows.
                double sumJourneyMin = 0;
                double sumWaitMin = 0;
                foreach (DriverJourneyDataNew item in journey)
                {
                    string infoJourney;

                    // Fault days show only their FaultMessage in column 2 and add nothing to the
                    // sums, but their other columns are still filled from the item.
                    if (!item.IsFault)
                    {
                        List<string> startMeal = new List<string>();
                        List<string> endMeal = new List<string>();
                        // All meal starts are listed first, then all meal ends, not paired; with
                        // meals 12:00-12:30 and 15:00-15:15 the text reads "12:00 15:00  12:30
                        // 15:15". With no meals, one "--:--" placeholder goes into each list.
                        if (item.MealIntervals != null && item.MealIntervals.Count > 0)
                        {
                            foreach (DriverJourneyInterval interval in item.MealIntervals)
                            {
                                startMeal.Add(interval.Start.ToString("HH:mm"));
                                endMeal.Add(interval.End.ToString("HH:mm"));
                            }
                        }
                        else
                        {
                            startMeal.Add("--:--");
                            endMeal.Add("--:--");
                        }

                        sumJourneyMin += item.JourneyTotalHours.TotalMinutes;
                        sumWaitMin += item.TotalWaitTimeSpan.TotalMinutes;

                        // Example result: "07:00  12:00  13:00  17:00 = " followed by
                        // JourneyTotalHoursFormatted and a trailing space.
                        infoJourney = $"{item.StartTrip:HH:mm}  {string.Join(" ", startMeal)}  {string.Join(" ", endMeal)}  {item.EndTrip:HH:mm} = {item.JourneyTotalHoursFormatted} ";

                        // Compensation days get the compensated hours appended after the journey
                        // text.
                        if (item.IsCompensation)
                            infoJourney += $" Compensação ({item.CompensationHoursFormatted} horas)";
                    }
                    else
                        infoJourney = item.FaultMessage;

                    // An asterisk before the date marks a day that a person changed, e.g.
                    // "*03/05/2024".
                    string date = (item.HumanChanged ? "*" : String.Empty) + item.Date.ToString("dd/MM/yyyy");
                    worksheetjourney.Cells[currentLine, 1].Value = date;
                    worksheetjourney.Cells[currentLine, 2].Value = infoJourney;
                    worksheetjourney.Cells[currentLine, 3].Value = item.DirectionHourFormatted;
                    worksheetjourney.Cells[currentLine, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheetjourney.Cells[currentLine, 4].Value = item.TotalWaitHourFormatted;
                    worksheetjourney.Cells[currentLine, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    worksheetjourney.Cells[currentLine, 5].Value = item.RestHourFormatted;
                    worksheetjourney.Cells[currentLine, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    worksheetjourney.Cells[currentLine, 6].Value = item.NightTripFormatted;
                    worksheetjourney.Cells[currentLine, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    worksheetjourney.Cells[currentLine, 7].Value = item.OvernightFormatted;
                    worksheetjourney.Cells[currentLine, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    currentLine++;
                }

                // First totals row with formatted times. With two days of 525 and 555 journey
                // minutes, sumJourneyMin is 1050 and becomes TimeSpan.FromMinutes(1050), i.e. 17 h
                // 30 min, before DateTimeUtil formats it; the five false flags are passed through
                // to that helper unchanged.
                worksheetjourney.Cells[currentLine, 2].Value = DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(sumJourneyMin), false, false, false, false, false);
                worksheetjourney.Cells[currentLine, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                // Direction, rest, night and overnight totals come from the supplied total object,
                // not from the rows shown above.
                worksheetjourney.Cells[currentLine, 3].Value = total.DirectionHourFormatted;
                worksheetjourney.Cells[currentLine, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                worksheetjourney.Cells[currentLine, 4].Value = DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(sumWaitMin), false, false, false, false, false);
                worksheetjourney.Cells[currentLine, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetjourney.Cells[currentLine, 5].Value = total.RestHourFormatted;
                worksheetjourney.Cells[currentLine, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetjourney.Cells[currentLine, 6].Value = total.NightTripFormatted;
                worksheetjourney.Cells[currentLine, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetjourney.Cells[currentLine, 7].Value = total.OvernightFormatted;
                worksheetjourney.Cells[currentLine, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                currentLine++;

                // Second totals row with the same quantities as decimal values; journey and wait
                // are converted from the local sums by DateTimeUtil.GetTimeInDecimal, the rest are
                // read from total.
                worksheetjourney.Cells[currentLine, 2].Value = DateTimeUtil.GetTimeInDecimal(TimeSpan.FromMinutes(sumJourneyMin));
                worksheetjourney.Cells[currentLine, 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetjourney.Cells[currentLine, 3].Value = total.DirectionHourDecimal;
                worksheetjourney.Cells[currentLine, 3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetjourney.Cells[currentLine, 4].Value = DateTimeUtil.GetTimeInDecimal(TimeSpan.FromMinutes(sumWaitMin));
                worksheetjourney.Cells[currentLine, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetjourney.Cells[currentLine, 5].Value = total.RestHourDecimal;
                worksheetjourney.Cells[currentLine, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetjourney.Cells[currentLine, 6].Value = total.NightTripDecimal;
                worksheetjourney.Cells[currentLine, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetjourney.Cells[currentLine, 7].Value = total.OvernightDecimal;
                worksheetjourney.Cells[currentLine, 7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                using (ExcelRange r = worksheetjourney.Cells[currentLine, 1, currentLine, 6])
                {
                    r.Style.Font.Bold = true;
                }

                // AutoFit runs after the data rows so the widths reflect their content, and before
                // the signature block so the long underscore line does not widen column 1. Columns
                // 6 and 7 are not auto-fitted.
                for (int i = 1; i <= 5; i++)
                {
                    worksheetjourney.Column(i).AutoFit();
                }

                // Adding 4 leaves three empty rows between the decimal totals and the signature
                // line.
                currentLine += 4;
                // Signature line for the company, merged across columns 1 to 11 of its row.
                worksheetjourney.Cells[currentLine, 1].Value = "___________________________________________________";
                worksheetjourney.Cells[currentLine, 1].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 2].Value = name;
                worksheetjourney.Cells[currentLine, 2].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                worksheetjourney.Cells[currentLine, 1, currentLine, 11].Merge = true;

                currentLine++;
                // The driver's name goes under the signature line, merged across columns 1 to 12.
                worksheetjourney.Cells[currentLine, 1].Value = driver.Name;
                worksheetjourney.Cells[currentLine, 1].Style.Font.Bold = true;

                worksheetjourney.Cells[currentLine, 2].Value = name;
                worksheetjourney.Cells[currentLine, 2].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                worksheetjourney.Cells[currentLine, 1, currentLine, 12].Merge = true;

                // The logo is added after the cells so it is placed on the finished sheet.
                InsertLogo(company, worksheetjourney);

                // Save writes the package into excel.Stream; its position is reset to 0 so that
                // CopyTo copies the whole workbook rather than nothing.
                excel.Save();
                excel.Stream.Position = 0;
                // The bytes are copied into ms because the package and its own stream are disposed
                // when the using block ends.
                excel.Stream.CopyTo(ms);
                // Rewinding ms lets the caller read or send it from the first byte without
                // seeking.
                ms.Position = 0;
            }

            return ms;
        }
    }
}
