/*
 * Builds a landscape A4 PDF that summarizes work-hour figures per driver and returns it in memory.
 * JourneySummary first writes a small two-column table showing the date range. It then writes a
 * nine-column table made of a header row, one row per list item and a final totals row. The totals
 * are raw minute values summed during the row loop. Page decoration is delegated to an Events page
 * handler built from the company and title, and the returned stream is left open and rewound for
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Pdf;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;
using Phrase = iTextSharp.text.Phrase;
using Rectangle = iTextSharp.text.Rectangle;
using _torveRen.Common.Utilities;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Each list item is read dynamically through member.Value, so items must expose the
        /// formatted string members and the raw numeric members used below; a missing member fails
        /// only at runtime. The dates are printed exactly as passed, and the caller owns the
        /// returned stream.
        /// </summary>
        public static MemoryStream JourneySummary(Company company, string title, string startDate, string endDate, List<dynamic> list)
        {
            var memoryStream = new MemoryStream();
            // Rotate swaps A4 width and height for landscape; margins are left 30, right 30, top
            // 75, bottom 20, leaving extra space above the body.
            var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            // The writer and page event are attached before document.Open so that content,
            // including the first page, goes through them into memoryStream.
            var wri = PdfWriter.GetInstance(document, memoryStream);
            wri.PageEvent = new Events(company, title, null);

            var fontBold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            var fontCell = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);
            // Same settings as fontBold; kept separate and used only for the totals row.
            var fontBoldHighlight = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);

            document.Open();

            // Widths 100 + 400 add up to TotalWidth 500, and LockedWidth makes that an absolute
            // width instead of a share of the page. Alignment 0 places the table at the left.
            var table = new PdfPTable(2);
            table.TotalWidth = 500f;
            table.LockedWidth = true;
            float[] widths = { 100f, 400f };
            table.SetWidths(widths);
            table.HorizontalAlignment = 0;
            // Cells added through AddCell(Phrase) copy DefaultCell, so both cells of this table
            // have no border.
            table.DefaultCell.Border = 0;
            table.SpacingBefore = 50f;
            table.SpacingAfter = 10f;

            table.AddCell(new Phrase(Reports.Detailed.BetweenDates, fontBold));
            // Builds one cell reading "start And end", with the connecting word in bold and the
            // dates in normal weight.
            Phrase phrase = new Phrase($"{startDate} ", fontCell);
            phrase.Add(new Phrase(Reports.Detailed.And, fontBold));
            phrase.Add(new Phrase($" {endDate}", fontCell));
            table.AddCell(phrase);

            document.Add(table);

            // Widths are 120 + 8 × 80 = 760, which matches TotalWidth and fits inside the
            // 782-point usable width of landscape A4 (842 − 30 − 30). Every row below adds exactly
            // nine cells so that rows stay complete and aligned.
            var tableData = new PdfPTable(9);
            tableData.TotalWidth = 760f;
            tableData.LockedWidth = true;
            tableData.SetWidths(new float[] { 120f, 80f, 80f, 80f, 80f, 80f, 80f, 80f, 80f  })  ;
            tableData.HorizontalAlignment = 0;
            tableData.SpacingBefore = 15f;
            tableData.DefaultCell.PaddingBottom = 5;

            // Header cells drop their left and top borders and the last one also drops its right
            // border, leaving only bottom rules and inner vertical lines.
            tableData.AddCell(new PdfPCell(new Phrase("Motorista", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Normal", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER }); ;
            tableData.AddCell(new PdfPCell(new Phrase("Extra 50%", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER }); ;
            tableData.AddCell(new PdfPCell(new Phrase("Extra 100%", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER }); ;
            tableData.AddCell(new PdfPCell(new Phrase("Espera 30%", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER }); ;
            tableData.AddCell(new PdfPCell(new Phrase("Ad. Noturno", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER }); ;
            tableData.AddCell(new PdfPCell(new Phrase("Banco Horas", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER }); ;
            tableData.AddCell(new PdfPCell(new Phrase("Compensação", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER }); ;
            tableData.AddCell(new PdfPCell(new Phrase("N° de Jornadas", fontBold)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER }); ;

            // These totals are accumulated in minutes and are formatted only once, after the loop;
            // totalTrip is a plain count.
            var totalNormalHour = 0.0;
            var totalExtraHourFifty = 0.0;
            var totalExtraHourHundred = 0.0;
            var totalExtraHourThirty = 0.0;
            var totalNightTrip = 0.0;
            var totalBankOfHours = 0.0;
            var totalTripUsed = 0.0;
            var totalTrip = 0;

            foreach (dynamic item in list)
            {
                // Data cells also drop their bottom border, so body rows show only the vertical
                // column separators under the ruled header. The last column uses slightly larger
                // right padding.
                tableData.AddCell(new PdfPCell(new Phrase(item.DriverName.Value, fontCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER });
                tableData.AddCell(new PdfPCell(new Phrase(item.NormalHourFormatted.Value, fontCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
                tableData.AddCell(new PdfPCell(new Phrase(item.ExtraHourFiftyFormatted.Value, fontCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
                tableData.AddCell(new PdfPCell(new Phrase(item.ExtraHourHundredFormatted.Value, fontCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
                tableData.AddCell(new PdfPCell(new Phrase(item.ExtraHourThirtyFormatted.Value, fontCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
                tableData.AddCell(new PdfPCell(new Phrase(item.NightTripFormatted.Value, fontCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
                tableData.AddCell(new PdfPCell(new Phrase(item.TotalBankOfHoursFormatted.Value, fontCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
                tableData.AddCell(new PdfPCell(new Phrase(item.TotalCompensationHoursFormatted.Value, fontCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
                tableData.AddCell(new PdfPCell(new Phrase(item.TotalTrips.Value.ToString(), fontCell)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 7 });
                // Totals are summed from the raw numeric members, not the formatted strings shown
                // in the cells, which avoids parsing text back into numbers.
                totalNormalHour += item.NormalHour.Value;
                totalExtraHourFifty += item.ExtraHourFifty.Value;
                totalExtraHourHundred += item.ExtraHourHundred.Value;
                totalExtraHourThirty += item.ExtraHourThirty.Value;
                totalNightTrip += item.NightTrip.Value;
                totalBankOfHours += item.TotalBankOfHours.Value;
                totalTripUsed += item.TotalCompensationHours.Value;
                totalTrip += item.TotalTrips.Value;
            }

            // An empty first cell keeps the totals under their matching columns, since the driver
            // column has no total.
            tableData.AddCell(new PdfPCell(new Phrase("", fontBoldHighlight)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER });
            // A positive total is converted with TimeSpan.FromMinutes and formatted with all flags
            // false; a total of zero or below prints "0". For example, rows of 90 and 60 minutes
            // sum to 150, which becomes a TimeSpan of 2 hours 30 minutes before formatting.
            tableData.AddCell(new PdfPCell(new Phrase( totalNormalHour > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totalNormalHour), false, false, false, false, false) : "0", fontBoldHighlight)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
            tableData.AddCell(new PdfPCell(new Phrase(totalExtraHourFifty > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totalExtraHourFifty), false, false, false, false, false) : "0", fontBoldHighlight)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
            tableData.AddCell(new PdfPCell(new Phrase(totalExtraHourHundred > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totalExtraHourHundred), false, false, false, false, false) : "0", fontBoldHighlight)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
            tableData.AddCell(new PdfPCell(new Phrase(totalExtraHourThirty > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totalExtraHourThirty), false, false, false, false, false) : "0", fontBoldHighlight)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
            tableData.AddCell(new PdfPCell(new Phrase(totalNightTrip > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totalNightTrip), false, false, false, false, false) : "0", fontBoldHighlight)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
            // The same rule applies here: a negative bank-of-hours sum prints "0" rather than a
            // formatted value.
            tableData.AddCell(new PdfPCell(new Phrase(totalBankOfHours > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totalBankOfHours), false, false, false, false, false) : "0", fontBoldHighlight)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
            tableData.AddCell(new PdfPCell(new Phrase(totalTripUsed > 0 ? DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(totalTripUsed), false, false, false, false, false) : "0", fontBoldHighlight)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 5 });
            // The trip count is an integer sum and is printed directly, without time formatting.
            tableData.AddCell(new PdfPCell(new Phrase(totalTrip.ToString(), fontBoldHighlight)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER, PaddingRight = 7 });

            document.Add(tableData);

            // Without this setting, closing the document would also close memoryStream and the
            // returned stream could not be read.
            wri.CloseStream = false;
            // Closing the document flushes the pending content and completes the PDF; it has to
            // happen before the stream is read.
            document.Close();
            wri.Close();
            // Rewinds the stream so the caller reads the PDF from its first byte instead of from
            // the end.
            memoryStream.Position = 0;

            return memoryStream;
        }

    }
}
