/*
 * Builds a landscape A4 PDF that lists device event logs: a date-range line, a nine-column table
 * with one row per event, and a totals row holding the event count and the summed duration. The
 * single static method writes into a MemoryStream through an iTextSharp PdfWriter and attaches an
 * Events page handler built from the company and title. It adds the date table and then the event
 * table, closes the document while keeping the stream open, and rewinds the stream before
 * returning it, so the caller gets a readable stream that it must dispose.
 */
using System.Drawing;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Font = iTextSharp.text.Font;
using PageSize = iTextSharp.text.PageSize;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{
    /// <summary>
    /// The events list is enumerated, counted and summed directly, so a null list throws. An empty
    /// list still yields the headers and a totals row showing 0 events and a zero duration. The
    /// start and end dates are printed exactly as passed.
    /// </summary>
    public static MemoryStream FleetIdlenessEvents(Company company, string title, List<DeviceEventLog> events,
        string startDate, 
        string endDate)
    {
        var ms = new MemoryStream();
        // Rotate swaps the A4 sides to make the page landscape, 842 by 595 points. The margins are
        // 30 left, 30 right, 75 top and 20 bottom, which leaves 782 points of width, so the
        // 765-point event table fits.
        var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
        var writer = PdfWriter.GetInstance(document, ms);
        writer.PageEvent = new Events(company, title, null);
        var titleFont = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
        var regularFont = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);
        document.Open();        
        // LockedWidth makes TotalWidth absolute, so the relative widths below split 500 points
        // into 100 for the label and 400 for the range.
        var dateTable = new PdfPTable(2)
        {
            TotalWidth = 500,
            LockedWidth = true
        };
        var dateWidths = new[] { 100f, 400 };
        dateTable.SetWidths(dateWidths);
        dateTable.HorizontalAlignment = Element.ALIGN_LEFT;
        dateTable.DefaultCell.Border = 0;
        dateTable.SpacingBefore = 50;
        dateTable.SpacingAfter = 10;
        dateTable.AddCell(new Phrase(Reports.History.BetweenDates, titleFont));
        // Start date, bold connector word and end date are joined into one Phrase so they share a
        // single cell beside the label.
        var dateCell = new Phrase(startDate + " ", regularFont);
        dateCell.Add(new Phrase(Reports.History.And, titleFont));
        dateCell.Add(new Phrase(" " + endDate, regularFont));
        dateTable.AddCell(dateCell);
        document.Add(dateTable);
        // These relative widths sum to 765, equal to the locked TotalWidth, so each column gets
        // exactly its listed points. Their order must match the header cells, the nine cells added
        // per event and the totals row.
        var columnSizes = new List<float>()
            {
                100, 85, 100, 85, 100, 45, 50, 100, 100
            }; 
        var table = new PdfPTable(columnSizes.Count)
        {
            TotalWidth = 765, 
            LockedWidth = true
        }; 
        table.SetWidths(columnSizes.ToArray());
        table.HorizontalAlignment = Element.ALIGN_LEFT;
        table.SpacingBefore = 15;
        table.DefaultCell.PaddingBottom = 5;
        // Header cells drop their left and top borders, so only bottom and right rules show. The
        // last header also drops its right border to leave the table's outer edge open.
        table.AddCell(new PdfPCell(new Phrase("Veículo", titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        table.AddCell(new PdfPCell(new Phrase("Grupo de Veículo", titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        table.AddCell(new PdfPCell(new Phrase("Motorista", titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        table.AddCell(new PdfPCell(new Phrase("Grupo de Motorista", titleFont))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER
            }); 
        table.AddCell(new PdfPCell(new Phrase("Tipo", titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER
        });
        table.AddCell(new PdfPCell(new Phrase("Duração", titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        table.AddCell(new PdfPCell(new Phrase("Data", titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        table.AddCell(new PdfPCell(new Phrase("Endereço", titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        table.AddCell(new PdfPCell(new Phrase("Área de controle", titleFont))
        {
            BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        // Each event adds exactly nine cells so rows stay aligned with the columns. Adding or
        // removing a column means changing columnSizes, the headers, this loop and the totals row
        // together.
        foreach(DeviceEventLog eventLog in events)
        {
            table.AddCell(new PdfPCell(new Phrase(eventLog.DeviceName, regularFont))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT
            }); 
            table.AddCell(new PdfPCell(new Phrase(eventLog.DeviceGroupName, regularFont))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT
            }); 
            table.AddCell(new PdfPCell(new Phrase(eventLog.DriverName, regularFont))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT
            }); 
            table.AddCell(new PdfPCell(new Phrase(eventLog.DriverGroupName, regularFont))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT
            }); 
            table.AddCell(new PdfPCell(new Phrase(eventLog.TypeName, regularFont))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT
            }); 
            // Durations of zero or less leave the cell blank, yet they are still added into the
            // total computed for the totals row.
            table.AddCell(new PdfPCell(new Phrase(eventLog.TotalTimeValue > 0 ? eventLog.TotalTimeInTimeSpan : "", regularFont))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT
            }); 
            // A fixed day/month/year 24-hour pattern, so the output does not vary with the thread
            // culture's date order.
            table.AddCell(new PdfPCell(new Phrase(eventLog.LocalCreationTime.ToString("dd/MM/yyyy HH:mm"), regularFont))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT
            }); 
            // A null Location yields an empty cell instead of a NullReferenceException.
            table.AddCell(new PdfPCell(new Phrase(eventLog.Location?.FullAddress ?? "", regularFont))
            {
                BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT
            }); 
            table.AddCell(new PdfPCell(new Phrase(eventLog.AreaName, regularFont))
            {
                BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_LEFT
            }); 
        }
        
        // The totals row starts with the count in the first column, puts empty cells under columns
        // two to five, and places the summed duration under the sixth, duration column.
        table.AddCell(new PdfPCell(new Phrase($"Total de eventos: {events.Count}", titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT
        }); 
        table.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT
        }); 
        table.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        table.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        table.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER
        }); 
        // TotalTimeValue is treated as seconds: events of 90 and 30 sum to 120, giving a
        // two-minute TimeSpan that GetFormattedTimeSpan renders with the flags shown.
        table.AddCell(new PdfPCell(new Phrase(DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(events.Sum(x => x.TotalTimeValue)), false, true, false, false, false),
            titleFont))
        {
            BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_RIGHT
        });
        // Only six cells are added to the totals row. CompleteRow pads the remaining three columns
        // with default cells so the row is emitted; without it iTextSharp drops an incomplete last
        // row.
        table.CompleteRow();
        document.Add(table);      
        // Keep the MemoryStream open after the writer is closed:
        writer.CloseStream = false;  
        // Closing the document finishes the PDF and writes it into ms. Because CloseStream is
        // false, the stream stays usable after the writer is closed.
        document.Close();
        writer.Close();
        // Rewind so the caller reads from the start. Left at the end, a read would return no
        // bytes.
        ms.Position = 0;
        return ms;
    }
    
}
