/*
 * Builds PDF reports in memory with iTextSharp and returns them as a MemoryStream rewound to
 * position 0. Each of the three methods follows the same order: create the document on a
 * MemoryStream, attach an Events page handler built from the company and title, open the document,
 * add a two-column "between dates" header table, add the content, then close with CloseStream
 * turned off. Speed and Generic add only base64 PNG images. Temperature pairs each image with a
 * table of readings for one group of device messages, one group per page. The caller receives the
 * stream open and owns it.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Enumerator;
using System;
using System.IO;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        #region Métodos GET
        /// <summary>
        /// Creates a portrait A4 report with the date range header followed by each image in list
        /// order. Every image is scaled to 425 points wide, which fits inside the 535 points left
        /// between the 30-point side margins.
        /// </summary>
        public static MemoryStream Speed(Company company, string title, string startDate, string endDate, List<string> images)
        {
            var ms = new MemoryStream();

            var document = new iTextSharp.text.Document(PageSize.A4);
            // The margins are left, right, top and bottom in points. The 75-point top margin
            // leaves room above the body for whatever the Events handler draws on each page.
            document.SetMargins(30f, 30f, 75f, 20f);
            // The writer must be bound to the document before Open. The page event must also be
            // set before Open so that it fires for the first page.
            var writer = PdfWriter.GetInstance(document, ms);
            writer.PageEvent = new Events(company, title);

            var fontBold = FontFactory.GetFont(FontFactory.HELVETICA, 10, iTextSharp.text.Font.BOLD);
            var fontNormal = FontFactory.GetFont(FontFactory.HELVETICA, 10, iTextSharp.text.Font.NORMAL);

            document.Open();

            // With LockedWidth set, TotalWidth fixes the table at 500 points. SetWidths then
            // divides that width in the ratio 100:400. Because those numbers already add up to
            // 500, the columns are exactly 100 and 400 points wide.
            var tableDates = new PdfPTable(2) { TotalWidth = 500f, LockedWidth = true };
            float[] widths = new float[] { 100f, 400f };
            tableDates.SetWidths(widths);

            // An alignment of 0 left-aligns the table. A border of 0 on DefaultCell removes the
            // border from every cell added through AddCell(Phrase), so the header reads as plain
            // text.
            tableDates.HorizontalAlignment = 0;
            tableDates.DefaultCell.Border = 0;
            tableDates.SpacingBefore = 50f;
            tableDates.SpacingAfter = 80f;
            tableDates.AddCell(new Phrase(Resources.Tracking.Reports.History.BetweenDates, fontBold));
            // The second cell is one Phrase holding the start date in normal weight, the localized
            // "and" in bold, and the end date in normal weight. The spaces placed around the dates
            // separate them from the bold word.
            var dates = new Phrase(startDate + " ", fontNormal);
            dates.Add(new Phrase(Resources.Tracking.Reports.History.And, fontBold));
            dates.Add(new Phrase(" " + endDate, fontNormal));
            tableDates.AddCell(dates);
            document.Add(tableDates);

            foreach (var image in images)
            {
                // Only the literal "data:image/png;base64," prefix is removed. Any other data URL
                // prefix stays in the string, and Convert.FromBase64String then throws a
                // FormatException. The using block disposes the byte stream once Image.GetInstance
                // has read it.
                using ( var img = new MemoryStream(Convert.FromBase64String(image.Replace("data:image/png;base64,", string.Empty)))) {
                    var imgMaps = Image.GetInstance(img);
                    imgMaps.Alignment = Image.ALIGN_CENTER;
                    // The scale factor is 425 divided by the native width, applied as a
                    // percentage. For example, an image 850 units wide gives 0.5, which becomes
                    // ScalePercent(50), so the image ends up 425 points wide and its height
                    // shrinks by the same ratio.
                    var image_width = (425) / (imgMaps.Width);
                    imgMaps.ScalePercent(image_width * 100);

                    document.Add(imgMaps);
                }
            }

            // Turning CloseStream off keeps the MemoryStream open when the document and writer
            // close. Without it the returned stream could not be read. Rewinding to 0 lets the
            // caller read the PDF from its first byte.
            writer.CloseStream = false;
            document.Close();
            writer.Close();
            ms.Position = 0;

            return ms;
        }
        /// <summary>
        /// Creates a landscape A4 report. For each group in list, it adds images[i], then a header
        /// table, then one row per message, and starts a new page. images must hold at least
        /// list.Count entries, or the indexer throws. Any reportType other than "complete",
        /// including null, gives the seven-column layout without the area column.
        /// </summary>
        public static MemoryStream Temperature(Company company, string title, string startDate, string endDate, List<string> images, List<List<DeviceMessageNew>> list, List<Domain.Device> devices, string reportType)
        {
            var ms = new MemoryStream();

            // Rotating A4 gives a page 842 points wide. After the 30-point side margins, 782
            // points remain, enough for the 760-point device tables.
            var document = new iTextSharp.text.Document(PageSize.A4.Rotate());
            document.SetMargins(30f, 30f, 75f, 20f);
            var writer = PdfWriter.GetInstance(document, ms);
            writer.PageEvent = new Events(company, title);

            var fontBold = FontFactory.GetFont(FontFactory.HELVETICA, 10, iTextSharp.text.Font.BOLD);
            var fontNormal = FontFactory.GetFont(FontFactory.HELVETICA, 10, iTextSharp.text.Font.NORMAL);

            var fontBoldTable = FontFactory.GetFont(FontFactory.HELVETICA, 8, iTextSharp.text.Font.BOLD);
            var fontNormalTable = FontFactory.GetFont(FontFactory.HELVETICA, 8, iTextSharp.text.Font.NORMAL);

            document.Open();

            var tableDates = new PdfPTable(2) { TotalWidth = 500f, LockedWidth = true };
            float[] widths = new float[] { 100f, 400f };
            tableDates.SetWidths(widths);

            tableDates.HorizontalAlignment = 0;
            tableDates.DefaultCell.Border = 0;
            tableDates.SpacingBefore = 50f;
            tableDates.SpacingAfter = 80f;
            tableDates.AddCell(new Phrase(Resources.Tracking.Reports.History.BetweenDates, fontBold));
            var dates = new Phrase(startDate + " ", fontNormal);
            dates.Add(new Phrase(Resources.Tracking.Reports.History.And, fontBold));
            dates.Add(new Phrase(" " + endDate, fontNormal));
            tableDates.AddCell(dates);
            document.Add(tableDates);

            // The loop is driven by list.Count, not images.Count. Extra images beyond the number
            // of groups are never added.
            for (var i = 0; i < list.Count; i++)
            {
                using (var img = new MemoryStream(Convert.FromBase64String(images[i].Replace("data:image/png;base64,", string.Empty))))
                {
                    var imgMaps = Image.GetInstance(img);
                    imgMaps.Alignment = Image.ALIGN_CENTER;
                    var image_width = (425) / (imgMaps.Width);
                    imgMaps.ScalePercent(image_width * 100);

                    document.Add(imgMaps);
                }

                int totalCells = 0;
                // The widths are relative. Inside the fixed 760-point table, the seven-column set
                // totals 532, so each unit is about 1.43 points and the first column is about
                // 108.6 points wide. The "complete" set adds 98 for a total of 630, so each unit
                // is about 1.21 points and the first column shrinks to about 91.7 points.
                float[] widthDevice = new float[] { 76, 98, 98, 65, 65, 65, 65 };
                float width = 760;
                switch (reportType)
                {
                    case "complete":
                        totalCells = 8;
                        widthDevice = new float[] { 76, 98, 98, 65, 65, 65, 65, 98 };
                        break;
                    default:
                        totalCells = 7;
                        widthDevice = new float[] { 76, 98, 98, 65, 65, 65, 65 };
                        break;
                }


                // The header and the data rows are built as two tables. Both share totalCells and
                // widthDevice so that their columns line up exactly.
                var tableDevices = new PdfPTable(totalCells) { TotalWidth = width, LockedWidth = true };
                tableDevices.SetWidths(widthDevice);

                tableDevices.HorizontalAlignment = 0;
                tableDevices.SpacingBefore = 15f;
                tableDevices.DefaultCell.PaddingBottom = 5f;

                // Header cells keep only their bottom and right borders, which gives an underline
                // and column separators. An alignment of 1 centres the text. The "Máximo Crítico"
                // cell also drops its right border, so in the seven-column layout the last column
                // has no outer edge.
                PdfPCell celDate = new PdfPCell(new Phrase("Data e Hora", fontBoldTable));
                celDate.BorderWidthLeft = 0;
                celDate.BorderWidthTop = 0;
                celDate.HorizontalAlignment = 1;
                celDate.PaddingBottom = 5f;
                tableDevices.AddCell(celDate);

                PdfPCell celSensor1 = new PdfPCell(new Phrase("Temperatora Sensor Porta", fontBoldTable));
                celSensor1.BorderWidthLeft = 0;
                celSensor1.BorderWidthTop = 0;
                celSensor1.HorizontalAlignment = 1;
                celSensor1.PaddingBottom = 5f;
                tableDevices.AddCell(celSensor1);

                PdfPCell celSensor2 = new PdfPCell(new Phrase("Temperatura Sensor Fundo", fontBoldTable));
                celSensor2.BorderWidthLeft = 0;
                celSensor2.BorderWidthTop = 0;
                celSensor2.HorizontalAlignment = 1;
                celSensor2.PaddingBottom = 5f;
                tableDevices.AddCell(celSensor2);

                PdfPCell celMin = new PdfPCell(new Phrase("Mínimo Ideal", fontBoldTable));
                celMin.BorderWidthLeft = 0;
                celMin.BorderWidthTop = 0;
                celMin.HorizontalAlignment = 1;
                celMin.PaddingBottom = 5f;
                tableDevices.AddCell(celMin);

                PdfPCell celMax = new PdfPCell(new Phrase("Máximo Ideal", fontBoldTable));
                celMax.BorderWidthLeft = 0;
                celMax.BorderWidthTop = 0;
                celMax.HorizontalAlignment = 1;
                celMax.PaddingBottom = 5f;
                tableDevices.AddCell(celMax);

                PdfPCell celMinC = new PdfPCell(new Phrase("Mínimo Crítico", fontBoldTable));
                celMinC.BorderWidthLeft = 0;
                celMinC.BorderWidthTop = 0;
                celMinC.HorizontalAlignment = 1;
                celMinC.PaddingBottom = 5f;
                tableDevices.AddCell(celMinC);

                PdfPCell celMaxC = new PdfPCell(new Phrase("Máximo Crítico", fontBoldTable));
                celMaxC.BorderWidthRight = 0;
                celMaxC.BorderWidthLeft = 0;
                celMaxC.BorderWidthTop = 0;
                celMaxC.HorizontalAlignment = 1;
                celMaxC.PaddingBottom = 5f;
                tableDevices.AddCell(celMaxC);

                // The area header drops its right border but keeps its left border, which draws
                // the separator between it and the previous column.
                if (reportType == "complete")
                {
                    PdfPCell celArea = new PdfPCell(new Phrase("Área de controle", fontBoldTable));
                    celArea.BorderWidthRight = 0;
                    celArea.BorderWidthTop = 0;
                    celArea.HorizontalAlignment = 1;
                    celArea.PaddingBottom = 5f;
                    tableDevices.AddCell(celArea);
                }

                // The header table is added before the data rows exist, so it sits directly under
                // the image with 15 points of spacing above it.
                document.Add(tableDevices);

                var tableDevice = new PdfPTable(totalCells) { TotalWidth = width, LockedWidth = true };
                tableDevice.SetWidths(widthDevice);

                tableDevice.HorizontalAlignment = 0;
                tableDevice.DefaultCell.PaddingTop = 3f;

                // Every message in the group produces exactly totalCells cells. Each row is
                // therefore complete, and the columns stay aligned with the header.
                foreach (var position in list[i])
                {
                    // The device is found by a linear search on ID for every message. If several
                    // devices share an ID, the first one in the list is used.
                    Domain.Device device = devices.Where(x => x.ID == position.DeviceId).FirstOrDefault();

                    // When no device matches, the row keeps only the timestamp and fills every
                    // other column with " - ". The sensor readings and limits are not shown even
                    // if the message carries them.
                    if (device == null)
                    {
                        // Data cells also drop their bottom border, so rows are divided only by
                        // the vertical column separators.
                        PdfPCell cellDateTime = new PdfPCell(new Phrase(position.LocalPositionDateTime.ToString(), fontNormalTable));
                        cellDateTime.BorderWidthLeft = 0;
                        cellDateTime.BorderWidthTop = 0;
                        cellDateTime.BorderWidthBottom = 0;
                        cellDateTime.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellDateTime);

                        PdfPCell cellSensor1 = new PdfPCell(new Phrase(" - ", fontNormalTable));
                        cellSensor1.BorderWidthLeft = 0;
                        cellSensor1.BorderWidthTop = 0;
                        cellSensor1.BorderWidthBottom = 0;
                        cellSensor1.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellSensor1);

                        PdfPCell cellSensor2 = new PdfPCell(new Phrase(" - ", fontNormalTable));
                        cellSensor2.BorderWidthLeft = 0;
                        cellSensor2.BorderWidthTop = 0;
                        cellSensor2.BorderWidthBottom = 0;
                        cellSensor2.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellSensor2);

                        PdfPCell cellMin = new PdfPCell(new Phrase(" - ", fontNormalTable));
                        cellMin.BorderWidthLeft = 0;
                        cellMin.BorderWidthTop = 0;
                        cellMin.BorderWidthBottom = 0;
                        cellMin.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellMin);

                        PdfPCell cellMax = new PdfPCell(new Phrase(" - ", fontNormalTable));
                        cellMax.BorderWidthLeft = 0;
                        cellMax.BorderWidthTop = 0;
                        cellMax.BorderWidthBottom = 0;
                        cellMax.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellMax);

                        PdfPCell cellMinC = new PdfPCell(new Phrase(" - ", fontNormalTable));
                        cellMinC.BorderWidthLeft = 0;
                        cellMinC.BorderWidthTop = 0;
                        cellMinC.BorderWidthBottom = 0;
                        cellMinC.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellMinC);

                        PdfPCell cellMaxC = new PdfPCell(new Phrase(" - ", fontNormalTable));
                        cellMaxC.BorderWidthRight = 0;
                        cellMaxC.BorderWidthLeft = 0;
                        cellMaxC.BorderWidthTop = 0;
                        cellMaxC.BorderWidthBottom = 0;
                        cellMaxC.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellMaxC);

                        if (reportType == "complete")
                        {
                            PdfPCell cellArea = new PdfPCell(new Phrase(" - ", fontNormalTable));
                            cellArea.BorderWidthRight = 0;
                            cellArea.BorderWidthTop = 0;
                            cellArea.BorderWidthBottom = 0;
                            cellArea.HorizontalAlignment = 1;
                            tableDevice.AddCell(cellArea);
                        }
                    }
                    else
                    {
                        // Sensor readings are shown only if the device lists the TEMPERATURE
                        // sensor type. Otherwise both sensor columns show " - ", even when the
                        // message carries sensor values.
                        bool hasTemperature = device.Sensors.Contains(EnumSensorType.TEMPERATURE);

                        // Sensor 1 needs at least one entry and sensor 2 needs at least two. For
                        // example, a message with a single sensor prints its temperature in the
                        // first column and " - " in the second.
                        var sensor1 = hasTemperature && (position.Sensors != null && position.Sensors.Count > 0) ? position.Sensors[0].Temperature.ToString() : " - ";
                        var sensor2 = hasTemperature && (position.Sensors != null && position.Sensors.Count > 1) ? position.Sensors[1].Temperature.ToString() : " - ";
                        // An ideal minimum or maximum of 0 is treated as not set and shown as " -
                        // ". The critical limits on the next lines have no such check, so a value
                        // of 0 is printed.
                        var min = device.MinTemperature != 0 ? device.MinTemperature.ToString() : " - ";
                        var max = device.MaxTemperature != 0 ? device.MaxTemperature.ToString() : " - ";
                        var minC = device.MinTemperatureCritical.ToString();
                        var maxC = device.MaxTemperatureCritical.ToString();
                        // The area name falls back to " - " when the message has no Area. It is
                        // printed only in the "complete" layout.
                        var area = position.Area?.Name ?? " - ";

                        PdfPCell cellDateTime = new PdfPCell(new Phrase(position.LocalPositionDateTime.ToString(), fontNormalTable));
                        cellDateTime.BorderWidthLeft = 0;
                        cellDateTime.BorderWidthTop = 0;
                        cellDateTime.BorderWidthBottom = 0;
                        cellDateTime.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellDateTime);

                        PdfPCell cellSensor1 = new PdfPCell(new Phrase(sensor1, fontNormalTable));
                        cellSensor1.BorderWidthLeft = 0;
                        cellSensor1.BorderWidthTop = 0;
                        cellSensor1.BorderWidthBottom = 0;
                        cellSensor1.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellSensor1);

                        PdfPCell cellSensor2 = new PdfPCell(new Phrase(sensor2, fontNormalTable));
                        cellSensor2.BorderWidthLeft = 0;
                        cellSensor2.BorderWidthTop = 0;
                        cellSensor2.BorderWidthBottom = 0;
                        cellSensor2.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellSensor2);

                        PdfPCell cellMin = new PdfPCell(new Phrase(min, fontNormalTable));
                        cellMin.BorderWidthLeft = 0;
                        cellMin.BorderWidthTop = 0;
                        cellMin.BorderWidthBottom = 0;
                        cellMin.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellMin);

                        PdfPCell cellMax = new PdfPCell(new Phrase(max, fontNormalTable));
                        cellMax.BorderWidthLeft = 0;
                        cellMax.BorderWidthTop = 0;
                        cellMax.BorderWidthBottom = 0;
                        cellMax.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellMax);

                        PdfPCell cellMinC = new PdfPCell(new Phrase(minC, fontNormalTable));
                        cellMinC.BorderWidthLeft = 0;
                        cellMinC.BorderWidthTop = 0;
                        cellMinC.BorderWidthBottom = 0;
                        cellMinC.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellMinC);

                        PdfPCell cellMaxC = new PdfPCell(new Phrase(maxC, fontNormalTable));
                        cellMaxC.BorderWidthRight = 0;
                        cellMaxC.BorderWidthLeft = 0;
                        cellMaxC.BorderWidthTop = 0;
                        cellMaxC.BorderWidthBottom = 0;
                        cellMaxC.HorizontalAlignment = 1;
                        tableDevice.AddCell(cellMaxC);

                        if (reportType == "complete")
                        {
                            PdfPCell cellArea = new PdfPCell(new Phrase(area, fontNormalTable));
                            cellArea.BorderWidthRight = 0;
                            cellArea.BorderWidthTop = 0;
                            cellArea.BorderWidthBottom = 0;
                            cellArea.HorizontalAlignment = 1;
                            tableDevice.AddCell(cellArea);
                        }
                    }
                }

                // The rows are added after the loop. NewPage then starts the next group's image on
                // a fresh page.
                document.Add(tableDevice);
                document.NewPage();
            }
            // As in Speed, the stream is kept open and rewound so the caller can read the finished
            // PDF.
            writer.CloseStream = false;
            document.Close();
            writer.Close();
            ms.Position = 0;

            return ms;
        }
        /// <summary>
        /// Creates a report with the date range header and the images, with no data tables. When
        /// isPortrait is true, the page is A4 rotated, which is wider than tall, and every image is
        /// drawn at a fixed 8.5 percent scale. When isPortrait is false, the page is upright A4 and
        /// each image is scaled to 530 points wide.
        /// </summary>
        public static MemoryStream Generic(Company company, string title, string startDate, string endDate, List<string> images, bool isPortrait = false)
        {
            var ms = new MemoryStream();
            var document = new iTextSharp.text.Document(isPortrait ? PageSize.A4.Rotate() : PageSize.A4);
            document.SetMargins(30f, 30f, 75f, 20f);
            var writer = PdfWriter.GetInstance(document, ms);
            writer.PageEvent = new Events(company, title);

            var fontBold = FontFactory.GetFont(FontFactory.HELVETICA, 10, iTextSharp.text.Font.BOLD);
            var fontNormal = FontFactory.GetFont(FontFactory.HELVETICA, 10, iTextSharp.text.Font.NORMAL);

            document.Open();

            var tableDates = new PdfPTable(2) { TotalWidth = 500f, LockedWidth = true };
            float[] width = new float[] { 100f, 400f };
            tableDates.SetWidths(width);

            tableDates.HorizontalAlignment = 0;
            tableDates.DefaultCell.Border = 0;
            tableDates.SpacingBefore = 50f;
            // The spacing below the header is 50 points here, against 80 in Speed and Temperature,
            // so the first image starts closer to the dates.
            tableDates.SpacingAfter = 50f;
            tableDates.AddCell(new Phrase(Resources.Tracking.Reports.History.BetweenDates, fontBold));
            var dates = new Phrase(startDate + " ", fontNormal);
            dates.Add(new Phrase(Resources.Tracking.Reports.History.And, fontBold));
            dates.Add(new Phrase(" " + endDate, fontNormal));
            tableDates.AddCell(dates);
            document.Add(tableDates);

            var imagesTable = new PdfPTable(1) { TotalWidth = 550f, LockedWidth = true };
            imagesTable.SetWidths(new float[] { 550f });

            imagesTable.HorizontalAlignment = 0;
            imagesTable.DefaultCell.Border = 0;
            imagesTable.SpacingBefore = 0f;
            imagesTable.SpacingAfter = 0f;
            foreach (var image in images)
            {
                using (var img = new MemoryStream(Convert.FromBase64String(image.Replace("data:image/png;base64,", string.Empty))))
                {
                    var imgMaps = Image.GetInstance(img);
                    imgMaps.Alignment = Image.ALIGN_CENTER;
                    // Each image gets 15 points of space above and below, which separates images
                    // that follow one another on the same page.
                    imgMaps.SpacingBefore = 15f;
                    imgMaps.SpacingAfter = 15f;
                    // In the fixed case, an image 2000 units wide is drawn 170 points wide,
                    // whatever its size. In the width-based case, an image 1060 units wide gives
                    // 0.5, so ScalePercent(50) draws it 530 points wide, within the 535 points
                    // between the margins.
                    var image_width = isPortrait ? 0.085f : ((530) / (imgMaps.Width));
                    imgMaps.ScalePercent(image_width * 100);
                    document.Add(imgMaps);
                }

            }
            document.Add(imagesTable);
            // The stream stays open and is rewound to 0 before it is returned, as in the other two
            // methods.
            writer.CloseStream = false;
            document.Close();
            writer.Close();
            ms.Position = 0;
            return ms;
        }
        #endregion
    }
}
