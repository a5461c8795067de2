/*
 * Builds a landscape A4 PDF in memory that lists statistics per area and machine. It holds a small
 * two-column table with the date range, then a ten-column table with one bold header row and one
 * row for each list entry. The company and title go only to the Events page handler. Each entry is
 * read dynamically through `.Value`, so it must have those members at run time or the binder
 * throws. The stream is returned rewound and left open for the caller.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using Font = iTextSharp.text.Font;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        public static MemoryStream StatisticsPerArea(Domain.Company company, string title, string startDate, string endDate, List<dynamic> list)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Margins are left 30, right 30, top 75 and bottom 20 points. Rotated A4 is 842 points
            // wide, which leaves 782 usable, so the 780-point table below fits.
            Document doc = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20); //Margen
            // The writer must be bound to the document before `doc.Open`, and the page event is
            // attached before opening too.
            PdfWriter writer = PdfWriter.GetInstance(doc, memoryStream);

            writer.PageEvent = new Events(company, title, null);

            var titleFont = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            var valueFont = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);
            doc.Open();

            //Datas
            PdfPTable tableDate = new PdfPTable(2);
            // The widths add up to 500, matching TotalWidth, so they apply unscaled: 100 points
            // for the label and 400 for the dates.
            tableDate.LockedWidth = true; tableDate.TotalWidth = 500f; float[] widthsDate = new float[] { 100f, 400f };
            tableDate.SetWidths(widthsDate);
            // Alignment 0 is left, so the table sits at the left margin instead of being centred
            // in the wider page.
            tableDate.HorizontalAlignment = 0;
            // DefaultCell settings apply only to cells added as phrases, which covers both cells
            // of this table, so it shows no borders.
            tableDate.DefaultCell.Border = 0;
            tableDate.SpacingBefore = 50f;
            tableDate.SpacingAfter = 10f;

            tableDate.AddCell(new Phrase(Resources.Tracking.Reports.History.BetweenDates, titleFont));
            // Both dates and the connecting word share one cell, mixing the normal and bold fonts,
            // with spaces added around the connector.
            Phrase phraseDates = new Phrase(startDate + " ", valueFont);
            phraseDates.Add(new Phrase(Resources.Tracking.Reports.History.And, titleFont));
            phraseDates.Add(new Phrase(" " + endDate, valueFont));
            tableDate.AddCell(phraseDates);

            doc.Add(tableDate);


            //Valores
            PdfPTable table = new PdfPTable(10);
            // SetWidths treats these values as proportions of TotalWidth. They add up to 970, so
            // each one is scaled to fit 780. For example, the first column becomes about
            // 200/970 × 780 ≈ 161 points.
            table.LockedWidth = true; table.TotalWidth = 780f; float[] widths = new float[] { 200f, 115f, 115f, 60f, 60f, 60f, 90f, 90f, 90f, 90f };
            table.SetWidths(widths);
            table.HorizontalAlignment = 0;
            table.SpacingBefore = 10f;

            //Columnas
            PdfPCell cell = new PdfPCell(new Phrase("Área", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase("Máquina", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase("Data", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase("Ligado (h)", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase("Movendo (h)", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase("Trabalhando (h)", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase("Velocidade média (km/h)", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthRight = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase("RPM médio (km/h)", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthRight = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase("Área total (ha)", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthRight = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            cell = new PdfPCell(new Phrase("Volume total de aplicação", titleFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthRight = 0f; cell.PaddingBottom = 5f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
            table.AddCell(cell);

            // Each entry adds exactly ten cells in header order. PdfPTable starts a new row after
            // every tenth cell, so one skipped cell would shift every following column. An empty
            // list yields only the header row.
            foreach (var item in list)
            {
                // Data cells drop top and bottom borders, so rows have no horizontal lines, only
                // the right-hand vertical rules.
                cell = new PdfPCell(new Phrase(item.AreaName.Value, valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
                table.AddCell(cell);

                cell = new PdfPCell(new Phrase(item.DeviceName.Value, valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
                table.AddCell(cell);

                cell = new PdfPCell(new Phrase(item.DataFormatted.Value, valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                table.AddCell(cell);

                // The time columns are right-aligned, while the name and date columns above are
                // left- and centre-aligned.
                cell = new PdfPCell(new Phrase(item.IgnitionTimeFormatted.Value, valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                table.AddCell(cell);

                cell = new PdfPCell(new Phrase(item.MovingTimeFormatted.Value, valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                table.AddCell(cell);

                cell = new PdfPCell(new Phrase(item.WorkingTimeFormatted.Value, valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                table.AddCell(cell);

                // `ToString()` is resolved at run time on whatever type `Value` holds, so its
                // formatting follows that type and the current culture.
                cell = new PdfPCell(new Phrase(item.AverageSpeed.Value.ToString(), valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                table.AddCell(cell);

                cell = new PdfPCell(new Phrase(item.AverageRpm.Value.ToString(), valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                table.AddCell(cell);

                cell = new PdfPCell(new Phrase(item.AreaTotal.Value.ToString(), valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                table.AddCell(cell);

                cell = new PdfPCell(new Phrase(item.ApplicationTotalVolume.Value.ToString(), valueFont)); cell.BorderWidthLeft = 0f; cell.BorderWidthTop = 0f; cell.BorderWidthBottom = 0f; cell.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                table.AddCell(cell);
            }
            // The table is added only after every row is filled.
            doc.Add(table);


            // With `CloseStream` false, closing the document and writer leaves `memoryStream`
            // open. Otherwise the returned stream would already be closed and unreadable.
            writer.CloseStream = false;
            // Closing the document writes the remaining content and the file trailer, so the PDF
            // is complete only after this call.
            doc.Close();
            writer.Close();
            // The stream is rewound because writing left its position at the end, and a reader
            // would otherwise get nothing.
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
