/*
 * Builds a visits report as a PDF in memory with iTextSharp and returns it as a MemoryStream
 * rewound to the start. A page event object is attached to the writer with the company and title.
 * The body then gets a date-range table, an optional base64 PNG image scaled to the width of the
 * main table, a heading, and one of two tables chosen by showByArea. In the detailed layout each
 * visit supplies eight indexed values; in the per-area layout each supplies three. Both tables end
 * with a totals row carrying the list count and the given total-time text.
 */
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
        /// Each entry of visits is read as dynamic and indexed by integer, so its runtime type must
        /// support indexing, and the indexed values are passed straight to Phrase, which takes
        /// text. The detailed layout needs indexes 0 to 7 and calls Replace on index 2. The
        /// per-area layout needs indexes 0 to 2 and formats index 1, so that value may be a number.
        /// The date and total-time strings are printed exactly as given.
        /// </summary>
        public static MemoryStream Visits(Company company, string title, string startDate, string endDate, string image, List<object> visits, string totalTimeIn, bool showByArea)
        {
            var mem = new MemoryStream();
            // The detailed layout uses landscape A4, which is 842 points wide. Its 30-point side
            // margins leave 782 points, enough for the 770-point table. Portrait A4 leaves 535
            // points, which fits the 450-point per-area table.
            var Doc = new Document(!showByArea ? PageSize.A4.Rotate(): PageSize.A4, 30, 30, 75, 20);
            var Wri = PdfWriter.GetInstance(Doc, mem);
            // The page event is attached before Doc.Open, so it is already in place for the first
            // page.
            Wri.PageEvent = new Events(company, title, null);
            // In iTextSharp's style argument, 1 means bold and 0 means normal.
            var BoldText = FontFactory.GetFont("HELVETICA", 12, 1);
            var SubTitleFont = FontFactory.GetFont("HELVETICA", 10, 1);
            var SmallFontParagraph = FontFactory.GetFont("HELVETICA", 7, 0);
            // The writer must be bound to the document before Open, and nothing can be added
            // before Open.
            Doc.Open();


            // The widths 100 and 400 are split across the locked total of 500 points, giving a
            // narrow label column and a wide column for the dates. Alignment 0 places the table at
            // the left, and the default cell has no border.
            var startEndDateTable = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
            float[] startEndWidths = new float[] { 100f, 400f };
            startEndDateTable.SetWidths(startEndWidths);
            startEndDateTable.HorizontalAlignment = 0;
            startEndDateTable.DefaultCell.Border = 0;
            startEndDateTable.SpacingBefore = 50f;
            startEndDateTable.SpacingAfter = 10f;
            startEndDateTable.AddCell(new Phrase(Reports.Detailed.BetweenDates, SubTitleFont));
            // The collection initializer adds child phrases, so one cell mixes fonts: the start
            // date in small type, the "and" label in bold, then the end date in small type.
            var StartEndPhrase = new Phrase(startDate + " ", SmallFontParagraph)
            {
                new Phrase(Reports.Detailed.And, SubTitleFont),
                new Phrase(" " + endDate, SmallFontParagraph)
            };
            startEndDateTable.AddCell(StartEndPhrase);
            Doc.Add(startEndDateTable);


            if (!String.IsNullOrEmpty(image))
            {
                // Only a PNG data-URL prefix is removed. Any other prefix stays in the string, and
                // Convert.FromBase64String then throws a FormatException.
                using (MemoryStream mapStream = new MemoryStream(Convert.FromBase64String(image.Replace("data:image/png;base64,", String.Empty))))
                {
                    iTextSharp.text.Image itextsharpMap = iTextSharp.text.Image.GetInstance(mapStream);
                    // Alignment 1 centres the image.
                    itextsharpMap.Alignment = 1;
                    // Width is a float, so this is float division. It scales the map to the width of
                    // the table below: 770 points for the detailed table, 450 for the per-area one.
                    // For example, an image 1540 wide in the detailed layout gives 0.5, so it is
                    // drawn at 50 percent.
                    float percentage = (showByArea ? 450 : 770) / itextsharpMap.Width;
                    // ScalePercent expects a percent value, so the ratio is multiplied by 100.
                    itextsharpMap.ScalePercent(percentage * 100);
                    Doc.Add(itextsharpMap);
                }
            }

            // The heading text is fixed here, not taken from the resource class like the date
            // labels.
            Paragraph graphicsParagraph = new Paragraph(new Phrase("Detalhes das Visitas", BoldText))
            {
                SpacingAfter = 5,
                SpacingBefore = 15
            };
            Doc.Add(graphicsParagraph);

            if (!showByArea)
            {
                // The widths are relative and are scaled to the locked 770 points. They sum to
                // 900, so the 130-point column gets about 130/900 × 770 ≈ 111 points.
                var VisitsReportTable = new PdfPTable(8) { TotalWidth = 770, LockedWidth = true };
                float[] VisitsReportColumnWidths = new float[] { 130, 130, 210, 120, 120, 60, 70, 60 };
                VisitsReportTable.SetWidths(VisitsReportColumnWidths);
                VisitsReportTable.HorizontalAlignment = 0;
                VisitsReportTable.SpacingBefore = 15f;
                VisitsReportTable.DefaultCell.PaddingBottom = 5;
                // Header cells drop their left and top borders, so only bottom rules and column
                // separators are drawn. The last header cell also drops its right border, which
                // leaves the table edge open.
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Veículo", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Motorista", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Nome", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Entrada", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Saída", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Visita", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Distância", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Tempo", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

                // Values are placed in header order: index 0 under the vehicle column through
                // index 7 under the time column. Body cells also have no bottom border, so rows
                // are split only by column lines.
                foreach (dynamic visit in visits)
                {
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[0], SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[1], SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                    // Only the &gt; entity is turned back into ">". Any other HTML entity in the
                    // name prints as-is.
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[2].Replace("&gt;", ">"), SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[3], SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[4], SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[5], SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[6], SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                    // The last column is right-aligned with a wider right padding (7) and no right
                    // border, matching its header cell.
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[7], SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });
                }

                // The count is the number of entries in visits, read at this point after the loop.
                VisitsReportTable.AddCell(new PdfPCell(new Phrase($"Total de visitas {visits.Count}", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase(String.Empty, SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase(String.Empty, SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase(String.Empty, SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase(totalTimeIn, SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase(String.Empty, SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase(String.Empty, SubTitleFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });

                Doc.Add(VisitsReportTable);
            }
            else
            {
                // The widths 250, 100 and 100 add up to exactly 450, so each column gets its
                // stated width in points.
                var VisitsReportTable = new PdfPTable(3) { TotalWidth = 450, LockedWidth = true };
                float[] VisitsReportColumnWidths = new float[] { 250, 100, 100 };
                VisitsReportTable.SetWidths(VisitsReportColumnWidths);
                VisitsReportTable.HorizontalAlignment = 0;
                VisitsReportTable.SpacingBefore = 15f;
                VisitsReportTable.DefaultCell.PaddingBottom = 5;
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Nome", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Nº de Visitas", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase("Tempo Total", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

                foreach (dynamic visit in visits)
                {
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[0], SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                    // String.Format turns this value into text whatever its type, so a numeric
                    // visit count can be passed here, unlike the other columns.
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(String.Format("{0}", visit[1]), SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                    VisitsReportTable.AddCell(new PdfPCell(new Phrase(visit[2], SmallFontParagraph)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_CENTER });
                }

                // In this layout visits.Count counts the list entries, one per row. The per-row
                // values in the second column are not summed.
                VisitsReportTable.AddCell(new PdfPCell(new Phrase($"Total de visitas {visits.Count}", SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                VisitsReportTable.AddCell(new PdfPCell(new Phrase(String.Empty, SubTitleFont)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
                // The third cell completes the three-column totals row. It puts the passed-in
                // total time under the time column, with no right border like the rows above.
                VisitsReportTable.AddCell(new PdfPCell(new Phrase(totalTimeIn, SubTitleFont)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_CENTER });

                Doc.Add(VisitsReportTable);
            }

            // Without this setting, closing the writer would also close mem, and the caller could
            // no longer read it.
            Wri.CloseStream = false;
            // Closing the document writes out the remaining content of the PDF into mem.
            Doc.Close();
            Wri.Close();
            // The stream is rewound so the caller reads from the first byte. The caller becomes
            // responsible for disposing it.
            mem.Position = 0;
            return mem;
        }
    }
}
