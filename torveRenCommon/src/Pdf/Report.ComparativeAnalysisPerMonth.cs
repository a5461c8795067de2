/*
 * Renders a landscape PDF into memory with one section per entry in dataList, built with
 * iTextSharp. Each entry whose Summary collection is non-empty gets a bold title paragraph and a
 * seven-column table of per-month rows. Entry and row values are read by reflection, so any object
 * shapes with the matching public property names work. The Events handler, built from the company
 * and title, is attached before the document opens. The stream is kept open and rewound before it
 * is returned.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Each dataList entry needs public properties Summary (a collection with Count) and
        /// DeviceName, and each row needs the seven properties read below; a missing name makes
        /// GetProperty return null, so the following GetValue call throws.
        /// </summary>
        public static System.IO.MemoryStream ComparativeAnalysisPerMonth(Company company, string title, dynamic dataList)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Rotated A4 is 842 by 595 points; minus the 30-point left and right margins that
            // leaves 782 points, so the 765-point table fits across the page.
            Document document = new Document(PageSize.A4.Rotate(), 30f, 30f, 75f, 20.0f);
            PdfWriter writer = PdfWriter.GetInstance(document, memoryStream);
            // The handler is set before Open so it also receives the events for the first page.
            writer.PageEvent = new Events(company, title, null);

            var fontTitle = FontFactory.GetFont("HELVETICA", 15, iTextSharp.text.Font.BOLD);
            var fontHeader = FontFactory.GetFont("HELVETICA", 8, iTextSharp.text.Font.BOLD);
            var fontCells = FontFactory.GetFont("HELVETICA", 8, iTextSharp.text.Font.NORMAL);

            document.Open();

            // Entries with an empty Summary add nothing at all, neither title nor table.
            foreach (var item in dataList)
            {
                var summary = item.GetType().GetProperty("Summary").GetValue(item, null);

                if (summary.Count > 0)
                {
                    document.Add(new Paragraph(string.Format("Veículo {0}", item.GetType().GetProperty("DeviceName").GetValue(item, null)), fontTitle));

                    // These widths are relative and sum to 575; SetWidths scales them to the
                    // 765-point total, so the 55 column becomes about 765 * 55 / 575 = 73.2
                    // points.
                    List<float> cellWidths = new List<float> { 55, 65, 75, 75, 115, 115, 75 };
                    // The column count comes from the widths list, so adding a column means adding
                    // a width, a header cell and a row cell together.
                    PdfPTable pdfTable = new PdfPTable(cellWidths.Count) { TotalWidth = 765, LockedWidth = true };
                    pdfTable.SetWidths(cellWidths.ToArray());
                    pdfTable.HorizontalAlignment = Element.ALIGN_LEFT;
                    pdfTable.SpacingBefore = 15;
                    pdfTable.DefaultCell.PaddingBottom = 5;
                    // Header cells drop their left and top borders, leaving a bottom rule and
                    // right-hand separators; the last header also drops its right border so the
                    // table has no outer right edge.
                    pdfTable.AddCell(new PdfPCell(new Phrase("Mês", fontHeader)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    pdfTable.AddCell(new PdfPCell(new Phrase("Km Mês", fontHeader)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    pdfTable.AddCell(new PdfPCell(new Phrase("Total Vel. Exc.", fontHeader)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    pdfTable.AddCell(new PdfPCell(new Phrase("Vel. Máx.", fontHeader)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    pdfTable.AddCell(new PdfPCell(new Phrase("Ocioso", fontHeader)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    pdfTable.AddCell(new PdfPCell(new Phrase("Ocioso (L)", fontHeader)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    pdfTable.AddCell(new PdfPCell(new Phrase("Km Fora Hor.", fontHeader)) { BorderWidthLeft = 0.0f, BorderWidthRight = 0.0f, BorderWidthTop = 0.0f, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

                    var j = 0;
                    foreach (var row in summary)
                    {
                        // Row cells also drop their bottom border, so data rows show only vertical
                        // separators; the month column is left-aligned and the numeric columns
                        // right-aligned with padding.
                        pdfTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", row.GetType().GetProperty("MonthName").GetValue(row)), fontCells)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, BorderWidthBottom = 0.0f, HorizontalAlignment = Element.ALIGN_LEFT });
                        pdfTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", row.GetType().GetProperty("Odometer").GetValue(row)), fontCells)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, BorderWidthBottom = 0.0f, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                        pdfTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", row.GetType().GetProperty("TotalSpeedExceeded").GetValue(row)), fontCells)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, BorderWidthBottom = 0.0f, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });
                        pdfTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", row.GetType().GetProperty("MaximumSpeed").GetValue(row)), fontCells)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, BorderWidthBottom = 0.0f, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });
                        pdfTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", row.GetType().GetProperty("IdlingToleranceFormatted").GetValue(row)), fontCells)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, BorderWidthBottom = 0.0f, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });
                        // The "l" is appended straight after the value, so 12.5 is printed as
                        // "12.5l".
                        pdfTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}l", row.GetType().GetProperty("IdlingTimeConsumedInLiters").GetValue(row)), fontCells)) { BorderWidthLeft = 0.0f, BorderWidthTop = 0.0f, BorderWidthBottom = 0.0f, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });
                        pdfTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", row.GetType().GetProperty("ForbiddenKilometer").GetValue(row)), fontCells)) { BorderWidthLeft = 0.0f, BorderWidthRight = 0.0f, BorderWidthTop = 0.0f, BorderWidthBottom = 0.0f, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });

                        j++;
                    }

                    // Adds space below this table before the next entry's title.
                    pdfTable.SpacingAfter = 20;

                    document.Add(pdfTable);
                }
            }

            // Without this, closing the document would also close memoryStream and the caller
            // could not read it.
            writer.CloseStream = false;
            document.Close();
            writer.Close();

            // Rewinding lets the caller read the PDF from its first byte; the caller becomes
            // responsible for disposing the stream.
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
