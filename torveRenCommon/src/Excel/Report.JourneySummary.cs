/*
 * Builds an Excel workbook that summarises per-driver journey hours over a date range and returns
 * it as a MemoryStream. The title and date range go at the top, then a styled header row, one row
 * per driver from the dynamic list, and a totals row after a blank line. Each item supplies two
 * forms of each figure: pre-formatted text for display, and raw numbers that are summed for the
 * totals. The package is saved and copied into a separate stream so the result outlives the
 * disposed package.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using _torveRen.Resources.Tracking.Reports;
using OfficeOpenXml.Drawing;
using System.Drawing;
using Reports = _torveRen.Resources.Tracking.Reports;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        /// <summary>
        /// Every item must expose members with a Value, both formatted and raw, because they are
        /// bound at runtime. A missing member throws only when its row is reached. With an empty
        /// list the sheet still has the header and a totals row of zeros at row 7.
        /// </summary>
        public static MemoryStream JourneySummary(Company company, string title, string startDate, string endDate, List<dynamic> list)
        {
            // The stream is created outside the using block so it stays valid after the package is
            // disposed.
            MemoryStream result = new MemoryStream();
            using (ExcelPackage package = new())
            {
                // add a new worksheet to the empty workbook
                var ws = package.Workbook.Worksheets.Add(title);
                
                // set width of columns
                ws.Column(9).Width = 15; 

                // set header
                ws.Cells[1,1].Value = title;
                // The title cell is merged across columns 1 to 8, the same span that is
                // auto-fitted later.
                ws.Cells[1,1,1,8].Merge = true;
                ws.Cells[1,1,1,8].Style.Font.Bold = true;
                ws.Cells[1,1,1,8].Style.Font.Size = 16;
                ws.Cells[3,1].Value = Reports.Detailed.BetweenDates;
                ws.Cells[3,1].Style.Font.Bold = true;
                ws.Cells[3,2].Value = startDate;
                ws.Cells[3,3].Value = Reports.Detailed.And;
                ws.Cells[3,3].Style.Font.Bold = true;
                ws.Cells[3,4].Value = endDate;

                // set headers
                ws.Cells[5,1].Value = "Motorista"; 
                ws.Cells[5,2].Value = "Normal";
                ws.Cells[5,3].Value = "Extra 50%";
                ws.Cells[5,4].Value = "Extra 100%";
                ws.Cells[5,5].Value = "Espera 30%";
                ws.Cells[5,6].Value = "Ad. Noturno";
                ws.Cells[5,7].Value = "Banco de Horas";
                ws.Cells[5,8].Value = "Compensação";
                ws.Cells[5,9].Value = "N° de Jornadas"; 
                // Column 9 is included here, unlike the title merge and the bold totals, so the
                // trip-count header gets the same black fill and white text.
                using (var range = ws.Cells[5,1,5,9]) 
                {
                    range.Style.Font.Bold = true; 
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Black);
                    range.Style.Font.Color.SetColor(Color.White);
                }

                // starting row
                int row = 6;
                
                // set info
                double totNormal = 0;
                // The raw totals are treated as minutes when they are written out through
                // TimeSpan.FromMinutes.
                double totFifty = 0;
                double totOneHundred = 0;
                double totExtra30 = 0;
                double totNightTrip = 0;
                double totBankOfHours = 0;
                double totCompensationhours = 0;
                int totalTrips = 0;

                var now = DateTimeUtil.Now.Hour;

                foreach (var item in list)
                {
                    ws.Cells[row, 1].Value = item.DriverName.Value;
                    ws.Cells[row, 2].Value = item.NormalHourFormatted.Value;
                    ws.Cells[row, 3].Value = item.ExtraHourFiftyFormatted.Value;
                    ws.Cells[row, 4].Value = item.ExtraHourHundredFormatted.Value;
                    ws.Cells[row, 5].Value = item.ExtraHourThirtyFormatted.Value;
                    ws.Cells[row, 6].Value = item.NightTripFormatted.Value;
                    ws.Cells[row, 7].Value = item.TotalBankOfHoursFormatted.Value;
                    ws.Cells[row, 8].Value = item.TotalCompensationHoursFormatted.Value;
                    ws.Cells[row, 9].Value = item.TotalTrips.Value;

                    // The raw values are summed here rather than the formatted strings, which
                    // cannot be added. For example, 90 and 45 total 135 minutes, which becomes a
                    // 2:15 TimeSpan before formatting.
                    totNormal += item.NormalHour.Value;
                    totFifty += item.ExtraHourFifty.Value;
                    totOneHundred += item.ExtraHourHundred.Value;
                    totExtra30 += item.ExtraHourThirty.Value;
                    totNightTrip += item.NightTrip.Value;
                    totBankOfHours += item.TotalBankOfHours.Value;
                    totCompensationhours += item.TotalCompensationHours.Value;
                    // The trip count is kept as an integer and written out unformatted.
                    totalTrips += item.TotalTrips.Value;

                    row++;
                }

                // This extra increment leaves one blank row before the totals. For example, with
                // three drivers in rows 6 to 8 the loop ends at 9, so the totals go on row 10.
                row++;
                // set total
                ws.Cells[row, 1].Value = "Total: ";
                ws.Cells[row,1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                ws.Cells[row,1].Style.Font.Bold = true;
                // Any total of zero or below is written as the text "0" instead of going through
                // GetFormattedTimeSpan. A negative bank-of-hours sum therefore also shows as "0".
                ws.Cells[row, 2].Value = totNormal > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totNormal)) : "0";
                ws.Cells[row,2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                ws.Cells[row, 3].Value = totFifty > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totFifty)) : "0";
                ws.Cells[row,3].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                ws.Cells[row, 4].Value = totOneHundred > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totOneHundred)) : "0";
                ws.Cells[row,4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                ws.Cells[row, 5].Value = totExtra30 > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totExtra30)) : "0";
                ws.Cells[row,5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                ws.Cells[row, 6].Value = totNightTrip > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totNightTrip)) : "0";
                ws.Cells[row,6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                ws.Cells[row, 7].Value = totBankOfHours > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totBankOfHours)) : "0";
                ws.Cells[row,7].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                ws.Cells[row, 8].Value = totCompensationhours > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totCompensationhours)) : "0";
                ws.Cells[row,8].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                // The trip total is written as a number, so it stays numeric in the sheet.
                ws.Cells[row, 9].Value = totalTrips;
                ws.Cells[row,9].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

                // set total row bold
                using (var range = ws.Cells[row,1,row,8])
                {
                    range.Style.Font.Bold = true;
                }

                // Only columns 1 to 8 are auto-fitted. Column 9 keeps the fixed width of 15 set
                // near the top.
                for (var i = 1; i <= 8; i++)
                {
                    ws.Column(i).AutoFit();
                }

                // This runs after auto-fitting, so the auto-fitted column widths are already in
                // place when InsertLogo receives the worksheet.
                InsertLogo(company, ws);

                // save our new workbook
                package.Save();

                package.Stream.Position = 0;
                package.Stream.CopyTo(result);
            }
            
            // CopyTo leaves the stream's position at its end, so a caller must reset Position
            // before reading from it.
            return result;
        }
    }
}
