/*
 * Turns a list of trip metrics into a landscape A4 PDF table and returns it as an in-memory stream
 * rewound to its start. The single static method binds an iTextSharp document and writer to a
 * MemoryStream and sets an Events object, built from the company and title, as the writer's page
 * event handler. It then writes a 13-column header row, one row per item, a totals row holding the
 * summed distance, and a signature line with captions. The calls must run in order: create the
 * writer, open the document, add content, keep the stream open, close, then rewind. The caller
 * owns the returned stream.
 */
using System;
using System.IO;
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Globalization;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
         /// <summary>
         /// An empty list still yields the header row and a totals row showing zero; a null list
         /// throws when the loop begins.
         /// </summary>
         public static MemoryStream VehicleDisplacement(Company company, string title, List<DeviceIdlenessTripMetric> data)
        {
            MemoryStream _outStream = new MemoryStream();

            // Rotate swaps A4's 595 by 842 points into landscape, and the margins are left 30,
            // right 30, top 75 and bottom 20, which leaves 782 points of usable width for the
            // 765-point table.
            Document doc = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);

            // The writer has to be attached before doc.Open so it receives every element added
            // afterward.
            PdfWriter writer = PdfWriter.GetInstance(doc, _outStream);

            var events = new Events(company, title, null);
            writer.PageEvent = events;

             // The 7-point bold font serves the header cells and the distance total; the 6-point
             // fonts serve the data rows.
             Font fontColumn = FontFactory.GetFont("HELVETICA", 7, Font.BOLD);
            Font fontRow = FontFactory.GetFont("HELVETICA", 6, Font.NORMAL);
            Font fontRowSlower = FontFactory.GetFont("HELVETICA", 6, Font.BOLD);

            doc.Open();
            doc.Add(new Paragraph(""));

            // These 13 widths sum to exactly 765, matching TotalWidth, and the count fixes the
            // column count; every row below must add exactly 13 cells or the columns shift.
            List<float> colWidths = new List<float>
            {
                95f, 60f,40f, 40f, 50f, 45f, 40f, 50f,40f,50f, 90f, 90f, 75f
            };

            // LockedWidth makes TotalWidth an absolute size in points instead of a percentage of
            // the page width.
            PdfPTable table = new PdfPTable(colWidths.Count)
            {
                TotalWidth = 765f,
                LockedWidth = true,
            };

            table.SetWidths(colWidths.ToArray());
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.SpacingBefore = 15f;
            table.DefaultCell.PaddingBottom = 5f;

            // Header cells drop their left and top borders, leaving bottom and right rules; the
            // last header cell also drops its right border so the table has no outer right edge.
            table.AddCell(new PdfPCell(new Phrase("VEÍCULO", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("MOTORISTA", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("SAÍDA", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("HORA", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("KM SAÍDA", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("CHEGADA", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("HORA", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("KM CHEGADA", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("PERIODO", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("KM RODADO", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("ORIGEM", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

            table.AddCell(new PdfPCell(new Phrase("DESTINO", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("GRUPO DE MOTORISTA", fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthRight = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

            var counter = 0;
            // Accumulates each item's distance for the totals row written after the loop.
            double totalDistance = 0;
            bool writeBold = false;

            foreach (var item in data)
            {
                // In iTextSharp, HorizontalAlignment 0 is left and 2 is right. Data cells also
                // drop their bottom border, so only the header's bottom rule separates rows from
                // the header.
                table.AddCell(new PdfPCell(new Phrase(item.DeviceName, fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 0 });
                table.AddCell(new PdfPCell(new Phrase(item.DriverName, fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = 2 });
                table.AddCell(new PdfPCell(new Phrase(item.LocalStartTime.ToString("dd/MM/yyyy"), !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });
                table.AddCell(new PdfPCell(new Phrase(item.LocalStartTime.ToString("HH:mm:ss"), !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });
                // Odometers are rounded to two places and printed with a period decimal, e.g.
                // 12345.678 becomes "12345.68".
                table.AddCell(new PdfPCell(new Phrase(Math.Round(item.StartOdometer, 2).ToString("F2", CultureInfo.InvariantCulture).Replace(",", "."), !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });

                table.AddCell(new PdfPCell(new Phrase(item.LocalEndTime.ToString("dd/MM/yyyy"), fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });
                table.AddCell(new PdfPCell(new Phrase(item.LocalEndTime.ToString("HH:mm:ss"), !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });
                table.AddCell(new PdfPCell(new Phrase(Math.Round(item.EndOdometer, 2).ToString("F2", CultureInfo.InvariantCulture).Replace(",", "."), fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });

                table.AddCell(new PdfPCell(new Phrase(item.PeriodJourney ?? "", !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 0 });
                // The distance column uses a comma decimal instead, because the invariant period
                // is swapped out: 12.5 prints as "12,50", unlike the odometer columns.
                table.AddCell(new PdfPCell(new Phrase(item.Distance.ToString("F2", CultureInfo.InvariantCulture).Replace(".", ","), !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 0 });
                // Origin prefers the start area name when it is non-empty, falls back to the start
                // location's full address, and prints an empty string when the location or its
                // address is null.
                table.AddCell(new PdfPCell(new Phrase((!String.IsNullOrEmpty(item.StartAreaName)) ? item.StartAreaName : (item.StartLocation?.FullAddress ?? ""), fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 0 });
                // Destination follows the same fallback as origin, using the end area name and end
                // location.
                table.AddCell(new PdfPCell(new Phrase((!String.IsNullOrEmpty(item.EndAreaName)) ? item.EndAreaName : (item.EndLocation?.FullAddress ?? ""), fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 0 });
                table.AddCell(new PdfPCell(new Phrase(item.DriverGroup, fontRow)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 0, HorizontalAlignment = 0 });

                // The distance is formatted to an invariant string and parsed back as a double, so
                // the sum works for whatever numeric type Distance has, e.g. 12.5 becomes "12.5"
                // and then 12.5.
                totalDistance += double.Parse(FormattableString.Invariant($"{item.Distance}"), CultureInfo.InvariantCulture);

                counter++;
            }

            // The totals row also needs 13 cells so the row is complete; only the tenth cell,
            // under KM RODADO, carries a value, and the rest are blank spacers.
            table.AddCell(new PdfPCell(new Phrase("", fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });
            table.AddCell(new PdfPCell(new Phrase("", fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 0 });
            table.AddCell(new PdfPCell(new Phrase("", fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = 2 });
            table.AddCell(new PdfPCell(new Phrase("", fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = 2 });

            table.AddCell(new PdfPCell(new Phrase("", !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });
            table.AddCell(new PdfPCell(new Phrase("", !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });
            table.AddCell(new PdfPCell(new Phrase("", !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });

            table.AddCell(new PdfPCell(new Phrase("", fontRow)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });
            table.AddCell(new PdfPCell(new Phrase("", !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });
            // The total is rounded and formatted with F2 under the current thread culture, with no
            // separator swap. For example, rows of 12.5 and 3.25 give 15.75, printed as "15.75" or
            // "15,75" depending on that culture.
            table.AddCell(new PdfPCell(new Phrase(Math.Round(totalDistance, 2).ToString("F2"), fontColumn)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 2 });
            table.AddCell(new PdfPCell(new Phrase("", !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 0 });
            table.AddCell(new PdfPCell(new Phrase("", !writeBold ? fontRow : fontRowSlower)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 0 });
            table.AddCell(new PdfPCell(new Phrase("", fontRow)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = 0 });

            // The table goes into the document only after all of its cells have been added.
            doc.Add(table);

            // A 50-point gap separates the table from a centered underscore line that slashes
            // split into three blanks.
            doc.Add(new Paragraph("_____________________________________________________________________________/________________________________________________________________________________/_______________________________________________________________________", fontRow)
            { 
                SpacingBefore = 50,
                Alignment = Element.ALIGN_CENTER
            });
            // The captions are positioned with runs of spaces under the three blanks above, so
            // changing font size or spacing can misalign them.
            doc.Add(new Paragraph("                                                        OBSERVAÇÕES                                                                                            RESPONSÁVEL PELO VEÍCULO                                                                                   TRANSPORTES", fontColumn)
            {
                Alignment = Element.ALIGN_LEFT
            });

            // This must be set before closing. Otherwise closing the document and writer would
            // also close _outStream, leaving the caller an unusable stream.
            writer.CloseStream = false;
            // Closing the document flushes the last page and finishes the PDF into the stream.
            doc.Close();
            writer.Close();

            // Writing leaves the position at the end, so it is reset to let the caller read the
            // PDF from its first byte.
            _outStream.Position = 0;

            return _outStream;
        }
    }
}
