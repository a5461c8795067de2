/*
 * Builds a landscape A4 stops report as a PDF and returns it in a memory stream. Stops first
 * writes a borderless two-column summary: the date interval, the minimum stop time and the number
 * of stops. It then writes a nine-column table with one header row and one row per item in the
 * list. The page event handler is attached before the document opens, and the stream is left open
 * and rewound for the caller.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf {
    /// <summary>
    /// Generate all PDF reports
    /// </summary>
    public partial class Report {
        /// <summary>
        /// Generate stops report in PDF
        /// </summary>
        /// <param name="company">Company</param>
        /// <param name="title">Title of the report</param>
        /// <param name="startDate">Initial date</param>
        /// <param name="endDate">Final date</param>
        /// <param name="minimumTime">Minimum time of the stop</param>
        /// <param name="list">List of stops</param>
        /// <returns>PDF rendered report</returns>
        public static MemoryStream Stops(Company company, string title, string startDate, string endDate, int minimumTime, List<DeviceReportStopData> list) {
            MemoryStream ms = new();
            // Rotating A4 gives a page 842 points wide. With 30-point side margins this leaves 782
            // points, so the 780-point detail table fits.
            Document doc = new(PageSize.A4.Rotate(), 30, 30, 75, 20);
            PdfWriter writer = PdfWriter.GetInstance(doc, ms);

            // Must be assigned before doc.Open(), or the handler misses the open and first-page
            // events.
            writer.PageEvent = new Events(company, title, null);
            Font fontBold = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
            Font fontRegular = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);
            // Only its weight differs from fontRegular; no colour is set here.
            Font fontRegularRed = FontFactory.GetFont("HELVETICA", 7, Font.BOLD);

            doc.Open();
            PdfPTable tableInfo = new(2) {
                TotalWidth = 500,
                LockedWidth = true
            };
            // The widths sum to the locked 500-point total, so the relative widths map directly to
            // points: 100 for labels, 400 for values.
            float[] widthsInfo = [100, 400];
            tableInfo.SetWidths(widthsInfo);
            // Zero is iText's left alignment, so the summary table sits at the left margin rather
            // than being centred.
            tableInfo.HorizontalAlignment = 0;
            tableInfo.DefaultCell.Border = PdfPCell.NO_BORDER;
            tableInfo.SpacingBefore = 50f;
            tableInfo.SpacingAfter = 10f;

            tableInfo.AddCell(new Phrase(_torveRen.Resources.Tracking.Reports.History.BetweenDates, fontBold));
            // The whole interval goes in one cell: start date, the bold connective resource, then
            // end date, each joined by a single space.
            Phrase intervalPhrase = new Phrase(startDate + " ", fontRegular);
            intervalPhrase.Add(new Phrase(_torveRen.Resources.Tracking.Reports.History.And, fontBold));
            intervalPhrase.Add(new Phrase(" " + endDate, fontRegular));
            Phrase intervalText = intervalPhrase;
            tableInfo.AddCell(intervalText);

            tableInfo.AddCell(new Phrase("Parada mínima de ", fontBold));
            // minimumTime is only printed; the list is not filtered by it here.
            tableInfo.AddCell(new Phrase(minimumTime.ToString() + " minutos ligado", fontRegular));
            tableInfo.AddCell(new Phrase("Total de paradas ", fontBold));
            // This counts every item passed in, the same rows rendered below.
            tableInfo.AddCell(new Phrase(list.Count.ToString(), fontRegular));

            doc.Add(tableInfo);

            // These are relative widths summing to 770, scaled to the 780-point total. Each 130
            // becomes about 131.7 points and each 50 about 50.6.
            List<float> widths = [130, 130, 50, 50, 50, 50, 50, 130, 130];

            // The column count comes from the widths list. The header and each data row add
            // exactly nine cells, so cells fill whole rows; a mismatch would shift every following
            // cell.
            PdfPTable table = new(widths.Count) {
                TotalWidth = 780,
                LockedWidth = true
            };
            table.SetWidths(widths.ToArray());
            table.HorizontalAlignment = 0;
            table.SpacingBefore = 15f;
            table.DefaultCell.PaddingBottom = 5f;
            // Header cells keep only their bottom and right borders, giving a rule under the
            // header and column separators. The last header drops its right border too.
            table.AddCell(new PdfPCell(new Phrase("Veículo", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Motorista", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Início da parada", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Final da parada", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Total Parado", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Motor Ligado", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Ig. Ligada", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Local", fontBold)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Área de Controle", fontBold)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });


            var count = 0;
            foreach (DeviceReportStopData item in list) {
                // This is true only for the final item, whose three duration cells use the bold
                // font. With an empty list the loop never runs and only the header row is output.
                bool isLast = (count == (list.Count - 1));

                // Data cells have no top or bottom border, so each column reads as one continuous
                // band divided by right borders.
                table.AddCell(new PdfPCell(new Phrase(item.DeviceName, fontRegular)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.DriverName, fontRegular)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.StartTime, fontRegular)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
                table.AddCell(new PdfPCell(new Phrase(item.EndTime, fontRegular)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = PdfPCell.ALIGN_CENTER });
                table.AddCell(new PdfPCell(new Phrase(item.TotalTime, isLast ? fontRegularRed : fontRegular)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = PdfPCell.ALIGN_RIGHT });
                table.AddCell(new PdfPCell(new Phrase(item.EngineRunning, isLast ? fontRegularRed : fontRegular)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = PdfPCell.ALIGN_RIGHT });
                table.AddCell(new PdfPCell(new Phrase(item.IgnitionOn, isLast ? fontRegularRed : fontRegular)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = PdfPCell.ALIGN_RIGHT });
                table.AddCell(new PdfPCell(new Phrase(item.Address, fontRegular)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = PdfPCell.ALIGN_LEFT });
                table.AddCell(new PdfPCell(new Phrase(item.AreaName, fontRegular)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = PdfPCell.ALIGN_LEFT });

                count++;
            }

            doc.Add(table);

            // Without this, closing the document or writer would also close the MemoryStream, and
            // setting Position below would throw.
            writer.CloseStream = false;
            // Closing the document writes the remaining content and finishes the PDF into ms.
            doc.Close();
            writer.Close();
            // Rewinds so the caller reads from the first byte. The caller then owns the stream and
            // is responsible for disposing it.
            ms.Position = 0;

            return ms;
        }
    }
}
