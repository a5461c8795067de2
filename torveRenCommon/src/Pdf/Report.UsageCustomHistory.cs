/*
 * Builds a landscape A4 usage report as a PDF in memory and hands the caller a stream rewound to
 * its start. A two-column table states the date range, then a ten-column table holds a bold header
 * row, one row per list entry, and a bold totals row. The writer gets an Events page handler built
 * from the company and title before the document opens. The stream stays open after the document
 * closes, so the caller owns it and must dispose it.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Each list entry must index 0 to 9 and total must index 0 to 7, with values a Phrase
        /// accepts, because the dynamic calls are resolved only at run time and a wrong shape fails
        /// there rather than at compile time.
        /// </summary>
        public static MemoryStream UsageCustomHistory(Company company, string title, string startDate, string endDate, List<dynamic> list, dynamic total)
        {
            var memoryStream = new MemoryStream();
            // Rotated A4 is 842 by 595 points; 30 points left and right leave 782 points, so the
            // 750-point tables below fit inside the margins.
            var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            var writer = PdfWriter.GetInstance(document, memoryStream);

            // The handler is set before document.Open so it is already attached when the first
            // page starts.
            writer.PageEvent = new Events(company, title, null);

            var normalBold = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
            var normalFont = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);

            document.Open();

            // Cells added as bare phrases take their look from DefaultCell, so Border 0 here
            // leaves this header table without lines.
            var tbData = new PdfPTable(2);
            tbData.TotalWidth = 750;
            tbData.LockedWidth = true;
            // SetWidths treats these as proportions of TotalWidth: 75 and 670 sum to 745, so the
            // label column gets 75/745 of 750, about 75.5 points.
            float[] widths = { 75, 670 };
            tbData.SetWidths(widths);
            tbData.HorizontalAlignment = Element.ALIGN_LEFT;
            tbData.DefaultCell.Border = 0;
            tbData.SpacingBefore = 50;
            tbData.SpacingAfter = 10;


            tbData.AddCell(new Phrase(Reports.History.BetweenDates, normalBold));
            // The start date and end date use the normal font and the connecting word is bold,
            // with spaces added around it so the three parts read as one line.
            Phrase dates = new Phrase($"{startDate} ", normalFont);
            dates.Add(new Phrase(Reports.History.And, normalBold));
            dates.Add(new Phrase($" {endDate}", normalFont));
            tbData.AddCell(dates);

            document.Add(tbData);

            var tableData = new PdfPTable(10);
            tableData.TotalWidth = 750;
            tableData.LockedWidth = true;

            // These proportions sum to 730 and are scaled to 750, so the vehicle column gets
            // 135/730 of 750, about 138.7 points.
            widths = new float[] { 135, 90, 50, 75, 85, 55, 65, 65, 55, 55 };
            tableData.SetWidths(widths);
            tableData.HorizontalAlignment = Element.ALIGN_LEFT;
            tableData.SpacingBefore = 10;

            // Header cells keep only bottom and right borders, giving a rule under the header and
            // dividers between columns; the last header cell also drops its right border so the
            // table has no outer edge.
            tableData.AddCell(new PdfPCell(new Phrase("Veículo", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Grupo", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Motor Lig.", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Ligado Parado", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Motor Ocioso", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Distância", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Km Fora Hor.", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Veloc. Máx.", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Ev. Vel.", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            tableData.AddCell(new PdfPCell(new Phrase("Ev. Ocioso", normalBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthRight = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });

            // An empty list leaves only the header and totals rows; each entry adds exactly ten
            // cells, which keeps every row aligned to the ten columns.
            foreach (var item in list)
            {
                // Data cells keep only the right border, so rows show vertical dividers without
                // horizontal lines; text columns align left and the numeric columns from index 2
                // onward align right.
                tableData.AddCell(new PdfPCell(new Phrase(item[0], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                tableData.AddCell(new PdfPCell(new Phrase(item[1], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                tableData.AddCell(new PdfPCell(new Phrase(item[2], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableData.AddCell(new PdfPCell(new Phrase(item[3], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableData.AddCell(new PdfPCell(new Phrase(item[4], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableData.AddCell(new PdfPCell(new Phrase(item[5], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableData.AddCell(new PdfPCell(new Phrase(item[6], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableData.AddCell(new PdfPCell(new Phrase(item[7], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableData.AddCell(new PdfPCell(new Phrase(item[8], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableData.AddCell(new PdfPCell(new Phrase(item[9], normalFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, BorderWidthRight = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            }

            // Two blank cells fill the vehicle and group columns, so the eight totals land under
            // Motor Lig. through Ev. Ocioso and the row has all ten cells; a short row would not
            // be laid out.
            tableData.AddCell(new PdfPCell { Border = 0 });
            tableData.AddCell(new PdfPCell { Border = 0 });
            tableData.AddCell(new PdfPCell(new Phrase(total[0], normalBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableData.AddCell(new PdfPCell(new Phrase(total[1], normalBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableData.AddCell(new PdfPCell(new Phrase(total[2], normalBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableData.AddCell(new PdfPCell(new Phrase(total[3], normalBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableData.AddCell(new PdfPCell(new Phrase(total[4], normalBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableData.AddCell(new PdfPCell(new Phrase(total[5], normalBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableData.AddCell(new PdfPCell(new Phrase(total[6], normalBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            tableData.AddCell(new PdfPCell(new Phrase(total[7], normalBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });

            document.Add(tableData);

            // Without this, closing the document would also close memoryStream, and the returned
            // stream could no longer be read.
            writer.CloseStream = false;
            document.Close();
            writer.Close();

            // Writing leaves the position at the end, so it is reset for the caller to read the
            // PDF from its first byte.
            memoryStream.Position = 0;

            return memoryStream;
        }
    }
}
