/*
 * Builds an A4 usage report as a PDF in memory and returns it as a stream. A borderless two-column
 * table shows the vehicle and date range, followed by a centred total-time heading and a chart
 * decoded from a base64 PNG scaled to 300 points wide. A second table holds stop, speed and
 * distance figures. Header and footer drawing is left to the Events page handler, and the caller
 * owns the returned stream.
 */
using System;
using System.IO;
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        public static MemoryStream Usage(Company company, string title,
            string deviceName, string startDate, string endDate,
            string image, int numberOfStops, double maxSpeed, double averageSpeed,
            double distance, string totalTime)
        {
            var ms = new MemoryStream();
            // Margins are left, right, top and bottom in points.
            var document = new Document(PageSize.A4, 30, 30, 75, 20);
            var writer = PdfWriter.GetInstance(document, ms);
            // The page event is attached before Open so the first page also receives it.
            writer.PageEvent = new Events(company, title, null);
            var titleFont = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            var textFont = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);
            document.Open();
            PdfPTable table;
            var widths = new float[] { 100f, 400f };
            // The widths 100 and 400 add up to the locked 500-point total, so the columns come out
            // exactly 100 and 400 points wide.
            table = new PdfPTable(widths.Length) {TotalWidth = 500f, LockedWidth = true};
            table.SetWidths(widths);
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.SpacingBefore = 50.0f;
            table.SpacingAfter = 30.0f;
            table.AddCell(new Phrase(Resources.Tracking.Reports.History.ForVehicle, titleFont));
            table.AddCell(new Phrase(deviceName, textFont));
            table.AddCell(new Phrase(Resources.Tracking.Reports.History.BetweenDates, titleFont));
            // The date cell is one phrase: start date, the "and" resource in bold, then end date.
            var phrase = new Phrase(startDate + " ", textFont);
            phrase.Add(new Phrase(Resources.Tracking.Reports.History.And, titleFont));
            phrase.Add(new Phrase(" " + endDate, textFont));
            table.AddCell(phrase);
            document.Add(table);
            document.Add(new Paragraph(new Phrase(Resources.Tracking.Reports.Statistics.TimeVehicleOn, titleFont))
            {
                Alignment = Element.ALIGN_CENTER
            });
            document.Add(new Paragraph(new Phrase($"({totalTime})", textFont))
            {
                Alignment = Element.ALIGN_CENTER,
                SpacingAfter = 15
            });
            // Removing the data-URL prefix leaves plain base64; input without the prefix passes
            // through unchanged, and invalid base64 makes FromBase64String throw.
            using (var s = new MemoryStream(Convert.FromBase64String(image
                .Replace("data:image/png;base64,", string.Empty))))
            {
                var imageFile = Image.GetInstance(s);
                imageFile.Alignment = Element.ALIGN_CENTER;
                // Scales the image to 300 points wide, keeping its aspect ratio; for example, a
                // 600-wide image gives 0.5, so ScalePercent(50).
                float widthPercent = 300f / imageFile.Width;
                imageFile.ScalePercent(widthPercent * 100);
                document.Add(imageFile);
            }

            // widths.Length is still 2 here; the new 110 and 390 widths also add up to 500.
            table = new PdfPTable(widths.Length) {TotalWidth = 500f, LockedWidth = true};
            widths = new[] {110f, 390f};
            table.SetWidths(widths);
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.SpacingBefore = 20;
            table.AddCell(new Phrase(Resources.Tracking.Reports.Statistics.NumberOfStops, titleFont));
            table.AddCell(new Phrase(numberOfStops.ToString(), textFont));
            table.AddCell(new Phrase(Resources.Tracking.Reports.Statistics.MaxSpeed, titleFont));
            // The cast drops the fraction, so 87.9 prints as 87.
            table.AddCell(new Phrase(((int) maxSpeed).ToString() + " Km/h", textFont));
            table.AddCell(new Phrase(Resources.Tracking.Reports.Statistics.AverageSpeed, titleFont));
            table.AddCell(new Phrase(((int) averageSpeed).ToString() + " Km/h", textFont));
            table.AddCell(new Phrase(Resources.Tracking.Reports.Statistics.Distance, titleFont));
            table.AddCell(new Phrase(distance + " " + Resources.Tracking.Reports.Statistics.Kilometers, textFont));
            document.Add(table);
            // Without this, closing the writer would also close ms and the caller could not read
            // it.
            writer.CloseStream = false;
            document.Close();
            writer.Close();
            // Rewinds the stream so the caller reads from the first byte.
            ms.Position = 0;
            return ms;
        }
    }
}
