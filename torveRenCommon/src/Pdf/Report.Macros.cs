/*
 * Builds a landscape A4 PDF report in memory and returns it as a stream ready to read. A
 * two-column heading table shows the start and end dates, and a six-column grid follows with a
 * bold header row and one row per item in macros. Each item is indexed 0 to 5 at runtime, and
 * those values fill the vehicle, operation, description, duration, start and end columns in that
 * order. The page event object is attached before the document opens, and the stream is left open
 * and rewound so the caller owns it.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        public static MemoryStream Macros(Company company, string title, string startDate, string endDate, List<dynamic> macros)
        {
            var stream = new MemoryStream();
            // Margins are left 30, right 30, top 75 and bottom 20 points.
            var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            var writer = PdfWriter.GetInstance(document, stream);
            // The page event handler has to be assigned before document.Open so it is active from
            // the first page.
            writer.PageEvent = new Events(company, title, null);

            var fontbold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            var font = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

            document.Open();

            {
                // This table has two columns but receives a single cell. The date range sits in
                // the 100-point column, and the row is completed with an empty cell.
                var GridCorpHeader = new PdfPTable(2)
                {
                    TotalWidth = 500,
                    LockedWidth = true
                };
                // Because LockedWidth is set, these relative widths resolve to exactly 100 and 400
                // points, which add up to the 500-point TotalWidth.
                var widths = new float[] { 100, 400 };
                GridCorpHeader.SetWidths(widths);
                GridCorpHeader.HorizontalAlignment = 0;
                GridCorpHeader.DefaultCell.Border = 0;
                GridCorpHeader.SpacingBefore = 50;
                GridCorpHeader.SpacingAfter = 10;
                // The resulting text reads "startDate And endDate", with the localized joining
                // word in bold between the two plain dates.
                var c1 = new Phrase(startDate + " ", font);
                c1.Add(new Phrase(Resources.Tracking.Reports.Detailed.And, fontbold));
                c1.Add(new Phrase(" " + endDate, font));
                var cell = c1;
                GridCorpHeader.AddCell(cell);
                // CompleteRow pads the row with the default cell, which has border 0, so the empty
                // second column draws no lines.
                GridCorpHeader.CompleteRow();
                document.Add(GridCorpHeader);
            }

            var GridElements = new PdfPTable(6)
            {
                TotalWidth = 795,
                LockedWidth = true
            };
            {
                // SetWidths treats these as proportions and scales them to the locked 795 points.
                // They add up to 790, so the description column comes out at 285/790 × 795 ≈ 286.8
                // points.
                var widths = new float[] { 175, 90, 285, 60, 90, 90 };
                GridElements.SetWidths(widths);
                GridElements.HorizontalAlignment = 0;
                GridElements.SpacingBefore = 15;
                GridElements.DefaultCell.PaddingBottom = 5;

                // With the left and top borders turned off, each header cell keeps only its right
                // and bottom lines, which draws column dividers and an underline. An alignment of
                // 1 centres the text.
                var headerLicensePlate = new PdfPCell(new Phrase("Veículo", fontbold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5 };
                headerLicensePlate.HorizontalAlignment = 1;
                GridElements.AddCell(headerLicensePlate);

                var headerCurrentOperation = new PdfPCell(new Phrase("Operação Corrente", fontbold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5 };
                headerCurrentOperation.HorizontalAlignment = 1;
                GridElements.AddCell(headerCurrentOperation);

                var headerDescription = new PdfPCell(new Phrase("Descrição da Operação", fontbold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5 };
                headerDescription.HorizontalAlignment = 1;
                GridElements.AddCell(headerDescription);

                var headerDuration = new PdfPCell(new Phrase("Duração", fontbold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5 };
                headerDuration.HorizontalAlignment = 1;
                GridElements.AddCell(headerDuration);

                var headerStartTime = new PdfPCell(new Phrase("Data/Hora Início", fontbold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5 };
                headerStartTime.HorizontalAlignment = 1;
                GridElements.AddCell(headerStartTime);

                // The right border is also removed from the last column so no line runs along the
                // table's outer edge.
                var headerEndTime = new PdfPCell(new Phrase("Data/Hora Fim", fontbold)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5 };
                headerEndTime.HorizontalAlignment = 1;
                GridElements.AddCell(headerEndTime);

                // If the list is empty, only the header row is rendered.
                foreach (var macro in macros)
                {
                    // The bottom border is also removed from body cells, so rows are separated
                    // only by whitespace while the vertical dividers remain. Text columns use an
                    // alignment of 0 (left).
                    var licensePlate = new PdfPCell(new Phrase(macro[0], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0 };
                    licensePlate.HorizontalAlignment = 0;
                    GridElements.AddCell(licensePlate);

                    var currentOperation = new PdfPCell(new Phrase(macro[1], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5 };
                    currentOperation.HorizontalAlignment = 0;
                    GridElements.AddCell(currentOperation);

                    var description = new PdfPCell(new Phrase(macro[2], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5 };
                    description.HorizontalAlignment = 0;
                    GridElements.AddCell(description);

                    // The duration and the two timestamps use an alignment of 1, which centres
                    // them.
                    var duration = new PdfPCell(new Phrase(macro[3], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5 };
                    duration.HorizontalAlignment = 1;
                    GridElements.AddCell(duration);

                    var startTime = new PdfPCell(new Phrase(macro[4], font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5 };
                    startTime.HorizontalAlignment = 1;
                    GridElements.AddCell(startTime);

                    var endTime = new PdfPCell(new Phrase(macro[5], font)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7 };
                    endTime.HorizontalAlignment = 1;
                    GridElements.AddCell(endTime);

                };
            }
            document.Add(GridElements);

            // This must be set before closing, because otherwise closing the writer would also
            // close the MemoryStream that is returned.
            writer.CloseStream = false;
            document.Close();
            writer.Close();

            // The stream is rewound so that the caller reads from the start of the PDF.
            stream.Position = 0;
            return stream;
        }
    }
}
