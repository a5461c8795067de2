/*
 * Builds a landscape A4 PDF work report in memory and returns it as a readable stream. A
 * two-column header shows the date range, and a seven-column table follows with one row per device
 * entry plus an optional totals row. The caller's dynamic list items supply the cell text, the
 * Events handler is attached to page events, and the writer is told to leave the stream open so it
 * can be rewound and returned.
 */
using _torveRen.Common;
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Each list item is bound dynamically and must expose DeviceName, DataFormatted, AreaName,
        /// IgnitionTimeFormatted, EngineTimeFormatted, MovingTimeFormatted and Distance, each with
        /// a Value, or the runtime binder throws. The total may be null. The caller owns the
        /// returned stream, positioned at 0.
        /// </summary>
        public static MemoryStream Work(Company company, string title, string startDate, string endDate, List<dynamic> list, DeviceMetric total)
        {
            MemoryStream workStream = new MemoryStream();
            // Rotating A4 gives a landscape page. The margins are left 30, right 30, top 75 and
            // bottom 20.
            Document doc = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);

            PdfWriter writer = PdfWriter.GetInstance(doc, workStream);

            // The page event handler is attached before doc.Open so that it is already in place
            // when the first page starts.
            writer.PageEvent = new Events(company, title, null);

            // The bold 10-point font is used for labels and totals, and the 8-point font for data
            // cells.
            Font f = FontFactory.GetFont(FontFactory.HELVETICA, 10, Font.BOLD);
            Font fContent = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.NORMAL);

            doc.Open();

            PdfPTable headerPeriodTable = new PdfPTable(2);
            // The column widths 100 + 400 add up to 500, and LockedWidth makes that absolute width
            // apply instead of a page percentage.
            headerPeriodTable.TotalWidth = 500;
            headerPeriodTable.LockedWidth = true;

            Single[] widthsPeriodTable = new Single[] { 100f, 400f };
            headerPeriodTable.SetWidths(widthsPeriodTable);
            // 0 means left alignment.
            headerPeriodTable.HorizontalAlignment = 0;
            headerPeriodTable.DefaultCell.Border = 0;
            headerPeriodTable.SpacingBefore = 50f;
            headerPeriodTable.SpacingAfter= 10f;
            headerPeriodTable.AddCell(new Phrase(Reports.History.BetweenDates, f));
            Phrase phrasePeriod = new Phrase(startDate + " ", fContent);
            phrasePeriod.Add(new Phrase(Reports.History.And, f));
            phrasePeriod.Add(new Phrase(" " + endDate, fContent));
            headerPeriodTable.AddCell(phrasePeriod);
            doc.Add(headerPeriodTable);

            // Landscape A4 is 842 points wide, which leaves 782 inside the margins, so the
            // 770-point table fits.
            PdfPTable headerHistoryTable = new PdfPTable(7)
            {
                TotalWidth = 770,
                LockedWidth = true
            };

            // SetWidths treats these as relative weights that add up to 750 and scales them to
            // 770. For example, the first column gets 145/750*770 ≈ 148.9 points.
            Single[] widths = new Single[] { 145f, 115f, 250f, 60, 60F, 60f, 60f };
            headerHistoryTable.SetWidths(widths);
            headerHistoryTable.HorizontalAlignment = 0;
            headerHistoryTable.SpacingBefore = 10;

            // Header cells keep only their bottom and right borders, which draws column
            // separators. The last cell also drops the right border.
            headerHistoryTable.AddCell(new PdfPCell(new Phrase("Veículo", f)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            headerHistoryTable.AddCell(new PdfPCell(new Phrase("Data", f)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            headerHistoryTable.AddCell(new PdfPCell(new Phrase("Área", f)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            headerHistoryTable.AddCell(new PdfPCell(new Phrase("Ligado", f)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            headerHistoryTable.AddCell(new PdfPCell(new Phrase("Motor", f)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            headerHistoryTable.AddCell(new PdfPCell(new Phrase("Movendo", f)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            headerHistoryTable.AddCell(new PdfPCell(new Phrase("Km Total", f)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthRight =0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });

            // Each item adds exactly seven cells, one per column, which keeps the rows aligned.
            // Only the right border is kept, and it is dropped on the last column.
            foreach (var item in list)
            {
                headerHistoryTable.AddCell(new PdfPCell(new Phrase(item.DeviceName.Value, fContent)) { BorderWidthLeft = 0, BorderWidthTop =0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });

                headerHistoryTable.AddCell(new PdfPCell(new Phrase(item.DataFormatted.Value, fContent)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER });

                headerHistoryTable.AddCell(new PdfPCell(new Phrase(item.AreaName.Value, fContent))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });

                headerHistoryTable.AddCell(new PdfPCell(new Phrase(item.IgnitionTimeFormatted.Value, fContent))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });

                headerHistoryTable.AddCell(new PdfPCell(new Phrase(item.EngineTimeFormatted.Value, fContent))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });

                headerHistoryTable.AddCell(new PdfPCell(new Phrase(item.MovingTimeFormatted.Value, fContent))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });

                // Distance is converted with ToString in the current culture and is not rounded,
                // unlike the total.
                headerHistoryTable.AddCell(new PdfPCell(new Phrase(item.Distance.Value.ToString(), fContent))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthRight = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            }

            // Three empty cells skip the Veículo, Data and Área columns, so the four totals line
            // up under Ligado, Motor, Movendo and Km Total.
            if (total != null)
            {
                headerHistoryTable.AddCell(new PdfPCell() { Border = 0 });
                headerHistoryTable.AddCell(new PdfPCell() { Border = 0 });
                headerHistoryTable.AddCell(new PdfPCell() { Border = 0 });
                headerHistoryTable.AddCell(new PdfPCell(new Phrase(total.TotalTimeShort, f))
                { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });

                // If TotalTimeEngineOnShort is empty, the engine column shows TotalTimeShort
                // instead. Its Length is read directly, so the property is expected to be
                // non-null.
                headerHistoryTable.AddCell(new PdfPCell(new Phrase((total.TotalTimeEngineOnShort.Length > 0 ? total.TotalTimeEngineOnShort : total.TotalTimeShort), f))
                { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });

                headerHistoryTable.AddCell(new PdfPCell(new Phrase((total.TotalTimeMovingShort), f))
                { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });

                // The total distance is rounded to two decimals, so 123.456 becomes 123.46. This
                // phrase is given no font, so it uses the default font rather than f.
                headerHistoryTable.AddCell(new PdfPCell(new Phrase(Math.Round(total.Distance, 2).ToString()))
                { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            }

            doc.Add(headerHistoryTable);


            // This must be set before closing. Otherwise closing the document would also close the
            // MemoryStream, and the returned stream would be unusable.
            writer.CloseStream = false;

            // Closing the document finishes writing the PDF into the stream.
            doc.Close();

            writer.Close();
            // The stream is rewound so that the caller reads the PDF from the start.
            workStream.Position = 0;

            return workStream;
        }
    }

}
