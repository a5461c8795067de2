/*
 * Renders a list of rows as a landscape A4 PDF grid and returns it in a rewound MemoryStream that
 * the caller owns. Each page's event handler gets the company and title. A borderless two-column
 * table prints the date range, and the grid follows it. The first row of the list sets the column
 * count, the column widths and the bold, non-wrapping header, and every later row is printed in
 * the regular font.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{
    public static System.IO.MemoryStream GenericGrid(Company company, string title, string startDate, string endDate,
        List<dynamic> list)
    {
        var st = new System.IO.MemoryStream();
        var doc = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
        var writer = PdfWriter.GetInstance(doc, st);
        var evento = new Events(company, title, null);
        writer.PageEvent = evento;

        var normalFont8 = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
        var normalFont8WB = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

        doc.Open();

        var dateTable = new PdfPTable(2) { TotalWidth = 550, LockedWidth = true };
        dateTable.SetWidths(new[] { 100f, 450f });
        dateTable.HorizontalAlignment = Element.ALIGN_LEFT;
        dateTable.DefaultCell.Border = 0;
        dateTable.SpacingBefore = 50;
        dateTable.SpacingAfter = 10;
        dateTable.AddCell(new Phrase($"{Reports.Detailed.BetweenDates}", normalFont8));

        var datePhahe = new Phrase($"{startDate} ", normalFont8WB);
        datePhahe.Add(new Phrase($"{Reports.Detailed.And}", normalFont8));
        datePhahe.Add(new Phrase(" " + endDate, normalFont8WB));
        var phrase = datePhahe;
        dateTable.AddCell(phrase);
        doc.Add(dateTable);

        // The width is the page width less both margins: a rotated A4 page is 842 points wide, so
        // 842 − 30 − 30 = 782, which the next line caps at 765.
        var header = new PdfPTable(list[0].Count) { TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin };
        header.TotalWidth = Math.Min(header.TotalWidth, 765);
        header.LockedWidth = true;
        header.HorizontalAlignment = Element.ALIGN_LEFT;
        header.DefaultCell.Border = 0;
        header.SpacingBefore = 10;
        header.SpacingAfter = 10;
        // Lets a row break across pages instead of moving the whole row to the next page.
        header.SplitLate = false;
        header.SplitRows = true;

        // Every row must hold at least this many entries, and an empty list fails at list[0].
        int columnsCount = list[0].Count;

        var rowCounter = 0;

        // Each width is the header text measured in bold Helvetica 8 plus 10 points. Because the
        // table width is locked, SetWidths treats these numbers as proportions, so a header twice
        // as wide gets twice the share of the table width.
        var columnsWidth = new List<float>();
        for (var i = 0; i < list[0].Count; i++)
        {
            string columName = list[0][i].ToString();
            var font = new iTextSharp.text.Font(iTextSharp.text.Font.HELVETICA, 8, Font.BOLD);
            var width = font.GetCalculatedBaseFont(true).GetWidthPoint(columName, 8) + 10;
            columnsWidth.Add(width);
        }

        header.SetWidths(columnsWidth.ToArray());

        foreach (var rows in list)
        {
            // Only the first row (rowCounter 0) is bold and kept from wrapping.
            var font = rowCounter == 0 ? normalFont8 : normalFont8WB;
            for (var j = 0; j < columnsCount; j++)
            {
                PdfPCell header1;
                if (j == 0)
                {
                    header1 = new PdfPCell(new Phrase(rows[j].ToString(), font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        PaddingBottom = 5,
                        PaddingLeft = 5,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        NoWrap = rowCounter == 0
                    };
                }
                else if (j == columnsCount - 1)
                {
                    // The last column also drops its right border, leaving vertical lines only
                    // between columns and a bottom line under each cell.
                    header1 = new PdfPCell(new Phrase(rows[j].ToString(), font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthRight = 0,
                        BorderWidthTop = 0,
                        PaddingBottom = 5,
                        PaddingLeft = 5,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        NoWrap = rowCounter == 0
                    };
                }
                else
                {
                    header1 = new PdfPCell(new Phrase(rows[j].ToString(), font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        PaddingBottom = 5,
                        PaddingLeft = 5,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        NoWrap = rowCounter == 0
                    };
                }

                header.AddCell(header1);
            }

            rowCounter++;
        }

        doc.Add(header);
        // Keeps the MemoryStream open when the document and writer close, and the rewind below
        // lets the caller read the PDF from its start.
        writer.CloseStream = false;
        doc.Close();
        writer.Close();

        st.Position = 0;

        return st;
    }
}
