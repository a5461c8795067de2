/*
 * Renders an accelerometer-event report as a landscape A4 PDF into a MemoryStream and returns that
 * stream rewound to the start. The single static method works in a fixed order: it creates the
 * writer on the stream, attaches a page-event handler, and opens the document. It then adds a
 * summary table of the date range and six event totals, followed by one detail table. The
 * `agrouped` flag chooses the detail layout: a per-vehicle table of counts, or a per-event list.
 * Finally it closes the document and writer while leaving the stream open for the caller.
 */
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// `total` must hold at least six items, read by position 0–5, or indexing throws. `list`
        /// rows are read through `dynamic` indexers, so a row too short for the chosen layout fails
        /// only at runtime. An empty `list` yields a detail table with just its header row. A null
        /// `agrouped` throws at `.Value`; the default is false.
        /// </summary>
        public static MemoryStream AccelerometerEvents(Company company, string title, string startDate, string endDate, List<object> list, List<object> total, bool? agrouped = false)
        {
            // The caller receives and owns this stream and is responsible for disposing it.
            MemoryStream memoryStream = new MemoryStream();
            // Rotating A4 gives a landscape page. The margins are left 30, right 30, top 75 and
            // bottom 20 points, with the larger top margin leaving room above the tables.
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            PdfWriter writer = PdfWriter.GetInstance(document, memoryStream);

            // The handler must be attached before `document.Open()` so that it also receives the
            // events for the first page.
            Events onPageEvent = new Events(company, title, null);
            writer.PageEvent = onPageEvent;

            // `headerWith` is bold 8pt for labels and column titles. `headerWithOut` is normal 7pt
            // and, despite its name, also renders every data cell. `detailsWithOut` is normal 8pt
            // for the summary values.
            Font headerWith = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
            Font headerWithOut = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);
            Font detailsWithOut = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

            document.Open();

            // The summary table has two columns: a bold label on the left and its value on the
            // right. Because `LockedWidth` is set, it is exactly 500 points wide.
            PdfPTable tableHeader = new PdfPTable(2);
            tableHeader.TotalWidth = 500;
            tableHeader.LockedWidth = true;
            // `SetWidths` treats these as proportions, so 225:350 of 500 gives the label column
            // about 196 points and the value column about 304.
            float[] widthsTableHeader = new float[] { 225, 350 };
            tableHeader.SetWidths(widthsTableHeader);
            // A value of 0 aligns the table to the left margin, and borderless default cells make
            // it read as plain text rather than a grid.
            tableHeader.HorizontalAlignment = 0;
            tableHeader.DefaultCell.Border = 0;
            tableHeader.SpacingBefore = 50;
            tableHeader.SpacingAfter = 10;

            tableHeader.AddCell(new Phrase(Reports.History.BetweenDates, headerWith));
            // Builds the range text as "start And end" from three phrases sharing one font, with
            // spaces added around the localized conjunction.
            Phrase phraseChronDate = new Phrase(startDate + " ", detailsWithOut);
            phraseChronDate.Add(new Phrase(Reports.History.And, detailsWithOut));
            phraseChronDate.Add(new Phrase(" " + endDate, detailsWithOut));
            tableHeader.AddCell(phraseChronDate);

            // A row of two blank cells acts as vertical spacing between the date range and the
            // totals.
            tableHeader.AddCell(new Phrase(" ", headerWith));
            tableHeader.AddCell(new Phrase(" ", headerWithOut));

            // Each total is written by position: 0 acceleration, 1 critical acceleration, 2
            // braking, 3 critical braking, 4 curve, 5 critical curve. String interpolation turns a
            // null item into empty text.
            tableHeader.AddCell(new Phrase("Eventos de Aceleração", headerWith));
            tableHeader.AddCell(new Phrase($"{total[0]}", detailsWithOut));
            tableHeader.AddCell(new Phrase("Eventos de Aceleração Crítica", headerWith));
            tableHeader.AddCell(new Phrase($"{total[1]}", detailsWithOut));
            tableHeader.AddCell(new Phrase("Eventos de Freada", headerWith));
            tableHeader.AddCell(new Phrase($"{total[2]}", detailsWithOut));
            tableHeader.AddCell(new Phrase("Eventos de Freada Crítica", headerWith));
            tableHeader.AddCell(new Phrase($"{total[3]}", detailsWithOut));
            tableHeader.AddCell(new Phrase("Eventos de Curva", headerWith));
            tableHeader.AddCell(new Phrase($"{total[4]}", detailsWithOut));
            tableHeader.AddCell(new Phrase("Eventos de Curva Crítica", headerWith));
            tableHeader.AddCell(new Phrase($"{total[5]}", detailsWithOut));

            // The same phrase object is added a second time here as another single cell after the
            // totals.
            tableHeader.AddCell(phraseChronDate);
            document.Add(tableHeader);

            PdfPTable tableData;

            // The grouped layout shows one row per vehicle with six count columns. The other
            // layout shows one row per event with vehicle, driver, address, type and date.
            if (agrouped.Value)
            {
                // Widths are proportions: the vehicle column gets 300 of 900, one third, and each
                // of the six count columns gets one ninth.
                var widths = new List<float> { 300, 100, 100, 100, 100, 100, 100 };
                tableData = new PdfPTable(widths.Count);
                tableData.TotalWidth = 935;
                tableData.SetWidths(widths.ToArray());
                tableData.HorizontalAlignment = 0;
                tableData.SpacingBefore = 15;
                tableData.DefaultCell.PaddingBottom = 5;

                // Every column title uses the same styling. Removing the left and top borders
                // leaves only right and bottom lines, and the title is centered with 5 points of
                // left and bottom padding.
                PdfPCell cellDataHeader = new PdfPCell(new Phrase("Veículo", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                // The column titles list critical before light for each event kind, and the values
                // `data[1]`…`data[6]` fill these columns in that same order.
                cellDataHeader = new PdfPCell(new Phrase("Qtde Aceleração Crítica", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                cellDataHeader = new PdfPCell(new Phrase("Qtde Aceleração Leve", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                cellDataHeader = new PdfPCell(new Phrase("Qtde Frenagem Crítica", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                cellDataHeader = new PdfPCell(new Phrase("Qtde Frenagem Leve", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                cellDataHeader = new PdfPCell(new Phrase("Qtde Curva Crítica", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                cellDataHeader = new PdfPCell(new Phrase("Qtde Curva Leve", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                // Each row needs indexes 0–7: seven visible values plus a highlight flag at index
                // 7.
                foreach (dynamic data in list)
                {
                    // The flag is compared through its interpolated text, so a boolean true
                    // (formatted "True") or the string "True" triggers the highlight. False, null
                    // or any other text does not. The resulting color is applied to every cell in
                    // the row so the whole line is shaded uniformly.
                    var isRed = GetIsRedRowColor($"{data[7]}" == "True");
                    
                    // Data cells keep only their right border, so the columns are separated by
                    // vertical rules with no horizontal lines between rows.
                    PdfPCell cell = new PdfPCell(new Phrase($"{data[0]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    cell = new PdfPCell(new Phrase($"{data[1]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    cell = new PdfPCell(new Phrase($"{data[2]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    cell = new PdfPCell(new Phrase($"{data[3]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    // From this column on, the numeric counts are centered, while the vehicle and
                    // the first three counts stay left-aligned.
                    cell = new PdfPCell(new Phrase($"{data[4]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    cell = new PdfPCell(new Phrase($"{data[5]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    cell = new PdfPCell(new Phrase($"{data[6]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);
                }
            }
            else
            {
                // Widths are proportions of 730, so the address column at 230 is the widest.
                // Vehicle and driver take 150 each, and type and date take 100 each.
                var widths = new List<float> { 150, 150, 230, 100, 100 };
                tableData = new PdfPTable(widths.Count);
                tableData.TotalWidth = 765;
                tableData.SetWidths(widths.ToArray());
                tableData.HorizontalAlignment = 0;
                tableData.SpacingBefore = 15;
                tableData.DefaultCell.PaddingBottom = 5;

                // These titles follow the same border and padding rules as in the grouped layout,
                // so both variants look alike.
                PdfPCell cellDataHeader = new PdfPCell(new Phrase("Veículo", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                cellDataHeader = new PdfPCell(new Phrase("Motorista", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                cellDataHeader = new PdfPCell(new Phrase("Endereço", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                cellDataHeader = new PdfPCell(new Phrase("Tipo", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                cellDataHeader = new PdfPCell(new Phrase("Data", headerWith));
                cellDataHeader.BorderWidthLeft = 0;
                cellDataHeader.BorderWidthTop = 0;
                cellDataHeader.HorizontalAlignment = Element.ALIGN_CENTER;
                cellDataHeader.PaddingLeft = 5;
                cellDataHeader.PaddingBottom = 5;
                tableData.AddCell(cellDataHeader);

                // Each row needs indexes 0–5: five visible values plus a highlight flag at index
                // 5.
                foreach (dynamic data in list)
                {
                    // The highlight works as in the grouped branch, with a textual "True" test at
                    // index 5 and the color applied to all five cells in the row.
                    var isRed = GetIsRedRowColor($"{data[5]}" == "True");

                    PdfPCell cell = new PdfPCell(new Phrase($"{data[0]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    cell = new PdfPCell(new Phrase($"{data[1]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    cell = new PdfPCell(new Phrase($"{data[2]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    cell = new PdfPCell(new Phrase($"{data[3]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_LEFT;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);

                    // Only the last column, the date, is centered; the vehicle, driver, address
                    // and type are left-aligned.
                    cell = new PdfPCell(new Phrase($"{data[4]}", headerWithOut));
                    cell.BorderWidthLeft = 0;
                    cell.BorderWidthTop = 0;
                    cell.BorderWidthBottom = 0;
                    cell.HorizontalAlignment = Element.ALIGN_CENTER;
                    cell.BackgroundColor = isRed;
                    tableData.AddCell(cell);
                }
            }

            // The table is added only after all rows are filled, so the chosen layout is written
            // to the document as a single element.
            document.Add(tableData);
            // Setting this before closing stops the writer from closing `memoryStream`, which
            // would otherwise be unreadable when returned.
            writer.CloseStream = false;
            // Closing the document flushes the pages and the PDF trailer into the stream, so it
            // must happen before the stream is rewound.
            document.Close();
            writer.Close();

            // The position is reset to 0 because writing left it at the end, and a caller reading
            // or copying from the current position would otherwise get no bytes.
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
