/*
 * Builds an A4 journey-detail PDF for one driver and returns it as an in-memory stream rewound to
 * its start. The single static method writes content top to bottom: an employer block, a
 * separator, a driver block, a dated title, a header table and a body table of journey events,
 * totals paragraphs, optional waiting and overtime lines, and a centered signature line with the
 * driver's name. Page-level events go to an Events instance built from the company and title,
 * attached to the writer before the document opens. The stream stays open after the writer closes,
 * so the caller reads it and must dispose it.
 */
using System;
using System.IO;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;
using Phrase = iTextSharp.text.Phrase;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{
    /// <summary>
    /// Dereferences employer, employerAddress, driver, journeyDetail and its Events and Total, so
    /// all must be non-null. A null journey only skips the waiting and overtime lines, and date is
    /// only appended to the title text.
    /// </summary>
    public static MemoryStream JourneyDetail(Company company, string title, string date, Domain.Driver driver, User employer, UserAddress employerAddress,
        JourneyDetailData journeyDetail, DriverJourneyDataNew journey)
    {
        var uploadControl = new MemoryStream();
        // Margins are left 30, right 30, top 75 and bottom 20 points. A4 is about 595 points wide,
        // so after 60 points of side margins the 500-point tables fit with room to spare.
        var document = new Document(PageSize.A4, 30, 30, 75, 20);
        var writer = PdfWriter.GetInstance(document, uploadControl);
        var e = new Events(company, title, null);
        // The handler is set before document.Open so that opening the document and starting the
        // first page already raise its events.
        writer.PageEvent = e;

        var small = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
        var small2 = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
        var small2r = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

        document.Open();

        // These widths add up to 70+260+50+120 = 500, matching the locked TotalWidth, so each
        // value is an exact column width in points.
        var columnsWidth = new[] { 70f, 260f, 50, 120 };

        #region => Employer info

        var infoTable = new PdfPTable(4)
            { TotalWidth = 500f, LockedWidth = true };
        infoTable.SetWidths(columnsWidth);
        infoTable.HorizontalAlignment = Element.ALIGN_LEFT;
        // This border setting only reaches cells added from a bare Phrase, so the PdfPCell cells
        // below set Border = 0 themselves.
        infoTable.DefaultCell.Border = 0;
        infoTable.SpacingBefore = 50;
        infoTable.SpacingAfter = 13;

        // Cells come in label/value pairs across four columns. Name and document values span three
        // columns to fill their row, while the address row holds two pairs, street and city.
        infoTable.AddCell(new Phrase(Resources.Tracking.Reports.Journey.Employer, small2));
        infoTable.AddCell(new PdfPCell(new Phrase(employer.Name, small2r))
        { Colspan = 3, Border = 0 });
        infoTable.AddCell(new Phrase(Resources.Tracking.Reports.Journey.Document, small2));
        infoTable.AddCell(new PdfPCell(new Phrase(employer.Document, small2r))
        { Colspan = 3, Border = 0 });
        infoTable.AddCell(new Phrase(Resources.Tracking.Reports.Journey.Address, small2));
        infoTable.AddCell(new Phrase(employerAddress.Street, small2r));
        infoTable.AddCell(new Phrase(Resources.Tracking.Reports.Journey.City, small2));
        infoTable.AddCell(new Phrase(employerAddress.City, small2r));

        document.Add(infoTable);

        #endregion

        #region => Driver and license info

        document.Add(new LineSeparator());

        var driverTable = new PdfPTable(4) { TotalWidth = 500f, LockedWidth = true };
        driverTable.SetWidths(columnsWidth);
        driverTable.HorizontalAlignment = Element.ALIGN_LEFT;
        driverTable.DefaultCell.Border = 0;
        driverTable.SpacingBefore = 5;
        driverTable.SpacingAfter = 5;

        driverTable.AddCell(new Phrase(Resources.Tracking.Reports.Journey.Driver, small2));
        driverTable.AddCell(new PdfPCell(new Phrase(driver.Name, small2r))
        { Colspan = 3, Border = 0 });
        driverTable.AddCell(new Phrase(Resources.Tracking.Reports.Journey.Enrolment, small2));
        // A null or empty enrolment or license number prints "----" instead, so the row keeps all
        // four cells.
        driverTable.AddCell(new Phrase(!string.IsNullOrEmpty(driver.Enrolment) ? driver.Enrolment : "----", small2r));
        driverTable.AddCell(new Phrase(Resources.Tracking.Reports.Journey.LicenseNumber, small2));
        driverTable.AddCell(new Phrase(!string.IsNullOrEmpty(driver.DocumentId) ? driver.DocumentId : "----", small2r));

        document.Add(driverTable);

        #endregion

        document.Add(new Paragraph(Resources.Tracking.Reports.JourneyDetail.Title + " " + date, small)
        { SpacingBefore = 5, SpacingAfter = 10, Alignment = Element.ALIGN_LEFT });

        #region => Data Columns

        // The header is its own table, and the body table below uses the same widths so their
        // columns line up. The centered alignment set here is overridden to left a few lines down.
        var eventsTable = new PdfPTable(4) { TotalWidth = 330f, LockedWidth = true, HorizontalAlignment = Element.ALIGN_CENTER };
        // These widths add up to 336 rather than 330, so iText treats them as proportions and
        // scales each column to fit the locked 330-point width.
        columnsWidth = new[] { 90f, 60, 66, 120 };
        eventsTable.SetWidths(columnsWidth);
        eventsTable.HorizontalAlignment = Element.ALIGN_LEFT;
        eventsTable.SpacingBefore = 5;
        eventsTable.DefaultCell.PaddingBottom = 5;

        // Header cells drop their left and top borders and keep bottom and right, which underlines
        // the header and draws dividers between columns. The last cell also drops its right border
        // so there is no outer edge.
        eventsTable.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.Type, small2))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5
        });
        eventsTable.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.Start, small2))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5
        });
        eventsTable.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.End, small2))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5
        });
        eventsTable.AddCell(new PdfPCell(new Phrase(Resources.Tracking.Reports.Journey.Total, small2))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            BorderWidthRight = 0
        });

        document.Add(eventsTable);

        // Body rows also drop the bottom border, so only the vertical dividers carry on under the
        // header's underline.
        var eventTable = new PdfPTable(4) { TotalWidth = 330f, LockedWidth = true, HorizontalAlignment = Element.ALIGN_CENTER };
        eventTable.SetWidths(columnsWidth);
        eventTable.HorizontalAlignment = Element.ALIGN_LEFT;
        eventTable.SpacingAfter = 10;
        eventTable.DefaultCell.PaddingTop = 3;
        // Each event adds exactly four cells, which completes one row. Adding fewer would shift
        // every later value into the wrong column.
        foreach (var item in journeyDetail.Events)
        {
            eventTable.AddCell(new PdfPCell(new Phrase(item.Title, small2))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingLeft = 5
            });
            eventTable.AddCell(new PdfPCell(new Phrase(item.StartTimeString, small2r))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingLeft = 5
            });
            eventTable.AddCell(new PdfPCell(new Phrase(item.EndTimeString, small2r))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingLeft = 5
            });
            eventTable.AddCell(new PdfPCell(new Phrase(item.TotalTaken, small2r))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingLeft = 5,
                BorderWidthRight = 0
            });
        }

        document.Add(eventTable);

        #endregion

        #region => Totals

        document.Add(new Paragraph(new Phrase(Resources.Tracking.Reports.JourneyDetail.Totals, small))
        {
            Alignment = Element.ALIGN_LEFT, SpacingAfter = 5
        });

        // The collection initializer adds the value phrase after the bold label, and the leading
        // space separates the two within one paragraph.
        document.Add(new Paragraph(new Phrase(Resources.Tracking.Reports.JourneyDetail.TotalJourney, small2)
        {
            new Phrase(" " + journeyDetail.Total.TotalJourneyFormatted, small2r)
        })
        { SpacingAfter = 5 });

        document.Add(new Paragraph(new Phrase(Resources.Tracking.Reports.JourneyDetail.TotalDirection, small2)
        {
            new Phrase(" " + journeyDetail.Total.TotalDirectionFormatted, small2r)
        })
        { SpacingAfter = 5 });

        document.Add(new Paragraph(new Phrase(Resources.Tracking.Reports.JourneyDetail.TotalMeal, small2)
        {
            new Phrase(" " + journeyDetail.Total.TotalMealFormatted, small2r)
        })
        { SpacingAfter = 5 });

        // The larger spacing after the rest total sets the optional waiting and overtime lines
        // apart from the totals, or from the signature when they are absent.
        document.Add(new Paragraph(new Phrase(Resources.Tracking.Reports.JourneyDetail.TotalRest, small2)
        {
            new Phrase(" " + journeyDetail.Total.TotalRestFormatted, small2r)
        })
        { SpacingAfter = 25 });

        if (journey != null)
        {
            // The waiting line appears only when ExtraHourThirty is positive, and its label embeds
            // the journey's formatted normal hours.
            if (journey.ExtraHourThirty.TotalSeconds > 0)
                document.Add(new Paragraph(new Phrase("Espera após (Jornada " + journey.NormalHourFormatted + " e refeição) ", small2)
                {
                new Phrase(" " +
                    DateTimeUtil.GetFormattedTimeSpan(journey.ExtraHourThirty, true, false, false, false, false),
                    small2r)
                })
                { SpacingAfter = 5 });

            // The overtime line appears when any daytime or nocturne bucket is non-zero, and the
            // shown sum adds all four buckets.
            if (journey.ExtraHourHundred.TotalSeconds > 0 || journey.ExtraHourFifty.TotalSeconds > 0 ||
                journey.ExtraHourHundredNocturne.TotalSeconds > 0 || journey.ExtraHourFiftyNocturne.TotalSeconds > 0)
                document.Add(new Paragraph(new Phrase("Extra após (Jornada " + journey.NormalHourFormatted + " e refeição) ", small2)
                {
                new Phrase(" " +
                    DateTimeUtil.GetFormattedTimeSpan(
                        TimeSpan.FromSeconds(journey.ExtraHourHundred.TotalSeconds +
                                             journey.ExtraHourHundredNocturne.TotalSeconds +
                                             journey.ExtraHourFiftyNocturne.TotalSeconds + journey.ExtraHourFifty.TotalSeconds),
                        true, false, false, false, false), small2r)
                })
                { SpacingAfter = 5 });
        }

        #endregion

        document.Add(new Paragraph("______________________________", small2r)
         { SpacingBefore = 40, Alignment = Element.ALIGN_CENTER });

        document.Add(new Paragraph(driver.Name, small2)
         { Alignment = Element.ALIGN_CENTER });

        // Without this, closing the writer would also close the MemoryStream, and the returned
        // stream could no longer be read.
        writer.CloseStream = false;
        // The document is closed first so the last page is flushed before the writer closes.
        document.Close();
        writer.Close();

        // Rewinds the stream to the start so the caller can read or upload the PDF without seeking
        // first.
        uploadControl.Position = 0;

        return uploadControl;
    }
}
