/*
 * Renders a list of device event records into a landscape A4 PDF and hands it back as a memory
 * stream rewound to the start. The document and its writer are bound to that stream, a page event
 * handler built from the company and title is attached, and only then is the document opened. A
 * two-cell date-range header goes in first, followed by a 13-column table with one heading row and
 * one row per list item, in list order. Closing leaves the stream open, so the caller owns it and
 * must dispose it.
 */
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;
using _torveRen.Common.Data.Device;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using Rectangle = iTextSharp.text.Rectangle;
using System;
using _torveRen.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using _torveRen.Common.Data;
using PuppeteerSharp;
using _torveRen.Resources.Tracking;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// The dates are formatted strings and are printed exactly as given. An empty list still
        /// yields a valid PDF whose table holds only the heading row.
        /// </summary>
        public static MemoryStream Events(Company company, string title, string startDate, string endDate, List<DeviceEventReport> list)
        {
            MemoryStream ms = new MemoryStream();

            // Rotating A4 gives a landscape page of 842 by 595 points. Margins of 30 left and
            // right leave 782 points, enough for the 765-point table below.
            var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            var writer = PdfWriter.GetInstance(document, ms);

            // The handler is set before Open so that it receives events from the first page
            // onward.
            writer.PageEvent = new Pdf.Events(company, title, null);

            // font1 is used for headings and labels, and font2 for the event data.
            iTextSharp.text.Font font1 = FontFactory.GetFont("HELVETICA", 8, iTextSharp.text.Font.BOLD);
            iTextSharp.text.Font font2 = FontFactory.GetFont("HELVETICA", 6, iTextSharp.text.Font.NORMAL);

            document.Open();

            // The widths of 100 and 400 add up to exactly the locked 500-point total, so they are
            // used as points unchanged. HorizontalAlignment 0 is left alignment.
            var headTable = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
            float[] widths2 = { 100f, 400f };
            headTable.SetWidths(widths2);
            headTable.HorizontalAlignment = 0;
            // Cells added as bare phrases take this borderless default cell, so the date range
            // prints without any lines.
            headTable.DefaultCell.Border = PdfPCell.NO_BORDER;
            headTable.SpacingBefore = 50f;
            headTable.SpacingAfter = 10f;
            headTable.AddCell(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.BetweenDates, font1));

            // Mixing fonts within one phrase produces, for example, "01/03 " in normal 6pt, the
            // And label in bold 8pt, then " 31/03" in normal 6pt, all in the second cell.
            var phrase = new Phrase(startDate + " ", font2);
            phrase.Add(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.And, font1));
            phrase.Add(new Phrase(" " + endDate, font2));

            headTable.AddCell(phrase);

            document.Add(headTable);

            // SetWidths treats these values as proportions. They add up to 720, so each is scaled
            // by 765/720 = 1.0625; the first column, for example, becomes about 69 points.
            var table = new PdfPTable(13) { TotalWidth = 765, LockedWidth = true };
            float[] widths = { 65f, 60f, 65f, 55f, 40f, 60f, 60f, 50f, 35f, 70f, 40f, 60f, 60f };
            table.SetWidths(widths);
            table.HorizontalAlignment = 0;
            table.SpacingBefore = 15f;
            table.DefaultCell.PaddingBottom = 5;

            // PdfPTable wraps cells into rows by column count. That means exactly 13 heading cells
            // here and 13 cells per item below, in the same order, or every later cell shifts into
            // the wrong column. Heading cells drop their left and top borders, leaving a bottom
            // rule and right-hand separators.
            table.AddCell(new PdfPCell(new Phrase("Veículo", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("Motorista", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("G. Motorista", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("G. Veículo", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("Ignição", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("Área", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("Tipo", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("Tipo Via", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("Tempo", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("Comentários", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("Data", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("Latitude", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            // The last heading cell also drops its right border so that the table has no outer
            // edge on the right.
            table.AddCell(new PdfPCell(new Phrase("Longitude", font1))
            { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthRight = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });

            // Each item adds one full row. Its cells keep only a right border, which draws
            // vertical column separators with no horizontal lines between rows.
            foreach (var item in list)
            {
                table.AddCell(new PdfPCell(new Phrase(item.Device, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.Driver, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.DriverGroup, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.DeviceGroup, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.Ignition, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.Area, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.Type, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.RoadType, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.TotalTime, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.Comments, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.DateTime, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
                table.AddCell(new PdfPCell(new Phrase(item.Latitude, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                // As with the heading, the final column has no right border. Its extra right
                // padding of 7 keeps the centred text off the table edge.
                table.AddCell(new PdfPCell(new Phrase(item.Longitude, font2))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, BorderWidthRight = 0, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
            }

            document.Add(table);

            // Without this, closing the document would also close ms and the caller could not read
            // it.
            writer.CloseStream = false;
            document.Close();
            writer.Close();

            // Writing leaves the position at the end. Rewinding to 0 lets the caller read or copy
            // the PDF from its first byte.
            ms.Position = 0;

            return ms;
        }
    }
}
