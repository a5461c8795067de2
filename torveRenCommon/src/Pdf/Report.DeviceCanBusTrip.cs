/*
 * Builds a landscape A4 PDF in memory that lists one row of vehicle trip figures per item in a
 * list of dynamic trip objects. The writer gets a page event object made from the company and
 * title before the document opens. A two-column table then shows the requested date range. After
 * it comes a twenty-column table: one header row of labels, then one row per trip whose cells read
 * each trip member's Value at run time. The document is closed while the MemoryStream stays open,
 * rewound and handed back, so the caller owns and must dispose it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using _torveRen.Common.Domain;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {

        /// <summary>
        /// Trips are dynamic, so every member read below is bound at run time. A trip without one
        /// of the expected members, or a member without Value, throws only when its row is built.
        /// An empty list yields a PDF holding just the criteria table and the header row. The dates
        /// are passed as text and printed exactly as given.
        /// </summary>
        public static MemoryStream DeviceCanBusTrip(Company company, string title, string startDate, string endDate, List<dynamic> trips)
        {
            // Not wrapped in using, because the stream is the return value and has to outlive this
            // method.
            var memoryStream = new MemoryStream();

            // Rotating A4 gives a landscape page of about 842 by 595 points. The margins are 30
            // left and right, 75 top and 20 bottom, which leaves about 782 points of width for the
            // 765-point table below.
            var doc = new Document(PageSize.A4.Rotate(), 30.0f, 30.0f, 75.0f, 20.0f);
            // GetInstance binds the writer to both the document and the stream, so it has to run
            // before doc.Open for any content to reach the stream.
            var writer = PdfWriter.GetInstance(doc, memoryStream);

            // Set before doc.Open so the event object is attached from the first page onward. The
            // third constructor argument is passed as null here.
            writer.PageEvent = new Events(company, title, null);

            // Header labels use 4-point bold, one point smaller than the 5-point regular text used
            // for values. Both fonts are shared by the criteria table and the trip table.
            var boldHelveticaFont = FontFactory.GetFont("HELVETICA", 4f, Font.BOLD);
            var regularHelveticaFont = FontFactory.GetFont("HELVETICA", 5f, Font.NORMAL);

            // START

            doc.Open();

            // SEARCH CRITERIA

            var tableSearchCriteria = new PdfPTable(2)
            {
                TotalWidth = 500f,
                LockedWidth = true
            };

            // With LockedWidth set, these widths are proportions of TotalWidth. Because they add
            // up to exactly 500, the label column is 100 points and the value column 400 points.
            var searchCriteriaWidths = new[] { 100f, 400f };
            tableSearchCriteria.SetWidths(searchCriteriaWidths);
            tableSearchCriteria.HorizontalAlignment = Element.ALIGN_LEFT;
            // DefaultCell settings reach only cells added through AddCell with a Phrase, which is
            // how both criteria cells are added, so neither cell gets a border.
            tableSearchCriteria.DefaultCell.Border = Rectangle.NO_BORDER;
            // The 50 points of space put the criteria table clearly below the top margin, and 10
            // points separate it from the trip table.
            tableSearchCriteria.SpacingBefore = 50f;
            tableSearchCriteria.SpacingAfter = 10f;

            // First cell of the single criteria row: the localized label for the date range, in
            // bold.
            tableSearchCriteria.AddCell(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.BetweenDates, boldHelveticaFont));
            // The second cell joins three phrases into one line: the start date followed by a
            // space in regular type, the localized conjunction in bold, then a space and the end
            // date in regular type. With start S and end E this reads "S <and> E".
            var period = new Phrase(startDate + " ", regularHelveticaFont);
            period.Add(new Phrase(_torveRen.Resources.Tracking.Reports.Detailed.And, boldHelveticaFont));
            period.Add(new Phrase(" " + endDate, regularHelveticaFont));
            tableSearchCriteria.AddCell(period);

            // Added before the trip table, so the date range always appears above the trip rows.
            doc.Add(tableSearchCriteria);

            // GENERAL

            var generalTableWidths = new List<float> { 41f, 18f, 18f, 20f, 25f, 25f, 18f, 18f, 18f, 18f, 18f, 18f, 18f, 18f, 20f, 20f, 20f, 22f, 22f, 25f };
            // The twenty width values add up to 420, so they act as proportions of 765 points,
            // about 1.82 points per unit. The vehicle column (41) is about 74.7 points wide and
            // each 18-unit column about 32.8 points.
            const float generalTableTotalWidth = 765f;

            // The column count comes from the width list, giving 20. That equals the 20 header
            // cells and the 20 cells each trip adds. Adding or removing a cell in only one place
            // shifts every later cell into the wrong column.
            var generalTable = new PdfPTable(generalTableWidths.Count)
            {
                TotalWidth = generalTableTotalWidth,
                LockedWidth = true
            };

            generalTable.SetWidths(generalTableWidths.ToArray());
            generalTable.HorizontalAlignment = Element.ALIGN_LEFT;
            generalTable.SpacingBefore = 15f;
            generalTable.DefaultCell.PaddingBottom = 5f;

            // Header cells zero the left and top borders and keep the right and bottom ones. This
            // draws a vertical rule after each column and a line under the header row; the last
            // header cell also drops its right rule.
            var vehicleLabel = new PdfPCell(new Phrase("Veículo", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            // The order of these AddCell calls fixes what each column means. The loop below must
            // add its value cells in the same order.
            generalTable.AddCell(vehicleLabel);

            var engineOnLabel = new PdfPCell(new Phrase("Motor Lig.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(engineOnLabel);

            var movingLabel = new PdfPCell(new Phrase("Movendo", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(movingLabel);

            var idlingTotalLabel = new PdfPCell(new Phrase("Ocioso (Total)", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(idlingTotalLabel);

            // This column is filled from IdlingToleranceFormatted in each trip row.
            var ociosoAcLabel = new PdfPCell(new Phrase("Ocioso (ac. toler.)", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(ociosoAcLabel);

            var speedExceedTimeLabel = new PdfPCell(new Phrase("Tempo vel. exc.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(speedExceedTimeLabel);

            var initialOdometerLabel = new PdfPCell(new Phrase("Odô. Ini.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(initialOdometerLabel);

            var finalOdometerLabel = new PdfPCell(new Phrase("Odô. Fin.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(finalOdometerLabel);

            var totalOdometerLabel = new PdfPCell(new Phrase("Odô. Total", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(totalOdometerLabel);

            var initialHourmeterLabel = new PdfPCell(new Phrase("Hor. Ini.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(initialHourmeterLabel);

            var finalHourmeterLabel = new PdfPCell(new Phrase("Hor. Fin.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(finalHourmeterLabel);

            var totalHourmeterLabel = new PdfPCell(new Phrase("Hor. Total", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(totalHourmeterLabel);
            
            // The two fuel columns receive FuelConsumption and IdlingFuelConsumption, in that
            // order.
            var consumoLabel = new PdfPCell(new Phrase("Consumo (l)", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(consumoLabel);
            
            var consumoOcioso = new PdfPCell(new Phrase("Consumo Ocioso (l)", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(consumoOcioso);

            // This column is filled from the derived per-trip average calculated further down. It
            // stays blank when no consumption is positive.
            var consumoMedioLabel = new PdfPCell(new Phrase("Consumo M.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(consumoMedioLabel);

            // The label text is printed as written.
            var co2Label = new PdfPCell(new Phrase("C02", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(co2Label);

            var accelerationsLabel = new PdfPCell(new Phrase("Qtde Acel. B.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(accelerationsLabel);

            var brakingLabel = new PdfPCell(new Phrase("Qtde Fren. B.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(brakingLabel);

            var curvesLabel = new PdfPCell(new Phrase("Qtde Curva B.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(curvesLabel);

            // The last column also zeroes its right border, so no rule is drawn at the table's
            // right edge.
            var excessesLabel = new PdfPCell(new Phrase("Qtde Vel. Exc.", boldHelveticaFont))
            {
                BorderWidthLeft = 0.0f,
                BorderWidthRight = 0.0f,
                BorderWidthTop = 0.0f,
                PaddingBottom = 5f,
                PaddingLeft = 5f,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            generalTable.AddCell(excessesLabel);

            // Each pass adds exactly 20 cells, which fill one table row. Because trip is dynamic,
            // each member access below is resolved for that object's actual type.
            foreach (var trip in trips)
            {
                // Value cells zero the left, top and bottom borders, so rows have no horizontal
                // lines between them. The header's vertical column rules continue down through
                // them. Only the vehicle name is left-aligned; every other value is right-aligned
                // with padding.
                var vehicle = new PdfPCell(new Phrase(trip.DeviceName.Value, regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    HorizontalAlignment = Element.ALIGN_LEFT
                };

                generalTable.AddCell(vehicle);

                // The time columns take strings that are already formatted, passed straight to the
                // Phrase.
                var engineOnTime = new PdfPCell(new Phrase(trip.EngineFormatted.Value, regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(engineOnTime);

                var movingTime = new PdfPCell(new Phrase(trip.MovingFormatted.Value, regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(movingTime);

                var idlingTotalTime = new PdfPCell(new Phrase(trip.IdlingTimeFormatted.Value, regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(idlingTotalTime);

                var idlingTolerance = new PdfPCell(new Phrase(trip.IdlingToleranceFormatted.Value, regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(idlingTolerance);

                var speedExceedTime = new PdfPCell(new Phrase(trip.SpeedExceedTimeFormatted.Value, regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(speedExceedTime);

                // The numeric columns are turned into text by string interpolation, which formats
                // with the current culture. A null Value comes out as an empty cell.
                var startOdometer = new PdfPCell(new Phrase($"{trip.StartOdometer.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(startOdometer);

                var endOdometer = new PdfPCell(new Phrase($"{trip.EndOdometer.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(endOdometer);

                var totalOdometer = new PdfPCell(new Phrase($"{trip.TotalOdometer.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(totalOdometer);

                var startHourmeter = new PdfPCell(new Phrase($"{trip.StartHourmeter.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(startHourmeter);

                var endHourmeter = new PdfPCell(new Phrase($"{trip.EndHourmeter.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(endHourmeter);

                var totalHourmeter = new PdfPCell(new Phrase($"{trip.TotalHourmeter.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(totalHourmeter);

                var consumo = new PdfPCell(new Phrase($"{trip.FuelConsumption.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(consumo);

                var consumoOciosoCell = new PdfPCell(new Phrase($"{trip.IdlingFuelConsumption.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(consumoOciosoCell);

                // FuelConsumption?.Value yields null when FuelConsumption is null, and null > 0 is
                // false, so the cell is left blank. A zero or negative consumption also leaves it
                // blank. Otherwise AKilometersPerLiterverage.Value is rounded to two decimals and
                // given a unit, so 12.3456 shows as "12.35 km/l".
                var consumoMedio = new PdfPCell(new Phrase(trip.FuelConsumption?.Value > 0 ? $"{Math.Round(trip.AKilometersPerLiterverage.Value, 2)} km/l" : "",regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(consumoMedio);

                // Emission and the four event counts below are interpolated the same way as the
                // other numeric columns.
                var co2 = new PdfPCell(new Phrase($"{trip.CO2Emission.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(co2);

                var jerkingAccelerations = new PdfPCell(new Phrase($"{trip.NumberAccelerationExceed.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(jerkingAccelerations);

                var jerkingBrakings = new PdfPCell(new Phrase($"{trip.NumberDecelerationExceed.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(jerkingBrakings);

                var curvesJerkings = new PdfPCell(new Phrase($"{trip.NumberCurveExceed.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 5,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(curvesJerkings);

                // The last cell of each row drops its right border to match the last header cell.
                // It also uses 7 points of right padding instead of 5.
                var jerkysExceed = new PdfPCell(new Phrase($"{trip.NumberSpeedExceed.Value}", regularHelveticaFont))
                {
                    BorderWidthLeft = 0.0f,
                    BorderWidthRight = 0.0f,
                    BorderWidthTop = 0.0f,
                    BorderWidthBottom = 0.0f,
                    PaddingRight = 7,
                    HorizontalAlignment = Element.ALIGN_RIGHT
                };

                generalTable.AddCell(jerkysExceed);

            }

            // The table is added only after all rows are built. The library spreads it across as
            // many landscape pages as the rows need.
            doc.Add(generalTable);

            // Without this, closing the document would also close the MemoryStream. Setting
            // Position and reading the returned stream would then fail.
            writer.CloseStream = false;
            // Closing the document finishes the PDF and writes its remaining content into the
            // stream.
            doc.Close();

            writer.Close();

            // Rewinds the stream so the caller reads the PDF from its first byte rather than from
            // the end left by writing.
            memoryStream.Position = 0;

            return memoryStream;
        }
    }
}
