/*
 * Renders a points-of-interest visits report as a landscape A4 PDF held in memory. Poi opens an
 * iTextSharp document on a MemoryStream and gives page decoration to an Events handler built from
 * the company and title. It then adds two tables in order: a two-column line stating the date
 * range, and an eight-column grid with a header row, one row per visit and a closing totals row.
 * After closing the document it rewinds the stream and returns it open, so the caller reads the
 * finished PDF from the start and owns its disposal.
 */
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using static _torveRen.Resources.Tracking.Fleet.Vehicle;
using Reports = _torveRen.Resources.Tracking.Reports;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Each entry of visits is read by position: elements 0 to 7 fill the eight columns in
        /// order, and element 8 only picks the row background. Because entries are dynamic, the
        /// Phrase overload for each cell is bound at runtime from the element's actual type. An
        /// empty list still yields the header row and a totals row reading "Total de visitas 0",
        /// while a null list throws.
        /// </summary>
        public static MemoryStream Poi(Domain.Company company, string title, string startDate, string endDate, List<dynamic> visits, string totalTimeIn)
        {
            var memoryStream = new MemoryStream();
            // Rotating A4 gives a landscape page 842 points wide. With 30-point side margins, 782
            // points remain, which is enough for the 770-point grid below. The top margin of 75
            // leaves a taller band than at the other edges.
            var doc = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            var writer = PdfWriter.GetInstance(doc, memoryStream);
            // The page event is set before doc.Open so that it is already in place when the first
            // page starts.
            writer.PageEvent = new Events(company, title, null);
            var header0 = FontFactory.GetFont("HELVETICA", 9, Font.BOLD);
            var valueFont = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);
            doc.Open();
            var table = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
            float[] byWidths = { 100f, 400f };
            // SetWidths takes relative values, and here they sum to the locked 500-point width, so
            // the label column is exactly 100 points and the value column 400.
            table.SetWidths(byWidths);
            table.HorizontalAlignment = 0;
            // DefaultCell is the template used by AddCell(Phrase), which both cells of this table
            // go through, so the date line prints without borders.
            table.DefaultCell.Border = 0;
            table.SpacingBefore = 50;
            table.SpacingAfter = 10;
            table.AddCell(new Phrase(Reports.Detailed.BetweenDates, header0));
            // The value cell is one composite phrase: startDate in the value font, the bold
            // joining word from the resources, then endDate. The separating spaces are carried
            // inside the two date parts.
            var d = new Phrase($"{startDate} ", valueFont);
            d.Add(new Phrase(Resources.Tracking.Reports.Detailed.And, header0));
            d.Add(new Phrase($" {endDate}", valueFont));
            table.AddCell(d);
            doc.Add(table);
            var table2 = new PdfPTable(8) { TotalWidth = 770, LockedWidth = true };
            // These relative widths sum to 760 while the table is locked at 770, so iText scales
            // each by 770/760. The 120 column becomes about 121.6 points and each 80 column about
            // 81.1.
            float[] widthsCells = { 120f, 70f, 100f, 100f, 130f, 80f, 80f, 80f };
            table2.SetWidths(widthsCells);
            table2.HorizontalAlignment = 0;
            table2.SpacingBefore = 15;
            table2.DefaultCell.PaddingBottom = 5;
            // Header cells drop their left and top borders and keep the right and bottom ones, so
            // columns are split by vertical rules and the header is underlined. The last header
            // cell also drops its right border, leaving no outer right edge.
            table2.AddCell(new PdfPCell(new Phrase("Ponto", header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            table2.AddCell(new PdfPCell(new Phrase("Tipo Área", header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            table2.AddCell(new PdfPCell(new Phrase("Veículo", header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            table2.AddCell(new PdfPCell(new Phrase("Grupo de Veículo", header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            table2.AddCell(new PdfPCell(new Phrase("Motorista", header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            table2.AddCell(new PdfPCell(new Phrase("Entrada", header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            table2.AddCell(new PdfPCell(new Phrase("Saída", header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            table2.AddCell(new PdfPCell(new Phrase("Total (Horas)", header0))
            {
                BorderWidthLeft = 0,
                BorderWidthRight = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
            // Each iteration has to add exactly eight cells. PdfPTable fills rows left to right,
            // so any other count would shift every following cell into the wrong column.
            foreach (var visit in visits)
            {
                // Element 8 is never printed; GetIsRedRowColor turns it into the background shared
                // by all eight cells of this row.
                BaseColor bkColor = GetIsRedRowColor(visit[8]);
                // Data cells also drop their bottom border, so consecutive visit rows run together
                // and are separated only by the vertical column rules. Columns 0 to 4 align left
                // and columns 5 to 7 are centred.
                table2.AddCell(new PdfPCell(new Phrase(visit[0], valueFont))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    BackgroundColor = bkColor,
                });
                table2.AddCell(new PdfPCell(new Phrase(visit[1], valueFont))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    BackgroundColor = bkColor,
                });
                table2.AddCell(new PdfPCell(new Phrase(visit[2], valueFont))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    BackgroundColor = bkColor,
                });
                table2.AddCell(new PdfPCell(new Phrase(visit[3], valueFont))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    BackgroundColor = bkColor,
                });
                table2.AddCell(new PdfPCell(new Phrase(visit[4], valueFont))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    BackgroundColor = bkColor,
                });
                table2.AddCell(new PdfPCell(new Phrase(visit[5], valueFont))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    BackgroundColor = bkColor,
                });
                table2.AddCell(new PdfPCell(new Phrase(visit[6], valueFont))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    BackgroundColor = bkColor,
                });
                // Like its header, the last column has no right border, and it gets 7 points of
                // right padding instead of 5.
                table2.AddCell(new PdfPCell(new Phrase(visit[7], valueFont))
                {
                    BorderWidthLeft = 0,
                    BorderWidthRight = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    BackgroundColor = bkColor
                });
            }
            // The totals row again supplies exactly eight cells: the visit count, six blank
            // fillers that keep the columns aligned, and the total time. iText renders a row only
            // once all its cells are present, so removing a filler would leave this row out.
            table2.AddCell(new PdfPCell(new Phrase($"Total de visitas {visits.Count}", header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            table2.AddCell(new PdfPCell(new Phrase(string.Empty, header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            table2.AddCell(new PdfPCell(new Phrase(string.Empty, header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            table2.AddCell(new PdfPCell(new Phrase(string.Empty, header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            table2.AddCell(new PdfPCell(new Phrase(string.Empty, header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            table2.AddCell(new PdfPCell(new Phrase(string.Empty, header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });
            table2.AddCell(new PdfPCell(new Phrase(string.Empty, header0))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });
            // totalTimeIn is printed as given, in bold under the last column.
            table2.AddCell(new PdfPCell(new Phrase(totalTimeIn, header0))
            {
                BorderWidthLeft = 0,
                BorderWidthRight = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_CENTER
            });
            doc.Add(table2);

            // CloseStream has to be false before closing. Otherwise closing the writer would also
            // close memoryStream, and the returned stream could not be read.
            writer.CloseStream = false;
            // Closing the document writes the remaining content and the PDF trailer into the
            // stream, and the writer is closed only after that.
            doc.Close();
            writer.Close();

            // Writing leaves the position at the end of the data, so it is reset to 0 for the
            // caller to read the whole PDF.
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
