/*
 * Builds a landscape A4 PDF driver report in memory with iTextSharp and returns it as a stream
 * rewound to its start. A borderless two-column summary table shows the date range and the three
 * values from total. A seven-column table follows, with a header row and one row for each entry in
 * items, whose values are read by index 0 to 6. The writer and page event handler are attached
 * before the document opens, both tables are added in order, and the stream is left open after
 * closing so the caller owns it.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Because items and total are dynamic, each indexed value is bound to a Phrase constructor
        /// only at runtime. total needs at least three elements and each item at least seven.
        /// </summary>
        public static MemoryStream DirectionDriver(Company company, string title, string name, string startDate, string endDate, List<dynamic> items, dynamic total)
        {
            MemoryStream memoryStream = new MemoryStream();

            // Margins are left 30, right 30, top 75 and bottom 20 points. Rotate swaps A4 to
            // landscape, 842 by 595 points.
            var doc = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            PdfWriter writer = PdfWriter.GetInstance(doc, memoryStream);
            // The handler is built from company, title and null and registered before Open, so it
            // is in place when the first page starts.
            Events eve = new Events(company, title, null);
            writer.PageEvent = eve;

            var _standardFont = FontFactory.GetFont(FontFactory.HELVETICA, 10, Font.BOLD);
            var _standardFont2 = FontFactory.GetFont(FontFactory.HELVETICA, 7, Font.BOLD);
            var _standardFontReport = FontFactory.GetFont(FontFactory.HELVETICA, 10, Font.NORMAL);

            doc.Open();

            // LockedWidth makes TotalWidth absolute. The widths 90 and 410 add up to 500, so the
            // label column is exactly 90 points wide.
            var fixedHeader = new PdfPTable(2)
            {
                TotalWidth = 500f,
                LockedWidth = true
            };

            float[] widths = new float[] { 90f, 410f };
            fixedHeader.SetWidths(widths);
            fixedHeader.HorizontalAlignment = Element.ALIGN_LEFT;
            // Cells added through AddCell(Phrase) copy DefaultCell, so the summary table draws no
            // lines.
            fixedHeader.DefaultCell.Border = 0;
            fixedHeader.SpacingBefore = 30f;
            fixedHeader.SpacingAfter = 10f;

            fixedHeader.AddCell(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.BetweenDates, _standardFont));

            // One cell mixes normal-weight dates with the bold connector word, giving start,
            // connector, end.
            Phrase phrase4 = new Phrase(startDate + " ", _standardFontReport);
            phrase4.Add(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.And, _standardFont));
            phrase4.Add(new Phrase(" " + endDate, _standardFontReport));
            fixedHeader.AddCell(phrase4);

            fixedHeader.AddCell(new Phrase("Total ligado", _standardFont));
            // total[0], total[1] and total[2] fill the three label rows in that order.
            fixedHeader.AddCell(new Phrase(total[0], _standardFontReport));

            fixedHeader.AddCell(new Phrase("Total movendo", _standardFont));
            fixedHeader.AddCell(new Phrase(total[1], _standardFontReport));

            fixedHeader.AddCell(new Phrase("Total percorrido", _standardFont));
            fixedHeader.AddCell(new Phrase(total[2], _standardFontReport));

            doc.Add(fixedHeader);

            // Relative widths add up to 261 and are scaled to 790 points. Example: the first
            // column is 790*50/261, about 151.3 points, and each 30-width column is about 90.8
            // points.
            var content = new PdfPTable(7) { TotalWidth = 790f, LockedWidth = true };
            content.SetWidths(new float[] { 50, 40, 55, 26, 30, 30, 30 });
            content.HorizontalAlignment = Element.ALIGN_LEFT;
            content.SpacingBefore = 5;
            content.DefaultCell.PaddingBottom = 5;

            // Header cells drop their left and top borders and keep right and bottom. This draws
            // vertical separators and a rule under the header. The Km cell also drops its right
            // border, so the outer right edge has no line.
            PdfPCell contentName = new PdfPCell(new Phrase("Motorista", _standardFont));
            contentName.BorderWidthLeft = 0;
            contentName.BorderWidthTop = 0;
            contentName.PaddingBottom = 5;
            contentName.HorizontalAlignment = Element.ALIGN_CENTER;
            content.AddCell(contentName);

            PdfPCell contentPlaca = new PdfPCell(new Phrase("Placa", _standardFont));
            contentPlaca.BorderWidthLeft = 0;
            contentPlaca.BorderWidthTop = 0;
            contentPlaca.PaddingBottom = 5;
            contentPlaca.HorizontalAlignment = Element.ALIGN_CENTER;
            content.AddCell(contentPlaca);

            PdfPCell contentData = new PdfPCell(new Phrase("Data", _standardFont));
            contentData.BorderWidthLeft = 0;
            contentData.BorderWidthTop = 0;
            contentData.PaddingBottom = 5;
            contentData.HorizontalAlignment = Element.ALIGN_CENTER;
            content.AddCell(contentData);

            PdfPCell contentJornada = new PdfPCell(new Phrase("Jornada", _standardFont));
            contentJornada.BorderWidthLeft = 0;
            contentJornada.BorderWidthTop = 0;
            contentJornada.PaddingBottom = 5;
            contentJornada.HorizontalAlignment = Element.ALIGN_CENTER;
            content.AddCell(contentJornada);

            PdfPCell contentLig = new PdfPCell(new Phrase("Lig.", _standardFont));
            contentLig.BorderWidthLeft = 0;
            contentLig.BorderWidthTop = 0;
            contentLig.PaddingBottom = 5;
            contentLig.HorizontalAlignment = Element.ALIGN_CENTER;
            content.AddCell(contentLig);

            PdfPCell contentMov = new PdfPCell(new Phrase("Mov.", _standardFont));
            contentMov.BorderWidthLeft = 0;
            contentMov.BorderWidthTop = 0;
            contentMov.PaddingBottom = 5;
            contentMov.HorizontalAlignment = Element.ALIGN_CENTER;
            content.AddCell(contentMov);

            PdfPCell contentKM = new PdfPCell(new Phrase("Km", _standardFont));
            contentKM.BorderWidthLeft = 0;
            contentKM.BorderWidthRight = 0;
            contentKM.BorderWidthTop = 0;
            contentKM.PaddingBottom = 5;
            contentKM.HorizontalAlignment = Element.ALIGN_CENTER;
            content.AddCell(contentKM);
            
            // Each pass adds exactly seven cells, which fills one table row. With an empty items
            // list, the table holds only the header row.
            foreach (var item in items)
            {
                // Data cells also drop their bottom border, so rows are separated only by the
                // vertical lines and carry no horizontal rules.
                PdfPCell inicio = new PdfPCell(new Phrase(item[0], _standardFontReport));
                inicio.BorderWidthLeft = 0;
                inicio.BorderWidthTop = 0;
                inicio.BorderWidthBottom = 0;
                inicio.HorizontalAlignment = Element.ALIGN_LEFT;
                content.AddCell(inicio);

                PdfPCell fim = new PdfPCell(new Phrase(item[1], _standardFontReport));
                fim.BorderWidthLeft = 0;
                fim.BorderWidthTop = 0;
                fim.BorderWidthBottom = 0;
                fim.HorizontalAlignment = Element.ALIGN_LEFT;
                content.AddCell(fim);

                // Remove(6, 2) deletes the characters at index 6 and 7. Example: "ab/cd/efgh"
                // becomes "ab/cd/gh". For a string shorter than 8 characters, Remove throws
                // ArgumentOutOfRangeException.
                PdfPCell date = new PdfPCell(new Phrase(item[2].Remove(6, 2), _standardFontReport));
                date.BorderWidthLeft = 0;
                date.BorderWidthTop = 0;
                date.BorderWidthBottom = 0;
                date.HorizontalAlignment = Element.ALIGN_CENTER;
                content.AddCell(date);

                PdfPCell jornada = new PdfPCell(new Phrase(item[3], _standardFontReport));
                jornada.BorderWidthLeft = 0;
                jornada.BorderWidthTop = 0;
                jornada.BorderWidthBottom = 0;
                jornada.HorizontalAlignment = Element.ALIGN_CENTER;
                content.AddCell(jornada);

                PdfPCell lig = new PdfPCell(new Phrase(item[4], _standardFontReport));
                lig.BorderWidthLeft = 0;
                lig.BorderWidthTop = 0;
                lig.BorderWidthBottom = 0;
                lig.HorizontalAlignment = Element.ALIGN_CENTER;
                content.AddCell(lig);

                PdfPCell mov = new PdfPCell(new Phrase(item[5], _standardFontReport));
                mov.BorderWidthLeft = 0;
                mov.BorderWidthTop = 0;
                mov.BorderWidthBottom = 0;
                // The Mov and Km values are right-aligned with 5 points of right padding, so
                // numbers line up in their columns.
                mov.PaddingRight = 5;
                mov.HorizontalAlignment = Element.ALIGN_RIGHT;
                content.AddCell(mov);

                PdfPCell km = new PdfPCell(new Phrase(item[6], _standardFontReport));
                km.BorderWidthLeft = 0;
                km.BorderWidthRight = 0;
                km.BorderWidthTop = 0;
                km.BorderWidthBottom = 0;
                km.PaddingRight = 5;
                km.HorizontalAlignment = Element.ALIGN_RIGHT;
                content.AddCell(km);
            }
            doc.Add(content);

            // This must be set before doc.Close. Otherwise closing would also close memoryStream,
            // and the returned stream could not be read.
            writer.CloseStream = false;
            doc.Close();
            writer.Close();

            // Writing leaves the position at the end of the data. Resetting it lets the caller
            // read from the first byte.
            memoryStream.Position = 0;

            return memoryStream;
        }
    }
}
