/*
 * Renders a list of vehicle trips as a landscape A4 PDF into a MemoryStream and returns the
 * rewound stream to the caller. A single static method sets up the document and writer, then fills
 * a 16-column table with one header row, one row per DeviceTrip and a closing totals row, and adds
 * signature lines below it. The boolOutsidePeriod flag switches every period-dependent cell
 * between the regular trip fields and their OutsidePeriod counterparts, and the same choice feeds
 * the running distance total. The writer must be told not to close the stream before the document
 * is closed, or the returned stream could not be read.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Returns a stream at position 0 that the caller owns and should dispose. When
        /// boolOutsidePeriod is true, every trip must carry LocalStartTimeOutsidePeriod and
        /// LocalEndTimeOutsidePeriod, because Nullable.Value throws InvalidOperationException on
        /// null. In both modes each trip's Distance must be non-null, because it is dereferenced
        /// without a check. An empty list still yields a valid PDF with the header row and a totals
        /// row showing 0.
        /// </summary>
        public static MemoryStream VehicleDisplacement(Company company, string title, List<DeviceTrip> data, bool boolOutsidePeriod)
        {
            // The writer streams PDF bytes into this buffer as content is flushed; the bytes do
            // not form a complete file until document.Close has run.
            var memoryStream = new MemoryStream();

            // Rotate swaps A4's width and height to give a landscape page. The margins are left,
            // right, top and bottom in points, so the top keeps 75 points against 20 at the
            // bottom.
            var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            var pdfWriter = PdfWriter.GetInstance(document, memoryStream);
            // The page event handler is attached before Open, so it is in place from the first
            // page; it receives the company and title, with null as its third argument.
            pdfWriter.PageEvent = new Events(company, title, null);

            // Header cells use 7-point bold and body cells 6-point; fontTableBold is chosen only
            // by cells whose boolLineColored test is true.
            var fontTableHeaders = FontFactory.GetFont("HELVETICA", 7, Font.BOLD);
            var fontTable = FontFactory.GetFont("HELVETICA", 6, Font.NORMAL);
            var fontTableBold = FontFactory.GetFont("HELVETICA", 6, Font.BOLD);

            // Open must come before every Add, because adding content to a Document that is not
            // yet open throws.
            document.Open();

            document.Add(new Paragraph(""));

            // Sixteen relative widths, one per column, in the order the header cells are added.
            // They sum to 800, matching TotalWidth, so each number is also the column's width in
            // points. Adding or removing a column means changing this list, the header cells, the
            // per-trip cells and the totals cells together.
            var widths = new List<float> { 60, 60, 40, 40, 50, 45, 40, 45, 40, 50, 40, 40, 55, 70, 60, 65 };

            // LockedWidth makes iText use TotalWidth as an absolute width instead of a percentage
            // of the page's text area.
            var table = new PdfPTable(widths.Count)
            {
                TotalWidth = 800f,
                LockedWidth = true
            };

            // SetWidths throws if the array length differs from the column count given to the
            // constructor, which is why both come from the same list.
            table.SetWidths(widths.ToArray());
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.SpacingBefore = 15f;
            // DefaultCell settings apply only to cells added as plain text or phrases. Every cell
            // here is an explicit PdfPCell that carries its own padding and borders.
            table.DefaultCell.PaddingBottom = 5f;

            // Header cells drop their left and top borders but keep the right and bottom ones.
            // Columns are therefore divided by vertical rules and the header row is underlined,
            // while trip rows later drop the bottom border as well.
            table.AddCell(new PdfPCell(new Phrase("VEÍCULO", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("MOTORISTA", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("SAÍDA", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("HORA", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("KM SAÍDA", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("CHEGADA", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("HORA", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("KM CHEGADA", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("PERIODO", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("KM RODADO", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });


            table.AddCell(new PdfPCell(new Phrase("Vel. Média", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("Ligado Parado", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("Motor Ocioso", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("ORIGEM", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("DESTINO", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });


            // The last header cell also drops its right border so no rule is drawn past the final
            // column; the last cell of each trip row and of the totals row does the same.
            table.AddCell(new PdfPCell(new Phrase("GRUPO DE MOTORISTA", fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthRight = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            var index = 0;
            // Sums, per trip, the same distance value printed in the KM RODADO column, so the
            // total in the last row matches that column.
            var totalDistance = 0.0;
            // Cells that test this flag get fontTableBold when it is true and fontTable otherwise;
            // it starts false.
            var boolLineColored = false;

            // Each trip adds exactly 16 cells. PdfPTable fills rows left to right, so a missing or
            // extra cell would shift every later value into the wrong column.
            foreach (var value in data)
            {
                // Trip cells also zero the bottom border, so rows have no horizontal rules between
                // them and only the column dividers remain.
                table.AddCell(new PdfPCell(new Phrase(value.DeviceName, fontTable))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });

                // A null driver name becomes an empty string; the cell is still added, so the row
                // keeps its 16 cells.
                table.AddCell(new PdfPCell(new Phrase(value.DriverName ?? "", fontTable))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                // In .NET custom format strings, "/" and ":" are replaced by the current culture's
                // date and time separators, so the printed separators follow the thread culture.
                // "HH" is the 24-hour clock, so 14:05:09 is not shown as 02:05:09.
                table.AddCell(new PdfPCell(new Phrase(!boolOutsidePeriod ? value.LocalStartTime.ToString("dd/MM/yyyy") : value.LocalStartTimeOutsidePeriod.Value.ToString("dd/MM/yyyy"), !boolLineColored ? fontTable : fontTableBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                table.AddCell(new PdfPCell(new Phrase(!boolOutsidePeriod ? value.LocalStartTime.ToString("HH:mm:ss") : value.LocalStartTimeOutsidePeriod.Value.ToString("HH:mm:ss"), !boolLineColored ? fontTable : fontTableBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                // Odometer readings are rounded to two decimals with Math.Round's default
                // round-half-to-even rule, so 1000.125 becomes 1000.12, and they print with the
                // current culture's decimal separator. A missing reading leaves the cell blank.
                table.AddCell(new PdfPCell(new Phrase(!boolOutsidePeriod ? value.Distance.StartOdometer.HasValue ? Math.Round(value.Distance.StartOdometer.Value, 2).ToString() : "" : value.Distance.StartOdometerOutsidePeriod.HasValue ? Math.Round(value.Distance.StartOdometerOutsidePeriod.Value, 2).ToString() : "", !boolLineColored ? fontTable : fontTableBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                // The arrival date is always drawn with the normal body font, unlike the
                // neighbouring cells that test boolLineColored.
                table.AddCell(new PdfPCell(new Phrase(!boolOutsidePeriod ? value.LocalEndTime.ToString("dd/MM/yyyy") : value.LocalEndTimeOutsidePeriod.Value.ToString("dd/MM/yyyy"), fontTable))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                table.AddCell(new PdfPCell(new Phrase(!boolOutsidePeriod ? value.LocalEndTime.ToString("HH:mm:ss") : value.LocalEndTimeOutsidePeriod.Value.ToString("HH:mm:ss"), !boolLineColored ? fontTable : fontTableBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                // The arrival odometer follows the same rounding and blank-on-null rule as the
                // departure odometer.
                table.AddCell(new PdfPCell(new Phrase(!boolOutsidePeriod ? value.Distance.EndOdometer.HasValue ? Math.Round(value.Distance.EndOdometer.Value, 2).ToString() : "" : value.Distance.EndOdometerOutsidePeriod.HasValue ? Math.Round(value.Distance.EndOdometerOutsidePeriod.Value, 2).ToString() : "", fontTable))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                // In outside-period mode the duration text comes from
                // Duration.RunningOutsidePeriodFormatted, blank when Duration is null; otherwise
                // it comes from TotalTimeFormatted, blank when that is null. The text is printed
                // as already formatted and is not parsed here.
                table.AddCell(new PdfPCell(new Phrase((boolOutsidePeriod ? (value.Duration != null ? value.Duration.RunningOutsidePeriodFormatted : "") : (value.TotalTimeFormatted ?? "")), !boolLineColored ? fontTable : fontTableBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });

                // The distance is rounded to two decimals and every "." is replaced by ",", so
                // 12.3456 prints as "12,35" under any culture; under a culture that already uses a
                // comma, Replace finds nothing to change.
                table.AddCell(new PdfPCell(new Phrase(!boolOutsidePeriod ? value.Distance.Total.HasValue ? Math.Round(value.Distance.Total.Value, 2).ToString().Replace(".", ",") : "" : value.Distance.RunningOutsidePeriod.HasValue ? Math.Round(value.Distance.RunningOutsidePeriod.Value, 2).ToString().Replace(".", ",") : "", !boolLineColored ? fontTable : fontTableBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });



                // Average speed is blank when Common is null or the chosen value is missing.
                // Unlike the distance column it is not switched to a comma, so its separator
                // follows the culture.
                table.AddCell(new PdfPCell(new Phrase((boolOutsidePeriod ? (value.Common != null && value.Common.AverageSpeedOutsidePeriod.HasValue ? Math.Round(value.Common.AverageSpeedOutsidePeriod.Value, 2).ToString() : string.Empty) : (value.Common != null && value.Common.AverageSpeed.HasValue ? Math.Round(value.Common.AverageSpeed.Value, 2).ToString() : string.Empty)), !boolLineColored ? fontTable : fontTableBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });


                // The two idling columns ("Ligado Parado" and "Motor Ocioso") take preformatted
                // text from Duration. They use the OutsidePeriod variant in that mode and fall
                // back to blank when Duration or the text is null.
                table.AddCell(new PdfPCell(new Phrase(boolOutsidePeriod ? (value.Duration?.IdlingOutsidePeriodFormatted ?? string.Empty) : (value.Duration?.IdlingFormatted ?? string.Empty), !boolLineColored ? fontTable : fontTableBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });

                table.AddCell(new PdfPCell(new Phrase(boolOutsidePeriod ? (value.Duration?.IdlingToleranceOutsidePeriodFormatted ?? string.Empty) : (value.Duration?.IdlingToleranceFormatted ?? string.Empty), !boolLineColored ? fontTable : fontTableBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });

                // In regular mode a named first area takes precedence over the start address,
                // which is used next, then a blank. In outside-period mode only the OutsidePeriod
                // start address is used, with no area lookup.
                table.AddCell(new PdfPCell(new Phrase(boolOutsidePeriod ? (value.Location?.StartOutsidePeriod?.FullAddress ?? "") : (value.FirstArea?.Name ?? value.Location?.Start?.FullAddress ?? ""), fontTable))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });

                // The destination mirrors the origin rule, using LastArea and the end addresses.
                table.AddCell(new PdfPCell(new Phrase(boolOutsidePeriod ? (value.Location?.EndOutsidePeriod?.FullAddress ?? "") : (value.LastArea?.Name ?? value.Location?.End?.FullAddress ?? ""), fontTable))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });

                // Last cell of the row: all four borders are zero, including the right one, so no
                // rule is drawn along the table's outer right edge.
                table.AddCell(new PdfPCell(new Phrase(value.DriverGroup ?? "", fontTable))
                {
                    BorderWidthLeft = 0,
                    BorderWidthRight = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 0,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });

                // Null distances add 0, so a trip without a reading contributes nothing instead of
                // failing. For example, 12.5, null and 3.256 add up to 15.756, which prints as
                // "15,76" in the totals row.
                totalDistance += !boolOutsidePeriod ? value.Distance.Total.HasValue ? value.Distance.Total.Value : 0 : value.Distance.RunningOutsidePeriod.HasValue ? value.Distance.RunningOutsidePeriod.Value : 0;

                index++;
            }

            // The totals row has sixteen cells, all blank except the tenth, which sits under KM
            // RODADO; the blank cells are what place the total in that column.
            table.AddCell(new PdfPCell(new Phrase("", fontTable))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = Element.ALIGN_RIGHT
            });

            table.AddCell(new PdfPCell(new Phrase("", fontTable))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            table.AddCell(new PdfPCell(new Phrase("", fontTable))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = Element.ALIGN_RIGHT
            });

            table.AddCell(new PdfPCell(new Phrase("", fontTable))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_RIGHT
            });

            table.AddCell(new PdfPCell(new Phrase("", !boolLineColored ? fontTable : fontTableBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_RIGHT
            });

            table.AddCell(new PdfPCell(new Phrase("", !boolLineColored ? fontTable : fontTableBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_RIGHT
            });

            table.AddCell(new PdfPCell(new Phrase("", !boolLineColored ? fontTable : fontTableBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_RIGHT
            });

            table.AddCell(new PdfPCell(new Phrase("", fontTable))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_RIGHT
            });

            table.AddCell(new PdfPCell(new Phrase("", !boolLineColored ? fontTable : fontTableBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_RIGHT
            });

            // The total is rounded and comma-formatted the same way as each trip's distance, and
            // drawn in the bold header font; with no trips it prints "0".
            table.AddCell(new PdfPCell(new Phrase(Math.Round(totalDistance, 2).ToString().Replace(".", ","), fontTableHeaders))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_RIGHT
            });

            table.AddCell(new PdfPCell(new Phrase("", !boolLineColored ? fontTable : fontTableBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            table.AddCell(new PdfPCell(new Phrase("", !boolLineColored ? fontTable : fontTableBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            table.AddCell(new PdfPCell(new Phrase("", !boolLineColored ? fontTable : fontTableBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            table.AddCell(new PdfPCell(new Phrase("", !boolLineColored ? fontTable : fontTableBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            table.AddCell(new PdfPCell(new Phrase("", !boolLineColored ? fontTable : fontTableBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            // Closing cell of the totals row, again without a right border. It completes the row's
            // 16 cells, since iText does not render a final row left incomplete.
            table.AddCell(new PdfPCell(new Phrase("", fontTable))
            {
                BorderWidthLeft = 0,
                BorderWidthRight = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            // The table is added as one element, and iText splits it across pages when it is
            // taller than the page. HeaderRows is not set, so the header row is not repeated on
            // later pages.
            document.Add(table);

            // Three runs of underscores separated by "/" form the signature lines; SpacingBefore
            // places them 50 points below the table.
            document.Add(new Paragraph("_____________________________________________________________________________/________________________________________________________________________________/_______________________________________________________________________", fontTable)
            {
                SpacingBefore = 50,
                Alignment = Element.ALIGN_CENTER
            });

            // The labels are lined up under the three lines only by runs of spaces. Changing the
            // font, size, text or alignment of either paragraph moves them out of line with the
            // underscores.
            document.Add(new Paragraph("                                                        OBSERVAÇÕES                                                                                            RESPONSÁVEL PELO VEÍCULO                                                                                   TRANSPORTES", fontTableHeaders)
            {
                Alignment = Element.ALIGN_LEFT
            });

            // By default, closing the document closes the writer, which in turn closes the output
            // stream. Turning CloseStream off before document.Close keeps memoryStream open so it
            // can be read and returned.
            pdfWriter.CloseStream = false;

            // Closing the document finishes the last page and writes the rest of the PDF into
            // memoryStream; until then the bytes are incomplete.
            document.Close();
            pdfWriter.Close();

            // Writing leaves the position at the end of the data; rewinding lets the caller read
            // or copy the PDF from its first byte.
            memoryStream.Position = 0;

            return memoryStream;
        }
    }
}
