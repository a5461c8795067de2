/*
 * Builds a landscape A4 usage-history PDF in memory for one device over a date range. It writes a
 * two-column info block with the device name and the dates. It then writes a main table with a
 * header row, one row per entry of the dynamic list, and a final totals row. Two flags pick the
 * layout: simplified gives 4 columns, complete gives 17, and otherwise there are 12. The flags
 * gate which headers, row cells and totals are emitted. The PDF is written into a MemoryStream
 * that stays open, is rewound and is handed back to the caller.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Returns an open MemoryStream positioned at 0 that holds the finished PDF, and the caller
        /// is responsible for disposing it. Each element of list is indexed by position from 0 to
        /// 16 whatever the flags are, and total by position from 0 to 13. Because both are dynamic,
        /// the Phrase constructor is bound at run time, so each indexed value must be something
        /// that a Phrase taking a Font accepts, such as a string. A null list makes the foreach
        /// throw.
        /// </summary>
        public static MemoryStream UsageHistory(Company company, string title, string deviceName, string startDate, string endDate, List<dynamic> list, dynamic total, bool simplified = false, bool complete = false)
        {
            // Stays unclosed after the document and writer finish (see CloseStream below), so the
            // bytes can still be read from it.
            MemoryStream output = new MemoryStream();

            // Rotating A4 makes the page landscape, 842 by 595 points. The margins are left 30,
            // right 30, top 75 and bottom 20, which leaves 782 points of usable width, enough for
            // the 770-point main table.
            Document document = new Document(PageSize.A4.Rotate(), 30f, 30f, 75f, 20f);
            // Binds the writer to the document, so everything later passed to document.Add is
            // serialized into output.
            var writer = PdfWriter.GetInstance(document, output);
            // Assigned before document.Open, so the Events handler built from the company and
            // title is attached before the first page is started.
            writer.PageEvent = new Events(company, $"{title}", null);

            // This bold 9-point font is used for row labels, every column header and all totals.
            // The 8-point normal font below is used for the device name, the dates and the per-row
            // values.
            Font fontHeadLeft = FontFactory.GetFont("HELVETICA", 9, Font.BOLD);
            Font fontHeadLeft2 = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

            // The document must be open before any Add call. Content added before this point would
            // not reach the PDF.
            document.Open();

            // With LockedWidth, the 500-point total is fixed and the 100/400 relative widths map
            // exactly onto 100 and 400 points, because they already sum to 500.
            PdfPTable tableInfos = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
            float[] widthsI = new float[] { 100, 400 };
            tableInfos.SetWidths(widthsI);
            tableInfos.HorizontalAlignment = Element.ALIGN_LEFT;
            // Setting the default border to zero makes every AddCell(Phrase) cell in this block
            // borderless, so it reads as a label/value list rather than a grid.
            tableInfos.DefaultCell.Border = 0;
            // The 50 points of space above add to the 75-point top margin and push the info block
            // further down the first page.
            tableInfos.SpacingBefore = 50;
            tableInfos.SpacingAfter = 10;

            tableInfos.AddCell(new Phrase(Resources.Tracking.Reports.History.ForVehicle, fontHeadLeft));
            tableInfos.AddCell(new Phrase(deviceName, fontHeadLeft2));

            tableInfos.AddCell(new Phrase(Resources.Tracking.Reports.History.BetweenDates, fontHeadLeft));
            // Builds one value cell from three runs: the start date plus a space in the normal
            // font, the localized "and" word in bold, then a space and the end date in the normal
            // font. For example, two dates and the label "and" give "start and end".
            var cellDates = new Phrase(startDate + " ", fontHeadLeft2);
            cellDates.Add(new Phrase(Resources.Tracking.Reports.History.And, fontHeadLeft));
            cellDates.Add(new Phrase(" " + endDate, fontHeadLeft2));

            tableInfos.AddCell(cellDates);
            document.Add(tableInfos);

            // Checks simplified first, so it decides the column count whenever it is true. The
            // other cases give 17 when complete is set and 12 otherwise. Cells fill the table left
            // to right and wrap after that many cells, so the number of cells each section adds
            // must match this count or the values drift into the wrong columns.
            PdfPTable table = new PdfPTable(simplified ? 4 : (complete ? 17 : 12)) { TotalWidth = 770, LockedWidth = true };
            // The widths are relative and get scaled to the locked 770 points. The 12-column set
            // (100 + 9×60 + 50 + 80) and the 17-column set (2×80 + 2×45 + 13×40) already sum to
            // 770. The simplified set sums to 365, so it is stretched about 2.11 times, which
            // turns 150 into roughly 316 points.
            widthsI = simplified ? new float[] { 150, 75, 50, 90 } : (complete ? new float[] { 80, 40, 40, 40, 45f, 45f, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 80 } : new float[] { 100, 60, 60, 60, 60, 60, 60, 60, 60, 60, 50, 80 });
            table.SetWidths(widthsI);
            // A value of 0 is left alignment, matching Element.ALIGN_LEFT used for the info table.
            table.HorizontalAlignment = 0;
            table.SpacingBefore = 10;

            // Every header cell drops its left and top borders and keeps the right and bottom
            // ones, which draws column separators and a rule under the header. Alignment 1 centres
            // the label. No HeaderRows is set, so this header row is printed only where the table
            // starts.
            PdfPCell cellStopHeader = new PdfPCell(new Phrase("Data", fontHeadLeft));
            cellStopHeader.BorderWidthLeft = 0;
            cellStopHeader.BorderWidthTop = 0;
            cellStopHeader.PaddingBottom = 5;
            cellStopHeader.HorizontalAlignment = 1;
            table.AddCell(cellStopHeader);
            // The next seven headers (Ligado through Hor. Final) exist only in the 12- and
            // 17-column layouts. They line up with row indexes 1 to 7 and total indexes 0 to 4
            // plus two blanks.
            if (!simplified)
            {
                PdfPCell cellOnHeader = new PdfPCell(new Phrase("Ligado", fontHeadLeft));
                cellOnHeader.BorderWidthLeft = 0;
                cellOnHeader.BorderWidthTop = 0;
                cellOnHeader.PaddingBottom = 5;
                cellOnHeader.HorizontalAlignment = 1;
                table.AddCell(cellOnHeader);

                PdfPCell cellMotorOnHeader = new PdfPCell(new Phrase("Motor Ligado", fontHeadLeft));
                cellMotorOnHeader.BorderWidthLeft = 0;
                cellMotorOnHeader.BorderWidthTop = 0;
                cellMotorOnHeader.PaddingBottom = 5;
                cellMotorOnHeader.HorizontalAlignment = 1;
                table.AddCell(cellMotorOnHeader);

                PdfPCell cellMotorIdleHeader = new PdfPCell(new Phrase("Motor Ocioso", fontHeadLeft));
                cellMotorIdleHeader.BorderWidthLeft = 0;
                cellMotorIdleHeader.BorderWidthTop = 0;
                cellMotorIdleHeader.PaddingBottom = 5;
                cellMotorIdleHeader.HorizontalAlignment = 1;
                table.AddCell(cellMotorIdleHeader);

                PdfPCell cellMovingHeader = new PdfPCell(new Phrase("Movendo", fontHeadLeft));
                cellMovingHeader.BorderWidthLeft = 0;
                cellMovingHeader.BorderWidthTop = 0;
                cellMovingHeader.PaddingBottom = 5;
                cellMovingHeader.HorizontalAlignment = 1;
                table.AddCell(cellMovingHeader);

                PdfPCell cellDistanceHeader = new PdfPCell(new Phrase("Distância", fontHeadLeft));
                cellDistanceHeader.BorderWidthLeft = 0;
                cellDistanceHeader.BorderWidthTop = 0;
                cellDistanceHeader.PaddingBottom = 5;
                cellDistanceHeader.HorizontalAlignment = 1;
                table.AddCell(cellDistanceHeader);

                PdfPCell cellOdometerHeader = new PdfPCell(new Phrase("Odo. Final", fontHeadLeft));
                cellOdometerHeader.BorderWidthLeft = 0;
                cellOdometerHeader.BorderWidthTop = 0;
                cellOdometerHeader.PaddingBottom = 5;
                cellOdometerHeader.HorizontalAlignment = 1;
                table.AddCell(cellOdometerHeader);

                PdfPCell cellHourMeterHeader = new PdfPCell(new Phrase("Hor. Final", fontHeadLeft));
                cellHourMeterHeader.BorderWidthLeft = 0;
                cellHourMeterHeader.BorderWidthTop = 0;
                cellHourMeterHeader.PaddingBottom = 5;
                cellHourMeterHeader.HorizontalAlignment = 1;
                table.AddCell(cellHourMeterHeader);

            }
            // The maximum-speed column appears in every layout and matches row index 8 and total
            // index 5.
            PdfPCell cellMaximumSpeedHeader = new PdfPCell(new Phrase("Veloc. Máx.", fontHeadLeft));
            cellMaximumSpeedHeader.BorderWidthLeft = 0;
            cellMaximumSpeedHeader.BorderWidthTop = 0;
            cellMaximumSpeedHeader.PaddingBottom = 5;
            cellMaximumSpeedHeader.HorizontalAlignment = 1;
            table.AddCell(cellMaximumSpeedHeader);
            // The Km Fora Hor. header pairs with row index 9 and total index 6, and like the block
            // above it is omitted in the simplified layout.
            if (!simplified)
            {
                PdfPCell cellOverspeedHeader = new PdfPCell(new Phrase("Km Fora Hor.", fontHeadLeft));
                cellOverspeedHeader.BorderWidthLeft = 0;
                cellOverspeedHeader.BorderWidthTop = 0;
                cellOverspeedHeader.PaddingBottom = 5;
                cellOverspeedHeader.HorizontalAlignment = 1;
                table.AddCell(cellOverspeedHeader);
            }
            // These five extra headers belong to the 17-column layout. They match row indexes 10
            // to 14 and total indexes 7 to 11.
            if (complete)
            {
                PdfPCell cellStopAverageHeader = new PdfPCell(new Phrase("Tempo médio parado", fontHeadLeft));
                cellStopAverageHeader.BorderWidthLeft = 0;
                cellStopAverageHeader.BorderWidthTop = 0;
                cellStopAverageHeader.PaddingBottom = 5;
                cellStopAverageHeader.HorizontalAlignment = 1;
                table.AddCell(cellStopAverageHeader);

                PdfPCell cellStopLessHeader = new PdfPCell(new Phrase("Temp. min. parado", fontHeadLeft));
                cellStopLessHeader.BorderWidthLeft = 0;
                cellStopLessHeader.BorderWidthTop = 0;
                cellStopLessHeader.PaddingBottom = 5;
                cellStopLessHeader.HorizontalAlignment = 1;
                table.AddCell(cellStopLessHeader);

                PdfPCell cellStopMoreHeader = new PdfPCell(new Phrase("Temp. max. parado", fontHeadLeft));
                cellStopMoreHeader.BorderWidthLeft = 0;
                cellStopMoreHeader.BorderWidthTop = 0;
                cellStopMoreHeader.PaddingBottom = 5;
                cellStopMoreHeader.HorizontalAlignment = 1;
                table.AddCell(cellStopMoreHeader);

                PdfPCell cellAverageSpeedHeader = new PdfPCell(new Phrase("Vel. média", fontHeadLeft));
                cellAverageSpeedHeader.BorderWidthLeft = 0;
                cellAverageSpeedHeader.BorderWidthTop = 0;
                cellAverageSpeedHeader.PaddingBottom = 5;
                cellAverageSpeedHeader.HorizontalAlignment = 1;
                table.AddCell(cellAverageSpeedHeader);

                PdfPCell cellIdleHeader = new PdfPCell(new Phrase("Max. motor ocioso", fontHeadLeft));
                cellIdleHeader.BorderWidthLeft = 0;
                cellIdleHeader.BorderWidthTop = 0;
                cellIdleHeader.PaddingBottom = 5;
                cellIdleHeader.HorizontalAlignment = 1;
                table.AddCell(cellIdleHeader);

            }
            // Visitas and Alertas are always the last two columns. They read row indexes 15 and 16
            // and total indexes 12 and 13.
            PdfPCell cellDayHeader = new PdfPCell(new Phrase("Visitas", fontHeadLeft));
            cellDayHeader.BorderWidthLeft = 0;
            cellDayHeader.BorderWidthTop = 0;
            cellDayHeader.PaddingBottom = 5;
            cellDayHeader.HorizontalAlignment = 1;
            table.AddCell(cellDayHeader);
            // Unlike the other headers, this one also clears its right border, so no line is drawn
            // past the last column.
            PdfPCell cellDescriptionHeader = new PdfPCell(new Phrase("Alertas", fontHeadLeft));
            cellDescriptionHeader.BorderWidthLeft = 0;
            cellDescriptionHeader.BorderWidthTop = 0;
            cellDescriptionHeader.BorderWidthRight = 0;
            cellDescriptionHeader.PaddingBottom = 5;
            cellDescriptionHeader.HorizontalAlignment = 1;
            table.AddCell(cellDescriptionHeader);

            // Adds one table row per list entry, and an empty list leaves just the header and
            // totals rows. Row values are read at fixed positions whatever the layout. In the
            // simplified layout only indexes 0, 8, 15 and 16 are shown, so the other positions are
            // skipped, not compacted.
            foreach (var i in list)
            {
                // Data cells keep only their right border, giving vertical separators without
                // horizontal lines between rows. The first column is centred (1), and every later
                // value is right-aligned (2).
                PdfPCell cellDay = new PdfPCell(new Phrase(i[0], fontHeadLeft2));
                cellDay.BorderWidthLeft = 0;
                cellDay.BorderWidthTop = 0;
                cellDay.BorderWidthBottom = 0;
                cellDay.HorizontalAlignment = 1;
                table.AddCell(cellDay);

                // Indexes 1 to 7 are emitted only when simplified is false, in the same order as
                // the matching headers.
                if (!simplified)
                {
                    PdfPCell cellOn = new PdfPCell(new Phrase(i[1], fontHeadLeft2));
                    cellOn.BorderWidthLeft = 0;
                    cellOn.BorderWidthTop = 0;
                    cellOn.BorderWidthBottom = 0;
                    cellOn.HorizontalAlignment = 2;
                    table.AddCell(cellOn);

                    PdfPCell cellMotorOn = new PdfPCell(new Phrase(i[2], fontHeadLeft2));
                    cellMotorOn.BorderWidthLeft = 0;
                    cellMotorOn.BorderWidthTop = 0;
                    cellMotorOn.BorderWidthBottom = 0;
                    cellMotorOn.HorizontalAlignment = 2;
                    table.AddCell(cellMotorOn);

                    PdfPCell cellMotorIdle = new PdfPCell(new Phrase(i[3], fontHeadLeft2));
                    cellMotorIdle.BorderWidthLeft = 0;
                    cellMotorIdle.BorderWidthTop = 0;
                    cellMotorIdle.BorderWidthBottom = 0;
                    cellMotorIdle.HorizontalAlignment = 2;
                    table.AddCell(cellMotorIdle);

                    PdfPCell cellMoving = new PdfPCell(new Phrase(i[4], fontHeadLeft2));
                    cellMoving.BorderWidthLeft = 0;
                    cellMoving.BorderWidthTop = 0;
                    cellMoving.BorderWidthBottom = 0;
                    cellMoving.HorizontalAlignment = 2;
                    table.AddCell(cellMoving);

                    PdfPCell cellDistance = new PdfPCell(new Phrase(i[5], fontHeadLeft2));
                    cellDistance.BorderWidthLeft = 0;
                    cellDistance.BorderWidthTop = 0;
                    cellDistance.BorderWidthBottom = 0;
                    cellDistance.HorizontalAlignment = 2;
                    table.AddCell(cellDistance);

                    PdfPCell cellOdometer = new PdfPCell(new Phrase(i[6], fontHeadLeft2));
                    cellOdometer.BorderWidthLeft = 0;
                    cellOdometer.BorderWidthTop = 0;
                    cellOdometer.BorderWidthBottom = 0;
                    cellOdometer.HorizontalAlignment = 2;
                    table.AddCell(cellOdometer);

                    PdfPCell cellHourMeter = new PdfPCell(new Phrase(i[7], fontHeadLeft2));
                    cellHourMeter.BorderWidthLeft = 0;
                    cellHourMeter.BorderWidthTop = 0;
                    cellHourMeter.BorderWidthBottom = 0;
                    cellHourMeter.HorizontalAlignment = 2;
                    table.AddCell(cellHourMeter);
                }

                // Index 8 is read in every layout. In the simplified layout it is the second cell
                // of the row.
                PdfPCell cellMaxSpeed = new PdfPCell(new Phrase(i[8], fontHeadLeft2));
                cellMaxSpeed.BorderWidthLeft = 0;
                cellMaxSpeed.BorderWidthTop = 0;
                cellMaxSpeed.BorderWidthBottom = 0;
                cellMaxSpeed.HorizontalAlignment = 2;
                table.AddCell(cellMaxSpeed);

                if (!simplified)
                {
                    // Index 9 fills the Km Fora Hor. column and is skipped along with its header
                    // in the simplified layout.
                    PdfPCell cellOverspeed = new PdfPCell(new Phrase(i[9], fontHeadLeft2));
                    cellOverspeed.BorderWidthLeft = 0;
                    cellOverspeed.BorderWidthTop = 0;
                    cellOverspeed.BorderWidthBottom = 0;
                    cellOverspeed.HorizontalAlignment = 2;
                    table.AddCell(cellOverspeed);
                }

                if (complete)
                {

                    // Indexes 10 to 14 fill the five columns of the 17-column layout in header
                    // order.
                    PdfPCell cellStopAverage = new PdfPCell(new Phrase(i[10], fontHeadLeft2));
                    cellStopAverage.BorderWidthLeft = 0;
                    cellStopAverage.BorderWidthTop = 0;
                    cellStopAverage.BorderWidthBottom = 0;
                    cellStopAverage.HorizontalAlignment = 2;
                    table.AddCell(cellStopAverage);

                    PdfPCell cellStopLess = new PdfPCell(new Phrase(i[11], fontHeadLeft2));
                    cellStopLess.BorderWidthLeft = 0;
                    cellStopLess.BorderWidthTop = 0;
                    cellStopLess.BorderWidthBottom = 0;
                    cellStopLess.HorizontalAlignment = 2;
                    table.AddCell(cellStopLess);

                    PdfPCell cellStopMore = new PdfPCell(new Phrase(i[12], fontHeadLeft2));
                    cellStopMore.BorderWidthLeft = 0;
                    cellStopMore.BorderWidthTop = 0;
                    cellStopMore.BorderWidthBottom = 0;
                    cellStopMore.HorizontalAlignment = 2;
                    table.AddCell(cellStopMore);

                    PdfPCell cellAverageSpeed = new PdfPCell(new Phrase(i[13], fontHeadLeft2));
                    cellAverageSpeed.BorderWidthLeft = 0;
                    cellAverageSpeed.BorderWidthTop = 0;
                    cellAverageSpeed.BorderWidthBottom = 0;
                    cellAverageSpeed.HorizontalAlignment = 2;
                    table.AddCell(cellAverageSpeed);

                    PdfPCell cellIdle = new PdfPCell(new Phrase(i[14], fontHeadLeft2));
                    cellIdle.BorderWidthLeft = 0;
                    cellIdle.BorderWidthTop = 0;
                    cellIdle.BorderWidthBottom = 0;
                    cellIdle.HorizontalAlignment = 2;
                    table.AddCell(cellIdle);

                }

                // Index 15 goes in the Visitas column.
                PdfPCell cellDay2 = new PdfPCell(new Phrase(i[15], fontHeadLeft2));
                cellDay2.BorderWidthLeft = 0;
                cellDay2.BorderWidthTop = 0;
                cellDay2.BorderWidthBottom = 0;
                cellDay2.HorizontalAlignment = 2;
                table.AddCell(cellDay2);

                // Index 16 is the last cell of the row. It also clears its right border, matching
                // the Alertas header.
                PdfPCell cellDescription = new PdfPCell(new Phrase(i[16], fontHeadLeft2));
                cellDescription.BorderWidthLeft = 0;
                cellDescription.BorderWidthTop = 0;
                cellDescription.BorderWidthBottom = 0;
                cellDescription.BorderWidthRight = 0;
                cellDescription.HorizontalAlignment = 2;
                table.AddCell(cellDescription);
            }

            // The totals row starts with a blank, borderless cell under the date column, because
            // the total values begin with the second column.
            PdfPCell cellTotalEmpty = new PdfPCell();
            cellTotalEmpty.Border = 0;
            table.AddCell(cellTotalEmpty);

            if (!simplified)
            {
                // Unlike row entries, total uses compact indexes. Positions 0 to 4 cover Ligado
                // through Distância, and there are no total values for the odometer and hour-meter
                // columns. Totals use the bold font, no borders and 5 points of top padding to set
                // them off from the last data row.
                PdfPCell cellTotalOn = new PdfPCell(new Phrase(total[0], fontHeadLeft));
                cellTotalOn.Border = 0;
                cellTotalOn.PaddingTop = 5;
                cellTotalOn.HorizontalAlignment = 2;
                table.AddCell(cellTotalOn);

                PdfPCell cellTotalMotorOn = new PdfPCell(new Phrase(total[1], fontHeadLeft));
                cellTotalMotorOn.Border = 0;
                cellTotalMotorOn.PaddingTop = 5;
                cellTotalMotorOn.HorizontalAlignment = 2;
                table.AddCell(cellTotalMotorOn);

                PdfPCell cellTotalMotorIdle = new PdfPCell(new Phrase(total[2], fontHeadLeft));
                cellTotalMotorIdle.Border = 0;
                cellTotalMotorIdle.PaddingTop = 5;
                cellTotalMotorIdle.HorizontalAlignment = 2;
                table.AddCell(cellTotalMotorIdle);

                PdfPCell cellTotalMoving = new PdfPCell(new Phrase(total[3], fontHeadLeft));
                cellTotalMoving.Border = 0;
                cellTotalMoving.PaddingTop = 5;
                cellTotalMoving.HorizontalAlignment = 2;
                table.AddCell(cellTotalMoving);

                PdfPCell cellTotalDistance = new PdfPCell(new Phrase(total[4], fontHeadLeft));
                cellTotalDistance.Border = 0;
                cellTotalDistance.PaddingTop = 5;
                cellTotalDistance.HorizontalAlignment = 2;
                table.AddCell(cellTotalDistance);

                // These two empty cells keep the Odo. Final and Hor. Final columns aligned.
                // Without them, total[5] and later values would shift two columns left.
                PdfPCell cellTotalOdometer = new PdfPCell();
                cellTotalOdometer.Border = 0;
                table.AddCell(cellTotalOdometer);

                PdfPCell cellTotalHourMeter = new PdfPCell();
                cellTotalHourMeter.Border = 0;
                table.AddCell(cellTotalHourMeter);
            }

            // Because total indexes are compact, maximum speed is always total[5], even in the
            // simplified layout where it is the second cell.
            PdfPCell cellTotalMaxSpeed = new PdfPCell(new Phrase(total[5], fontHeadLeft));
            cellTotalMaxSpeed.Border = 0;
            cellTotalMaxSpeed.PaddingTop = 5;
            cellTotalMaxSpeed.HorizontalAlignment = 2;
            table.AddCell(cellTotalMaxSpeed);

            if (!simplified)
            {
                PdfPCell cellTotalOverspeed = new PdfPCell(new Phrase(total[6], fontHeadLeft));
                cellTotalOverspeed.Border = 0;
                cellTotalOverspeed.PaddingTop = 5;
                cellTotalOverspeed.HorizontalAlignment = 2;
                table.AddCell(cellTotalOverspeed);
            }

            if (complete)
            {
                // total[7] to total[11] line up with the five extra columns of the 17-column
                // layout.
                PdfPCell cellTotalStopAverage = new PdfPCell(new Phrase(total[7], fontHeadLeft));
                cellTotalStopAverage.Border = 0;
                cellTotalStopAverage.PaddingTop = 5;
                cellTotalStopAverage.HorizontalAlignment = 2;
                table.AddCell(cellTotalStopAverage);

                PdfPCell cellTotalStopLess = new PdfPCell(new Phrase(total[8], fontHeadLeft));
                cellTotalStopLess.Border = 0;
                cellTotalStopLess.PaddingTop = 5;
                cellTotalStopLess.HorizontalAlignment = 2;
                table.AddCell(cellTotalStopLess);

                PdfPCell cellTotalStopMore = new PdfPCell(new Phrase(total[9], fontHeadLeft));
                cellTotalStopMore.Border = 0;
                cellTotalStopMore.PaddingTop = 5;
                cellTotalStopMore.HorizontalAlignment = 2;
                table.AddCell(cellTotalStopMore);

                PdfPCell cellTotalAverageSpeed = new PdfPCell(new Phrase(total[10], fontHeadLeft));
                cellTotalAverageSpeed.Border = 0;
                cellTotalAverageSpeed.PaddingTop = 5;
                cellTotalAverageSpeed.HorizontalAlignment = 2;
                table.AddCell(cellTotalAverageSpeed);

                PdfPCell cellTotalIdle = new PdfPCell(new Phrase(total[11], fontHeadLeft));
                cellTotalIdle.Border = 0;
                cellTotalIdle.PaddingTop = 5;
                cellTotalIdle.HorizontalAlignment = 2;
                table.AddCell(cellTotalIdle);
            }

            // Visits and alerts always take the last two total positions, 12 and 13.
            PdfPCell cellTotalVisits = new PdfPCell(new Phrase(total[12], fontHeadLeft));
            cellTotalVisits.Border = 0;
            cellTotalVisits.PaddingTop = 5;
            cellTotalVisits.HorizontalAlignment = 2;
            table.AddCell(cellTotalVisits);

            PdfPCell cellTotalAlerts = new PdfPCell(new Phrase(total[13], fontHeadLeft));
            cellTotalAlerts.Border = 0;
            cellTotalAlerts.PaddingTop = 5;
            cellTotalAlerts.HorizontalAlignment = 2;
            table.AddCell(cellTotalAlerts);

            // The whole table is built in memory and added once here. iText then lays it out and
            // splits it across as many landscape pages as the rows need.
            document.Add(table);
            // This must be set before Close. Otherwise closing the document and writer would also
            // close output and the caller could not read the PDF.
            writer.CloseStream = false;
            // Closing the document flushes the last page and finishes the PDF structure into
            // output. The writer is closed after it.
            document.Close();
            writer.Close();

            // Writing leaves the position at the end of the data. Rewinding it lets the caller
            // read or copy the PDF from the first byte without seeking.
            output.Position = 0;

            return output;
        }
    }
}
