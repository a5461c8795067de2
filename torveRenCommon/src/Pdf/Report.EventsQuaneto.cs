/*
 * Builds a landscape A4 PDF report of device events in memory with iTextSharp and returns the
 * stream rewound to its start. A borderless two-column table shows the date range, then a
 * twelve-column table gets one header row and one row per list item, with each row's cells added
 * in the same order as the headers. The page event handler gets the company and title and is
 * attached before the document opens. The writer is told to leave the stream open, so closing the
 * document and the writer flushes the PDF without closing the MemoryStream the caller receives.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        public static System.IO.MemoryStream EventsQuaneto(_torveRen.Common.Domain.Company company, string title, string startDate, string endDate, List<_torveRen.Common.Data.Device.DeviceEventReport> list)
        {
            var memoryStream = new System.IO.MemoryStream();

            // Margins are given as left, right, top, bottom in points: 30, 30, 75, 20. Rotating A4
            // gives a page about 842 wide by 595 high, which leaves 782 points of width between
            // the side margins.
            var document = new Document(PageSize.A4.Rotate(), 30f, 30f, 75f, 20f);

            var writer = PdfWriter.GetInstance(document, memoryStream);
            // The handler has to be set before document.Open so that it already applies to the
            // first page.
            writer.PageEvent = new Events(company, title, null);

            Font fontTitle1 = FontFactory.GetFont("HELVETICA", 6, Font.BOLD);
            Font fontTitle2 = FontFactory.GetFont("HELVETICA", 5, Font.NORMAL);

            document.Open();

            // LockedWidth makes TotalWidth an absolute 500 points rather than a share of the page.
            // The two widths, 100 and 400, add up to exactly that. Cells added from a bare Phrase
            // take DefaultCell's settings, so Border 0 draws both cells without borders.
            PdfPTable table1 = new PdfPTable(2);
            table1.TotalWidth = 500f;
            table1.LockedWidth = true;
            float[] widths1 = new float[] { 100f, 400f };
            table1.SetWidths(widths1);
            table1.HorizontalAlignment = 0;
            table1.DefaultCell.Border = 0;
            table1.SpacingBefore = 50f;
            table1.SpacingAfter = 10f;
            table1.AddCell(new Phrase(Resources.Tracking.Reports.Detailed.BetweenDates, fontTitle1));

            // The range is joined into one cell: the start date in the normal font, the localized
            // joining word in bold, then the end date, with a space on each side of the word.
            Phrase phrase = new Phrase(startDate + " ", fontTitle2);
            phrase.Add(new Phrase(Resources.Tracking.Reports.Detailed.And, fontTitle1));
            phrase.Add(new Phrase(" " + endDate, fontTitle2));

            table1.AddCell(phrase);

            document.Add(table1);

            // The table is 765 points wide, which fits inside the 782 usable points of the rotated
            // page.
            PdfPTable table2 = new PdfPTable(12)
            {
                TotalWidth = 765f,
                LockedWidth = true
            };

            // SetWidths treats these values as proportions of TotalWidth. They sum to 473, so the
            // first column gets 55 * 765 / 473, about 89 points.
            var listWidth = new float[] { 55f, 50f, 50f, 20f, 40f, 40f, 30f, 28f, 50f, 50f, 30f, 30f };
            table2.SetWidths(listWidth);

            table2.HorizontalAlignment = 0;
            table2.SpacingBefore = 15f;
            table2.DefaultCell.PaddingBottom = 5f;

            // Header cells zero only their left and top borders. The remaining right and bottom
            // borders draw the column separators and a rule under the header row.
            table2.AddCell(new PdfPCell(new Phrase("Veículo", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("Motorista", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("G. Veículos", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("Ignição", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("Origem", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("Destino", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("Status Moni.", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("N° Moni.", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("Área", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("Tipo", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table2.AddCell(new PdfPCell(new Phrase("Tempo Total", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

            #region DateTime
            // The last header cell also drops its right border, so no line is drawn along the
            // table's right edge.
            table2.AddCell(new PdfPCell(new Phrase("Data", fontTitle1))
            { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            #endregion

            // An empty list leaves only the header row. Each pass must add exactly twelve cells,
            // because PdfPTable wraps rows by cell count and any mismatch would shift every later
            // row.
            foreach (var item in list)
            {
                // Data cells also zero the bottom border, so rows are divided only by the vertical
                // right-hand separators.
                table2.AddCell(new PdfPCell(new Phrase(item.Device, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                table2.AddCell(new PdfPCell(new Phrase(item.Driver, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                table2.AddCell(new PdfPCell(new Phrase(item.DeviceGroup, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                table2.AddCell(new PdfPCell(new Phrase(item.Ignition, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                table2.AddCell(new PdfPCell(new Phrase(item.Origin, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                table2.AddCell(new PdfPCell(new Phrase(item.Destiny, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                table2.AddCell(new PdfPCell(new Phrase(item.MonitoringStatus, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                // MonitoringNumber is the only data column aligned right. The date column is
                // centered, and every other column is aligned left.
                table2.AddCell(new PdfPCell(new Phrase(item.MonitoringNumber, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                table2.AddCell(new PdfPCell(new Phrase(item.Area, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                table2.AddCell(new PdfPCell(new Phrase(item.Type, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                table2.AddCell(new PdfPCell(new Phrase(item.TotalTime, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                #region DateTime

                // The last cell drops its right border, matching its header cell.
                table2.AddCell(new PdfPCell(new Phrase(item.DateTime, fontTitle2))
                { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_CENTER });
                #endregion
            }

            document.Add(table2);

            // Without this setting, closing the writer would also close memoryStream and it could
            // not be returned for reading.
            writer.CloseStream = false;
            // Closing the document writes the rest of the PDF into the stream. After that the
            // stream holds a complete file.
            document.Close();
            writer.Close();

            // Rewinding lets the caller read the PDF from its first byte. The caller owns the
            // returned stream.
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
