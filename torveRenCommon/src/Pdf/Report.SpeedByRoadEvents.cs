/*
 * Builds a landscape A4 PDF report of speed-by-road events in memory and returns it as a stream
 * positioned at the start. The report opens with a two-column block showing the requested date
 * range, followed by a ten-column events table. That table has a header row, one row per event
 * that has a Location, and a totals row. The PDF writer is attached to the document before it
 * opens, and the stream is kept open on close so the caller can read the finished bytes and must
 * dispose the stream.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Phrase = iTextSharp.text.Phrase;
using Resources = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{
    public static MemoryStream SpeedByRoadEvents(
	    Company company,
	    string title,
	    List<DeviceEventLog> speedByRoadEvents,
	    string startDate,
	    string endDate
	)
    {
        // The caller owns this stream, because it is returned open rather than disposed here.
        MemoryStream memoryStream = new();
        // Rotating A4 gives landscape pages. The margins are, in order, left 30, right 30, top 75
        // and bottom 20 points.
        Document document = new(PageSize.A4.Rotate(), 30, 30, 75, 20);
        PdfWriter writer = PdfWriter.GetInstance(document, memoryStream);
        // The page event handler is set before document.Open so that it is in place for the first
        // page.
        writer.PageEvent = new Events(company, title);
        Font labelFont = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
        Font regularFont = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);
        document.Open();

        // With LockedWidth set, TotalWidth is a fixed size in points. The two widths below are
        // relative weights, and here they already sum to 500.
        PdfPTable informationTable = new(2) { TotalWidth = 500, LockedWidth = true };
        float[] informationWidths = [100f, 400f];
        informationTable.SetWidths(informationWidths);
        informationTable.HorizontalAlignment = Element.ALIGN_LEFT;
        informationTable.DefaultCell.Border = 0;
        informationTable.SpacingBefore = 50;
        informationTable.SpacingAfter = 10;
        informationTable.AddCell(new Phrase(Resources.Tracking.Reports.History.BetweenDates, labelFont));
        // The range renders as "start And end", with the date parts in regular font and the
        // joining word in bold. Spaces are added on both sides of the joining word.
        Phrase range = new(startDate + " ", regularFont);
        range.Add(new Phrase(Resources.Tracking.Reports.History.And, labelFont));
        range.Add(new Phrase(" " + endDate, regularFont));
        informationTable.AddCell(range);
        document.Add(informationTable);   
	
	    // These ten weights must match the ten cells added per row. They sum to 639, and SetWidths
	    // scales them to the locked 765 points, so the first column of weight 100 becomes about
	    // 119.7 points.
	    List<float> widths =
	    [
		    100f,
		    58f,
		    59f,
		    100f,
		    38f,
		    42f,
		    42f,
		    40f,
		    40f,
		    120f
	    ];

	    // The column count is taken from the widths list, so adding a column means adding a width,
	    // a header cell, a row cell and a totals cell together.
	    PdfPTable eventsTable = new(widths.Count) { TotalWidth = 765, LockedWidth = true };
	    eventsTable.SetWidths(widths.ToArray());
	    eventsTable.HorizontalAlignment = Element.ALIGN_LEFT;
	    eventsTable.SpacingBefore = 15f;
	    eventsTable.DefaultCell.PaddingBottom = 5f;

	    // Header cells drop their top and left borders and keep the bottom and right ones. This
	    // draws a rule under the header and dividers between columns.
	    PdfPCell vehicleNameHeaderLabel = new PdfPCell(new Phrase("Veículo", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(vehicleNameHeaderLabel);
	    PdfPCell dateHeaderLabel = new PdfPCell(new Phrase("Data", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(dateHeaderLabel);
	    PdfPCell roadTypeHeaderLabel = new PdfPCell(new Phrase("Tipo via", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(roadTypeHeaderLabel);
	    PdfPCell driverNameHeaderLabel = new PdfPCell(new Phrase("Motorista", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(driverNameHeaderLabel);
	    PdfPCell speedHeaderLabel = new PdfPCell(new Phrase("Max. via", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(speedHeaderLabel);
	    PdfPCell totalTimeHeaderLabel = new PdfPCell(new Phrase("Duração", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(totalTimeHeaderLabel);
	    PdfPCell totalDistanceHeaderLabel = new PdfPCell(new Phrase("Dist.(Km)", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(totalDistanceHeaderLabel);
	    PdfPCell avgSpeedHeaderLabel = new PdfPCell(new Phrase("Vel. med.", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(avgSpeedHeaderLabel);
	    PdfPCell maxSpeedHeaderLabel = new PdfPCell(new Phrase("Vel. max.", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(maxSpeedHeaderLabel);
	    // The last header cell also drops its right border, so no line is drawn at the table's
	    // right edge.
	    PdfPCell locationHeaderLabel = new PdfPCell(new Phrase("Endereço", labelFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(locationHeaderLabel);

	    // A null list is treated as empty, which leaves only the header and totals rows.
	    foreach (var speedByRoadEvent in speedByRoadEvents ?? new List<DeviceEventLog>())
	    {
		    // Events without a Location get no row at all, because several cells below read from
		    // Location.
		    if (speedByRoadEvent.Location != null)
		    {
			    // The period is the two local times joined by " - ", each in its default string
			    // form.
			    string period =
				    speedByRoadEvent.LocalStartTime + " - " +
				    speedByRoadEvent.LocalEndTime;

			    // PdfPTable fills cells row by row, so each event must add exactly ten cells. One
			    // missing or extra cell would shift every later cell into the wrong column.
			    PdfPCell deviceName = new PdfPCell(new Phrase(speedByRoadEvent.DeviceName, regularFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT };
			    eventsTable.AddCell(deviceName);
			    PdfPCell occurDate = new PdfPCell(new Phrase(period, regularFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT };
			    eventsTable.AddCell(occurDate);
			    PdfPCell roadTypeName = new PdfPCell(new Phrase(speedByRoadEvent.Location.RoadTypeName, regularFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT };
			    eventsTable.AddCell(roadTypeName);
			    PdfPCell driverName = new PdfPCell(new Phrase(speedByRoadEvent.DriverName, regularFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT };
			    eventsTable.AddCell(driverName);
			    // Numeric columns are right-aligned, while text columns are left-aligned.
			    PdfPCell maxRoadSpeed = new PdfPCell(new Phrase($"{speedByRoadEvent.Location.RoadInfo.Speed}", regularFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT };
			    eventsTable.AddCell(maxRoadSpeed);
			    PdfPCell timeOnByRoadTotalTimeSpan = new PdfPCell(new Phrase(speedByRoadEvent.TotalTimeInTimeSpan, regularFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT };
			    eventsTable.AddCell(timeOnByRoadTotalTimeSpan);
			    // A null distance prints as 0. Other values are rounded to two decimals, so
			    // 3.14159 prints as 3.14.
			    PdfPCell totalDistance = new PdfPCell(new Phrase($"{Math.Round(speedByRoadEvent.TotalDistance.GetValueOrDefault(), 2)}", regularFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT };
			    eventsTable.AddCell(totalDistance);
			    PdfPCell vehicleAverageSpeed = new PdfPCell(new Phrase($"{Math.Round(speedByRoadEvent.AverageSpeed.GetValueOrDefault(), 2)}", regularFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT };
			    eventsTable.AddCell(vehicleAverageSpeed);
			    PdfPCell maxSpeed = new PdfPCell(new Phrase($"{speedByRoadEvent.Speed}", regularFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT };
			    eventsTable.AddCell(maxSpeed);
			    // A null address becomes an empty cell, so the row still has ten cells. The extra
			    // right padding keeps long addresses off the page edge, since this column has no
			    // right border.
			    PdfPCell location = new PdfPCell(new Phrase(speedByRoadEvent.Location.FullAddress ?? "", regularFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT, PaddingRight = 7 };
			    eventsTable.AddCell(location);
		    }
	    }

	    // Totals are computed over this whole list. Its count also includes entries that were
	    // skipped above for having no Location.
	    List<DeviceEventLog> events = speedByRoadEvents ?? [];

	    // The totals row has no top, left or bottom borders. The count label sits in the first
	    // column.
	    PdfPCell totalRoadLabel = new PdfPCell(new Phrase($"Total de eventos: {events.Count}", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT };
	    eventsTable.AddCell(totalRoadLabel);
	    // The empty cells hold columns 2 to 5 and 8 to 10. This places the two totals under the
	    // duration and distance columns; the empty cells' names do not follow their positions.
	    PdfPCell emptyRoadNameCell = new PdfPCell(new Phrase(string.Empty, labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT };
	    eventsTable.AddCell(emptyRoadNameCell);
	    PdfPCell emptyDriverCell = new PdfPCell(new Phrase(string.Empty, labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(emptyDriverCell);
	    PdfPCell emptyRoadTypeCell = new PdfPCell(new Phrase(string.Empty, labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(emptyRoadTypeCell);
	    PdfPCell emptyRoadMaxSpeedHeaderCell = new PdfPCell(new Phrase(string.Empty, labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(emptyRoadMaxSpeedHeaderCell);
	    // Durations are summed as ticks and turned back into a TimeSpan. Enumerable.Sum over long
	    // values throws OverflowException if the total exceeds the tick range.
	    PdfPCell totalTimeInRoadTotalsCell = new PdfPCell(new Phrase(DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromTicks(events.Sum(x => x.TotalTimeSpan.Ticks)), false, true, false, false, false), labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_RIGHT };
	    eventsTable.AddCell(totalTimeInRoadTotalsCell);
	    // Missing distances count as 0 in the sum, and the total is rounded to two decimals, the
	    // same as the per-row values.
	    PdfPCell totalDistanceInRoadTotalsCell = new PdfPCell(new Phrase($"{Math.Round(events.Sum(x => x.TotalDistance.GetValueOrDefault()), 2)}", labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_RIGHT };
	    eventsTable.AddCell(totalDistanceInRoadTotalsCell);
	    PdfPCell emptyRoadAvgSpeedHeaderCell = new PdfPCell(new Phrase(string.Empty, labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(emptyRoadAvgSpeedHeaderCell);
	    PdfPCell emptyRoadSpeedHeaderCell = new PdfPCell(new Phrase(string.Empty, labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(emptyRoadSpeedHeaderCell);
	    PdfPCell emptyRoadLocationHeaderCell = new PdfPCell(new Phrase(string.Empty, labelFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER };
	    eventsTable.AddCell(emptyRoadLocationHeaderCell);
	    // The table is added only after all rows are built, so it is laid out in one pass.
	    document.Add(eventsTable);
	    // This must be set before closing. Otherwise closing the document and writer would also
	    // close memoryStream, and it could not be returned.
	    writer.CloseStream = false;
	    document.Close();
	    writer.Close();
	    // Rewinding lets the caller read the PDF from its first byte without seeking.
	    memoryStream.Position = 0;
	    return memoryStream;
    }
}
