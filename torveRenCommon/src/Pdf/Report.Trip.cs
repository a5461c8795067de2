/*
 * Renders a trip report as a landscape A4 PDF in memory and returns the stream rewound to its
 * start. Trip first writes a two-column block naming the driver or vehicle and the date range. It
 * then builds a fourteen-column table with one header row, one row per item of list, and one
 * summary row per item of total. The items are dynamic, so their members are looked up at run time
 * and each value is printed through string.Format. Whether driverName is empty decides the
 * heading, the identity shown and whether the thirteenth column holds vehicle or driver names.
 */
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        /// <summary>
        /// list must not be null, and each of its items must expose every member read below. total
        /// may be null. The caller receives an open, rewound MemoryStream and is responsible for
        /// disposing it.
        /// </summary>
        public static MemoryStream Trip(Company company, string title, Domain.Device device, string startDate, string endDate,
            List<dynamic> list, List<dynamic> total, string driverName)
        {
            MemoryStream stream = new MemoryStream();
            // Rotate turns A4 into landscape, 842 by 595 points. The margins are left 30, right
            // 30, top 75 and bottom 20, which leaves 782 points of width, enough for the 765-point
            // inner table.
            Document document = new Document(PageSize.A4.Rotate(),
                30, 30, 75, 20);
            // The writer is bound to the document and given its page event handler before Open, so
            // the first page already raises those events.
            PdfWriter writer = PdfWriter.GetInstance(document, stream);
            writer.PageEvent = new Events(company, title, null);

            // Bold 8-point is used for labels, column headers and total rows; regular 7-point is
            // used for values and data rows.
            Font titleFont = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
            Font subTitleFont = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);

            // Only an exactly empty driverName selects the vehicle layout; any other value,
            // including null, makes this a driver report.
            var isDriverReport = driverName != "";
            // In a driver report the device may be null here. A null device gets the odometer
            // headers further down.
            var deviceIdentification = isDriverReport ? driverName : device?.NameFormatted;

            // Content can only be added after Open, so every Add below depends on this call coming
            // first.
            document.Open();

            PdfPTable outerTable = new PdfPTable(2)
            {
                TotalWidth = 500f,
                LockedWidth = true
            };
            // The widths sum to 500, the same as TotalWidth, so the label column is exactly 100
            // points wide and the value column 400.
            float[] outerTableHeadersWidth = { 100f, 400f };
            outerTable.SetWidths(outerTableHeadersWidth);
            outerTable.HorizontalAlignment = Element.ALIGN_LEFT;
            // DefaultCell settings apply to cells added from a Phrase, which is how all four cells
            // of this table are added, so none of them gets a border.
            outerTable.DefaultCell.Border = Rectangle.NO_BORDER;
            outerTable.SpacingBefore = 50f;
            outerTable.SpacingAfter = 10f;

            // Four cells fill two rows: the heading with the driver or vehicle name, then the date
            // label with the range.
            outerTable.AddCell(new Phrase(isDriverReport ? Reports.Detailed.ForDriver : Reports.Detailed.ForVehicle, titleFont));
            outerTable.AddCell(new Phrase(deviceIdentification, subTitleFont));
            outerTable.AddCell(new Phrase(Reports.Detailed.BetweenDates, titleFont));

            // The range mixes fonts inside one cell, with the dates in the regular font and the
            // joining word in bold. The spaces sit inside the date strings so the three pieces do
            // not run together.
            var phraseDate = new Phrase($"{startDate} ", subTitleFont);
            phraseDate.Add(new Phrase(Reports.Detailed.And, titleFont));
            phraseDate.Add(new Phrase($" {endDate}", subTitleFont));
            outerTable.AddCell(phraseDate);
            document.Add(outerTable);

            PdfPTable innerTable = new PdfPTable(14)
            {
                TotalWidth = 765f,
                LockedWidth = true
            };
            // There must be exactly 14 relative widths, one per column. They sum to 745 and are
            // scaled to the locked 765 points, so the 90 column becomes about 92.4 points and each
            // 50 column about 51.3.
            float[] innerTableHeadersWidth = { 50f, 40f, 45f, 75f, 45f, 75f, 45f, 35f, 45f, 50f, 50f, 50f, 90f, 50f };
            innerTable.SetWidths(innerTableHeadersWidth);
            innerTable.HorizontalAlignment = Element.ALIGN_LEFT;
            innerTable.SpacingBefore = 15f;
            innerTable.DefaultCell.PaddingBottom = 5f;

            // Header cells drop their left and top borders, so each keeps only a right rule and an
            // underline; the right rules form the column dividers. The order of the header cells
            // fixes the column order that every data row and total row must follow.
            innerTable.AddCell(new PdfPCell(new Phrase("Ignição", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            innerTable.AddCell(new PdfPCell(new Phrase("Data", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            innerTable.AddCell(new PdfPCell(new Phrase("Início", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            innerTable.AddCell(new PdfPCell(new Phrase("Local Inicial", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            innerTable.AddCell(new PdfPCell(new Phrase("Fim", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            innerTable.AddCell(new PdfPCell(new Phrase("Local Final", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            innerTable.AddCell(new PdfPCell(new Phrase("Total", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            innerTable.AddCell(new PdfPCell(new Phrase("Vel. Máx.", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            innerTable.AddCell(new PdfPCell(new Phrase("Distância", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });

            // Only the header text depends on the hourmeter flag; the rows below print
            // StartOdometer and EndOdometer in these two columns either way.
            if (device?.HourmeterEnabled == true)
            {
                innerTable.AddCell(new PdfPCell(new Phrase("Hor. Inicial", titleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                innerTable.AddCell(new PdfPCell(new Phrase("Hor. Final", titleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            }
            else
            {
                innerTable.AddCell(new PdfPCell(new Phrase("Odo. Inicial", titleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                innerTable.AddCell(new PdfPCell(new Phrase("Odo. Final", titleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            }
            
            innerTable.AddCell(new PdfPCell(new Phrase("Área de Controle", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            // This header and the matching cell in each row both switch on isDriverReport, so a
            // driver report lists vehicles and a vehicle report lists drivers.
            innerTable.AddCell(new PdfPCell(new Phrase(isDriverReport ? "Veículo" : "Motorista", titleFont))
            { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
            // The last column also drops its right border, so the table has no outer right edge.
            innerTable.AddCell(new PdfPCell(new Phrase("Tempo movendo", titleFont))
            { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });

            // PdfPTable starts a new row after every 14 cells, so each item must add exactly 14
            // cells. One cell more or fewer would shift every later cell into the wrong column. An
            // empty list leaves only the header row.
            foreach (var evt in list)
            {
                // evt is dynamic, so a missing member throws a RuntimeBinderException when the row
                // is built. Formatting with {0} turns a null member into an empty cell instead of
                // throwing. Data cells also drop their bottom border, so consecutive rows are
                // separated only by the vertical dividers.
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.Ignition), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.Date), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.Start), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.Place), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_LEFT });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.End), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.EndAddress), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_LEFT });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.Total), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_CENTER });

                // Speed, distance and the two meter readings are right-aligned with 5 points of
                // right padding so that their digits line up in each column.
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.MaxSpeed), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.Distance), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.StartOdometer), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.EndOdometer), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.AreaName), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_LEFT });
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}",
                isDriverReport ? evt.DeviceName : evt.DriverName), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                // The seconds value is printed as it is given, with no conversion into hours or
                // minutes, and gets 7 points of right padding.
                innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.TotalTimeMovingInSeconds), subTitleFont))
                { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_LEFT });
            }

            // A null total skips the summary rows; the table then ends after the last data row.
            if (total != null)
            {
                // Each total item adds one bold 14-cell row that is blank except for three cells.
                // Ignition falls in the sixth column under Local Final, Total in the seventh under
                // Total, and Distance in the ninth under Distância. Adding or removing any blank
                // cell moves these values under other headers.
                foreach (var evt in total)
                {
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.Ignition), titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.Total), titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Format("{0}", evt.Distance), titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_RIGHT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_LEFT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_LEFT });
                    innerTable.AddCell(new PdfPCell(new Phrase(string.Empty, titleFont))
                    { BorderWidthRight = 0, BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5f, HorizontalAlignment = Element.ALIGN_LEFT });
                }
            }

            // The whole table is added in one call, and iTextSharp splits it across pages when it
            // does not fit on one.
            document.Add(innerTable);

            // This must be false before the document is closed; otherwise closing would also close
            // the MemoryStream and the caller could no longer read from it.
            writer.CloseStream = false;
            // Closing the document writes the remaining page content and the PDF trailer into the
            // stream; the writer is closed only after that.
            document.Close();
            writer.Close();

            // Rewind the stream so the caller reads the PDF from its first byte.
            stream.Position = 0;
            return stream;
        }
    }
}
