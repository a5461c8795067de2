/*
 * Renders a vehicle usage report as a landscape A4 PDF in memory and hands back a readable stream.
 * A two-column header table shows the date range, then a usage table gets one header row, one row
 * per list entry and, unless simplified, a totals row. The simplified and complete flags decide
 * which column groups appear, and the header, data and totals blocks must add exactly as many
 * cells as the table has columns, because cells fill rows left to right. Page decoration is
 * delegated to an Events handler attached to the writer before the document is opened.
 */
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Every list entry is indexed by fixed positions 0 to 17 whatever the mode, so each entry
        /// needs all eighteen values even when columns are hidden. The total is read at positions 0
        /// to 13 only when not simplified. Values are dynamic, so the Phrase constructor is picked
        /// at runtime from each value's actual type.
        /// </summary>
        public static MemoryStream UsageHistoryMultiple(Company company, string title, string startDate, string endDate, List<dynamic> list, dynamic total, bool simplified = false, bool complete = false)
        {
            var output = new MemoryStream();
            // Rotated A4 is 842 by 595 points, so 30-point side margins leave 782 points of width,
            // enough for the 770-point usage table. The 75-point top margin is kept clear of body
            // content.
            var doc = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            var writer = PdfWriter.GetInstance(doc, output);

            // The handler is set before doc.Open so the writer can call it for every page,
            // including the first.
            writer.PageEvent = new Events(company, title, null);

            // Bold 9-point text is used for labels, column titles and totals, and plain 8-point
            // text for values.
            var fontBold = FontFactory.GetFont("HELVETICA", 9, Font.BOLD);
            var font = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

            doc.Open();
            // With a locked total width of 500, the 100 and 400 relative widths come out as
            // exactly 100 and 400 points.
            PdfPTable table = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
            var widthsTable = new float[] { 100f, 400f };
            table.SetWidths(widthsTable);
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            // Cells added through AddCell with a Phrase take the default cell settings, so both
            // header cells are drawn without borders.
            table.DefaultCell.Border = 0;
            table.SpacingBefore = 50;
            table.SpacingAfter = 10;
            table.AddCell(new Phrase(Reports.History.BetweenDates, fontBold));
            // Builds one cell from the start date, the bold localized connector and the end date,
            // with spaces added around the connector.
            var phrase = new Phrase(startDate + " ", font);
            phrase.Add(new Phrase(Reports.History.And, fontBold));
            phrase.Add(new Phrase(" " + endDate, font));
            table.AddCell(phrase);
            doc.Add(table);

            // Gives 5 columns when simplified, 18 when complete, otherwise 13. Simplified is
            // tested first, so it decides the count when it is set.
            var tableUsage = new PdfPTable(simplified ? 5 : complete ? 18 : 13) { TotalWidth = 770, LockedWidth = true };

            // SetWidths takes relative values, which are scaled to the locked 770 points. For
            // example, the simplified set sums to 415, so its first column is 105/415 × 770 ≈ 195
            // points. The complete and default sets each sum to exactly 770.
            var widthsTableUsage = simplified
                ? new[] { 105f, 95f, 65f, 50f, 100f }
                : complete ? new[] { 60f,50f,40f,40f,40f,45f,45f,40f,40f,40f,40f,40f,40f,40f,40f,40f,40f,50f }
                : new[] { 110f, 70f, 50f, 50f, 50f, 50f, 50f, 50f, 50f, 50f, 50f, 50f, 90f };
            tableUsage.SetWidths(widthsTableUsage);

            tableUsage.HorizontalAlignment = Element.ALIGN_LEFT;
            tableUsage.SpacingBefore = 10;

            // Header cells drop their left and top borders but keep the bottom and right ones.
            // This draws a line under the title row and separators between columns.
            var titles = new PdfPCell(new Phrase("Veículo", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER };
            tableUsage.AddCell(titles);

            var groupTitle = new PdfPCell(new Phrase("Grupo", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER };
            tableUsage.AddCell(groupTitle);

            // These eight titles belong to the full and complete layouts. They line up with item
            // positions 2 to 9 and with the 13- and 18-column widths.
            if (!simplified)
            {
                tableUsage.AddCell(new PdfPCell(new Phrase("Ligado", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Motor Ligado", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Motor Ocioso", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Movendo", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Distância", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Odo. Final", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Hor. Final", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Km Fora Hor.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            }
            tableUsage.AddCell(new PdfPCell(new Phrase("Veloc. Máx.", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });

            // These five extra titles appear only in the complete layout, matching item positions
            // 11 to 15.
            if (complete)
            {
                tableUsage.AddCell(new PdfPCell(new Phrase("Tempo médio parado", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Temp. min. parado", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Temp. max. parado", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Vel. média", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                tableUsage.AddCell(new PdfPCell(new Phrase("Max. motor ocioso", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            }

            tableUsage.AddCell(new PdfPCell(new Phrase("Visitas", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });


            // The last column also drops its right border, so no line closes the table's right
            // edge.
            tableUsage.AddCell(new PdfPCell(new Phrase("Alertas", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthRight = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });

            // An empty list leaves only the header row, plus the totals row when not simplified.
            foreach (var item in list)
            {
                // Data cells drop left, top and bottom borders, so rows are separated only by
                // vertical lines between columns. The text cells are left-aligned and the numeric
                // ones right-aligned.
                tableUsage.AddCell(new PdfPCell(new Phrase(item[0], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                tableUsage.AddCell(new PdfPCell(new Phrase(item[1], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });

                // The same flag tests as in the header keep each value under its title. Positions
                // 2 to 9 are skipped entirely when simplified.
                if (!simplified)
                {
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[2], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[3], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[4], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[5], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[6], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[7], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[8], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[9], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                }

                tableUsage.AddCell(new PdfPCell(new Phrase(item[10], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });

                // Positions 11 to 15 are read only in the complete layout and are otherwise
                // ignored.
                if (complete)
                {
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[11], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[12], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[13], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[14], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(item[15], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                }

                // The last two positions are always written, whatever the mode, beneath the last
                // two titles.
                tableUsage.AddCell(new PdfPCell(new Phrase(item[16], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
                // As in the header, the final cell has no right border.
                tableUsage.AddCell(new PdfPCell(new Phrase(item[17], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, BorderWidthRight = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            }

            // The totals row is written only in the full and complete layouts. In the simplified
            // one the total argument is never read.
            if (!simplified)
            {
                // Two blank cells sit under the first two title columns, so the totals start under
                // the third column.
                tableUsage.AddCell(new PdfPCell { Border = 0 });
                tableUsage.AddCell(new PdfPCell { Border = 0 });
                // Totals 0 to 4 fill the five columns after the two blanks.
                tableUsage.AddCell(new PdfPCell(new Phrase(total[0], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableUsage.AddCell(new PdfPCell(new Phrase(total[1], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableUsage.AddCell(new PdfPCell(new Phrase(total[2], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableUsage.AddCell(new PdfPCell(new Phrase(total[3], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableUsage.AddCell(new PdfPCell(new Phrase(total[4], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                // Two more blanks skip the next two columns, which have no total.
                tableUsage.AddCell(new PdfPCell() { Border = 0 });
                tableUsage.AddCell(new PdfPCell() { Border = 0 });
                // Totals 5 and 6 fill the next two columns, the second of them under the maximum
                // speed column.
                tableUsage.AddCell(new PdfPCell(new Phrase(total[5], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableUsage.AddCell(new PdfPCell(new Phrase(total[6], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });

                // Totals 7 to 11 fill the five complete-only columns. Without them the full layout
                // still adds exactly 13 cells: 2+5+2+2+2.
                if (complete)
                {
                    tableUsage.AddCell(new PdfPCell(new Phrase(total[7], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(total[8], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(total[9], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(total[10], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                    tableUsage.AddCell(new PdfPCell(new Phrase(total[11], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                }

                // The last two totals land under the final two columns, so the complete layout
                // adds 18 cells.
                tableUsage.AddCell(new PdfPCell(new Phrase(total[12], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                tableUsage.AddCell(new PdfPCell(new Phrase(total[13], fontBold)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            }

            doc.Add(tableUsage);

            // This must be set before doc.Close. Otherwise closing the document also closes the
            // MemoryStream, and the caller could not read the PDF.
            writer.CloseStream = false;
            doc.Close();
            writer.Close();

            // Rewinds the stream so the caller reads the PDF from its first byte. The caller owns
            // the returned stream and should dispose of it.
            output.Position = 0;

            return output;
        }
    }
}
