/*
 * Builds single-sheet Excel workbooks in memory for delivery points, device alerts, area alerts
 * and device events, and returns each one as a MemoryStream holding the saved package. Every
 * method takes the same path: create a package, add a worksheet named by the title, and put a
 * merged bold title in row 1. It then writes a few summary rows, a header row of white bold text
 * on black, and one row per list item. Afterwards it bolds the row just past the data, autofits a
 * span of columns, calls InsertLogo, saves, and copies the package bytes into the returned stream.
 * The methods keep only local state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Resources = _torveRen.Resources;

namespace _torveRen.Common.Excel
{
    public partial class Report : ExcelBase
    {
        #region Device
        /// <summary>
        /// Writes one row per delivery with latitude, longitude and local creation time, under a
        /// header block that shows the devices text and the start and end dates exactly as the
        /// caller formatted them.
        /// </summary>
        public static MemoryStream Delivery(Company company, string title, string devices, string startDate, string endDate, List<Domain.Delivery> list)
        {
            // The result stream is created outside the using block, so it outlives the package,
            // which is disposed when the block ends.
            var stream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                // The title also names the worksheet, so it has to be a valid Excel sheet name,
                // for example no longer than 31 characters.
                var worksheet = package.Workbook.Worksheets.Add(title);
                worksheet.Cells[1, 1].Value = title;
                // The title is merged across columns 1 to 8, although this sheet fills only three
                // data columns.
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Veículo(s)";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = devices;
                // The devices text is merged across columns 2 to 8, which gives a long list of
                // vehicle names room in a single cell.
                worksheet.Cells[3, 2, 3, 8].Merge = true;

                worksheet.Cells[4, 1].Value = "Período";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                worksheet.Cells[4, 2].Value = startDate;
                worksheet.Cells[4, 3].Value = "até";
                worksheet.Cells[4, 3].Style.Font.Bold = true;
                worksheet.Cells[4, 4].Value = endDate;

                worksheet.Cells[6, 1].Value = Resources.Tracking.Reports.Delivery.Latitude;
                worksheet.Cells[6, 2].Value = Resources.Tracking.Reports.Delivery.Longitude;
                worksheet.Cells[6, 3].Value = Resources.Tracking.Reports.Delivery.Date;

                using (var headers = worksheet.Cells[6, 1, 6, 3])
                {
                    headers.Style.Font.Bold = true;
                    headers.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    headers.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    headers.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // Data starts at row 7, one row below the header row 6; i ends as the first row
                // past the data.
                var i = 7;
                foreach (var v in list)
                {
                    // Comma decimal separators become dots and the result is stored as text, so if
                    // the culture renders -23.55 as "-23,55", the cell holds the string "-23.55"
                    // and not a number.
                    worksheet.Cells[i, 1].Value = v.Latitude.ToString().Replace(",", ".");
                    worksheet.Cells[i, 2].Value = v.Longitude.ToString().Replace(",", ".");
                    // The timestamp is written as formatted text with seconds, so Excel will not
                    // treat it as a date value.
                    worksheet.Cells[i, 3].Value = v.LocalCreationTime.ToString("dd/MM/yyyy HH:mm:ss");
                    i++;
                }

                // Only the row just past the data is bolded, and no values are written to it; with
                // three deliveries that is row 10, and with an empty list it is row 7.
                using (var footer = worksheet.Cells[i, 1, i, 8])
                {
                    footer.Style.Font.Bold = true;
                }

                // Columns 1 to 8 are autofitted, which matches the span of the merged title rather
                // than the three header columns.
                for (var j = 1; j <= 8; j++)
                {
                    worksheet.Column(j).AutoFit();
                }

                // InsertLogo runs before Save so that whatever it adds to the worksheet is part of
                // the saved bytes.
                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }
            // CopyTo leaves the returned stream positioned at its end, so a caller must seek to 0
            // before reading it.
            return stream;
        }

        /// <summary>
        /// Lists device alerts with name, device count, event count, recipients and creation date,
        /// preceded by a total count and today's date.
        /// </summary>
        public static MemoryStream DeviceAlert(Company company, string title, List<DeviceAlert> list)
        {
            var stream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Total";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                // The total is the number of alerts in the list, not the sum of their devices or
                // events.
                worksheet.Cells[3, 2].Value = list.Count;
                worksheet.Cells[4, 1].Value = "Data";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                // The report date is the current day from DateTimeUtil.Now, with the time dropped,
                // and it is not tied to any alert's data.
                worksheet.Cells[4, 2].Value = DateTimeUtil.Now.Date.ToString("dd/MM/yyyy");

                worksheet.Cells[6, 1].Value = "Nome";
                worksheet.Cells[6, 2].Value = "Total de Veículos";
                worksheet.Cells[6, 3].Value = "Total de Alertas";
                worksheet.Cells[6, 4].Value = "E-mails";
                worksheet.Cells[6, 5].Value = "Data";

                using (var headers = worksheet.Cells[6, 1, 6, 5])
                {
                    headers.Style.Font.Bold = true;
                    headers.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    headers.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    headers.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                var i = 7;
                foreach (var v in list)
                {
                    // A null description is written as an empty string.
                    worksheet.Cells[i, 1].Value = v.Description ?? "";
                    worksheet.Cells[i, 2].Value = v.NumberOfDevices;
                    // Events is read without a null check, so every alert in the list must carry a
                    // non-null Events collection.
                    worksheet.Cells[i, 3].Value = v.Events.Count;
                    worksheet.Cells[i, 4].Value = v.RecipientsString;
                    // Only the date part of the creation time is shown, so alerts created on the
                    // same day show the same value.
                    worksheet.Cells[i, 5].Value = v.LocalCreationTime.ToString("dd/MM/yyyy");
                    i++;
                }

                // The bold row sits one past the last alert, for example row 9 for two alerts, and
                // spans columns 1 to 8 although only five are filled.
                using (var footer = worksheet.Cells[i, 1, i, 8])
                {
                    footer.Style.Font.Bold = true;
                }

                for (var j = 1; j <= 8; j++)
                {
                    worksheet.Column(j).AutoFit();
                }

                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }
            return stream;
        }
        #endregion

        #region Area
        /// <summary>
        /// Lists area alerts with name, number of areas, recipients and creation date, under a
        /// total count and today's date, in the same layout as DeviceAlert minus the event count.
        /// </summary>
        public static MemoryStream AreaAlert(Company company, string title, List<Domain.AreaAlert> list)
        {
            var stream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = "Total";
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                // The total counts alerts, not areas.
                worksheet.Cells[3, 2].Value = list.Count;
                worksheet.Cells[4, 1].Value = "Data";
                worksheet.Cells[4, 1].Style.Font.Bold = true;
                worksheet.Cells[4, 2].Value = DateTimeUtil.Now.Date.ToString("dd/MM/yyyy");

                worksheet.Cells[6, 1].Value = "Nome";
                worksheet.Cells[6, 2].Value = "Total de Áreas";
                worksheet.Cells[6, 3].Value = "E-mails";
                worksheet.Cells[6, 4].Value = "Data";

                using (var headers = worksheet.Cells[6, 1, 6, 4])
                {
                    headers.Style.Font.Bold = true;
                    headers.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    headers.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    headers.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                var i = 7;
                foreach (var v in list)
                {
                    worksheet.Cells[i, 1].Value = v.Description ?? "";
                    worksheet.Cells[i, 2].Value = v.NumberOfAreas;
                    // Recipients is assigned to the cell directly, while DeviceAlert writes
                    // RecipientsString.
                    worksheet.Cells[i, 3].Value = v.Recipients;
                    worksheet.Cells[i, 4].Value = v.LocalCreationTime.ToString("dd/MM/yyyy");
                    i++;
                }

                using (var footer = worksheet.Cells[i, 1, i, 8])
                {
                    footer.Style.Font.Bold = true;
                }

                for (var j = 1; j <= 8; j++)
                {
                    worksheet.Column(j).AutoFit();
                }

                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }
            return stream;
        }
        #endregion

        #region Events
        /// <summary>
        /// Writes a 13-column event table from pre-shaped report rows, with a date-range line on
        /// row 3 and headers on row 5.
        /// </summary>
        public static MemoryStream Events(Company company, string title, string startDate, string endDate, List<DeviceEventReport> list)
        {
            var stream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                // The range labels come from localized resources, while the column headers below
                // are fixed Portuguese text.
                worksheet.Cells[3, 1].Value = Resources.Tracking.Reports.Detailed.BetweenDates;
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = startDate;
                worksheet.Cells[3, 3].Value = Resources.Tracking.Reports.Detailed.And;
                worksheet.Cells[3, 3].Style.Font.Bold = true;
                worksheet.Cells[3, 4].Value = endDate;

                worksheet.Cells[5, 1].Value = "Veículo";
                worksheet.Cells[5, 2].Value = "Motorista";
                worksheet.Cells[5, 3].Value = "Grupo Motorista";
                worksheet.Cells[5, 4].Value = "Grupo de Veículos";
                worksheet.Cells[5, 5].Value = "Ignição";
                worksheet.Cells[5, 6].Value = "Área de Controle";
                worksheet.Cells[5, 7].Value = "Tipo";
                worksheet.Cells[5, 8].Value = "Tipo Via";
                worksheet.Cells[5, 9].Value = "Tempo Total";
                worksheet.Cells[5, 10].Value = "Comentários";
                worksheet.Cells[5, 11].Value = "Data";
                worksheet.Cells[5, 12].Value = "Latitude";
                worksheet.Cells[5, 13].Value = "Longitude";
                
                using (var headers = worksheet.Cells[5, 1, 5, 13])
                {
                    headers.Style.Font.Bold = true;
                    headers.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    headers.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    headers.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                // The header row is row 5 here, so data begins at row 6, one row higher than in
                // the alert reports.
                var i = 6;
                foreach (var v in list)
                {
                    worksheet.Cells[i, 1].Value = v.Device;
                    worksheet.Cells[i, 2].Value = v.Driver;
                    worksheet.Cells[i, 3].Value = v.DriverGroup;
                    worksheet.Cells[i, 4].Value = v.DeviceGroup;
                    worksheet.Cells[i, 5].Value = v.Ignition;
                    worksheet.Cells[i, 6].Value = v.Area;
                    worksheet.Cells[i, 7].Value = v.Type;
                    worksheet.Cells[i, 8].Value = v.RoadType;
                    worksheet.Cells[i, 9].Value = v.TotalTime;
                    // An empty comment becomes " - ", but a null comment is not equal to "" and is
                    // written as null, which leaves the cell empty.
                    worksheet.Cells[i, 10].Value = v.Comments != "" ? v.Comments : " - ";
                    worksheet.Cells[i, 11].Value = v.DateTime;
                    worksheet.Cells[i, 12].Value = v.Latitude;
                    worksheet.Cells[i, 13].Value = v.Longitude;
                    i++;
                }

                // cols covers all 13 header columns, so the bold row and the autofit match the
                // table's full width.
                var cols = 13;
                using (var footer = worksheet.Cells[i, 1, i, cols])
                {
                    footer.Style.Font.Bold = true;
                }

                for (var j = 1; j <= cols; j++)
                {
                    worksheet.Column(j).AutoFit();
                }

                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }
            return stream;
        }

        /// <summary>
        /// Builds the same 13-column event table from raw event log entries, turning flags and
        /// nested values into display text as it goes.
        /// </summary>
        public static MemoryStream EventsByFilter(Company company, string title, string startDate, string endDate, List<DeviceEventLog> list)
        {
            var stream = new MemoryStream();
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add(title);
                worksheet.Cells[1, 1].Value = title;
                worksheet.Cells[1, 1, 1, 8].Merge = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Bold = true;
                worksheet.Cells[1, 1, 1, 8].Style.Font.Size = 16;

                worksheet.Cells[3, 1].Value = Resources.Tracking.Reports.Detailed.BetweenDates;
                worksheet.Cells[3, 1].Style.Font.Bold = true;
                worksheet.Cells[3, 2].Value = startDate;
                worksheet.Cells[3, 3].Value = Resources.Tracking.Reports.Detailed.And;
                worksheet.Cells[3, 3].Style.Font.Bold = true;
                worksheet.Cells[3, 4].Value = endDate;

                worksheet.Cells[5, 1].Value = "Veículo";
                worksheet.Cells[5, 2].Value = "Motorista";
                worksheet.Cells[5, 3].Value = "Grupo Motorista";
                worksheet.Cells[5, 4].Value = "Grupo de Veículos";
                worksheet.Cells[5, 5].Value = "Ignição";
                worksheet.Cells[5, 6].Value = "Área de Controle";
                worksheet.Cells[5, 7].Value = "Tipo";
                worksheet.Cells[5, 8].Value = "Tipo Via";
                // Comments and total time swap places compared with Events: here column 9 holds
                // comments and column 10 holds total time.
                worksheet.Cells[5, 9].Value = "Comentários";
                worksheet.Cells[5, 10].Value = "Tempo Total";
                worksheet.Cells[5, 11].Value = "Data";
                worksheet.Cells[5, 12].Value = "Latitude";
                worksheet.Cells[5, 13].Value = "Longitude";

                using (var headers = worksheet.Cells[5, 1, 5, 13])
                {
                    headers.Style.Font.Bold = true;
                    headers.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    headers.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Black);
                    headers.Style.Font.Color.SetColor(System.Drawing.Color.White);
                }

                var i = 6;
                foreach (var v in list)
                {
                    worksheet.Cells[i, 1].Value = v.DeviceName;
                    worksheet.Cells[i, 2].Value = v.DriverName;
                    worksheet.Cells[i, 3].Value = v.DriverGroupName;
                    worksheet.Cells[i, 4].Value = v.DeviceGroupName;
                    // The ignition flag becomes "Ligada" when true and "Desligada" when false.
                    worksheet.Cells[i, 5].Value = v.IgnitionOn ? "Ligada" : "Desligada";
                    worksheet.Cells[i, 6].Value = v.AreaName;
                    worksheet.Cells[i, 7].Value = v.TypeName;
                    worksheet.Cells[i, 8].Value = v.RoadTypeName;
                    // Column 9 is headed "Comentários" and holds the history's comment count; when
                    // History is null the cell shows 0 rather than staying empty.
                    worksheet.Cells[i, 9].Value = v.History?.NumberOfComments ?? 0;
                    // The TimeSpan form of the total time is written to the cell, so how it is
                    // displayed depends on how the spreadsheet library stores TimeSpan values.
                    worksheet.Cells[i, 10].Value = v.TotalTimeInTimeSpan;
                    // The timestamp is formatted to the minute without seconds, unlike the
                    // delivery report, which includes seconds.
                    worksheet.Cells[i, 11].Value = v.LocalCreationTime.ToString("dd/MM/yyyy HH:mm");
                    worksheet.Cells[i, 12].Value = v.Latitude;
                    worksheet.Cells[i, 13].Value = v.Longitude;
                    i++;
                }

                // cols is 11, so the bold row and the autofit stop before the Latitude and
                // Longitude columns 12 and 13, which keep their default width.
                var cols = 11;
                using (var footer = worksheet.Cells[i, 1, i, cols])
                {
                    footer.Style.Font.Bold = true;
                }

                for (var j = 1; j <= cols; j++)
                {
                    worksheet.Column(j).AutoFit();
                }

                InsertLogo(company, worksheet);

                package.Save();
                package.Stream.Position = 0;
                package.Stream.CopyTo(stream);
            }
            return stream;
        }
        #endregion
    }
}
