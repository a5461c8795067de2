/*
 * Builds a landscape A4 PDF report of visits in memory and returns it as a stream rewound to the
 * start. The document gets a borderless header table showing the date period, then an optional
 * base64 PNG image scaled to the usable page width, then a section title and a seven-column table
 * with one header row and one row per visit. Page decorations come from an Events page-event
 * handler built from the company and title. The writer is told not to close the underlying stream,
 * so the caller receives a readable stream and owns its disposal.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using _torveRen.Resources.Tracking.Reports;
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
        /// Each visit is indexed by position 0 to 6: indexes 0, 1 and 3 to 6 are passed straight
        /// into Phrase, so at runtime they must be strings for the dynamic call to bind. Index 2
        /// must support Replace(string, string). An empty list still produces the table with only
        /// its header row.
        /// </summary>
        public static MemoryStream VisitsWithStatus(Company company, string title, string startDate, string endDate, string image,
            List<dynamic> visits, string totalTimeIn)
        {
            MemoryStream stream = new MemoryStream();
            // Rotating A4 gives a landscape page 842 points wide; with iTextSharp's default
            // 36-point margins the usable width is 842 - 72 = 770, the width used below for both
            // the image and the visits table.
            var doc = new Document(PageSize.A4.Rotate());
            var PdfWriter = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, stream);
            // The page-event handler is attached before doc.Open so that it also fires for the
            // first page.
            PdfWriter.PageEvent = new Events(company, title, null);

            Font fontTitle = FontFactory.GetFont("HELVETICA", 12, Font.BOLD);
            Font fontHeaderTable = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            Font fontMedium = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);

            // The document must be open before any Add call.
            doc.Open();

            // The header table is locked to 500 points, split 100 for the label and 400 for the
            // period; HorizontalAlignment 0 places it at the left margin.
            PdfPTable tableHeader = new PdfPTable(2);
            tableHeader.TotalWidth = 500f;
            tableHeader.LockedWidth = true;
            float[] widths = new float[] { 100f, 400f };
            tableHeader.SetWidths(widths);
            tableHeader.HorizontalAlignment = 0;

            tableHeader.DefaultCell.Border = 0;
            tableHeader.SpacingBefore = 50f;
            tableHeader.SpacingAfter = 10f;

            tableHeader.AddCell(new Phrase(Reports.Detailed.BetweenDates, fontHeaderTable));

            // Only the connecting word is bold; with start "01/03" and end "31/03" the cell reads
            // "01/03 " + the bold And text + " 31/03".
            Phrase period = new Phrase(startDate + " ", fontMedium);
            period.Add(new Phrase(Reports.Detailed.And, fontHeaderTable));
            period.Add(new Phrase(" " + endDate, fontMedium));

            tableHeader.AddCell(period);

            doc.Add(tableHeader);

            if (!string.IsNullOrEmpty(image))
            {
                // A leading PNG data-URL prefix is removed if present, otherwise the string is
                // decoded as is; text that is not valid base64 makes Convert.FromBase64String
                // throw.
                using (MemoryStream msImage = new MemoryStream(Convert.FromBase64String(
                    image.Replace("data:image/png;base64,", string.Empty))))
                {
                    Image img = Image.GetInstance(msImage);
                    img.Alignment = Element.ALIGN_CENTER;

                    // img.Width is a float, so this is float division: an image 1540 wide gives
                    // 0.5 and ScalePercent(50), rendering it 770 wide; an image 385 wide gives 2
                    // and is enlarged to 200%.
                    float percentage = 770 / img.Width;
                    img.ScalePercent(percentage * 100);

                    doc.Add(img);
                }
            }

            doc.Add(new Paragraph(new Phrase("Detalhes das Visitas", fontTitle)) { SpacingAfter = 5f, SpacingBefore = 15f });

            // Column widths are relative: they sum to 1010 and are scaled to the locked 770
            // points, so the first column is about 200 / 1010 × 770 ≈ 152.5 points.
            PdfPTable table = new PdfPTable(7);
            table.TotalWidth = 770f;
            table.LockedWidth = true;
            table.SetWidths(new float[] { 200f, 130f, 210f, 120f, 120f, 100f, 130f });
            table.HorizontalAlignment = 0;
            table.SpacingBefore = 15f;
            table.DefaultCell.PaddingBottom = 5f;

            // Header cells drop their left and top borders, so only right and bottom lines are
            // drawn, giving a rule under the header and dividers between columns.
            PdfPCell headerLicensePlate = new PdfPCell(new Phrase("Veículo", fontHeaderTable));
            headerLicensePlate.BorderWidthLeft = 0f;
            headerLicensePlate.BorderWidthTop = 0f;
            headerLicensePlate.PaddingBottom = 5f;
            headerLicensePlate.PaddingLeft = 5f;
            headerLicensePlate.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(headerLicensePlate);

            PdfPCell headerDriverIdentity = new PdfPCell(new Phrase("Motorista", fontHeaderTable));
            headerDriverIdentity.BorderWidthLeft = 0f;
            headerDriverIdentity.BorderWidthTop = 0f;
            headerDriverIdentity.PaddingBottom = 5f;
            headerDriverIdentity.PaddingLeft = 5f;
            headerDriverIdentity.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(headerDriverIdentity);

            PdfPCell headerDriverName = new PdfPCell(new Phrase("Nome", fontHeaderTable));
            headerDriverName.BorderWidthLeft = 0f;
            headerDriverName.BorderWidthTop = 0f;
            headerDriverName.PaddingBottom = 5f;
            headerDriverName.PaddingLeft = 5f;
            headerDriverName.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(headerDriverName);

            PdfPCell headerStartDatetime = new PdfPCell(new Phrase("Entrada", fontHeaderTable));
            headerStartDatetime.BorderWidthLeft = 0f;
            headerStartDatetime.BorderWidthTop = 0f;
            headerStartDatetime.PaddingBottom = 5f;
            headerStartDatetime.PaddingLeft = 5f;
            headerStartDatetime.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(headerStartDatetime);

            PdfPCell headerEndDatetime = new PdfPCell(new Phrase("Saída", fontHeaderTable));
            headerEndDatetime.BorderWidthLeft = 0f;
            headerEndDatetime.BorderWidthTop = 0f;
            headerEndDatetime.PaddingBottom = 5f;
            headerEndDatetime.PaddingLeft = 5f;
            headerEndDatetime.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(headerEndDatetime);

            PdfPCell headerTime = new PdfPCell(new Phrase("Tempo", fontHeaderTable));
            headerTime.BorderWidthLeft = 0f;
            headerTime.BorderWidthTop = 0f;
            headerTime.PaddingBottom = 5f;
            headerTime.PaddingLeft = 5f;
            headerTime.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(headerTime);

            PdfPCell headerDistance = new PdfPCell(new Phrase("Distância", fontHeaderTable));
            headerDistance.BorderWidthLeft = 0f;
            headerDistance.BorderWidthTop = 0f;
            headerDistance.PaddingBottom = 5f;
            headerDistance.PaddingLeft = 5f;
            headerDistance.HorizontalAlignment = Element.ALIGN_CENTER;
            table.AddCell(headerDistance);


            // Each visit adds exactly seven cells, one per column; the table fills cells row by
            // row, so this count keeps every value under its own header.
            foreach (var visit in visits)
            {
                dynamic driver = visit[2];

                // Body cells also drop the bottom border, so rows are separated only by padding
                // and the vertical right-hand dividers remain.
                PdfPCell cellLicensePlate = new PdfPCell(new Phrase(visit[0], fontMedium));
                cellLicensePlate.BorderWidthLeft = 0f;
                cellLicensePlate.BorderWidthTop = 0f;
                cellLicensePlate.BorderWidthBottom = 0f;
                cellLicensePlate.HorizontalAlignment = Element.ALIGN_LEFT;
                table.AddCell(cellLicensePlate);

                PdfPCell cellDriverIdentity = new PdfPCell(new Phrase(visit[1], fontMedium));
                cellDriverIdentity.BorderWidthLeft = 0f;
                cellDriverIdentity.BorderWidthTop = 0f;
                cellDriverIdentity.BorderWidthBottom = 0f;
                cellDriverIdentity.HorizontalAlignment = Element.ALIGN_LEFT;
                table.AddCell(cellDriverIdentity);

                // Only the escaped "&gt;" sequence is turned back into ">"; any other HTML entity
                // in the name is printed literally.
                PdfPCell cellDriverName = new PdfPCell(new Phrase(
                    driver.Replace("&gt;", ">"), fontMedium));
                cellDriverName.BorderWidthLeft = 0f;
                cellDriverName.BorderWidthTop = 0f;
                cellDriverName.BorderWidthBottom = 0f;
                cellDriverName.PaddingRight = 5f;
                cellDriverName.HorizontalAlignment = Element.ALIGN_LEFT;
                table.AddCell(cellDriverName);

                PdfPCell cellStart = new PdfPCell(new Phrase(visit[3], fontMedium));
                cellStart.BorderWidthLeft = 0f;
                cellStart.BorderWidthTop = 0f;
                cellStart.BorderWidthBottom = 0f;
                cellStart.PaddingRight = 5f;
                cellStart.HorizontalAlignment = Element.ALIGN_CENTER;
                table.AddCell(cellStart);

                PdfPCell cellEnd = new PdfPCell(new Phrase(visit[4], fontMedium));
                cellEnd.BorderWidthLeft = 0f;
                cellEnd.BorderWidthTop = 0f;
                cellEnd.BorderWidthBottom = 0f;
                cellEnd.PaddingRight = 5f;
                cellEnd.HorizontalAlignment = Element.ALIGN_CENTER;
                table.AddCell(cellEnd);

                PdfPCell cellTimeInMonth = new PdfPCell(new Phrase(visit[5], fontMedium));
                cellTimeInMonth.BorderWidthLeft = 0f;
                cellTimeInMonth.BorderWidthTop = 0f;
                cellTimeInMonth.BorderWidthBottom = 0f;
                cellTimeInMonth.PaddingRight = 5f;
                cellTimeInMonth.HorizontalAlignment = Element.ALIGN_CENTER;
                table.AddCell(cellTimeInMonth);

                PdfPCell cellDistance = new PdfPCell(new Phrase(visit[6], fontMedium));
                cellDistance.BorderWidthLeft = 0f;
                cellDistance.BorderWidthTop = 0f;
                cellDistance.BorderWidthBottom = 0f;
                cellDistance.PaddingRight = 5f;
                cellDistance.HorizontalAlignment = Element.ALIGN_CENTER;
                table.AddCell(cellDistance);
            }

            doc.Add(table);

            // Without this, closing the document would also close the MemoryStream and the
            // returned stream could not be read.
            PdfWriter.CloseStream = false;
            doc.Close();

            PdfWriter.Close();

            // Writing leaves the position at the end; rewinding lets the caller read or copy the
            // PDF from its first byte.
            stream.Position = 0;

            return stream;
        }
    }
}
