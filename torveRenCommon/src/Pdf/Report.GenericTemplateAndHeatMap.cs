/*
 * Builds two PDF reports in memory with iTextSharp and returns each as a stream rewound to its
 * start. Both methods follow the same sequence: create a Document, bind a PdfWriter to a
 * MemoryStream, attach an Events page handler built from the company and title, open the document,
 * add a two-cell date-range table, add the body, then close the document. GenericTemplate renders
 * a landscape table from rows of dynamic values, with the first row set in bold as the header.
 * HeatMap renders a portrait page with an events line and a sequence of base64 PNG images scaled
 * to a common width.
 */
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Each entry of list is an indexable row, and list[0] is the header row; tableWidth gives
        /// the column widths in points.
        /// </summary>
        public static MemoryStream GenericTemplate(Company company, string title, string startDate, string endDate, float[] tableWidth, List<dynamic> list)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Rotating A4 gives a landscape page; margins are left 30, right 30, top 75 and bottom
            // 20 points.
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);

            PdfWriter pdfWriter = PdfWriter.GetInstance(document, memoryStream);
            // The page event is attached before Open, so the handler is already in place when the
            // first page starts.
            pdfWriter.PageEvent = new Events(company, title, null);

            Font fontHeader = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
            Font cellFont = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

            document.Open();

            // TABLE DATE
            PdfPTable tableDate = new PdfPTable(2)
            {
                TotalWidth = 550,
                LockedWidth = true
            };

            // 100 + 450 matches the locked total of 550, so these values are the column widths in
            // points.
            tableDate.SetWidths(new float[] { 100f, 450f });
            tableDate.HorizontalAlignment = 0;
            tableDate.DefaultCell.Border = 0;
            tableDate.SpacingBefore = 50;
            tableDate.SpacingAfter = 10;
            tableDate.AddCell(new Phrase(Reports.Detailed.BetweenDates, fontHeader));

            // One cell holds the start date, a bold connector word and the end date.
            Phrase phrase = new Phrase($"{startDate} ", cellFont);
            phrase.Add(new Phrase(Reports.Detailed.And, fontHeader));
            phrase.Add(new Phrase($" {endDate}", cellFont));
            tableDate.AddCell(phrase);

            document.Add(tableDate);

            // TABLE CONTENT
            PdfPTable tableContent = new PdfPTable(tableWidth.Count())
            {
                TotalWidth = tableWidth.Sum(),
                LockedWidth = true
            };

            // For example, tableWidth {100, 200, 250} gives three columns with a locked total
            // width of 550 points.
            tableContent.SetWidths(tableWidth);
            tableContent.HorizontalAlignment = 0;
            tableContent.DefaultCell.Border = 0;
            tableContent.SpacingBefore = 10;
            tableContent.SpacingAfter = 10;

            // The number of cells per row comes from the first row, so an empty list throws here;
            // if it differs from tableWidth's length, PdfPTable fills cells in sequence and the
            // rows shift across table lines.
            int count = list[0].Count;

            int positionHeader = 0;

            foreach (var line in list)
            {
                // Only the first row, where positionHeader is still 0, uses the bold font.
                Font font = positionHeader == 0 ? fontHeader : cellFont;

                for (int i = 0; i < count; i++)
                {
                    PdfPCell cell;

                    // PdfPCell draws a box border by default; zeroing left and top leaves right
                    // and bottom lines, so columns are divided by vertical rules and rows by
                    // horizontal ones.
                    if (i == 0)
                    {
                        cell = new PdfPCell(new Phrase(line[i].ToString(), font))
                        {
                            BorderWidthLeft = 0,
                            BorderWidthTop = 0,
                            PaddingBottom = 5,
                            PaddingLeft = 5,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                        };
                    }
                    else if (i == count - 1)
                    {
                        // The last column also drops its right border, which leaves the table's
                        // right edge open.
                        cell = new PdfPCell(new Phrase(line[i].ToString(), font))
                        {
                            BorderWidthLeft = 0,
                            BorderWidthRight = 0,
                            BorderWidthTop = 0,
                            PaddingBottom = 5,
                            PaddingLeft = 5,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                        };
                    }
                    else
                    {
                        cell = new PdfPCell(new Phrase(line[i].ToString(), font))
                        {
                            BorderWidthLeft = 0,
                            BorderWidthTop = 0,
                            PaddingBottom = 5,
                            PaddingLeft = 5,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                        };
                    }

                    tableContent.AddCell(cell);
                }

                positionHeader++;
            }

            document.Add(tableContent);

            // Without this, closing the writer would also close memoryStream, and it could not be
            // rewound or returned.
            pdfWriter.CloseStream = false;

            // Closing the document writes out the remaining pages and the PDF trailer into
            // memoryStream.
            document.Close();
            pdfWriter.Close();

            // Rewinds the stream so the caller reads the PDF from its first byte.
            memoryStream.Position = 0;

            return memoryStream;
        }

        /// <summary>
        /// images holds base64 PNG data, with or without a data URL prefix; each image is placed on
        /// the page in list order.
        /// </summary>
        public static MemoryStream HeatMap(Company company, string title, string events, string startDate, string endDate, List<string> images)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Unlike GenericTemplate, this report uses portrait A4 with the same margins.
            Document document = new Document(PageSize.A4, 30, 30, 75, 20);

            PdfWriter pdfWriter = PdfWriter.GetInstance(document, memoryStream);
            pdfWriter.PageEvent = new Events(company, title, null);

            Font fontHeader = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            Font cellFont = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

            document.Open();

            // TABLE DATE
            PdfPTable tableDate = new PdfPTable(2)
            {
                TotalWidth = 500,
                LockedWidth = true
            };

            tableDate.SetWidths(new float[] { 100f, 400f });
            tableDate.HorizontalAlignment = 0;
            tableDate.DefaultCell.Border = 0;
            tableDate.SpacingBefore = 50;
            tableDate.SpacingAfter = 10;
            tableDate.AddCell(new Phrase(Reports.History.BetweenDates, fontHeader));

            Phrase phrase = new Phrase($"{startDate} ", cellFont);
            phrase.Add(new Phrase(Reports.History.And, fontHeader));
            phrase.Add(new Phrase($" {endDate}", cellFont));
            tableDate.AddCell(phrase);

            document.Add(tableDate);

            // TABLE EVENTS
            PdfPTable tableEvents = new PdfPTable(2)
            {
                TotalWidth = 500,
                LockedWidth = true
            };

            tableEvents.SetWidths(new float[] { 100f, 400f });
            tableEvents.HorizontalAlignment = 0;
            tableEvents.DefaultCell.Border = 0;
            tableEvents.SpacingAfter = 15;
            tableEvents.AddCell(new Phrase("Eventos", fontHeader));
            tableEvents.AddCell(new Phrase(events, cellFont));

            document.Add(tableEvents);

            // TABLE IMAGES
            PdfPTable tableImages = new PdfPTable(1)
            {
                TotalWidth = 550,
                LockedWidth = true
            };

            tableImages.SetWidths(new float[] { 550 });
            tableImages.HorizontalAlignment = 0;
            tableImages.DefaultCell.Border = 0;
            tableImages.SpacingBefore = 0;
            tableImages.SpacingAfter = 0;

            foreach (var image in images)
            {
                // The data URL prefix is stripped before decoding; any other prefix or malformed
                // base64 makes FromBase64String throw a FormatException.
                using (var ms = new MemoryStream(Convert.FromBase64String(image.Replace("data:image/png;base64,", String.Empty))))
                {
                    var take = iTextSharp.text.Image.GetInstance(ms);

                    take.Alignment = iTextSharp.text.Image.ALIGN_CENTER;
                    take.SpacingBefore = 15;
                    take.SpacingAfter = 15;

                    // Scales every image to 530 points wide: a 1060-pixel image gives 0.5 and is
                    // drawn at 50 percent, while a 265-pixel image gives 2 and is enlarged to 200
                    // percent.
                    float percentage = 530 / take.Width;
                    take.ScalePercent(percentage * 100);

                    // Each image is added straight to the document, not into tableImages, so each
                    // image may start a new page when the current one is full.
                    document.Add(take);
                }
            }

            document.Add(tableImages);

            pdfWriter.CloseStream = false;

            document.Close();
            pdfWriter.Close();

            memoryStream.Position = 0;

            return memoryStream;
        }
    }
}
