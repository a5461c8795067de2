/*
 * Builds landscape A4 PDF reports in memory, each with a small label/value table and then one or
 * two chart images. The images arrive as base64 PNG text, which may carry a data URL prefix. Each
 * method runs the same steps: bind a Document and PdfWriter to a new MemoryStream, set an Events
 * instance as the page event handler with the company and title, open, add the details table, add
 * a one-column image table, then close without closing the stream and rewind it. The caller gets
 * the stream positioned at zero. Calls share no state.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.IO;
namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Lists the group name and date range, then stacks the alerts chart above the usage chart,
        /// each scaled so its width fills the 680-point column.
        /// </summary>
        public static System.IO.MemoryStream UsageSummary(_torveRen.Common.Domain.Company company, string title, string groupName, string startDate, string endDate, string alertsImage, string usageImage)
        {
            System.IO.MemoryStream result = new System.IO.MemoryStream();
            // Rotated A4 is 842 by 595 points, and the 30-point side margins leave 782 points of
            // usable width, enough for the 680-point image table. The top margin is 75 points.
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            PdfWriter writer = PdfWriter.GetInstance(document, result);
            writer.PageEvent = new Events(company, title, null);
            // Style 1 is bold and style 0 is normal, so labels are bold and values plain.
            Font font = FontFactory.GetFont("HELVETICA", 10f, 1);
            Font font2 = FontFactory.GetFont("HELVETICA", 10f, 0);
            document.Open();
            // LockedWidth fixes the table at 500 points, and the 90/410 widths give the label
            // column 90 points and the value column 410.
            PdfPTable pdfPTable = new PdfPTable(2)
            {
                TotalWidth = 500f,
                LockedWidth = true
            };
            float[] widths = new float[]
            {
                90f,
                410f
            };
            pdfPTable.SetWidths(widths);
            // Alignment 0 is left, while the image table uses 1 for centre.
            pdfPTable.HorizontalAlignment = 0;
            pdfPTable.DefaultCell.Border = 0;
            pdfPTable.SpacingBefore = 30f;
            pdfPTable.SpacingAfter = 10f;
            pdfPTable.AddCell(new Phrase("Grupo", font));
            pdfPTable.AddCell(new Phrase(groupName, font2));
            pdfPTable.AddCell(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.BetweenDates, font));
            // Puts the start date, a bold joining word and the end date in one cell, with a space
            // on each side of the joining word.
            Phrase phrase = new Phrase(startDate + " ", font2);
            phrase.Add(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.And, font));
            phrase.Add(new Phrase(" " + endDate, font2));
            Phrase phrase2 = phrase;
            pdfPTable.AddCell(phrase2);
            document.Add(pdfPTable);
            PdfPTable pdfPTable2 = new PdfPTable(1)
            {
                TotalWidth = 680f,
                LockedWidth = true
            };
            float[] widths2 = new float[]
            {
                680f
            };
            pdfPTable2.SetWidths(widths2);
            pdfPTable2.HorizontalAlignment = 1;
            pdfPTable2.SpacingBefore = 5f;
            pdfPTable2.DefaultCell.PaddingBottom = 5f;
            pdfPTable2.DefaultCell.Border = 0;
            // Only the PNG data URL prefix is removed. Text with any other prefix fails in
            // FromBase64String, and a null alertsImage fails on Replace.
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(Convert.FromBase64String(alertsImage.Replace("data:image/png;base64,", string.Empty))))
            {
                iTextSharp.text.Image instance = iTextSharp.text.Image.GetInstance(memoryStream);
                instance.Alignment = 1;
                // ScalePercent takes a percentage, so the ratio is multiplied by 100. A
                // 1360-pixel-wide image gives 0.5, then 50%, so it is 680 points wide. A 340-pixel
                // image gives 200%.
                float num = 680f / instance.Width;
                instance.ScalePercent(num * 100f);
                pdfPTable2.AddCell(new PdfPCell(instance)
                {
                    HorizontalAlignment = 1,
                    Border = 0
                });
            }
            using (System.IO.MemoryStream memoryStream2 = new System.IO.MemoryStream(Convert.FromBase64String(usageImage.Replace("data:image/png;base64,", string.Empty))))
            {
                iTextSharp.text.Image instance2 = iTextSharp.text.Image.GetInstance(memoryStream2);
                instance2.Alignment = 1;
                float num2 = 680f / instance2.Width;
                instance2.ScalePercent(num2 * 100f);
                // The extra top padding puts a gap between the usage chart and the alerts chart
                // above it.
                pdfPTable2.AddCell(new PdfPCell(instance2)
                {
                    HorizontalAlignment = 1,
                    Border = 0,
                    PaddingTop = 15f
                });
            }
            document.Add(pdfPTable2);
            // Must come before document.Close. Without it, closing the document would also close
            // result, and the returned stream could not be read.
            writer.CloseStream = false;
            document.Close();
            writer.Close();
            // Rewinds the stream, because writing left the position at the end of the PDF bytes.
            result.Position = 0L;
            return result;
        }

        /// <summary>
        /// Lists the device names and date range, then adds one chart. Its base width is 600
        /// points, scaled by multiplicationSize as a percentage.
        /// </summary>
        public static System.IO.MemoryStream MacrosOverview(_torveRen.Common.Domain.Company company, string title, string devicesName, string startDate, string endDate, string image, int multiplicationSize = 100)
        {
            System.IO.MemoryStream result = new System.IO.MemoryStream();
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            PdfWriter writer = PdfWriter.GetInstance(document, result);
            writer.PageEvent = new Events(company, title, null);
            Font font = FontFactory.GetFont("HELVETICA", 10f, 1);
            Font font2 = FontFactory.GetFont("HELVETICA", 10f, 0);
            document.Open();
            PdfPTable pdfPTable = new PdfPTable(2)
            {
                TotalWidth = 500f,
                LockedWidth = true
            };
            float[] widths = new float[]
            {
                90f,
                410f
            };
            pdfPTable.SetWidths(widths);
            pdfPTable.HorizontalAlignment = 0;
            pdfPTable.DefaultCell.Border = 0;
            pdfPTable.SpacingBefore = 30f;
            pdfPTable.SpacingAfter = 10f;
            pdfPTable.AddCell(new Phrase("Veículo(s)", font));
            pdfPTable.AddCell(new Phrase(devicesName, font2));
            pdfPTable.AddCell(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.BetweenDates, font));
            Phrase phrase = new Phrase(startDate + " ", font2);
            phrase.Add(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.And, font));
            phrase.Add(new Phrase(" " + endDate, font2));
            Phrase phrase2 = phrase;
            pdfPTable.AddCell(phrase2);
            document.Add(pdfPTable);
            PdfPTable pdfPTable2 = new PdfPTable(1)
            {
                TotalWidth = 680f,
                LockedWidth = true
            };
            float[] widths2 = new float[]
            {
                680f
            };
            pdfPTable2.SetWidths(widths2);
            pdfPTable2.HorizontalAlignment = 1;
            // This uses 25 points of spacing before the image table, against 5 in UsageSummary.
            pdfPTable2.SpacingBefore = 25f;
            pdfPTable2.DefaultCell.PaddingBottom = 5f;
            pdfPTable2.DefaultCell.Border = 0;
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(Convert.FromBase64String(image.Replace("data:image/png;base64,", string.Empty))))
            {
                iTextSharp.text.Image instance = iTextSharp.text.Image.GetInstance(memoryStream);
                instance.Alignment = 1;
                // Ratio to a 600-point width, then times multiplicationSize percent. A 1200-pixel
                // image at the default 100 gives 50%, which is 600 points. Passing 50 gives 25%,
                // which is 300 points.
                float num = 600f / instance.Width;
                instance.ScalePercent(num * (float)multiplicationSize);
                pdfPTable2.AddCell(new PdfPCell(instance)
                {
                    HorizontalAlignment = 1,
                    Border = 0
                });
            }
            document.Add(pdfPTable2);
            // Same close sequence as UsageSummary, so the returned stream stays open and is
            // rewound to zero.
            writer.CloseStream = false;
            document.Close();
            writer.Close();
            result.Position = 0L;
            return result;
        }

        /// <summary>
        /// Like MacrosOverview, but the details table holds only one observation row and no date
        /// range.
        /// </summary>
        public static System.IO.MemoryStream ComparativeAnalyseGraphics(_torveRen.Common.Domain.Company company, string title, string observation, string image, int multiplicationSize = 100)
        {
            System.IO.MemoryStream result = new System.IO.MemoryStream();
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            PdfWriter writer = PdfWriter.GetInstance(document, result);
            writer.PageEvent = new Events(company, title, null);
            Font bold = FontFactory.GetFont("HELVETICA", 10f, 1);
            Font font = FontFactory.GetFont("HELVETICA", 10f, 0);
            document.Open();
            PdfPTable pdfPTable = new PdfPTable(2)
            {
                TotalWidth = 500f,
                LockedWidth = true
            };
            float[] widths = new float[]
            {
                90f,
                410f
            };
            pdfPTable.SetWidths(widths);
            pdfPTable.HorizontalAlignment = 0;
            pdfPTable.DefaultCell.Border = 0;
            pdfPTable.SpacingBefore = 30f;
            pdfPTable.SpacingAfter = 10f;
            // The details table has just this label/value pair, so its two cells fill one row.
            pdfPTable.AddCell(new Phrase("Observação", bold));
            pdfPTable.AddCell(new Phrase(observation, font));
            document.Add(pdfPTable);
            PdfPTable pdfPTable2 = new PdfPTable(1)
            {
                TotalWidth = 680f,
                LockedWidth = true
            };
            float[] widths2 = new float[]
            {
                680f
            };
            pdfPTable2.SetWidths(widths2);
            pdfPTable2.HorizontalAlignment = 1;
            pdfPTable2.SpacingBefore = 25f;
            pdfPTable2.DefaultCell.PaddingBottom = 5f;
            pdfPTable2.DefaultCell.Border = 0;
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(Convert.FromBase64String(image.Replace("data:image/png;base64,", string.Empty))))
            {
                iTextSharp.text.Image instance = iTextSharp.text.Image.GetInstance(memoryStream);
                instance.Alignment = 1;
                // Same scaling as MacrosOverview. The default 100 makes the image 600 points wide,
                // and other values scale it in proportion.
                float num = 600f / instance.Width;
                instance.ScalePercent(num * (float)multiplicationSize);
                pdfPTable2.AddCell(new PdfPCell(instance)
                {
                    HorizontalAlignment = 1,
                    Border = 0
                });
            }
            document.Add(pdfPTable2);
            // CloseStream is turned off before closing so the caller can still read result. Then
            // the stream is rewound and returned.
            writer.CloseStream = false;
            document.Close();
            writer.Close();
            result.Position = 0L;
            return result;
        }
    }
}
