/*
 * Builds a tyre report as an A4 PDF in memory. It adds an empty spacer table, then each base64 PNG
 * from images scaled to 530 points wide, then a ten-column header table and a separate ten-column
 * data table with one row per item in data. Both tables use the same width array so their columns
 * line up. The Events handler gets company and title and runs as pages are written. The writer is
 * told to leave the stream open, so the filled MemoryStream can be returned.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{

    public static MemoryStream DeviceTyre(
        Company company,
        string title,
        string startDate,
        string endDate,
        List<string> images,
        List<dynamic> data)
    {
        var stream = new MemoryStream();
        // The margins are given in the order left, right, top, bottom, in points. That leaves 595
        // - 30 - 30 = 535 points of usable width on A4.
        var document = new Document(PageSize.A4, 30f, 30f, 75f, 20f);
        var write = PdfWriter.GetInstance(document, stream);
        // The page event must be attached before Open so that it also sees the first page.
        write.PageEvent = new Events(company, title, null);
        var fontHelv = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
        var fontHelvComum = FontFactory.GetFont("HELVETICA", 8, Font.NORMAL);

        // Content can only be added after Open, so every Add below depends on this call coming
        // first.
        document.Open();
            
        // No cells are ever added to this table, so it only adds layout spacing.
        var emptyLine = new PdfPTable(1)
        {
            TotalWidth = 550f,
            LockedWidth = true
        };
            
        emptyLine.SetWidths(new[] { 550f });
        emptyLine.HorizontalAlignment = Element.ALIGN_LEFT;
        emptyLine.DefaultCell.Border = Rectangle.NO_BORDER;
        emptyLine.SpacingBefore = 0f;
        emptyLine.SpacingAfter = 0f;
        document.Add(emptyLine);

        foreach (var image in images)
        {
            // Only the exact PNG data-URL prefix is removed. Any other prefix stays in the string
            // and makes Convert.FromBase64String throw a FormatException. The stream is disposed
            // at the end of each loop pass, after the image has been added.
            using var srcMemoryStream = new MemoryStream(Convert.FromBase64String(image.Replace("data:image/png;base64,", string.Empty)));
            
            var img = Image.GetInstance(srcMemoryStream);
                
            img.Alignment = Element.ALIGN_CENTER;
            img.SpacingBefore = 15f;
            img.SpacingAfter = 15f;
                
            // This scales each image to 530 points wide whatever its pixel width. For example, a
            // 1060-pixel image gives 0.5, which is passed as 50 percent. That fits inside the
            // 535-point content width.
            var percentScale1 = (530f / img.Width);
            img.ScalePercent(percentScale1 * 100f);
            document.Add(img);    
        }
            
        // 535 points is the full usable width between the 30-point side margins.
        var firstTable = new PdfPTable(10)
        {
            TotalWidth = 535f,
            LockedWidth = true
        };

        // These widths are relative; they sum to 320. The first column therefore gets 30/320 × 535
        // ≈ 50.2 points, and the ten values match the ten columns.
        float[] witdhs1 = { 30f, 30f, 30f, 30f, 25f, 40f, 30f, 30f, 40f, 35f };
        
        firstTable.SetWidths(witdhs1);
        firstTable.HorizontalAlignment = Element.ALIGN_LEFT;
        firstTable.SpacingBefore = 15f;
        firstTable.DefaultCell.PaddingBottom = 5f;
            
        // Header cells drop their left and top borders and keep right and bottom ones. This draws
        // only column dividers and an underline. A HorizontalAlignment of 1 centres the text.
        firstTable.AddCell(new PdfPCell(new Phrase("Local Eixo", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });
            
        firstTable.AddCell(new PdfPCell(new Phrase("N° Pneu", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });      
            
        firstTable.AddCell(new PdfPCell(new Phrase("Marca", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });        
            
        firstTable.AddCell(new PdfPCell(new Phrase("Modelo", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });
        
        
        firstTable.AddCell(new PdfPCell(new Phrase("Tipo", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });
            
        firstTable.AddCell(new PdfPCell(new Phrase("Observação", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });        
            
        firstTable.AddCell(new PdfPCell(new Phrase("Qtde Vida", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });
            
        firstTable.AddCell(new PdfPCell(new Phrase("KM Inicial", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });      
            
        firstTable.AddCell(new PdfPCell(new Phrase("Sulco Inicial", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });        
            
        // The last column also drops its right border, so the table has no outer right edge.
        firstTable.AddCell(new PdfPCell(new Phrase("Data Últ. Atlz.", fontHelv))
        {
            BorderWidthLeft = 0f,
            BorderWidthRight = 0f,
            BorderWidthTop = 0f,
            HorizontalAlignment = 1,
            PaddingBottom = 5f
        });  
            
            
        // The header is a separate table rather than header rows of the data table, so it is not
        // repeated when the data runs onto a new page.
        document.Add(firstTable);
            
        var tabelData = new PdfPTable(10)
        {
            TotalWidth = 535f,
            LockedWidth = true
        };
            
        tabelData.SetWidths(witdhs1);
        tabelData.HorizontalAlignment = Element.ALIGN_LEFT;   
        tabelData.DefaultCell.PaddingTop = 3f;   

            
        // Each item is read through dynamic binding. A member missing from an item, or a null
        // wrapper before .Value, fails at run time rather than at compile time.
        foreach (var d in data)
        {
            // Data cells also drop their bottom border, so rows are separated only by the vertical
            // dividers.
            tabelData.AddCell(new PdfPCell(new Phrase(d.PositionName.Value, fontHelvComum))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });

            tabelData.AddCell(new PdfPCell(new Phrase(d.Number.Value, fontHelvComum))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });

            // BradName is used directly, while the other text columns read a .Value property.
            tabelData.AddCell(new PdfPCell(new Phrase(d.BradName, fontHelvComum))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });

            tabelData.AddCell(new PdfPCell(new Phrase(d.Model.Value, fontHelvComum))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });

            tabelData.AddCell(new PdfPCell(new Phrase(d.TypeName.Value, fontHelvComum))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });

            tabelData.AddCell(new PdfPCell(new Phrase((d.Observation.Value), fontHelvComum))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });

            // The "Qtde Vida" column shows how many entries the item's History collection holds.
            tabelData.AddCell(new PdfPCell(new Phrase(d.History.Count.ToString(), fontHelvComum))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });

            tabelData.AddCell(new PdfPCell(new Phrase(d.StartKm.Value.ToString(), fontHelvComum))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });

            // A null StartGroove value shows as an empty cell instead of failing in ToString.
            tabelData.AddCell(new PdfPCell(new Phrase(d.StartGroove.Value != null ? d.StartGroove.Value.ToString() : "", fontHelvComum))
            {
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });

            // ToString without a format uses the current culture, so the date text depends on
            // where the code runs.
            tabelData.AddCell(new PdfPCell(new Phrase(d.StartDateLocal.ToString(), fontHelvComum))
            {
                BorderWidthRight = 0f,
                BorderWidthLeft = 0f,
                BorderWidthTop = 0f,
                BorderWidthBottom = 0f,
                HorizontalAlignment = 1
            });
        }
            
        document.Add(tabelData);
            
        // Without this setting, closing the writer would also close the MemoryStream, and the
        // returned stream could not be read.
        write.CloseStream = false;
        // Closing the document writes the remaining pages and ends the PDF. Only then are the
        // bytes complete.
        document.Close();
        write.Close();

        // The stream's position is left after the written bytes, so a caller must rewind it before
        // reading.
        return stream;
    }
}
