/*
 * Builds a landscape A4 PDF in memory, using iTextSharp, that lists usage rows: a small borderless
 * table showing the requested period, then one data table with a header row and one row per entry
 * in list. The withDevice flag must agree with the shape of every row, because it decides both the
 * column count (10 with the leading vehicle column, 9 without) and how many values are read from
 * each row. The Events handler is attached to the writer before the document opens, so it receives
 * that writer's page events. The returned stream is left open and rewound so the caller can read
 * the finished PDF from the start.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using _torveRen.Common.Domain;
using _torveRen.Setup;
using System.Collections.Generic;
using System.IO;
using _torveRen.Resources.Tracking.Reports;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        // Relatorio de uso agrupado pela semana
        public static MemoryStream UsageCustomHistoryGrouppedByWeek(Company company, string title, string startDate, string endDate, List<object> list, bool withDevice)
        {
            // step 1: creation of a document-object
            MemoryStream memoryStream = new MemoryStream();
            // A4 rotated is 842 by 595 points; with margins of 30 left and right, 812-point
            // wide... rather 782 points remain across, so the 750-point tables below fit. The
            // 75-point top margin leaves room above the content on each page.
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);

            // step 2:
            // we create a writer that listens to the document
            // and directs a PDF-stream to a memory stream
            PdfWriter writer = PdfWriter.GetInstance(document, memoryStream);

            // The page event handler is set on the writer before document.Open so that it is
            // already in place for the first page; its third argument is passed as null.
            Events PageEventHandler = new Events(company, title, null);
            writer.PageEvent = PageEventHandler;

            // Header labels use 8-point bold and row values use 7-point normal, both Helvetica;
            // the period line mixes the two.
            Font fontHeader = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
            Font fontData = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);

            // step 3: we open the document
            document.Open();

            // Two-column borderless table holding the period label and the date range, with a
            // 50-point gap above it.
            PdfPTable infoPeriod = new PdfPTable(2);
            infoPeriod.TotalWidth = 750f;
            infoPeriod.LockedWidth = true;

            // SetWidths takes relative widths scaled to TotalWidth, so 75 and 670 (sum 745) become
            // about 75.5 and 674.5 points.
            float[] columnWidthsInfoPeriod = new float[] { 75f, 670f };
            infoPeriod.SetWidths(columnWidthsInfoPeriod);
            infoPeriod.HorizontalAlignment = Element.ALIGN_LEFT;
            infoPeriod.DefaultCell.Border = PdfPCell.NO_BORDER;
            infoPeriod.SpacingBefore = 50f;
            infoPeriod.SpacingAfter = 10f;

            infoPeriod.AddCell(new Phrase(Reports.History.BetweenDates, fontHeader)); //entre as datas
            // Dates are shown exactly as passed in, with no parsing or formatting, joined around
            // the localized "and" word in the bold font.
            Phrase phrase3 = new Phrase(startDate + " ", fontData);
            phrase3.Add(new Phrase(Reports.History.And, fontHeader)); //e
            phrase3.Add(new Phrase(" " + endDate, fontData));
            infoPeriod.AddCell(phrase3);

            document.Add(infoPeriod);

            float[] columnWidths;

            // These arrays are relative widths scaled to 750 points. With device they sum to 800,
            // so the first column gets 145 / 800 * 750 = 135.9 points; without device they sum to
            // 720, so the first column gets about 151 points.
            if (withDevice)
                columnWidths = new float[] { 145, 90, 70, 75, 85, 75, 70, 70, 55, 65 };
            else
                columnWidths = new float[] { 145, 70, 75, 85, 75, 75, 75, 55, 65 };

            // The column count comes from the width array, so header and row cells must add up to
            // exactly that many per row (10 or 9), or the last row is left incomplete.
            PdfPTable table = new PdfPTable(columnWidths.Length);

            table.TotalWidth = 750f;
            table.LockedWidth = true;
            table.SetWidths(columnWidths);
            table.HorizontalAlignment = 0;
            table.SpacingBefore = 10f;

            // The vehicle column comes first and exists only when withDevice is set, matching the
            // extra leading value read from each row below.
            if (withDevice)
            {
                PdfPCell cell12 = new PdfPCell(new Phrase("Veículo", fontHeader));
                cell12.BorderWidthLeft = 0f;
                cell12.BorderWidthTop = 0f;
                cell12.PaddingBottom = 5f;
                cell12.HorizontalAlignment = Element.ALIGN_CENTER;
                table.AddCell(cell12);
            }

            // Header cells drop their left and top borders, keeping the bottom border as a rule
            // under the header and the right border as a column separator.
            PdfPCell cell2 = new PdfPCell(new Phrase("Dia da Semana", fontHeader));
            cell2.BorderWidthLeft = 0f;
            cell2.BorderWidthTop = 0f;
            cell2.PaddingBottom = 5f;
            cell2.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell2);

            PdfPCell cell3 = new PdfPCell(new Phrase("Motor Lig.", fontHeader));
            cell3.BorderWidthLeft = 0f;
            cell3.BorderWidthTop = 0f;
            cell3.PaddingBottom = 5f;
            cell3.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell3);

            PdfPCell cell4 = new PdfPCell(new Phrase("Ligado Parado", fontHeader));
            cell4.BorderWidthLeft = 0f;
            cell4.BorderWidthTop = 0f;
            cell4.PaddingBottom = 5f;
            cell4.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell4);

            PdfPCell cell5 = new PdfPCell(new Phrase("Motor ocioso", fontHeader));
            cell5.BorderWidthLeft = 0f;
            cell5.BorderWidthTop = 0f;
            cell5.PaddingBottom = 5f;
            cell5.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell5);

            PdfPCell cell6 = new PdfPCell(new Phrase("Distância", fontHeader));
            cell6.BorderWidthLeft = 0f;
            cell6.BorderWidthTop = 0f;
            cell6.PaddingBottom = 5f;
            cell6.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell6);

            PdfPCell cell7 = new PdfPCell(new Phrase("Km Fora Hor.", fontHeader));
            cell7.BorderWidthLeft = 0f;
            cell7.BorderWidthTop = 0f;
            cell7.PaddingBottom = 5f;
            cell7.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell7);

            PdfPCell cell8 = new PdfPCell(new Phrase("Veloc. Máx.", fontHeader));
            cell8.BorderWidthLeft = 0f;
            cell8.BorderWidthTop = 0f;
            cell8.PaddingBottom = 5f;
            cell8.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell8);

            PdfPCell cell9 = new PdfPCell(new Phrase("Ev. Vel.", fontHeader));
            cell9.BorderWidthLeft = 0f;
            cell9.BorderWidthTop = 0f;
            cell9.PaddingBottom = 5f;
            cell9.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell9);

            PdfPCell cell10 = new PdfPCell(new Phrase("Ev. Ocioso", fontHeader));
            cell10.BorderWidthLeft = 0f;
            cell10.BorderWidthTop = 0f;
            // The last header cell also drops its right border, so the table has no outer right
            // edge.
            cell10.BorderWidthRight = 0f;
            cell10.PaddingBottom = 5f;
            cell10.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(cell10);

            // table cells
            foreach (dynamic item in list)
            {
                // The index restarts for each row; values are taken by position, so each row must
                // supply at least 10 entries with device or 9 without, in header order.
                int i = 0;

                if (withDevice)
                {
                    // item is dynamic, so both the indexer and the choice of Phrase constructor
                    // are resolved at run time from each value's actual type.
                    PdfPCell cell11 = new PdfPCell(new Phrase(item[i++], fontData));
                    cell11.BorderWidthLeft = 0f;
                    cell11.BorderWidthTop = 0f;
                    cell11.BorderWidthBottom = 0f;
                    cell11.HorizontalAlignment = Element.ALIGN_LEFT;
                    table.AddCell(cell11);
                }

                // Data cells keep only their right border, giving vertical separators with no
                // horizontal lines between rows.
                PdfPCell cell22 = new PdfPCell(new Phrase(item[i++], fontData));
                cell22.BorderWidthLeft = 0f;
                cell22.BorderWidthTop = 0f;
                cell22.BorderWidthBottom = 0f;
                cell22.HorizontalAlignment = Element.ALIGN_LEFT;
                table.AddCell(cell22);

                PdfPCell cell33 = new PdfPCell(new Phrase(item[i++], fontData));
                cell33.BorderWidthLeft = 0f;
                cell33.BorderWidthTop = 0f;
                cell33.BorderWidthBottom = 0f;
                cell33.HorizontalAlignment = Element.ALIGN_LEFT;
                table.AddCell(cell33);

                PdfPCell cell44 = new PdfPCell(new Phrase(item[i++], fontData));
                cell44.BorderWidthLeft = 0f;
                cell44.BorderWidthTop = 0f;
                cell44.BorderWidthBottom = 0f;
                cell44.HorizontalAlignment = Element.ALIGN_LEFT;
                table.AddCell(cell44);

                PdfPCell cell55 = new PdfPCell(new Phrase(item[i++], fontData));
                cell55.BorderWidthLeft = 0f;
                cell55.BorderWidthTop = 0f;
                cell55.BorderWidthBottom = 0f;
                // From the "Motor ocioso" column onward, values are right-aligned; the earlier
                // columns are left-aligned.
                cell55.HorizontalAlignment = Element.ALIGN_RIGHT;
                table.AddCell(cell55);

                PdfPCell cell66 = new PdfPCell(new Phrase(item[i++], fontData));
                cell66.BorderWidthLeft = 0f;
                cell66.BorderWidthTop = 0f;
                cell66.BorderWidthBottom = 0f;
                cell66.HorizontalAlignment = Element.ALIGN_RIGHT;
                table.AddCell(cell66);

                PdfPCell cell77 = new PdfPCell(new Phrase(item[i++], fontData));
                cell77.BorderWidthLeft = 0f;
                cell77.BorderWidthTop = 0f;
                cell77.BorderWidthBottom = 0f;
                cell77.HorizontalAlignment = Element.ALIGN_RIGHT;
                table.AddCell(cell77);

                PdfPCell cell88 = new PdfPCell(new Phrase(item[i++], fontData));
                cell88.BorderWidthLeft = 0f;
                cell88.BorderWidthTop = 0f;
                cell88.BorderWidthBottom = 0f;
                cell88.HorizontalAlignment = Element.ALIGN_RIGHT;
                table.AddCell(cell88);

                PdfPCell cell99 = new PdfPCell(new Phrase(item[i++], fontData));
                cell99.BorderWidthLeft = 0f;
                cell99.BorderWidthTop = 0f;
                cell99.BorderWidthBottom = 0f;
                cell99.HorizontalAlignment = Element.ALIGN_RIGHT;
                table.AddCell(cell99);

                // The last value is read without incrementing, as nothing follows it in the row.
                PdfPCell cell010 = new PdfPCell(new Phrase(item[i], fontData));
                cell010.BorderWidthLeft = 0f;
                cell010.BorderWidthTop = 0f;
                cell010.BorderWidthBottom = 0f;
                cell010.BorderWidthRight = 0f;
                cell010.HorizontalAlignment = Element.ALIGN_RIGHT;
                table.AddCell(cell010);
            }

            // When list is empty the table still contains its header row.
            document.Add(table);

            // Stops the writer from closing memoryStream when the document closes, so the stream
            // can still be returned and read.
            writer.CloseStream = false;

            // Closing the document completes the PDF content in memoryStream; this must happen
            // before the stream is rewound and returned.
            document.Close();
            writer.Close();

            // Rewinds to the beginning, since writing left the position at the end of the PDF; the
            // caller owns and must dispose the stream.
            memoryStream.Position = 0;

            return memoryStream;
        }
    }
}
