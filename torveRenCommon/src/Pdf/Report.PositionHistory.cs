/*
 * Builds a landscape A4 position-history PDF for one device and returns it as a rewound in-memory
 * stream. An Events instance is registered as the writer's page event before the document opens.
 * The body is a borderless two-column table naming the device and date range, then an eight-column
 * table with a header row and one row per list entry. Each entry is read dynamically by indices 0
 * through 7, in the same order as the header columns. The stream stays open after the PDF is
 * finished, so the caller reads and disposes it.
 */
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{
    /// <summary>
    /// The list must not be null, because the foreach throws on it. An empty list yields only the
    /// header row. Every entry needs an indexer that accepts 0 through 7, or the dynamic call fails
    /// at run time.
    /// </summary>
    public static System.IO.MemoryStream PositionHistory(Company company, String title, String deviceName, String startDate, String endDate, List<Object> list)
    {
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        // Rotating A4 gives a page of 842 by 595 points. The margins are left 30, right 30, top 75
        // and bottom 20, so the usable width is 782 points and the 765-point data table fits.
        Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
        PdfWriter writer = PdfWriter.GetInstance(document, memoryStream);
        // The page event must be set before document.Open so that it applies from the first page.
        writer.PageEvent = new Events(company, title, null);

        var HELVETICA_8 = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
        var HELVETICA_7 = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);

        document.Open();

        // With LockedWidth, the relative widths 100 and 400 become exactly 100 and 400 points of
        // the 500 total. Alignment 0 places the table at the left margin.
        var tableHeaderAddress1 = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
        float[] headerWidths1 = { 100, 400 };
        tableHeaderAddress1.SetWidths(headerWidths1);
        tableHeaderAddress1.HorizontalAlignment = 0;
        // The zero default border applies only to cells added through the Phrase overload, which
        // is the only way this table gets cells.
        tableHeaderAddress1.DefaultCell.Border = 0;
        tableHeaderAddress1.SpacingBefore = 50;
        tableHeaderAddress1.SpacingAfter = 10;

        tableHeaderAddress1.AddCell(new Phrase($"{Reports.History.ForVehicle}", HELVETICA_8));
        tableHeaderAddress1.AddCell(new Phrase(deviceName, HELVETICA_7));
        tableHeaderAddress1.AddCell(new Phrase($"{Reports.History.BetweenDates}", HELVETICA_8));
        // The second date cell is a single phrase made of the start date, the localized connecting
        // word in bold, and the end date, so it renders as one line such as "start and end".
        var betweenDate = new Phrase($"{startDate} ", HELVETICA_7);

        betweenDate.Add(new Phrase($"{Reports.History.And}", HELVETICA_8));
        betweenDate.Add(new Phrase($" {endDate}", HELVETICA_7));

        tableHeaderAddress1.AddCell(betweenDate);
        document.Add(tableHeaderAddress1);

        // The relative widths sum to 770 but the table is locked at 765, so iTextSharp scales each
        // one. For example, 80 becomes 80 × 765 / 770 ≈ 79.5 points. The column count comes from
        // this list, so adding a width also requires a matching header cell and row cell.
        List<float> widths = new List<float>() { 80f, 160f, 50f, 90f, 180f, 90f, 60f, 60f };
        var tableHeader = new PdfPTable(widths.Count()) { TotalWidth = 765, LockedWidth = true };
        tableHeader.SetWidths(widths.ToArray());
        tableHeader.HorizontalAlignment = 0;
        tableHeader.SpacingBefore = 15;
        tableHeader.DefaultCell.PaddingBottom = 5;

        // Header cells drop their left and top borders, so only the bottom and right lines are
        // drawn. The last header cell also drops its right border. Header labels are fixed text,
        // unlike the localized labels in the table above.
        tableHeader.AddCell(new PdfPCell(new Phrase("Data/Hora", HELVETICA_8))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        tableHeader.AddCell(new PdfPCell(new Phrase("Motorista", HELVETICA_8))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        tableHeader.AddCell(new PdfPCell(new Phrase("Ignição", HELVETICA_8))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        tableHeader.AddCell(new PdfPCell(new Phrase("Velocidade (KM)", HELVETICA_8))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        tableHeader.AddCell(new PdfPCell(new Phrase("Endereço", HELVETICA_8))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        tableHeader.AddCell(new PdfPCell(new Phrase("Área", HELVETICA_8))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        tableHeader.AddCell(new PdfPCell(new Phrase("Latitude", HELVETICA_8))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        tableHeader.AddCell(new PdfPCell(new Phrase("Longitude", HELVETICA_8))
        {
            BorderWidthLeft = 0,
            BorderWidthRight = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        int i = 0;
        // Indexing a dynamic entry is resolved at run time, so any type with an integer indexer
        // works. A null element at any index formats as an empty cell.
        foreach (dynamic position in list)
        {
            tableHeader.AddCell(
                new PdfPCell(new Phrase(string.Format("{0}", position[0]), HELVETICA_7))
                {
                    // Data cells keep only their right border, which draws vertical separators
                    // between columns. The final cell removes that border too.
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    HorizontalAlignment = Element.ALIGN_CENTER
                }
            );

            tableHeader.AddCell(
                new PdfPCell(new Phrase(string.Format("{0}", position[1]), HELVETICA_7))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_LEFT
                }
            );

            tableHeader.AddCell(
                new PdfPCell(new Phrase(string.Format("{0}", position[2]), HELVETICA_7))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                }
            );

            tableHeader.AddCell(
                new PdfPCell(new Phrase(string.Format("{0}", position[3]), HELVETICA_7))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                }
            );

            tableHeader.AddCell(
                new PdfPCell(new Phrase(string.Format("{0}", position[4]), HELVETICA_7))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                }
            );

            tableHeader.AddCell(
                new PdfPCell(new Phrase(string.Format("{0}", position[5]), HELVETICA_7))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_LEFT
                }
            );

            tableHeader.AddCell(
                new PdfPCell(new Phrase(string.Format("{0}", position[6]), HELVETICA_7))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                }
            );

            tableHeader.AddCell(
                new PdfPCell(new Phrase(string.Format("{0}", position[7]), HELVETICA_7))
                {
                    BorderWidthLeft = 0,
                    BorderWidthRight = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                }
            );
            i++;
        }

        // The whole table is added once, after all rows are built. Because HeaderRows is not set,
        // the header row is not repeated when the table breaks across pages.
        document.Add(tableHeader);
        // This must be set before closing. Otherwise, closing the document and writer would also
        // close memoryStream, and the returned stream would be unusable.
        writer.CloseStream = false;
        document.Close();
        writer.Close();
        // Rewinding is needed because writing left the position at the end, where a reader would
        // find no bytes.
        memoryStream.Position = 0;
        return memoryStream;
    }
}
