/*
 * Builds two landscape A4 PDF reports in memory with iTextSharp and returns each as a MemoryStream
 * rewound to the start. Both methods follow the same sequence: bind a PdfWriter to a new stream,
 * attach an Events page handler built from the company and title, open the document, add
 * PdfPTables, then close with CloseStream off so the stream outlives the writer. PoiGrouped writes
 * a date-range line, a three-column table of visit rows and a totals footer. CheckList lays out a
 * grid with a caller-chosen column count, one row per checklist entry, and pads short entries with
 * blank cells so every row stays aligned.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;
public partial class Report
{
    /// <summary>
    /// Each element of visits is read through dynamic indexing at positions 0, 1 and 2, so each one
    /// must support an indexer with at least three entries usable as Phrase text; otherwise binding
    /// fails at runtime. totalTimeIn is printed as given in the footer.
    /// </summary>
    public static MemoryStream PoiGrouped(Company company, string title, string startDate, string endDate,
        List<object> visits, string totalTimeIn, string type)
    {
        var ms = new MemoryStream();
        var document = new Document(PageSize.A4.Rotate(), 30f, 30f, 75f, 20f);
        var writer = PdfWriter.GetInstance(document, ms);
        // The page handler is set before Open so that it also receives the events for the first
        // page.
        writer.PageEvent = new Events(company, title, null);

        var fontBold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
        var fontNormal = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

        document.Open();

        var titleTable = new PdfPTable(2);
        // LockedWidth makes the 500-point TotalWidth absolute, and the 100/400 widths split it one
        // fifth to four fifths.
        titleTable.TotalWidth = 500f;
        titleTable.LockedWidth = true;
        var widthsTitle = new float[] { 100f, 400f };
        titleTable.SetWidths(widthsTitle);
        titleTable.HorizontalAlignment = Element.ALIGN_LEFT;
        titleTable.DefaultCell.Border = 0;
        titleTable.SpacingBefore = 50f;
        titleTable.SpacingAfter = 10f;
        //Adiciona linha referente ao período de visitas
        titleTable.AddCell(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.BetweenDates, fontBold));
        // The period line combines normal and bold text, for example start + " " + And + " " +
        // end.
        var cellPeriodo = new Phrase(startDate + " ", fontNormal);
        cellPeriodo.Add(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.And, fontBold));
        cellPeriodo.Add(new Phrase(" " + endDate, fontNormal));
        titleTable.AddCell(cellPeriodo);
        document.Add(titleTable);

        var itensTable = new PdfPTable(3);
        // A rotated A4 page is 842 points wide; minus the 30-point side margins that leaves 782,
        // so 770 fits. The 340/340/70 widths are relative (sum 750) and scale to about 349.1,
        // 349.1 and 71.9 points.
        itensTable.TotalWidth = 770f;
        itensTable.LockedWidth = true;
        var widthsItens = new float[] { 340f, 340f, 70f };
        itensTable.SetWidths(widthsItens);
        itensTable.HorizontalAlignment = 0;
        itensTable.SpacingBefore = 15f;
        // The first header below reads "Ponto" only when type is exactly "area"; any other value,
        // including null, gives "Tipo Área".
        itensTable.DefaultCell.PaddingBottom = 5;
        //Header da Tabela
        itensTable.AddCell(new PdfPCell(new Phrase(type == "area" ? "Ponto" : "Tipo Área", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        itensTable.AddCell(new PdfPCell(new Phrase("Veículo", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        itensTable.AddCell(new PdfPCell(new Phrase("Total", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthRight = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        //Rows
        foreach (dynamic visit in visits)
        {
            // Each visit contributes exactly three cells, so the table stays on three columns per
            // row.
            itensTable.AddCell(new PdfPCell(new Phrase(visit[0], fontNormal))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            itensTable.AddCell(new PdfPCell(new Phrase(visit[1], fontNormal))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5f,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
            // Left, top and bottom borders are zero on row cells, so only vertical dividers
            // between columns are drawn; this last cell also drops its right border.
            itensTable.AddCell(new PdfPCell(new Phrase(visit[2], fontNormal))
            {
                BorderWidthLeft = 0,
                BorderWidthRight = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7f,
                HorizontalAlignment = Element.ALIGN_CENTER,
            });
        }
        //Footer da tabela
        itensTable.AddCell(new PdfPCell(new Phrase($"Total de areas visitadas {visits.Count}", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        // The blank middle cell keeps the footer at three cells, so totalTimeIn lands under the
        // Total column. With 12 visits, the first footer cell reads "Total de areas visitadas 12".
        itensTable.AddCell(new PdfPCell(new Phrase(string.Empty, fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 5f,
            HorizontalAlignment = Element.ALIGN_LEFT
        });
        itensTable.AddCell(new PdfPCell(new Phrase(totalTimeIn, fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthRight = 0,
            BorderWidthTop = 0,
            BorderWidthBottom = 0,
            PaddingRight = 7f,
            HorizontalAlignment = Element.ALIGN_CENTER,
        });

        document.Add(itensTable);
        // With CloseStream false, closing the document and writer leaves ms open; resetting
        // Position lets the caller read the PDF from its first byte.
        writer.CloseStream = false;
        document.Close();
        writer.Close();
        ms.Position = 0;

        return ms;
    }

    /// <summary>
    /// qtdColumns sets both the grid width and how many sub-items each row can show. A value of
    /// zero fails before any table is built, and a value below 2 makes the two header cells wrap
    /// across rows.
    /// </summary>
    public static MemoryStream CheckList(Company company, string title, List<Domain.CheckList> items, int qtdColumns)
    {
        var ms = new MemoryStream();
        var document = new Document(PageSize.A4.Rotate(), 30f, 30f, 75f, 20f);
        var writer = PdfWriter.GetInstance(document, ms);
        writer.PageEvent = new Events(company, title, null);

        var fontBold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
        var fontNormal = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

        document.Open();

        var itensTable = new PdfPTable(qtdColumns);
        itensTable.TotalWidth = 770f;
        itensTable.LockedWidth = true;
        var widthsItens = new float[qtdColumns];

        // Integer division truncates (770 / 3 = 256), but all widths are equal and relative, so
        // with the locked 770-point total each column still gets an equal share.
        var largura = 770 / qtdColumns;

        for(var width = 0; width < qtdColumns; width++)
        {
            widthsItens[width] = largura;
        }

        itensTable.SetWidths(widthsItens);

        itensTable.HorizontalAlignment = 0;
        itensTable.SpacingBefore = 15f;
        itensTable.DefaultCell.PaddingBottom = 5;
        //Header da Tabela

        itensTable.AddCell(new PdfPCell(new Phrase("CheckList", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_LEFT
        });

        itensTable.AddCell(new PdfPCell(new Phrase("Itens", fontBold))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_LEFT
        });

        //Coluna vazia para o preenchimento manual
        for (var column = 0; column < qtdColumns - 2; column ++)
        {
            // Runs qtdColumns - 2 times to complete the header row; for example, qtdColumns 5 adds
            // three blank headers after "CheckList" and "Itens".
            itensTable.AddCell(new PdfPCell(new Phrase("", fontBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
        }

        //Rows
        foreach (var item in items)
        {
            //Nome da coluna
            itensTable.AddCell(new PdfPCell(new Phrase(item.NameFormatted, fontNormal))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingBottom = 5,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            // Columns 1 to qtdColumns - 1 map to Items[itemIndex - 1]. With qtdColumns 4, an entry
            // with 2 items shows both and one blank cell; an entry with 5 items shows only the
            // first three.
            for(var itemIndex = 1; itemIndex < qtdColumns; itemIndex++)
            {
                // The count check keeps the index in range and picks a blank cell once the entry
                // runs out of items.
                if(item.Items.Count >= (itemIndex))
                {
                    itensTable.AddCell(new PdfPCell(new Phrase(item.Items[itemIndex - 1].Name, fontNormal))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingBottom = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                }else
                {
                    //Caso não tenha itens no objeto, para manter o alinhamento
                    itensTable.AddCell(new PdfPCell(new Phrase("", fontNormal))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingBottom = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                }
            }
        }

        // The close sequence matches PoiGrouped: the stream stays open and is rewound for the
        // caller.
        document.Add(itensTable);
        writer.CloseStream = false;
        document.Close();
        writer.Close();
        ms.Position = 0;

        return ms;
    }
}
