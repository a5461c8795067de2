/*
 * Builds a landscape A4 PDF report of device rows into an in-memory stream and returns the stream
 * rewound to its start. The writer is bound to the document and given an Events page handler
 * before the document is opened. Two tables are then added in order: a borderless two-column block
 * with the generation time, then a grid whose column count depends on isIncludeTemp. Each entry of
 * devices is read by position, indexes 0 to 8, and becomes one grid row. The writer is told not to
 * close the stream, so the caller gets it open and owns its disposal.
 */
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// Each element of devices must be indexable up to index 8 in both modes, because address,
        /// control area and date are always read from 6, 7 and 8. Values are cast to string through
        /// dynamic binding, so a null passes, but a non-string value such as an int throws at
        /// runtime. An empty list yields a grid with only the header row.
        /// </summary>
        public static MemoryStream Devices(Domain.Company company, string title, List<dynamic> devices, bool isIncludeTemp = false)
        {
            var stream = new MemoryStream();

            // Margins are left 30, right 30, top 75 and bottom 20 points. Rotated A4 is 842 by 595
            // points, which leaves 842 - 60 = 782 points across, enough for the 770-point grid
            // below.
            var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);

            // The writer has to be created before document.Open(); content added to an opened
            // document with no writer is not written to the stream.
            var writer = PdfWriter.GetInstance(document, stream);
            // The handler is attached before Open so that it also receives the events of the first
            // page.
            writer.PageEvent = new Events(company, title, null);

            var fontBold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            var font = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

            document.Open();

            // LockedWidth makes TotalWidth an absolute size in points rather than a percentage of
            // the page width.
            var tableFormat = new PdfPTable(2)
            {
                TotalWidth = 500f,
                LockedWidth = true
            };

            var widths = new float[] { 100f, 400f };
            // The relative widths 100 and 400 add up to the 500-point total, so each column gets
            // exactly that many points.
            tableFormat.SetWidths(widths);
            tableFormat.HorizontalAlignment = Element.ALIGN_LEFT;
            // Cells added through AddCell(Phrase) copy DefaultCell, so both cells of this block
            // are drawn without borders.
            tableFormat.DefaultCell.Border = 0;
            tableFormat.SpacingBefore = 50f;
            tableFormat.SpacingAfter = 10f;

            tableFormat.AddCell(new Phrase("Data e Hora", fontBold));
            // Formatted as day/month/year and 24-hour time, for example 05/03/2024 14:07.
            tableFormat.AddCell(new Phrase(DateTimeUtil.Now.ToString("dd/MM/yyyy HH:mm"), font));

            document.Add(tableFormat);

            // iTextSharp fills cells left to right and wraps every 9 or 7 cells. The header and
            // every row must add exactly that many cells, or every following cell moves into the
            // wrong column.
            var table = new PdfPTable(isIncludeTemp ? 9 : 7)
            {
                TotalWidth = 770f,
                LockedWidth = true
            };

            if (isIncludeTemp)
            {
                // 90+100+90+60+50+50+140+130+60 = 770, matching TotalWidth, so each value is that
                // column's width in points. The two 50-point entries are the temperature columns.
                table.SetWidths(new float[] { 90f, 100f, 90f, 60f, 50f, 50f, 140f, 130f, 60 });
            }
            else
            {
                // 100+120+120+60+160+150+60 = 770. Without the two temperature columns, the 100
                // points they used go mostly to the address and control area columns.
                table.SetWidths(new float[] { 100f, 120f, 120f, 60f, 160f, 150f, 60 });
            }

            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.SpacingBefore = 15f;
            table.DefaultCell.PaddingBottom = 5;

            // Header cells drop the left and top borders and keep only the right and bottom ones.
            // Side by side these form the column separators and one rule under the titles.
            table.AddCell(new PdfPCell(new Phrase("Grupo", fontBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("Veículo", fontBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("Condutor", fontBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("Odômetro", fontBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            // The temperature titles sit between Odômetro and Endereço, matching positions 4 and 5
            // of the nine-entry width array and of each row.
            if (isIncludeTemp)
            {
                table.AddCell(new PdfPCell(new Phrase("Temp 1", fontBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    PaddingBottom = 5,
                    PaddingLeft = 5,
                    HorizontalAlignment = Element.ALIGN_CENTER
                });

                table.AddCell(new PdfPCell(new Phrase("Temp 2", fontBold))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    PaddingBottom = 5,
                    PaddingLeft = 5,
                    HorizontalAlignment = Element.ALIGN_CENTER
                });
            }

            table.AddCell(new PdfPCell(new Phrase("Endereço", fontBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase("Área de Controle", fontBold))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            // This last title also drops its right border, so no line is drawn along the outer
            // right edge of the grid.
            table.AddCell(new PdfPCell(new Phrase("Data", fontBold))
            {
                BorderWidthLeft = 0,
                BorderWidthRight = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            // Body cells also drop the bottom border. Rows are therefore split only by vertical
            // column lines, with no rule between rows.
            foreach (var device in devices)
            {
                if (isIncludeTemp)
                {
                    // The positions 0 to 8 are the contract with whoever builds devices: group,
                    // vehicle, driver, odometer, two temperatures, address, control area, date.
                    var group = (string)device[0];
                    var vehicle = (string)device[1];
                    var driver = (string)device[2];
                    var odometer = (string)device[3];
                    var temp1 = (string)device[4];
                    var temp2 = (string)device[5];
                    var address = (string)device[6];
                    var controlArea = (string)device[7];
                    var date = (string)device[8];

                    table.AddCell(new PdfPCell(new Phrase(group, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(vehicle, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(driver, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_RIGHT
                    });
                    table.AddCell(new PdfPCell(new Phrase(odometer, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(temp1, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(temp2, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(address, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(controlArea, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    // As with its header, the date cell has no right border and a slightly larger
                    // right padding of 7. It is centred under its title.
                    table.AddCell(new PdfPCell(new Phrase(date, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthRight = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 7,
                        HorizontalAlignment = Element.ALIGN_CENTER
                    });
                }
                else
                {
                    // The same positions are used as in the nine-column branch, with indexes 4 and
                    // 5 skipped. Rows built for either mode can therefore be passed unchanged.
                    var group = (string)device[0];
                    var vehicle = (string)device[1];
                    var driver = (string)device[2];
                    var odometer = (string)device[3];
                    var address = (string)device[6];
                    var controlArea = (string)device[7];
                    var date = (string)device[8];

                    table.AddCell(new PdfPCell(new Phrase(group, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(vehicle, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(driver, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_RIGHT
                    });
                    table.AddCell(new PdfPCell(new Phrase(odometer, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(address, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(controlArea, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 5,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });
                    table.AddCell(new PdfPCell(new Phrase(date, font))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthRight = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        PaddingRight = 7,
                        HorizontalAlignment = Element.ALIGN_CENTER
                    });
                }
            }

            // The whole grid is built in memory and added once; iTextSharp breaks it across pages
            // as needed. HeaderRows keeps its default, so the column titles are printed only at
            // the start of the grid.
            document.Add(table);

            // Without this, closing the document also closes the MemoryStream, and setting
            // Position below would throw ObjectDisposedException.
            writer.CloseStream = false;

            // Closing the document ends the last page, including its final page events, and writes
            // the rest of the PDF into the stream.
            document.Close();
            writer.Close();
            // The stream is rewound so a caller can read or copy the PDF from its first byte
            // without seeking first.
            stream.Position = 0;

            return stream;
        }
    }
}
