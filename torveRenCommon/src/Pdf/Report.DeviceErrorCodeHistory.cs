/*
 * Builds a landscape A4 PDF of one device's error-code history and returns it as an in-memory
 * stream. A font file is chosen by the isRussian flag, and built-in Helvetica is used if that file
 * cannot be loaded; the resulting base font is passed, with the company and report name, to a
 * page-event handler. A two-column block shows the period, machine and chassis, then a
 * twelve-column table shows a header row and one row per list item. The stream is left open after
 * the document closes and is rewound, so the caller can read it from the start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{
    /// <summary>
    /// Each list item is indexed from 2 to 13, so it needs at least fourteen elements; indexes 0
    /// and 1 are never read. Every element is dynamic, so the Phrase constructor overload is picked
    /// at runtime from the element's actual type.
    /// </summary>
    public static MemoryStream DeviceErrorCodeHistory(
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
        // The caller receives this stream and is responsible for disposing it.
        var ms = new MemoryStream();
        // Rotate swaps A4 to 842 by 595 points, which leaves 842 - 30 - 30 = 782 points between
        // the side margins, enough for the 770-point main table.
        var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
        // The writer must be bound to the stream before Open, or nothing is written to it.
        var writer = PdfWriter.GetInstance(document, ms);
        #region Fonts  
        // The relative path is turned into a real file path by the caller-supplied resolver.
        var fontPath = isRussian
            ? resolveFontPath.Invoke("Assets\\Fonts\\SYLFAEN.TTF")
            : resolveFontPath.Invoke("Assets\\Fonts\\Helvetica.TTF");
        BaseFont? bf = null;
        // IDENTITY_H with embedding writes Unicode glyphs and embeds the font. Any failure, such
        // as a missing file, leaves bf null, and every font below then falls back to built-in
        // Helvetica.
        try { bf = BaseFont.CreateFont(fontPath, BaseFont.IDENTITY_H, true); }
        catch (Exception) { bf = null; }

        // Captions are normal weight when the loaded font is used, but bold in the Helvetica
        // fallback, so in that case labels and values look the same.
        var headerFontCaption = bf is null
            ? new Font(Font.HELVETICA, 10, Font.BOLD)
            : new Font(bf, 10, Font.NORMAL);

        var headerFont = bf is null
            ? new Font(Font.HELVETICA, 10, Font.BOLD)
            : new Font(bf, 10, Font.BOLD);
        #endregion

        // The handler is attached before Open so that its events also fire for the first page. It
        // may receive a null font.
        var _event = new Events(company, reportName, bf);
        writer.PageEvent = _event;

        //Abre o documento 
        document.Open();
        //montar o header do relatorio 
        var headerPeriod = new PdfPTable(2)
        {
            TotalWidth = 500,
            LockedWidth = true
        };
        // The widths add up to 500, the locked total width, so the columns come out at exactly 100
        // and 400 points.
        float[] headerWidth = { 100, 400 };
        headerPeriod.SetWidths(headerWidth);
        headerPeriod.HorizontalAlignment = Element.ALIGN_LEFT;
        // Cells added as bare Phrases copy DefaultCell, so every cell in this block has no border.
        headerPeriod.DefaultCell.Border = 0;
        headerPeriod.SpacingBefore = 50f;
        headerPeriod.SpacingAfter = 10f;
        
        headerPeriod.AddCell(new Phrase(translate("Período"), headerFont));
        var valuesHeader = new Phrase(startDate, headerFontCaption);
        // The connector between the two dates is a fixed literal and does not go through
        // translate.
        valuesHeader.Add(new Phrase(" e ", headerFont));
        valuesHeader.Add(new Phrase(endDate, headerFontCaption));
        headerPeriod.AddCell(valuesHeader);
        
        headerPeriod.AddCell(new Phrase(translate("Máquina"), headerFont));
        headerPeriod.AddCell(new Phrase(deviceName, headerFontCaption));
        
        headerPeriod.AddCell(new Phrase(translate("Chassi"), headerFont));
        headerPeriod.AddCell(new Phrase(deviceChassi, headerFontCaption));

        document.Add(headerPeriod);
            
        // montar tabela do relatorio  
        var mainTable = new PdfPTable(12)
        {
            TotalWidth = 770,
            LockedWidth = true
        };
        // The array needs one entry per column. The entries add up to 945, not 770, so each is
        // scaled by 770/945; for example, 140 becomes about 114 points.
        float[] width = { 70, 60, 85, 85, 70, 55, 80, 140, 40, 140, 40, 80 };
        mainTable.SetWidths(width);
        mainTable.HorizontalAlignment = Element.ALIGN_LEFT;
        mainTable.SpacingBefore = 10f;
        // Each header cell drops its left and top borders, which leaves a right separator and an
        // underline. The twelve header cells fill exactly one row.
        mainTable.AddCell (new PdfPCell (new Phrase(translate("Data"),headerFont))
        { 
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        mainTable.AddCell (new PdfPCell (new Phrase(translate("Hora"),headerFont))
        { 
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        mainTable.AddCell (new PdfPCell (new Phrase(translate("Latitude"),headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        mainTable.AddCell (new PdfPCell (new Phrase(translate("Longitude"),headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        mainTable.AddCell (new PdfPCell (new Phrase(translate("Horímetro"),headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        // This title and the SPN, FMI, OC and Descrição titles are literals and are not passed
        // through translate.
        mainTable.AddCell (new PdfPCell (new Phrase("Source",headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        mainTable.AddCell (new PdfPCell (new Phrase("SPN",headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        // This description column follows SPN, and the one at 152 follows FMI. Both are 140
        // relative units wide.
        mainTable.AddCell (new PdfPCell (new Phrase("Descrição",headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        mainTable.AddCell (new PdfPCell (new Phrase("FMI",headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        mainTable.AddCell (new PdfPCell (new Phrase("Descrição",headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        mainTable.AddCell (new PdfPCell (new Phrase("OC",headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        mainTable.AddCell (new PdfPCell (new Phrase(translate("Status"),headerFont))
        {
            BorderWidthLeft = 0,
            BorderWidthTop=0, 
            PaddingBottom = 5, 
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        
        
        // Each pass adds exactly twelve cells, one full row per item. An empty list leaves a table
        // with only the header row.
        foreach (var item in list)
        {
            // Data cells also drop their bottom border, so rows are split only by right-side
            // column separators. Column k, counting from 0, takes item[k + 2].
            mainTable.AddCell(new PdfPCell(new Phrase(item[2],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            mainTable.AddCell(new PdfPCell(new Phrase(item[3],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            mainTable.AddCell(new PdfPCell(new Phrase(item[4],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            mainTable.AddCell(new PdfPCell(new Phrase(item[5],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            mainTable.AddCell(new PdfPCell(new Phrase(item[6],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_CENTER
            });
            mainTable.AddCell(new PdfPCell(new Phrase(item[7],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_CENTER
            });
            mainTable.AddCell(new PdfPCell(new Phrase(item[8],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_CENTER
            });
            mainTable.AddCell(new PdfPCell(new Phrase(item[9],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            mainTable.AddCell(new PdfPCell(new Phrase(item[10],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_CENTER
            });
            mainTable.AddCell(new PdfPCell(new Phrase(item[11],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            mainTable.AddCell(new PdfPCell (new Phrase(item[12],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_CENTER
            });
            mainTable.AddCell(new PdfPCell (new Phrase(item[13],headerFontCaption))
            {
                BorderWidthLeft = 0,
                BorderWidthTop=0,
                BorderWidthBottom=0,
                HorizontalAlignment = Element.ALIGN_CENTER
            });
        }
            
        // HeaderRows is never set, so when the table spans several pages, the column titles print
        // only on the first page.
        document.Add(mainTable);

        // This must be set before closing. Otherwise closing the document also closes ms, and
        // setting Position afterwards throws.
        writer.CloseStream = false;

        // Closing the document writes out the rest of the PDF into ms.
        document.Close();
        writer.Close();
        // The stream is rewound to byte 0 so that a reader starts at the beginning of the PDF
        // rather than at its end.
        ms.Position = 0;

        return ms; 
    }
}
