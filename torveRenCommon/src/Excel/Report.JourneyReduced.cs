/*
 * Builds a single-sheet Excel journey report for one driver with EPPlus and returns its bytes in a
 * new MemoryStream. A row cursor, callRow, moves down the sheet through a fixed sequence. First
 * come the title, the employer or branch identity block and the driver block. Next come an
 * optional bank-of-hours summary, a black header row and one row per journey day, then two total
 * rows, two signature rows and the logo. Which optional day columns are written depends on the
 * employer's report preferences, so the caller's headers and totals must follow the same column
 * order.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Data.Device;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using OfficeOpenXml.Style;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Reads total[2] and total[3] always, and total[0] and total[1] only when summary is not
        /// null. It also reads totalDecimal[0] and totalDecimal[1], so both lists need at least
        /// that many items. The worksheet takes the driver's name as its tab name.
        /// </summary>
        public static MemoryStream JourneyReduced(Company company, string title, string startDate, string endDate, Domain.Driver driver, User employer, UserAddress employerAddress, List<string> headers, List<DriverJourneyDataNew> journey, DriverJourneySummaryData summary, List<object> total, List<object> totalDecimal, bool includeAlerts, Branch branch)
        {
            MemoryStream stream = new MemoryStream();

            // Identity fields start from the employer and its address. employerBranch's "-" is
            // never displayed, because that cell is filled only when a branch name exists, and in
            // that case it is overwritten.
            string employerBranch = "-";
            string companyReport = employer.Name;
            string documentReport = employer.Document;
            string addressReport = employerAddress.Street;
            string cityReport = employerAddress.City;

            // A branch with a non-empty formatted name replaces document, street and city.
            // companyReport keeps the employer name, which the signature block still uses.
            if (!string.IsNullOrEmpty(branch?.NameFormatted))
            {
                employerBranch = branch.NameFormatted;

                documentReport = branch.Document;
                addressReport = branch.Street;
                cityReport = branch.City;
            }

            // The package is disposed at the end of this block, so its content is copied into a
            // separate stream that outlives it.
            using (ExcelPackage p = new ExcelPackage())
            {
                //Create Headers and format them 
                ExcelWorksheet worksheet = p.Workbook.Worksheets.Add(driver.Name);

                int callRow = 1;

                worksheet.Cells[callRow, 1].Value = title;
                // The merge ranges in this header block use literal row numbers that equal callRow
                // at that point. Adding or removing a row above them means updating those literals
                // too.
                worksheet.Cells[callRow, 1, 1, 9].Merge = true;
                worksheet.Cells[callRow, 1, 1, 9].Style.Font.Bold = true;
                worksheet.Cells[callRow, 1, 1, 9].Style.Font.Size = 16;

                callRow += 2;
                // Row 3 carries the employer label and name only when there is no branch, and row
                // 4 carries the branch only when there is one. Both rows are always kept, so one
                // of them stays blank.
                worksheet.Cells[callRow, 1].Value = string.IsNullOrEmpty(branch?.NameFormatted) ? "Empregador" : "";
                worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                worksheet.Cells[callRow, 2].Value = string.IsNullOrEmpty(branch?.NameFormatted) ? companyReport : "";
                worksheet.Cells[callRow, 2, 3, 9].Merge = true;

                callRow++;
                worksheet.Cells[callRow, 1].Value = string.IsNullOrEmpty(branch?.NameFormatted) ? "" : "Filial";
                worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                worksheet.Cells[callRow, 2].Value = string.IsNullOrEmpty(branch?.NameFormatted) ? "" : employerBranch;
                worksheet.Cells[callRow, 2, 4, 9].Merge = true;

                callRow++;
                worksheet.Cells[callRow, 1].Value = "CNPJ";
                worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                worksheet.Cells[callRow, 2].Value = documentReport;
                worksheet.Cells[callRow, 2, 5, 9].Merge = true;

                callRow++;
                worksheet.Cells[callRow, 1].Value = "Endereço";
                worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                worksheet.Cells[callRow, 2].Value = addressReport;
                worksheet.Cells[callRow, 2, 6, 5].Merge = true;

                worksheet.Cells[callRow, 6].Value = "Cidade";
                worksheet.Cells[callRow, 6].Style.Font.Bold = true;
                worksheet.Cells[callRow, 7].Value = cityReport;
                worksheet.Cells[callRow, 7, 6, 9].Merge = true;


                // Skipping two rows leaves row 7 blank between the company block and the driver
                // block.
                callRow += 2;
                worksheet.Cells[callRow, 1].Value = "Condutor";
                worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                worksheet.Cells[callRow, 2].Value = driver.Name;
                worksheet.Cells[callRow, 2, 8, 9].Merge = true;

                callRow++;
                worksheet.Cells[callRow, 1].Value = "Matrícula";
                worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                worksheet.Cells[callRow, 2].Value = driver.Enrolment;
                worksheet.Cells[callRow, 2, 9, 5].Merge = true;

                worksheet.Cells[callRow, 6].Value = "CNH";
                worksheet.Cells[callRow, 6].Style.Font.Bold = true;
                worksheet.Cells[callRow, 7].Value = driver.DocumentId;
                worksheet.Cells[callRow, 7, 9, 9].Merge = true;

                callRow++;
                worksheet.Cells[callRow, 1].Value = "Período";
                worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                // The dates are joined exactly as passed in, for example "01/03 à 31/03", with no
                // parsing or validation.
                worksheet.Cells[callRow, 2].Value = startDate + " à " + endDate;
                worksheet.Cells[callRow, 2, 10, 9].Merge = true;

                callRow += 2;
                // With a summary, rows 12 to 15 hold the bank-of-hours lines and the header row
                // falls on 17. Without one, the header row is 12.
                if (summary != null)
                {
                    worksheet.Cells[callRow, 1].Value = "Banco Anterior";
                    worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                    // A previous bank of zero or less is shown as "----" rather than its formatted
                    // value. The balance on the fourth line follows the same rule.
                    worksheet.Cells[callRow, 2].Value = summary.TotalBankOfHours > 0 ? summary.TotalBankOfHoursFormatted : "----";
                    callRow++;
                    worksheet.Cells[callRow, 1].Value = "Banco do Mês";
                    worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                    worksheet.Cells[callRow, 2].Value = total[0];
                    callRow++;
                    worksheet.Cells[callRow, 1].Value = "Horas Compensadas";
                    worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                    worksheet.Cells[callRow, 2].Value = total[1];
                    callRow++;
                    worksheet.Cells[callRow, 1].Value = "Saldo";
                    worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                    worksheet.Cells[callRow, 2].Value = summary.BalanceBankOfHours > 0 ? summary.BalanceBankOfHoursFormatted : "----";
                    callRow += 2;
                }

                // After the loop, headerIndex equals the number of headers, so the black styling
                // below covers exactly the header cells.
                int headerIndex = 0;
                foreach (string h in headers)
                {
                    headerIndex++;
                    worksheet.Cells[callRow, headerIndex].Value = h;
                }

                using (ExcelRange range = worksheet.Cells[callRow, 1, callRow, headerIndex])
                {
                    range.Style.Font.Bold = true;
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                callRow++;
                foreach (var item in journey)
                {

                    string tripText;

                    // For a normal day, all meal starts are listed before all meal ends. For
                    // example, start 07:00, one meal from 11:00 to 12:00, end 16:00 and normal
                    // hours "08:00" give "07:00  11:00  12:00  16:00 = 08:00". A day with no meal
                    // intervals shows "--:--" in both places.
                    if (!item.IsFault)
                    {
                        List<string> starts = new List<string>();
                        List<string> ends = new List<string>();

                        if (item.MealIntervals != null && item.MealIntervals.Count > 0)
                        {
                            foreach (var i in item.MealIntervals)
                            {
                                starts.Add(i.Start.ToString("HH:mm"));
                                ends.Add(i.End.ToString("HH:mm"));
                            }
                        }
                        else
                        {
                            starts.Add("--:--");
                            ends.Add("--:--");
                        }

                        tripText = $"{item.StartTrip:HH:mm}  {string.Join(" ", starts)}  {string.Join(" ", ends)}  {item.EndTrip:HH:mm} = {item.NormalHourFormatted}";

                        if (item.IsCompensation)
                        {
                            tripText += " Compensação (" + item.CompensationHoursFormatted + " horas)";
                        }
                    }
                    else
                    {
                        // A fault day shows only its message in the trip column, but the hour
                        // columns after it are still written.
                        tripText = item.FaultMessage;
                    }

                    var coll = 1;
                    // A "*" before the date marks a day whose data has HumanChanged set.
                    worksheet.Cells[callRow, coll++].Value = (item.HumanChanged ? "*" : string.Empty) + item.Date.ToString("dd/MM/yyyy");
                    worksheet.Cells[callRow, coll++].Value = item.DayName;
                    worksheet.Cells[callRow, coll++].Value = tripText;

                    // When the employer does not use report preferences, all seven optional
                    // columns are written. When it does, only the columns whose enum is in
                    // ListJourneyReport are written, and a null list writes none of them. Because
                    // coll only advances for written columns, the kept columns close up to the
                    // left, so the caller's headers must apply the same filter in the same order.
                    if ((employer.IsPreferencesReport && employer.ListJourneyReport != null && employer.ListJourneyReport.Contains(EnumJourneyReport.TIMEOFF)) || !employer.IsPreferencesReport)
                    {
                        worksheet.Cells[callRow, coll++].Value = item.MissingHoursFormatted;
                    }

                    if ((employer.IsPreferencesReport && employer.ListJourneyReport != null && employer.ListJourneyReport.Contains(EnumJourneyReport.TOTALEXTRAFIFTY)) || !employer.IsPreferencesReport)
                    {
                        worksheet.Cells[callRow, coll++].Value = item.ExtraHourFiftyFormatted;
                    }

                    if ((employer.IsPreferencesReport && employer.ListJourneyReport != null && employer.ListJourneyReport.Contains(EnumJourneyReport.TOTALEXTRAHUNDRED)) || !employer.IsPreferencesReport)
                    {
                        worksheet.Cells[callRow, coll++].Value = item.ExtraHourHundredFormatted;
                    }

                    if ((employer.IsPreferencesReport && employer.ListJourneyReport != null && employer.ListJourneyReport.Contains(EnumJourneyReport.ADDNIGHT)) || !employer.IsPreferencesReport)
                    {
                        worksheet.Cells[callRow, coll++].Value = item.NightTripFormatted;
                    }

                    if ((employer.IsPreferencesReport && employer.ListJourneyReport != null && employer.ListJourneyReport.Contains(EnumJourneyReport.MEAL)) || !employer.IsPreferencesReport)
                    {
                        worksheet.Cells[callRow, coll++].Value = item.MealHourFormatted;
                    }

                    if ((employer.IsPreferencesReport && employer.ListJourneyReport != null && employer.ListJourneyReport.Contains(EnumJourneyReport.REST)) || !employer.IsPreferencesReport)
                    {
                        worksheet.Cells[callRow, coll++].Value = item.RestHourFormatted;
                    }

                    if ((employer.IsPreferencesReport && employer.ListJourneyReport != null && employer.ListJourneyReport.Contains(EnumJourneyReport.INTERJOURNEY)) || !employer.IsPreferencesReport)
                    {
                        // The interjourney value is left blank on fault days and compensation
                        // days.
                        worksheet.Cells[callRow, coll++].Value = (item.FaultMessage == null && !item.IsCompensation) ? item.OvernightFormatted : "";
                    }

                    callRow++;
                }

                //Total formatted
                worksheet.Cells[callRow, 1].Value = total[2];
                worksheet.Cells[callRow, 2].Value = "";
                // The formatted totals row puts total[2] in column 1, leaves column 2 empty and
                // puts total[3] in column 3. From index 4 on, each item goes to the column with
                // the same number, so total[5] lands in column 5.
                worksheet.Cells[callRow, 3].Value = total[3];
                var indexTotal = 4;
                for (int i = indexTotal; i < total.Count; i++)
                {
                    worksheet.Cells[callRow, i].Value = total[i];
                }

                callRow++;

                //Total Decimal
                worksheet.Cells[callRow, 1].Value = totalDecimal[0];
                worksheet.Cells[callRow, 2].Value = "";
                worksheet.Cells[callRow, 3].Value = totalDecimal[1];
                indexTotal = 4;
                // The decimal row is shifted by two: totalDecimal[i] goes to column i + 2, so
                // totalDecimal[2] lands in column 4.
                for (int i = 2; i < totalDecimal.Count; i++)
                {
                    worksheet.Cells[callRow, indexTotal].Value = totalDecimal[i];
                    indexTotal++;
                }

                // callRow now points at the decimal totals row, so only that row, across columns 1
                // to 9, is made bold.
                using (ExcelRange range = worksheet.Cells[callRow, 1, callRow, 9])
                {
                    range.Style.Font.Bold = true;
                }

                // Columns are auto-fitted before the signature rows are written, so the long
                // underscore line and the names below it do not widen the columns.
                for (int i = 1; i <= 9; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                // Three blank rows separate the totals from the signature line.
                callRow += 4;
                worksheet.Cells[callRow, 1].Value = "___________________________________________________";
                worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                worksheet.Cells[callRow, 2].Value = companyReport;
                worksheet.Cells[callRow, 2].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                worksheet.Cells[callRow, 1, callRow, 9].Merge = true;

                callRow++;
                worksheet.Cells[callRow, 1].Value = driver.Name;
                worksheet.Cells[callRow, 1].Style.Font.Bold = true;
                worksheet.Cells[callRow, 2].Value = companyReport;
                worksheet.Cells[callRow, 2].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                worksheet.Cells[callRow, 1, callRow, 9].Merge = true;

                InsertLogo(company, worksheet);

                // Save writes the workbook into the package's own stream. Rewinding that stream to
                // 0 makes CopyTo copy the whole file. The returned stream is left positioned at
                // its end after the copy, so a reader has to rewind it first.
                p.Save();
                p.Stream.Position = 0;
                p.Stream.CopyTo(stream);
            }
            return stream;
        }
    }
}
