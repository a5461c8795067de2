/*
 * Builds a landscape A4 PDF of a device's error-code history in memory and returns it rewound,
 * ready for the caller to read. A header table shows the period, device name and chassis. A
 * ten-column table follows, with one header row and then one row per entry of the dynamic list,
 * filled from indices 2 through 11. The font comes from a file chosen by the isRussian flag, and
 * built-in Helvetica is used if loading fails. The loaded font, which may be null, is also passed
 * to the page event object together with the company and report name.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;
using System;
using MongoDB.Bson.IO;
using MongoDB.Bson;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        public static MemoryStream DeviceErrorCodeHistoryForJob(
            Company company,
            string reportName,
            string startDate,
            string endDate,
            string deviceName,
            string deviceChassi,
            List<dynamic> list,
            Func<string, string> translate,
            Func<string, string> resolveFontPath,
            bool isRussian
        )
        {
            //Definições para o Relatório
            MemoryStream stream = new MemoryStream();

            //Tamanho A4 com orientação paisage rotacionado. Margins: Left rigth top bottom
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);

            // Binds the writer to both the document and the in-memory stream; this has to happen
            // before Open so that page content is written into the stream.
            PdfWriter writer = PdfWriter.GetInstance(document, stream);

            string resolvedFontPath = isRussian
                ? resolveFontPath("Assets\\Fonts\\SYLFAEN.TTF")
                : resolveFontPath("Assets\\Fonts\\Helvetica.TTF");

            // Stays null when the font file cannot be loaded, and every font choice below checks
            // for that null.
            BaseFont customBaseFont;
            try
            {
                // IDENTITY_H with embedding set to true writes the glyphs into the PDF, so
                // characters outside the standard encodings can be shown.
                customBaseFont = BaseFont.CreateFont(resolvedFontPath, BaseFont.IDENTITY_H, true);
            }
            catch (Exception)
            {
                // Any failure, such as a missing file, is swallowed here, so the report still
                // renders with the built-in Helvetica fallback.
                customBaseFont = null;
            }

            Font font = customBaseFont != null ? new Font(customBaseFont, 10, Font.BOLD) : new Font(Font.HELVETICA, 10, Font.BOLD);
            Font fontNormal = customBaseFont != null ? new Font(customBaseFont, 10, Font.NORMAL) : new Font(Font.HELVETICA, 10, Font.BOLD);

            // Assigned before document.Open so that the page handler also runs for the first page;
            // it receives customBaseFont even when that is null.
            writer.PageEvent = new _torveRen.Common.Pdf.Events(company, reportName, customBaseFont);
            //Abre Relatório
            document.Open();

            // The locked width of 500 equals the sum of the widths set below (100 + 400), so label
            // and value columns get exactly those sizes.
            PdfPTable tblHead = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
            float[] headWidths = new float[] { 100f, 400f };
            tblHead.SetWidths(headWidths);
            tblHead.HorizontalAlignment = Element.ALIGN_LEFT;
            // With a zero default border, the label and value cells print without lines; cells
            // fill left to right, so each pair of AddCell calls forms one row.
            tblHead.DefaultCell.Border = 0;
            tblHead.SpacingBefore = 50;
            tblHead.SpacingAfter = 10;
            tblHead.AddCell(new Phrase(translate("Período"), font));

            // Renders as "start e end", with the connector in the bold font and not passed through
            // translate.
            Phrase p = new Phrase(startDate, fontNormal);
            p.Add(new Phrase(" e ", font));
            p.Add(new Phrase(endDate, fontNormal));

            tblHead.AddCell(p);

            tblHead.AddCell(new Phrase(translate("Máquina"), font));
            tblHead.AddCell(new Phrase(deviceName, fontNormal));

            tblHead.AddCell(new Phrase(translate("Chassi"), font));
            tblHead.AddCell(new Phrase(deviceChassi, fontNormal));

            document.Add(tblHead);

            // SetWidths treats the values as proportions, so they are scaled to the locked 770
            // points. They sum to 840, so each 110 becomes about 100.8 points and each 40 about
            // 36.7. Landscape A4 leaves 782 points between the 30-point margins, so 770 fits.
            PdfPTable tblInterval = new PdfPTable(10) { TotalWidth = 770, LockedWidth = true };
            headWidths = new float[] { 110f, 110f, 80f, 80f, 40f, 150f, 40f, 150f, 40f, 40f };
            tblInterval.SetWidths(headWidths);
            tblInterval.HorizontalAlignment = Element.ALIGN_LEFT;
            tblInterval.SpacingBefore = 10;

            // Every row must add exactly ten cells, because the table wraps after each tenth cell.
            // Adding or removing a column therefore means changing the column count, the width
            // array, the header cells and the loop together.
            PdfPCell cell;

            // Header cells drop their left and top borders, keeping the right and bottom ones, so
            // the header is underlined and the columns are separated by vertical lines.
            cell = new PdfPCell(new Phrase(translate("Recebido Em"), font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            tblInterval.AddCell(cell);

            cell = new PdfPCell(new Phrase(translate("Gerado Em"), font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            tblInterval.AddCell(cell);

            cell = new PdfPCell(new Phrase(translate("Horímetro"), font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tblInterval.AddCell(cell);

            // This label and the SPN, Descrição, FMI and OC labels are printed as written, without
            // passing through translate.
            cell = new PdfPCell(new Phrase("Source", font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tblInterval.AddCell(cell);

            cell = new PdfPCell(new Phrase("SPN", font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tblInterval.AddCell(cell);

            cell = new PdfPCell(new Phrase("Descrição", font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            tblInterval.AddCell(cell);

            cell = new PdfPCell(new Phrase("FMI", font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tblInterval.AddCell(cell);

            cell = new PdfPCell(new Phrase("Descrição", font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            tblInterval.AddCell(cell);

            cell = new PdfPCell(new Phrase("OC", font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tblInterval.AddCell(cell);

            cell = new PdfPCell(new Phrase(translate("Status"), font));
            cell.BorderWidthLeft = 0;
            cell.BorderWidthTop = 0;
            cell.PaddingBottom = 5;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            tblInterval.AddCell(cell);

            // An empty list produces a table holding only the header row. Each item must support
            // indexing up to 11; entries 0 and 1 are never read.
            foreach (var item in list)
            {
                // Data cells also remove the bottom border, so rows run together with only the
                // right-hand column lines between them.
                cell = new PdfPCell(new Phrase(item[2], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tblInterval.AddCell(cell);

                cell = new PdfPCell(new Phrase(item[3], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tblInterval.AddCell(cell);

                cell = new PdfPCell(new Phrase(item[4], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tblInterval.AddCell(cell);

                cell = new PdfPCell(new Phrase(item[5], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tblInterval.AddCell(cell);

                cell = new PdfPCell(new Phrase(item[6], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tblInterval.AddCell(cell);

                cell = new PdfPCell(new Phrase(item[7], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tblInterval.AddCell(cell);

                cell = new PdfPCell(new Phrase(item[8], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tblInterval.AddCell(cell);

                cell = new PdfPCell(new Phrase(item[9], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_LEFT;
                tblInterval.AddCell(cell);

                cell = new PdfPCell(new Phrase(item[10], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tblInterval.AddCell(cell);

                cell = new PdfPCell(new Phrase(item[11], fontNormal));
                cell.BorderWidthLeft = 0;
                cell.BorderWidthTop = 0;
                cell.BorderWidthBottom = 0;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                tblInterval.AddCell(cell);
            }

            // The whole table is built in memory and added in one call; the PdfPTable then
            // continues across pages when the rows exceed one page.
            document.Add(tblInterval);

            // Keeps the MemoryStream open when the document and writer close; otherwise closing
            // would dispose it, and the rewind and return below would fail.
            writer.CloseStream = false;

            // Closing the document finishes the last page and writes the PDF trailer into the
            // stream.
            document.Close();
            writer.Close();

            // Rewinds to the start, because writing left the position at the end, where a caller's
            // read would find nothing.
            stream.Position = 0;

            return stream;
        }
    }
}
