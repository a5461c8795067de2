/*
 * Builds a landscape A4 PDF report in memory with iTextSharp and returns it as a stream. A page
 * event object receives the company and title, and a small borderless table shows the date range.
 * A seven-column table then holds a bold header row, one row per element of permanences and a
 * closing row with the distinct-vehicle count. The document must be opened before any table is
 * added and closed before the stream is rewound; the caller gets the open stream positioned at
 * zero and is responsible for disposing it.
 */
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Each element of permanences is read through dynamic binding as item[0] to item[6], so
        /// every element must be indexable at those seven positions at runtime. The string
        /// arguments are inserted into the PDF as given, with no formatting applied.
        /// </summary>
        public static MemoryStream Permanence(
            Company company,
            string title,
            string startDate,
            string endDate,
            List<object> permanences,
            string distinctVehicles
        )
        {
            MemoryStream memoryStream = new MemoryStream();
            // A4 rotated is about 842 by 595 points, so the horizontal margins of 30 each leave
            // about 782 points, enough for the 770-point data table. The margins are left, right,
            // top and bottom.
            Document doc = new Document(PageSize.A4.Rotate(), 30f, 30f, 75f, 20f);
            PdfWriter writer = PdfWriter.GetInstance(doc, memoryStream);
            // The event is attached before doc.Open so that it is already in place when the first
            // page starts.
            writer.PageEvent = new Events(company, title, null);
            // The third argument is the style: 1 is bold and 0 is normal, so fntHead is bold
            // Helvetica and fntText is regular Helvetica, both 10 points.
            Font fntHead = FontFactory.GetFont("HELVETICA", 10f, 1);
            Font fntText = FontFactory.GetFont("HELVETICA", 10f, 0);
            doc.Open();
            // With LockedWidth the 500-point total is fixed, and SetWidths splits it in the ratio
            // 100 to 400, giving exactly 100 and 400 points.
            PdfPTable pdfPTable = new PdfPTable(2) { TotalWidth = 500f, LockedWidth = true };
            float[] array2 = new float[2] { 100f, 400f };
            pdfPTable.SetWidths(array2);
            pdfPTable.HorizontalAlignment = 0;
            // Cells added with AddCell(Phrase) copy DefaultCell, so both cells of this range table
            // have no border.
            pdfPTable.DefaultCell.Border = 0;
            pdfPTable.SpacingBefore = 50f;
            pdfPTable.SpacingAfter = 10f;
            pdfPTable.AddCell(new Phrase(Reports.Detailed.BetweenDates, fntHead));
            // The range reads as startDate, a space, the bold And label, a space and endDate, with
            // only the label in the head font.
            Phrase phrase = new Phrase(startDate + " ", fntText);
            phrase.Add(new Phrase(Reports.Detailed.And, fntHead));
            phrase.Add(new Phrase(" " + endDate, fntText));
            Phrase ph = phrase;
            pdfPTable.AddCell(ph);
            doc.Add(pdfPTable);
            // The relative widths add up to 170+100+100+100+170+50+80 = 770, matching TotalWidth,
            // so each value is that column's width in points.
            PdfPTable pdfPTable2 = new PdfPTable(7) { TotalWidth = 770f, LockedWidth = true };
            pdfPTable2.SetWidths(new float[7] { 170f, 100f, 100f, 100f, 170f, 50f, 80f });
            pdfPTable2.HorizontalAlignment = 0;
            pdfPTable2.SpacingBefore = 15f;
            pdfPTable2.DefaultCell.PaddingBottom = 5f;
            // pdfPTable3 and all later pdfPTableN variables refer to the same table as pdfPTable2,
            // so every cell below is appended to that one table. Cells fill it left to right,
            // seven to a row.
            PdfPTable pdfPTable3 = pdfPTable2;
            PdfPCell cell = new PdfPCell(new Phrase("Data", fntHead));
            // Header cells clear only the left and top borders, which leaves a bottom line under
            // the header and right-hand lines between columns. HorizontalAlignment 1 centres the
            // text and 0 aligns it left.
            cell.BorderWidthLeft = 0f;
            cell.BorderWidthTop = 0f;
            cell.PaddingBottom = 5f;
            cell.PaddingLeft = 5f;
            cell.HorizontalAlignment = 1;
            pdfPTable3.AddCell(cell);
            PdfPTable pdfPTable4 = pdfPTable2;
            PdfPCell cell2 = new PdfPCell(new Phrase("Tipo da área", fntHead));
            cell2.BorderWidthLeft = 0f;
            cell2.BorderWidthTop = 0f;
            cell2.PaddingBottom = 5f;
            cell2.PaddingLeft = 5f;
            cell2.HorizontalAlignment = 0;
            pdfPTable4.AddCell(cell2);
            PdfPTable pdfPTable5 = pdfPTable2;
            PdfPCell cell3 = new PdfPCell(new Phrase("Área", fntHead));
            cell3.BorderWidthLeft = 0f;
            cell3.BorderWidthTop = 0f;
            cell3.PaddingBottom = 5f;
            cell3.PaddingLeft = 5f;
            cell3.HorizontalAlignment = 0;
            pdfPTable5.AddCell(cell3);
            PdfPTable pdfPTable6 = pdfPTable2;
            PdfPCell cell4 = new PdfPCell(new Phrase("Veículo", fntHead));
            cell4.BorderWidthLeft = 0f;
            cell4.BorderWidthTop = 0f;
            cell4.PaddingBottom = 5f;
            cell4.PaddingLeft = 5f;
            cell4.HorizontalAlignment = 0;
            pdfPTable6.AddCell(cell4);
            PdfPTable pdfPTable7 = pdfPTable2;
            PdfPCell cell5 = new PdfPCell(new Phrase("Período Permitido", fntHead));
            cell5.BorderWidthLeft = 0f;
            cell5.BorderWidthTop = 0f;
            cell5.PaddingBottom = 5f;
            cell5.PaddingLeft = 5f;
            cell5.HorizontalAlignment = 0;
            pdfPTable7.AddCell(cell5);
            PdfPTable pdfPTable8 = pdfPTable2;
            PdfPCell cell6 = new PdfPCell(new Phrase("Tempo Total", fntHead));
            cell6.BorderWidthLeft = 0f;
            cell6.BorderWidthTop = 0f;
            cell6.PaddingBottom = 5f;
            cell6.PaddingLeft = 5f;
            cell6.HorizontalAlignment = 1;
            pdfPTable8.AddCell(cell6);
            PdfPTable pdfPTable9 = pdfPTable2;
            PdfPCell cell7 = new PdfPCell(new Phrase("Utilização sob tempo permitido", fntHead));
            cell7.BorderWidthLeft = 0f;
            // The last column also drops its right border, so the table has no outer right edge.
            cell7.BorderWidthRight = 0f;
            cell7.BorderWidthTop = 0f;
            cell7.PaddingBottom = 5f;
            cell7.PaddingLeft = 5f;
            cell7.HorizontalAlignment = 1;
            pdfPTable9.AddCell(cell7);
            // Each pass adds exactly seven cells, one full row. An empty list leaves only the
            // header row and the summary row.
            foreach (dynamic item in permanences)
            {
                PdfPTable pdfPTable10 = pdfPTable2;
                // Because item is dynamic, the Phrase constructor overload is chosen at runtime
                // from the actual type of item[0]. The same applies to the other six columns.
                PdfPCell cell8 = new PdfPCell(new Phrase(item[0], fntText));
                // Data cells clear the left, top and bottom borders. Only the right border
                // remains, which draws vertical separators between columns and no lines between
                // rows.
                cell8.BorderWidthLeft = 0f;
                cell8.BorderWidthTop = 0f;
                cell8.BorderWidthBottom = 0f;
                cell8.HorizontalAlignment = 1;
                pdfPTable10.AddCell(cell8);
                PdfPTable pdfPTable11 = pdfPTable2;
                PdfPCell cell9 = new PdfPCell(new Phrase(item[1], fntText));
                cell9.BorderWidthLeft = 0f;
                cell9.BorderWidthTop = 0f;
                cell9.BorderWidthBottom = 0f;
                cell9.PaddingRight = 5f;
                cell9.HorizontalAlignment = 0;
                pdfPTable11.AddCell(cell9);
                PdfPTable pdfPTable12 = pdfPTable2;
                PdfPCell cell10 = new PdfPCell(new Phrase(item[2], fntText));
                cell10.BorderWidthLeft = 0f;
                cell10.BorderWidthTop = 0f;
                cell10.BorderWidthBottom = 0f;
                cell10.PaddingRight = 5f;
                cell10.HorizontalAlignment = 0;
                pdfPTable12.AddCell(cell10);
                PdfPTable pdfPTable13 = pdfPTable2;
                PdfPCell cell11 = new PdfPCell(new Phrase(item[3], fntText));
                cell11.BorderWidthLeft = 0f;
                cell11.BorderWidthTop = 0f;
                cell11.BorderWidthBottom = 0f;
                cell11.PaddingRight = 5f;
                cell11.HorizontalAlignment = 0;
                pdfPTable13.AddCell(cell11);
                PdfPTable pdfPTable14 = pdfPTable2;
                PdfPCell cell12 = new PdfPCell(new Phrase(item[4], fntText));
                cell12.BorderWidthLeft = 0f;
                cell12.BorderWidthTop = 0f;
                cell12.BorderWidthBottom = 0f;
                cell12.PaddingRight = 5f;
                cell12.HorizontalAlignment = 0;
                pdfPTable14.AddCell(cell12);
                PdfPTable pdfPTable15 = pdfPTable2;
                PdfPCell cell13 = new PdfPCell(new Phrase(item[5], fntText));
                cell13.BorderWidthLeft = 0f;
                cell13.BorderWidthTop = 0f;
                cell13.BorderWidthBottom = 0f;
                cell13.PaddingRight = 5f;
                cell13.HorizontalAlignment = 1;
                pdfPTable15.AddCell(cell13);
                PdfPTable pdfPTable16 = pdfPTable2;
                PdfPCell cell14 = new PdfPCell(new Phrase(item[6], fntText));
                // The last data column clears all four borders and uses 7 points of right padding,
                // more than the other columns.
                cell14.BorderWidthLeft = 0f;
                cell14.BorderWidthRight = 0f;
                cell14.BorderWidthTop = 0f;
                cell14.BorderWidthBottom = 0f;
                cell14.PaddingRight = 7f;
                cell14.HorizontalAlignment = 1;
                pdfPTable16.AddCell(cell14);
            }
            PdfPTable pdfPTable17 = pdfPTable2;
            // The count is shown bold in the first, 170-point column, for example "12 veículos
            // distintos" when distinctVehicles is "12".
            PdfPCell cell15 = new PdfPCell(new Phrase(distinctVehicles + " veículos distintos", fntHead));
            cell15.BorderWidthLeft = 0f;
            cell15.BorderWidthTop = 0f;
            cell15.BorderWidthBottom = 0f;
            cell15.HorizontalAlignment = 0;
            pdfPTable17.AddCell(cell15);
            PdfPTable pdfPTable18 = pdfPTable2;
            // The six empty cells that follow complete the seven-cell summary row. They keep the
            // same right-border pattern, so the column separators continue down to the last row.
            PdfPCell cell16 = new PdfPCell(new Phrase(string.Empty, fntHead));
            cell16.BorderWidthLeft = 0f;
            cell16.BorderWidthTop = 0f;
            cell16.BorderWidthBottom = 0f;
            cell16.PaddingRight = 5f;
            cell16.HorizontalAlignment = 1;
            pdfPTable18.AddCell(cell16);
            PdfPTable pdfPTable19 = pdfPTable2;
            PdfPCell cell17 = new PdfPCell(new Phrase(string.Empty, fntHead));
            cell17.BorderWidthLeft = 0f;
            cell17.BorderWidthTop = 0f;
            cell17.BorderWidthBottom = 0f;
            cell17.PaddingRight = 5f;
            cell17.HorizontalAlignment = 1;
            pdfPTable19.AddCell(cell17);
            PdfPTable pdfPTable20 = pdfPTable2;
            PdfPCell cell18 = new PdfPCell(new Phrase(string.Empty, fntHead));
            cell18.BorderWidthLeft = 0f;
            cell18.BorderWidthTop = 0f;
            cell18.BorderWidthBottom = 0f;
            cell18.PaddingRight = 5f;
            cell18.HorizontalAlignment = 1;
            pdfPTable20.AddCell(cell18);
            PdfPTable pdfPTable21 = pdfPTable2;
            PdfPCell cell19 = new PdfPCell(new Phrase(string.Empty, fntHead));
            cell19.BorderWidthLeft = 0f;
            cell19.BorderWidthTop = 0f;
            cell19.BorderWidthBottom = 0f;
            cell19.PaddingRight = 5f;
            cell19.HorizontalAlignment = 1;
            pdfPTable21.AddCell(cell19);
            PdfPTable pdfPTable22 = pdfPTable2;
            PdfPCell cell20 = new PdfPCell(new Phrase(string.Empty, fntHead));
            cell20.BorderWidthLeft = 0f;
            cell20.BorderWidthTop = 0f;
            cell20.BorderWidthBottom = 0f;
            cell20.PaddingRight = 5f;
            cell20.HorizontalAlignment = 1;
            pdfPTable22.AddCell(cell20);
            PdfPTable pdfPTable23 = pdfPTable2;
            PdfPCell cell21 = new PdfPCell(new Phrase(string.Empty, fntHead));
            cell21.BorderWidthLeft = 0f;
            cell21.BorderWidthTop = 0f;
            cell21.BorderWidthBottom = 0f;
            cell21.PaddingRight = 5f;
            cell21.HorizontalAlignment = 1;
            pdfPTable23.AddCell(cell21);
            // The table is added only after all its rows are built, so it is laid out on the page
            // in a single Add call.
            doc.Add(pdfPTable2);
            // This must be set before doc.Close, which also closes the writer. Otherwise
            // memoryStream would be closed and setting Position below would fail on a disposed
            // stream.
            writer.CloseStream = false;
            doc.Close();
            writer.Close();
            // The stream is rewound so that the caller reads the PDF bytes from the start.
            memoryStream.Position = 0L;
            return memoryStream;
        }
    }
}
