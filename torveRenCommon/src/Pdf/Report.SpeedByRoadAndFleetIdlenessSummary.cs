/*
 * Builds two landscape A4 PDF reports in memory with iTextSharp and returns each as a rewound
 * MemoryStream. SpeedByRoadSummary writes one row per road-type summary of each trip, and
 * FleetIdlenessSummary writes one row per device summary. Both follow the same sequence: bind a
 * PdfWriter to the stream, attach the page event handler, open the document, add a borderless
 * date-range table, then a seven-column data table, and finally close everything while leaving the
 * stream open. The two methods share no state; every call creates its own stream, document and
 * fonts.
 */
using _torveRen.Common.Device.Trip.Dto;
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        //Sumario de Viagens por Via
        public static System.IO.MemoryStream SpeedByRoadSummary(Company company, string title, List<DeviceTrip> deviceTrip, string startDate, string endDate)
        {
            // step 1
            var output = new System.IO.MemoryStream();

            // Landscape A4 is 842 points wide, so the 30-point side margins leave 782 points,
            // which fits the 765-point data table. The top margin of 75 is much larger than the
            // bottom margin of 20.
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            // The writer must be bound to the document before Open is called, or nothing is
            // written to the output stream.
            PdfWriter pdfWriter = PdfWriter.GetInstance(document, output);
            // The handler is attached before document.Open so that it also receives events for the
            // first page. It is given the company and title, with null as its third argument.
            pdfWriter.PageEvent = new Events(company, title, null);

            // Header labels use 8-point bold, one point larger than the 7-point data text.
            // FleetIdlenessSummary uses 7-point for both.
            Font fslTitle = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.BOLD);
            Font fslData = FontFactory.GetFont(FontFactory.HELVETICA, 7, Font.NORMAL);

            // Content can only be added after Open, so both tables are added below this point.
            document.Open();

            //Início da grid de dados da consulta
            PdfPTable tabFilters = new PdfPTable(2) { TotalWidth = 500f, LockedWidth = true };
            // These two widths sum exactly to the locked TotalWidth of 500, so the label column
            // gets 100 points and the value column 400.
            float[] widthsFilters = new float[] { 100f, 400f };
            tabFilters.SetWidths(widthsFilters);
            tabFilters.HorizontalAlignment = 0;
            tabFilters.DefaultCell.Border = 0;
            tabFilters.SpacingBefore = 50f;
            tabFilters.SpacingAfter = 10f;

            // This table is added with plain phrases, so its cells take DefaultCell.Border = 0 and
            // print without lines. The result is a single row with the label on the left and the
            // range on the right.
            tabFilters.AddCell(new Phrase($"{Reports.History.BetweenDates}", fslTitle));
            Phrase phrase2;
            // Dates are printed exactly as the caller formatted them. The connecting word is set
            // in bold between them, with spaces added on each side of it.
            phrase2 = new Phrase($"{startDate} ", fslData);
            phrase2.Add(new Phrase($"{Reports.History.And}", fslTitle));
            phrase2.Add(new Phrase($" {endDate}", fslData));
            tabFilters.AddCell(phrase2);

            // The filter table uses SpacingBefore 50 and SpacingAfter 10, and the data table then
            // adds its own SpacingBefore of 15.
            document.Add(tabFilters);

            // These are relative widths summing to 530. Because the table's width is locked at
            // 765, iTextSharp scales each one proportionally; for example, the vehicle column gets
            // 130 / 530 × 765 ≈ 187.6 points.
            var cellWidths = new List<float>() { 130, 80, 60, 75, 55, 75, 55 };

            // The column count comes from the width list, so adding a column requires adding a
            // width and a header cell. Otherwise the rows misalign, because cells fill the table
            // left to right in order.
            PdfPTable table = new PdfPTable(cellWidths.Count) { TotalWidth = 765f, LockedWidth = true };

            table.SetWidths(cellWidths.ToArray());
            table.HorizontalAlignment = 0;
            table.SpacingBefore = 15f;
            table.DefaultCell.PaddingBottom = 5;


            //Cell 1
            table.AddCell(new PdfPCell(new Phrase("Veículo", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 2 
            table.AddCell(new PdfPCell(new Phrase("Tipo Via", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 3 
            table.AddCell(new PdfPCell(new Phrase("Distância(Km)", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 4 
            table.AddCell(new PdfPCell(new Phrase("Duração Total", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });


            //Cell 5 
            table.AddCell(new PdfPCell(new Phrase("Vel. Méd.", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 6 
            table.AddCell(new PdfPCell(new Phrase("Vel. Máx. atingida", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 7
            table.AddCell(new PdfPCell(new Phrase("Qtd", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            // The table gets one row for every entry in trip.RoadsSummary, so a vehicle with three
            // road types produces three rows, each repeating its name. A trip with an empty
            // RoadsSummary adds no row, and an empty list leaves only the header row. A null list
            // or a null RoadsSummary throws when enumerated.
            int count = 0;
            foreach (var trip in deviceTrip)
            {
                foreach (var deviceRoad in trip.RoadsSummary)
                {

                    //Cell 1
                    table.AddCell(new PdfPCell(new Phrase(trip.GenericName, fslData))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });

                    //Cell 2
                    table.AddCell(new PdfPCell(new Phrase(deviceRoad.RoadTypeName, fslData))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        HorizontalAlignment = Element.ALIGN_LEFT
                    });

                    //Cell 3
                    table.AddCell(new PdfPCell(new Phrase(deviceRoad.DistanceFormatted.ToString(), fslData))
                    {
                        // Numeric columns are right-aligned, while the text columns are
                        // left-aligned. With the left, top and bottom widths set to 0, data rows
                        // keep only the right border, which draws vertical column separators.
                        // Header cells keep their bottom line as well.
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        HorizontalAlignment = Element.ALIGN_RIGHT
                    });

                    //Cell 4
                    table.AddCell(new PdfPCell(new Phrase(deviceRoad.TimeFormatted.ToString(), fslData))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        HorizontalAlignment = Element.ALIGN_RIGHT
                    });

                    //Cell 5
                    table.AddCell(new PdfPCell(new Phrase(deviceRoad.AverageSpeed.ToString(), fslData))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        HorizontalAlignment = Element.ALIGN_RIGHT
                    });

                    //Cell 6
                    table.AddCell(new PdfPCell(new Phrase(deviceRoad.MaxSpeed.ToString(), fslData))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        HorizontalAlignment = Element.ALIGN_RIGHT
                    });

                    //Cell 7
                    table.AddCell(new PdfPCell(new Phrase(deviceRoad.Count.ToString(), fslData))
                    {
                        BorderWidthLeft = 0,
                        BorderWidthTop = 0,
                        BorderWidthBottom = 0,
                        HorizontalAlignment = Element.ALIGN_RIGHT
                    });

                    count++;
                }
            }

            // The whole table is added at once. iTextSharp splits it across pages when the rows
            // overflow.
            document.Add(table);

            // Without this, closing the writer would also close the MemoryStream, and the caller
            // could not read the result.
            pdfWriter.CloseStream = false;
            // Closing the document finishes the PDF and writes its trailer into output. The writer
            // is then closed as well.
            document.Close();
            pdfWriter.Close();
            // The stream is left positioned at the end after writing. Rewinding it lets the caller
            // read or copy the PDF from the first byte. The caller owns the stream and must
            // dispose of it.
            output.Position = 0;
            return output;
        }
        /// <summary>
        /// This method builds the idleness report with one row per device summary. It uses the same
        /// page setup, page event handler and filter table as SpeedByRoadSummary, but its columns
        /// are filled from each item's DeviceName and SummaryData.
        /// </summary>
        public static System.IO.MemoryStream FleetIdlenessSummary(Company company, string title, List<DeviceTripSummaryDto> deviceTripSummary, string startDate, string endDate)
        {
            // step 1
            var output = new System.IO.MemoryStream();

            // The page size and margins match SpeedByRoadSummary, so both reports share the same
            // layout under the page event handler.
            Document document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
            PdfWriter pdfWriter = PdfWriter.GetInstance(document, output);
            pdfWriter.PageEvent = new Events(company, title, null);

            // Headers use 7-point bold here, the same size as the data, so the longer header
            // labels fit their columns.
            Font fslTitle = FontFactory.GetFont(FontFactory.HELVETICA, 7, Font.BOLD);
            Font fslData = FontFactory.GetFont(FontFactory.HELVETICA, 7, Font.NORMAL);

            document.Open();

            //Início da grid de dados da consulta
            PdfPTable tabFilters = new PdfPTable(2) { TotalWidth = 500f, LockedWidth = true };
            // The date-range block is identical to the one in SpeedByRoadSummary: 100 points for
            // the label and 400 for the value, printed without borders.
            float[] widthsFilters = new float[] { 100f, 400f };
            tabFilters.SetWidths(widthsFilters);
            tabFilters.HorizontalAlignment = 0;
            tabFilters.DefaultCell.Border = 0;
            tabFilters.SpacingBefore = 50f;
            tabFilters.SpacingAfter = 10f;

            // The label and connecting word come from the Reports.History resources, while the
            // column headers below are literal strings.
            tabFilters.AddCell(new Phrase($"{Reports.History.BetweenDates}", fslTitle));
            Phrase phrase2;
            phrase2 = new Phrase($"{startDate} ", fslData);
            phrase2.Add(new Phrase($"{Reports.History.And}", fslTitle));
            phrase2.Add(new Phrase($" {endDate}", fslData));
            tabFilters.AddCell(phrase2);

            document.Add(tabFilters);

            // These relative widths sum to 885, more than the locked 765, so each is scaled down.
            // For example, the device column gets 230 / 885 × 765 ≈ 198.8 points and the last
            // column 80 / 885 × 765 ≈ 69.2 points.
            var cellWidths = new List<float>() { 230, 105, 115, 125, 110, 120, 80 };

            // The column count is taken from cellWidths, so it must match the seven header cells
            // and the seven cells added per row.
            PdfPTable table = new PdfPTable(cellWidths.Count) { TotalWidth = 765f, LockedWidth = true };

            table.SetWidths(cellWidths.ToArray());
            table.HorizontalAlignment = 0;
            table.SpacingBefore = 15f;
            table.DefaultCell.PaddingBottom = 5;

            //Cell 1
            table.AddCell(new PdfPCell(new Phrase("Veículo", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 2 
            table.AddCell(new PdfPCell(new Phrase("Percentual não Utilizado", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 3 
            table.AddCell(new PdfPCell(new Phrase("Ignição Lig. (H. Permitido)", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 4 
            table.AddCell(new PdfPCell(new Phrase("Ignição Lig. (H. não Permitido)", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 5 
            table.AddCell(new PdfPCell(new Phrase("Ligado Parado", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 6 
            table.AddCell(new PdfPCell(new Phrase("Motor Ocioso", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });

            //Cell 7 
            table.AddCell(new PdfPCell(new Phrase("Eventos Totais", fslTitle))
            {
                BorderWidthLeft = 0,
                BorderWidthTop = 0,
                PaddingBottom = 5,
                PaddingLeft = 5,
                HorizontalAlignment = Element.ALIGN_CENTER
            });


            int count = 0;
            // Each DTO produces exactly one row, with no nesting. The SummaryData values are
            // placed into cells as they are, already formatted as strings. A null SummaryData
            // throws on the first access, and an empty list leaves only the header row.
            foreach (var trip in deviceTripSummary)
            {
                //Cell 1
                table.AddCell(new PdfPCell(new Phrase(trip.DeviceName, fslData))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    HorizontalAlignment = Element.ALIGN_LEFT
                });

                //Cell 2
                table.AddCell(new PdfPCell(new Phrase(trip.SummaryData.EngineOff, fslData))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                //Cell 3
                table.AddCell(new PdfPCell(new Phrase(trip.SummaryData.IgnitionOn, fslData))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                //Cell 4
                table.AddCell(new PdfPCell(new Phrase(trip.SummaryData.IgnitionOnOutsidePeriod, fslData))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                //Cell 5
                table.AddCell(new PdfPCell(new Phrase(trip.SummaryData.IdlingFormatted, fslData))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                //Cell 6
                table.AddCell(new PdfPCell(new Phrase(trip.SummaryData.IdlingTolerance, fslData))
                {
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                //Cell 7
                table.AddCell(new PdfPCell(new Phrase((trip.SummaryData.IdlingEventsCount + trip.SummaryData.DirectionEventsCount).ToString(), fslData))
                {
                    // The last column shows the sum of two counters rather than a stored field;
                    // for example, 3 idling events plus 2 direction events prints "5".
                    BorderWidthLeft = 0,
                    BorderWidthTop = 0,
                    BorderWidthBottom = 0,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                });

                count++;
            }

            // As in SpeedByRoadSummary, iTextSharp lays out the full table here and breaks it
            // across pages when needed.
            document.Add(table);

            // The same close order applies here: keep the stream open, close the document so the
            // PDF is finalized, then close the writer.
            pdfWriter.CloseStream = false;
            document.Close();
            pdfWriter.Close();
            // The stream is rewound so that the caller receives it ready to read from the start.
            output.Position = 0;
            return output;
        }
    }
}
