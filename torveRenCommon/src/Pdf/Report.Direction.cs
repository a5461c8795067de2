/*
 * Builds a landscape A4 PDF in memory for one driver or vehicle over a period. It has a borderless
 * summary block with the subject, the period and four totals, then a seven-column table with one
 * row per entry of items. Page events go to an Events handler built from the company and title.
 * Both total and items are dynamic and read by position: total needs indexes 0 to 3, and each item
 * needs 0 to 6. The returned stream is still open and rewound to the start.
 */
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Phrase = iTextSharp.text.Phrase;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{
    public static MemoryStream Direction(Company company, string title, bool isDriver, string name, string startDate, string endDate, List<dynamic> items, dynamic total)
    {
        MemoryStream output = new MemoryStream();

        // Rotate turns A4 into landscape. The margins are left, right, top and bottom in points.
        Document doc = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);

        // The writer and its page event must be attached before doc.Open, so that output receives
        // the content and the first page raises events too.
        PdfWriter writer = PdfWriter.GetInstance(doc, output);
        writer.PageEvent = new Events(company, title);

        // Labels and headers use 8-point bold Helvetica, and values use 8-point normal Helvetica.
        Font fontBold = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
        Font fontBoldSmall = FontFactory.GetFont("HELVETICA", 6, Font.BOLD);
        Font fontNormalSmall = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

        doc.Open();

        // LockedWidth makes the 500-point total binding, so the 90:410 widths below become exact
        // point widths for the label and value columns.
        PdfPTable tbRouteData = new PdfPTable(2)
        {
            TotalWidth = 500,
            LockedWidth = true
        };

        float[] routeDataWidths = new float[] { 90f, 410f };

        tbRouteData.SetWidths(routeDataWidths);

        // Alignment 0 places the table at the left margin.
        tbRouteData.HorizontalAlignment = 0;

        tbRouteData.DefaultCell.Border = Rectangle.NO_BORDER;

        tbRouteData.SpacingBefore = 30f;
        tbRouteData.SpacingAfter = 10f;

        // The first label depends on isDriver. The value next to it is name, whichever label is
        // shown.
        tbRouteData.AddCell(new Phrase(isDriver ? Resources.Tracking.Reports.Detailed.ForDriver : Resources.Tracking.Reports.Detailed.ForVehicle, fontBold));
        tbRouteData.AddCell(new Phrase(name, fontNormalSmall));

        tbRouteData.AddCell(new Phrase(Resources.Tracking.Reports.Detailed.BetweenDates, fontBold));
        // The period is one cell with mixed fonts: startDate in normal, the localized connector in
        // bold, then endDate. The spaces sit inside the normal parts so the bold word is separated
        // from both.
        Phrase ph = new Phrase($"{startDate} ", fontNormalSmall);
        ph.Add(new Phrase($"{Resources.Tracking.Reports.Detailed.And}", fontBold));
        ph.Add(new Phrase($" {endDate}", fontNormalSmall));

        tbRouteData.AddCell(ph);

        // These labels are fixed strings, unlike the resource-backed ones above. Each total entry
        // is bound at runtime to a Phrase constructor, so total must expose at least four
        // indexable entries.
        tbRouteData.AddCell(new Phrase("Total ligado", fontBold));
        tbRouteData.AddCell(new Phrase(total[0], fontNormalSmall));

        tbRouteData.AddCell(new Phrase("Total motor ligado", fontBold));
        tbRouteData.AddCell(new Phrase(total[1], fontNormalSmall));

        tbRouteData.AddCell(new Phrase("Total movendo", fontBold));
        tbRouteData.AddCell(new Phrase(total[2], fontNormalSmall));

        tbRouteData.AddCell(new Phrase("Total percorrido", fontBold));
        tbRouteData.AddCell(new Phrase(total[3], fontNormalSmall));

        doc.Add(tbRouteData);

        // Widths are relative and scaled to the locked 790 points. They sum to 261, so the first
        // column gets 50/261 × 790 ≈ 151 points.
        PdfPTable tbEvents = new PdfPTable(7)
        {
            TotalWidth = 790,
            LockedWidth = true
        };

        tbEvents.SetWidths(new float[] { 50f, 40f, 55f, 26f, 30f, 30f, 30f });

        tbEvents.HorizontalAlignment = 0;
        tbEvents.SpacingBefore = 5f;

        tbEvents.DefaultCell.PaddingBottom = 5f;

        // Header cells drop their left and top borders. The remaining right and bottom borders
        // draw column separators and an underline. Alignment 1 centres the text.
        PdfPCell pcPlate = new PdfPCell(new Phrase("Placa", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5f,
            HorizontalAlignment = 1
        };

        tbEvents.AddCell(pcPlate);

        PdfPCell pcDate = new PdfPCell(new Phrase("Data", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5f,
            HorizontalAlignment = 1
        };

        tbEvents.AddCell(pcDate);

        PdfPCell pcShift = new PdfPCell(new Phrase("Jornada", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5f,
            HorizontalAlignment = 1
        };

        tbEvents.AddCell(pcShift);

        PdfPCell pcType = new PdfPCell(new Phrase("Lig.", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5f,
            HorizontalAlignment = 1
        };

        tbEvents.AddCell(pcType);

        PdfPCell pcTariff = new PdfPCell(new Phrase("Mot. Lig.", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5f,
            HorizontalAlignment = 1
        };

        tbEvents.AddCell(pcTariff);

        PdfPCell pcPTax = new PdfPCell(new Phrase("Mov.", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5f,
            HorizontalAlignment = 1
        };

        tbEvents.AddCell(pcPTax);

        // The last header also drops its right border, so no line is drawn on the table's outer
        // right edge.
        PdfPCell pcMinAverage = new PdfPCell(new Phrase("Km", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthRight = 0,
            BorderWidthTop = 0,
            PaddingLeft = 5f,
            HorizontalAlignment = 1
        };

        tbEvents.AddCell(pcMinAverage);

        // PdfPTable fills cells left to right and starts a new row after seven, so each item must
        // add exactly seven cells to keep rows aligned. An empty list yields only the header row.
        foreach (dynamic item in items)
        {
            PdfPCell pcI1 = new PdfPCell(new Phrase(item[0], fontNormalSmall))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = 0
            };

            tbEvents.AddCell(pcI1);

            // Remove(6, 2) deletes the characters at indexes 6 and 7, so "abcdefghij" becomes
            // "abcdefij". A string shorter than eight characters throws
            // ArgumentOutOfRangeException.
            PdfPCell pcI2 = new PdfPCell(new Phrase(item[1].Remove(6, 2), fontNormalSmall))
            {
                // Row cells also drop their bottom border, so only the vertical separators
                // continue down the table.
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = 1
            };

            tbEvents.AddCell(pcI2);

            PdfPCell pcI3 = new PdfPCell(new Phrase(item[2], fontNormalSmall))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = 1
            };

            tbEvents.AddCell(pcI3);

            PdfPCell pcI4 = new PdfPCell(new Phrase(item[3], fontNormalSmall))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = 1
            };

            tbEvents.AddCell(pcI4);

            // The last three columns are right-aligned (2), with 5 points of right padding so text
            // stays clear of the separator.
            PdfPCell pcI5 = new PdfPCell(new Phrase(item[4], fontNormalSmall))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            };

            tbEvents.AddCell(pcI5);

            PdfPCell pcI6 = new PdfPCell(new Phrase(item[5], fontNormalSmall))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            };

            tbEvents.AddCell(pcI6);

            // As in the header, the final column has no right border.
            PdfPCell pcI7 = new PdfPCell(new Phrase(item[6], fontNormalSmall))
            {
                BorderWidthLeft = 0,
                BorderWidthRight = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5f,
                HorizontalAlignment = 2
            };

            tbEvents.AddCell(pcI7);
        }

        doc.Add(tbEvents);

        // Without this, closing the document would also close the MemoryStream, and the caller
        // could no longer read it.
        writer.CloseStream = false;

        // Closing the document finishes the last page and writes the remaining PDF structure into
        // output.
        doc.Close();

        writer.Close();

        // Writing leaves the position at the end, so it is rewound for readers that start from the
        // current position.
        output.Position = 0;

        return output;
    }
}
