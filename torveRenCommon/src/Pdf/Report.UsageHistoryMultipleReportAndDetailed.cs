/*
 * Builds two PDF reports in memory with iTextSharp and returns each as a MemoryStream rewound to
 * the start. Both methods follow the same order: create the Document, attach a PdfWriter and an
 * Events page handler, open the document, add a borderless two-column header table, add a data
 * table, then close with CloseStream turned off so the stream survives. UsageHistoryMultipleReport
 * lays out one landscape row per device metric and ends with a bold totals row. Detailed takes
 * rows of strings whose first row holds the column titles, and it breaks pages itself, repeating
 * the header table on each new page.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{
    public static MemoryStream UsageHistoryMultipleReport(Company company, Interval interval, List<DeviceMetric> metrics, DeviceMetric total)
    {
        var ms = new MemoryStream();

        // A4 is rotated to landscape. The margins are left, right, top and bottom, so the top
        // margin of 75 is the largest.
        var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);

        var writer = PdfWriter.GetInstance(document, ms);
        // The page event is attached before document.Open so that it also applies to the first
        // page. It gets the company and a fixed title.
        writer.PageEvent = new Events(company, "Relatório de Utilização");

        var fontHeaderDevices = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
        var fonttext = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

        document.Open();

        // With LockedWidth set, TotalWidth of 500 points is kept as given. SetWidths values are
        // relative proportions; here 100 and 400 add up to 500, so the columns are exactly 100 and
        // 400 points wide.
        var intervalTable = new PdfPTable(2)
        {
            TotalWidth = 500,
            LockedWidth = true
        };
        var SetWidthsTable = new float[] { 100, 400 };
        intervalTable.SetWidths(SetWidthsTable);
        intervalTable.HorizontalAlignment = Element.ALIGN_LEFT;
        intervalTable.DefaultCell.Border = Rectangle.NO_BORDER;
        intervalTable.SpacingBefore = 50;
        intervalTable.SpacingAfter = 10;

        intervalTable.AddCell(new Phrase(Resources.Tracking.Reports.History.BetweenDates, fontHeaderDevices));
        // Both interval bounds are converted to local time and formatted day/month/year. They
        // share one cell, with the bold connector resource between them.
        var phrase = new Phrase(DateTimeUtil.ToLocal(interval.Start, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy") + " ", fonttext);
        phrase.Add(new Phrase(Resources.Tracking.Reports.History.And, fontHeaderDevices));
        phrase.Add(new Phrase(" " + DateTimeUtil.ToLocal(interval.End, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy"), fonttext));
        intervalTable.AddCell(phrase);

        document.Add(intervalTable);

        // The ten columns must match the ten title cells and the ten cells added per metric. The
        // widths add up to 750 (135+105+60+60+65+65+65+75+60+60).
        var table = new PdfPTable(10)
        {
            TotalWidth = 750,
            LockedWidth = true
        };
        SetWidthsTable = new float[] { 135, 105, 60, 60, 65, 65, 65, 75, 60, 60 };

        table.SetWidths(SetWidthsTable);
        table.HorizontalAlignment = Element.ALIGN_LEFT;
        table.SpacingBefore = 10;

        // Title cells drop their left and top borders, which leaves a bottom rule and right
        // separators. The last title cell also drops its right border.
        table.AddCell(new PdfPCell(new Phrase("Veículo", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        table.AddCell(new PdfPCell(new Phrase("Grupo", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        table.AddCell(new PdfPCell(new Phrase("Ligado", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        table.AddCell(new PdfPCell(new Phrase("Motor", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        table.AddCell(new PdfPCell(new Phrase("Movendo", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        table.AddCell(new PdfPCell(new Phrase("Km Total", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        table.AddCell(new PdfPCell(new Phrase("Km Fora Hor.", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        table.AddCell(new PdfPCell(new Phrase("Veloc. Máx.", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        table.AddCell(new PdfPCell(new Phrase("Visitas", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        table.AddCell(new PdfPCell(new Phrase("Alerts", fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthRight = 0, PaddingBottom = 5, HorizontalAlignment = Element.ALIGN_CENTER });

        // Each metric fills exactly one ten-cell row. Top and bottom borders are removed, so only
        // vertical separators appear between columns. An empty list gives just the title row
        // followed by the totals row.
        foreach (var item in metrics)
        {
            table.AddCell(new PdfPCell(new Phrase(item.DeviceName, fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(item.GroupName, fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(item.TotalTimeShort, fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(item.TotalTimeEngineOnShort, fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(item.TotalTimeMovingShort, fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(item.Distance.ToString(), fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(item.DistanceOutOfAllowedPeriod.ToString(), fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(item.MaxSpeed.ToString(), fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(item.NumberOfVisits.ToString(), fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(item.NumberIdlingTimeAlerts.ToString(), fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, BorderWidthRight = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
        }

        // TimeSpan.ToString gives "hh:mm:ss", or "d.hh:mm:ss" from one day upward. The range
        // [0..^3] drops the trailing ":ss". For example, 3725 seconds gives "01:02:05", which
        // becomes "01:02", and 90000 seconds gives "1.01:00:00", which becomes "1.01:00".
        var totalTimeOn = System.TimeSpan.FromSeconds(total.TotalTimOnMovingInSeconds).ToString();
        totalTimeOn = totalTimeOn[0..^3];

        // The totals alert cell adds five counters, whereas each device row shows only
        // NumberIdlingTimeAlerts.
        var totalAlerts = total.NumberIdlingTimeAlerts + total.NumberOfRpmMovingExceed + total.NumberOfSpeedExceed + total.NumberOfRpmStoppedExceed + total.NumberOfSpeedRpmExceed;
        // Two empty borderless cells fill the vehicle and group columns, so the totals line up
        // under the numeric columns.
        table.AddCell(new PdfPCell() { Border = 0 });
        table.AddCell(new PdfPCell() { Border = 0 });
        table.AddCell(new PdfPCell(new Phrase(total.TotalTimeShort, fontHeaderDevices)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
        table.AddCell(new PdfPCell(new Phrase(total.TotalTimeEngineOnShort.ToString(), fontHeaderDevices)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
        // The moving-time total uses the trimmed TimeSpan string rather than a preformatted field
        // of total.
        table.AddCell(new PdfPCell(new Phrase(totalTimeOn, fontHeaderDevices)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
        table.AddCell(new PdfPCell(new Phrase(total.Distance.ToString(), fontHeaderDevices)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
        table.AddCell(new PdfPCell(new Phrase(total.DistanceOutOfAllowedPeriod.ToString(), fontHeaderDevices)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
        table.AddCell(new PdfPCell(new Phrase(total.MaxSpeed.ToString(), fontHeaderDevices)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
        table.AddCell(new PdfPCell(new Phrase(total.NumberOfVisits.ToString(), fontHeaderDevices)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
        table.AddCell(new PdfPCell(new Phrase(totalAlerts.ToString(), fontHeaderDevices)) { Border = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });

        document.Add(table);

        // This must be set before the closes below. Otherwise, closing the writer would also close
        // the MemoryStream the method returns.
        writer.CloseStream = false;

        document.Close();

        writer.Close();

        // The stream is rewound because writing left its position at the end, and the caller reads
        // from the start.
        ms.Position = 0;

        return ms;
    }

    /// <summary>
    /// The list is used as rows indexed with [i][j]. Element 0 supplies the column titles and its
    /// Length, and every later element is a data row with at least that many entries. An empty list
    /// fails when element 0 is read.
    /// </summary>
    public static MemoryStream Detailed(Company company, string title, Domain.Device device, string startDate, string endDate, List<dynamic> list)
    {
        var ms = new MemoryStream();

        // Unlike the usage report, this one uses portrait A4 with the same margins.
        var document = new Document(PageSize.A4, 30, 30, 75, 20);

        var writer = PdfWriter.GetInstance(document, ms);
        writer.PageEvent = new Events(company, title);

        var fontHeaderDevices = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
        var fonttext = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

        document.Open();

        var intervalTable = new PdfPTable(2)
        {
            TotalWidth = 500,
            LockedWidth = true
        };
        var SetWidthsTable = new float[] { 100, 400 };
        intervalTable.SetWidths(SetWidthsTable);
        intervalTable.HorizontalAlignment = Element.ALIGN_LEFT;
        intervalTable.DefaultCell.Border = Rectangle.NO_BORDER;
        intervalTable.SpacingBefore = 50;
        intervalTable.SpacingAfter = 10;

        // The header table has two rows: the vehicle name and the date range. The date strings are
        // printed as passed in.
        intervalTable.AddCell(new Phrase(Resources.Tracking.Reports.Detailed.ForVehicle, fontHeaderDevices));
        intervalTable.AddCell(new Phrase(device.NameFormatted, fonttext));
        intervalTable.AddCell(new Phrase(Resources.Tracking.Reports.Detailed.BetweenDates, fontHeaderDevices));
        var phrase = new Phrase(startDate + " ", fonttext);
        phrase.Add(new Phrase(Resources.Tracking.Reports.Detailed.And, fontHeaderDevices));
        phrase.Add(new Phrase(" " + endDate, fonttext));
        intervalTable.AddCell(phrase);
        document.Add(intervalTable);

        // The column count comes from the title row. Longer data rows are cut to this count, and
        // shorter ones fail when indexed.
        int listSize = list[0].Length;

        // SetWidths is not called, so the 540 points are split evenly. For example, six columns
        // get 90 points each.
        var table = new PdfPTable(listSize)
        {
            TotalWidth = 540,
            LockedWidth = true
        };
        table.HorizontalAlignment = Element.ALIGN_LEFT;
        table.SpacingBefore = 15;
        table.DefaultCell.PaddingBottom = 5;
        // This changes the header table's spacing after it has already been added to page one. The
        // copies added on later pages therefore sit 10 points below the top instead of 50.
        intervalTable.SpacingBefore = 10;

        int maxPageHeight;

        for (int i = 0; i < listSize; i++)
        {
            // Each title cell gets a 0.5 right border, except the last column, which gets none.
            table.AddCell(new PdfPCell(new Phrase(list[0][i], fontHeaderDevices)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthRight = listSize == (i + 1) ? 0 : 0.5f, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
        }

        // The table is split manually by its accumulated height in points. The first page allows
        // 600 points, and later pages allow 560 because the repeated header table takes room.
        maxPageHeight = 600;
        for (int i = 1; i < list.Count; i++)
        {
            // The check runs before a row is added, so a page's table can go past the limit by up
            // to one row. When the limit is reached, the rows so far are written and a new page is
            // started with the header table. DeleteBodyRows then clears the written rows so they
            // are not added again.
            if (table.TotalHeight >= maxPageHeight)
            {
                document.Add(table);

                document.NewPage();

                document.Add(intervalTable);
                maxPageHeight = 560;
                table.DeleteBodyRows();
            }

            for (int j = 0; j < listSize; j++)
            {
                // The cell text is a dynamic entry, so the Phrase constructor is chosen at run
                // time from that entry's actual type.
                table.AddCell(new PdfPCell(new Phrase(list[i][j], fonttext)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthRight = listSize == (j + 1) ? 0 : 0.5f, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            }
        }

        // This adds the rows collected since the last page break, or the whole table if no break
        // happened.
        document.Add(table);

        // As in the usage report, the returned MemoryStream must stay open after the writer
        // closes.
        writer.CloseStream = false;

        document.Close();

        writer.Close();

        ms.Position = 0;

        return ms;
    }
}
