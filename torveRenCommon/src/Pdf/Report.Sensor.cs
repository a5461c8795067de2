/*
 * Builds landscape A4 sensor reports as PDF with iTextSharp and returns them in memory. Both
 * methods follow the same path: a document and writer are opened over a new MemoryStream, an
 * Events page handler made from the company and title is attached, and a borderless summary table
 * shows the period. Then a wide table gets one header row and one row per DeviceSensorReport, in
 * list order. Sensor covers one device in seven columns, and SensorMultiple covers several devices
 * in five, naming the device on each row. Each returns the stream still open and rewound to its
 * start.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf;

public partial class Report
{
    /// <summary>
    /// Dates arrive as already formatted strings and are printed as given. An empty list still
    /// yields a valid PDF whose table has only the header row.
    /// </summary>
    public static MemoryStream Sensor(Company company, String title, Domain.Device device, String startDate, String endDate,
        List<DeviceSensorReport> list)
    {
        var m = new MemoryStream();

        // Rotating A4 gives a landscape page 842 points wide. With 30-point side margins that
        // leaves 782 points, so the 765-point data table below fits.
        var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
        var writer = PdfWriter.GetInstance(document, m);
        // The page event is attached before document.Open so that it is in place when the first
        // page starts.
        writer.PageEvent = new Events(company, title, null);

        // fdef (bold) is used for labels and column headers, and fval (normal) for the values.
        var fdef = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
        var fval = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

        document.Open();
        // LockedWidth makes TotalWidth an absolute size in points instead of a share of the page.
        // The relative widths 100 and 400 sum to 500, so each column gets exactly its listed
        // width.
        var table1 = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
        var widths = new float[] { 100, 400 };
        table1.SetWidths(widths);
        table1.HorizontalAlignment = Element.ALIGN_LEFT;
        // Cells added with AddCell(Phrase) copy DefaultCell, so this zero border makes the whole
        // summary block borderless.
        table1.DefaultCell.Border = 0;
        table1.SpacingBefore = 50;
        table1.SpacingAfter = 10;
        table1.AddCell(new Phrase(Resources.Tracking.Reports.Detailed.ForVehicle, fdef));
        table1.AddCell(new Phrase(device.NameFormatted, fval));
        table1.AddCell(new Phrase(Resources.Tracking.Reports.Detailed.BetweenDates, fdef));
        // Start date, bold "and" label and end date share one cell, each with its own font. The
        // added spaces keep the label from touching either date.
        var periodCell = new Phrase(startDate + " ", fval);
        periodCell.Add(new Phrase(Resources.Tracking.Reports.Detailed.And, fdef));
        periodCell.Add(new Phrase(" " + endDate, fval));
        table1.AddCell(periodCell);
        document.Add(table1);

        // Rows wrap after every seventh cell, so AddCell calls must follow the column order of the
        // header.
        var table = new PdfPTable(7)
        {
            TotalWidth = 765,
            LockedWidth = true
        };

        // The widths sum to 150+65+60+60+50+240+140 = 765, equal to TotalWidth, so each entry is
        // that column's width in points.
        float[] wi =
        {
            150,
            65,
            60,
            60,
            50,
            240,
            140
        };

        // SetWidths needs exactly one entry per column, here seven, or iTextSharp rejects the
        // array.
        table.SetWidths(wi);

        table.HorizontalAlignment = Element.ALIGN_LEFT;
        table.SpacingBefore = 15;
        table.DefaultCell.PaddingBottom = 5;
        //header
        table.AddCell(new PdfPCell(new Phrase("Sensor", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        //header
        table.AddCell(new PdfPCell(new Phrase("Data", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        //header
        table.AddCell(new PdfPCell(new Phrase("Início", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        //header
        table.AddCell(new PdfPCell(new Phrase("Fim", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        //header
        table.AddCell(new PdfPCell(new Phrase("Total", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        //header
        table.AddCell(new PdfPCell(new Phrase("Local", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        //header
        table.AddCell(new PdfPCell(new Phrase("Área de Controle", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthRight = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        // Each data cell clears its left, top and bottom borders, leaving only right-hand lines.
        // These form column separators with no rules between rows, and the last cell also clears
        // its right border so the table has no outer edge line.
        foreach (var sensor in list)
        {
            // The name cell is the only one in the row without extra right padding.
            table.AddCell(new PdfPCell(new Phrase(sensor.Name, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            // The date, start, end and total columns are centred with 5 points of right padding.
            table.AddCell(new PdfPCell(new Phrase(sensor.Date, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase(sensor.Start, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase(sensor.End, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase(sensor.Total, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            // Place is left-aligned because it sits in the widest column (240 points) and may run
            // long.
            table.AddCell(new PdfPCell(new Phrase(sensor.Place, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            // The last column keeps no border at all and takes 7 points of right padding.
            table.AddCell(new PdfPCell(new Phrase(sensor.PointOfInterest, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthRight = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
        }

        // The table is added only after all rows exist. If it runs past a page, iTextSharp splits
        // it across pages, and the header row is not repeated because HeaderRows stays at its
        // default.
        document.Add(table);

        // Without CloseStream set to false, closing the document would also close m and the caller
        // could not read the returned stream. The flag must be set before document.Close, which
        // finishes writing the PDF into m.
        writer.CloseStream = false;
        document.Close();
        writer.Close();

        // Writing leaves the position at the end, so it is reset to 0 for callers to read from the
        // first byte.
        m.Position = 0;

        return m;
    }

    /// <summary>
    /// Same layout as Sensor, but for rows from several devices. The summary shows only the period,
    /// and each row starts with its device name.
    /// </summary>
    public static MemoryStream SensorMultiple(Company company, String title, String startDate, String endDate,
        List<DeviceSensorReport> list)
    {
        var m = new MemoryStream();

        var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
        var writer = PdfWriter.GetInstance(document, m);
        writer.PageEvent = new Events(company, title, null);

        var fdef = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
        var fval = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

        document.Open();
        var table1 = new PdfPTable(2) { TotalWidth = 500, LockedWidth = true };
        var widths = new float[] { 100, 400 };
        table1.SetWidths(widths);
        table1.HorizontalAlignment = Element.ALIGN_LEFT;
        table1.DefaultCell.Border = 0;
        table1.SpacingBefore = 50;
        table1.SpacingAfter = 10;
        table1.AddCell(new Phrase(Resources.Tracking.Reports.Detailed.BetweenDates, fdef));
        var periodCell = new Phrase(startDate + " ", fval);
        periodCell.Add(new Phrase(Resources.Tracking.Reports.Detailed.And, fdef));
        periodCell.Add(new Phrase(" " + endDate, fval));
        table1.AddCell(periodCell);
        document.Add(table1);

        // Five columns summing to 150+100+60+60+395 = 765 points. The last column takes the space
        // that Sensor splits between its start, end and place columns.
        var table = new PdfPTable(5)
        {
            TotalWidth = 765,
            LockedWidth = true
        };

        float[] wi =
        {
            150,
            100,
            60,
            60,
            395
        };

        table.SetWidths(wi);

        table.HorizontalAlignment = Element.ALIGN_LEFT;
        table.SpacingBefore = 15;
        table.DefaultCell.PaddingBottom = 5;
        //header
        table.AddCell(new PdfPCell(new Phrase("Veículo", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        // Header cells clear left and top borders, so their right and bottom lines form separators
        // and an underline. The final header also drops its right border.
        table.AddCell(new PdfPCell(new Phrase("Sensor", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        //header
        table.AddCell(new PdfPCell(new Phrase("Data", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        // This header row has five cells in the same order as the values each data row adds below.
        table.AddCell(new PdfPCell(new Phrase("Total", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });
        //header
        table.AddCell(new PdfPCell(new Phrase("Áreas de Controle", fdef))
        {
            BorderWidthLeft = 0,
            BorderWidthRight = 0,
            BorderWidthTop = 0,
            PaddingBottom = 5,
            PaddingLeft = 5,
            HorizontalAlignment = Element.ALIGN_CENTER
        });

        foreach (var sensor in list)
        {
            // Every DeviceSensorReport repeats its own device name because the list mixes devices.
            // Each row adds exactly five cells so rows stay aligned.
            table.AddCell(new PdfPCell(new Phrase(sensor.DeviceName, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            table.AddCell(new PdfPCell(new Phrase(sensor.Name, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                HorizontalAlignment = Element.ALIGN_LEFT
            });

            table.AddCell(new PdfPCell(new Phrase(sensor.Date, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            table.AddCell(new PdfPCell(new Phrase(sensor.Total, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            // The last cell clears all four borders, matching the borderless right edge of its
            // header.
            table.AddCell(new PdfPCell(new Phrase(sensor.PointOfInterest, fval))
            {
                BorderWidthLeft = 0,
                BorderWidthRight = 0,
                BorderWidthTop = 0,
                BorderWidthBottom = 0,
                PaddingRight = 7,
                HorizontalAlignment = Element.ALIGN_LEFT
            });
        }

        document.Add(table);

        // As in Sensor, CloseStream is cleared before closing so m survives, then it is rewound
        // and returned.
        writer.CloseStream = false;
        document.Close();
        writer.Close();

        m.Position = 0;

        return m;
    }
}
