/*
 * Builds a one-page A4 PDF service order for a spraying prescription and returns it as an
 * in-memory stream rewound to the start. The single static method writes a sequence of iTextSharp
 * tables top to bottom: a header block, the areas with totals, the spray settings, a fixed 15-row
 * product grid, the observation, the weather conditions, then a stub section that repeats the key
 * data with output and return columns. Two values computed near the top, the joined operator names
 * and the summed area size, are reused further down. Page decoration is handed to an `Events`
 * page-event object built from the company and the order number.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.IO;
using System.Linq;
using System.Web;


namespace _torveRen.Common.Pdf
{
    using iTextSharp.text;
    using iTextSharp.text.pdf;

    /// <summary>
    /// Stateless holder for the PDF generator; it keeps no fields, so concurrent calls share
    /// nothing but the font lookups.
    /// </summary>
    public class PdfPrescription
    {
        /// <summary>
        /// Expects `prescription.Areas`, `Sprays`, `Sprays.Products` and `SprayConditions` to be
        /// set, because they are read without a null test. The caller receives ownership of the
        /// returned stream and is responsible for disposing it.
        /// </summary>
        public static MemoryStream GenerateServiceOrder(Company company, Prescription prescription)
        {
            MemoryStream ms = new MemoryStream();
            PdfPTable table;
            // The four fonts are two sizes, 10 and 8 points, each in normal and bold. Labels use
            // the normal face and data values use the bold face, throughout the document.
            var fontParTitulo = FontFactory.GetFont("Calibri", 10, Font.NORMAL);
            var fontParInfo = FontFactory.GetFont("Calibri", 10, Font.BOLD);
            var fontParInfoMin = FontFactory.GetFont("Calibri", 8, Font.NORMAL);
            var fontParInfoMinBold = FontFactory.GetFont("Calibri", 8, Font.BOLD);

            // The margins are given in points as left, right, top and bottom. The top margin of 70
            // is larger than the 20 used on the other three sides.
            Document doc = new Document(PageSize.A4, 20, 20, 70, 20);
            PdfWriter writer = PdfWriter.GetInstance(doc, ms);
            // The page event must be attached before `doc.Open()` so that it is in place when the
            // first page starts. It receives the company and the title text, for example "Ordem de
            // Aplicação Nº 42".
            writer.PageEvent = new Events(company, "Ordem de Aplicação Nº " + prescription.Number.ToString());
            doc.Open();

            // This is the header block: 12 cells in a 4-column table make three label/value pairs
            // of rows. `SetWidths` values are relative weights, so { 5, 20, 6, 7 } sums to 38 and
            // the first column gets 5/38, about 13% of the page width.
            table = new PdfPTable(4);
            table.WidthPercentage = 100;
            table.SetWidths(new float[] { 5, 20, 6, 7 });
            table.SpacingBefore = 30;
            table.AddCell(new PdfPCell(new Phrase("Maquina: ", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(prescription.DeviceName, fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Data Emissão: ", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(prescription.DatePrescription.ToString("dd/MM/yyyy"), fontParInfo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });

            // Joins the operator names with ", " and puts no separator before the first one, so
            // operators A and B give "A, B". A null `Operators` list leaves an empty string. The
            // result is printed here and again in the stub section.
            string operators = "";
            if (prescription.Operators != null)
            {
                foreach (DriverOperator op in prescription.Operators)
                {
                    operators += (operators.Length > 0 ? ", " : "") + op.Name;
                }
            }
            // Sums every area's `Size`. The total is shown in the header and in the Total row of
            // the areas table.
            double sizeTotal = 0;
            foreach (PrescriptionArea area in prescription.Areas)
            {
                sizeTotal += area.Size;
            }
            table.AddCell(new PdfPCell(new Phrase("Aplicador(es): ", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(operators, fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Data Realizada: ", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            // When no realization date is set, a null string is passed in place of a formatted
            // date.
            table.AddCell(new PdfPCell(new Phrase(prescription.DateRealized == null ? null : prescription.DateRealized.Value.ToString("dd/MM/yyyy"), fontParInfo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Cultura: ", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(prescription.CropTypeName, fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Area: ", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            // The "0.00" format always shows two decimals and uses the current culture's decimal
            // separator, so 12.5 prints as "12.50" or "12,50" depending on the culture.
            table.AddCell(new PdfPCell(new Phrase(sizeTotal.ToString("0.00"), fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            doc.Add(table);

            // The areas table has one header row, a row per listed area, and a closing Total row.
            table = new PdfPTable(4);
            table.WidthPercentage = 100;
            table.SetWidths(new float[] { 10, 5, 5, 20 });
            table.SpacingBefore = 10;
            table.AddCell(new PdfPCell(new Phrase("Local", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Área ha", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Área prescrição ", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Observacao", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            int count = 0;
            double total = 0;
            foreach (PrescriptionArea area in prescription.Areas)
            {

                // A row is added only while `count` is 0 through 3, so at most four areas are
                // listed. The `total` accumulation below still runs for every area. For example,
                // six areas with `AreaPrescription` 10 each give four rows and a total of 60.
                if (count <= 3)
                {

                    table.AddCell(new PdfPCell(new Phrase(area.Name, fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_LEFT });
                    table.AddCell(new PdfPCell(new Phrase(area.Size.ToString("0.00"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_CENTER });
                    table.AddCell(new PdfPCell(new Phrase(area.AreaPrescription.ToString("0.00"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_CENTER });
                    table.AddCell(new PdfPCell(new Phrase(area.Observation, fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_LEFT });
                }
                total += area.AreaPrescription;
                count++;
            }
            // The Total row shows the summed `Size` from the earlier loop and the summed
            // `AreaPrescription` from this one. An empty fourth cell completes the 4-column row.
            table.AddCell(new PdfPCell(new Phrase("Total ", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(sizeTotal.ToString("0.00"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase(total.ToString("0.00"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_LEFT });
            doc.Add(table);

            // Spray settings go on one row of eight cells as label, value, unit three times. The
            // drop-size pair has no unit cell, which is why there are eight cells and not nine.
            // Value cells have only a bottom border of width 1, so they print as underlined
            // blanks.
            table = new PdfPTable(8);
            table.WidthPercentage = 100;
            table.SetWidths(new float[] { 3, 3, 2, 7, 3, 2, 7, 3 });
            table.SpacingBefore = 10;
            table.AddCell(new PdfPCell(new Phrase("Vazão", fontParTitulo)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(prescription.Sprays.FlowRate.ToString("0.00"), fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 1, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Lts/ha", fontParTitulo)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Volume do tanque", fontParTitulo)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(prescription.Sprays.TankVolume.ToString("0.00"), fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 1, HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("L", fontParTitulo)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Tamanho de gotas", fontParTitulo)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(prescription.Sprays.DropSizeName, fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 1, HorizontalAlignment = Element.ALIGN_LEFT });
            doc.Add(table);

            // The product table always has exactly 15 data rows whatever the product count, which
            // keeps its height fixed. The `items` reference is reused by the stub product table
            // further down.
            table = new PdfPTable(5);
            table.WidthPercentage = 100;
            table.SetWidths(new float[] { 10, 2, 3, 3, 4 });
            table.SpacingBefore = 10;

            table.AddCell(new PdfPCell(new Phrase("Produto", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Unidade", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Dose/ha", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Dose/tanque", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Total Prescrição", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            var items = prescription.Sprays.Products;
            // Indices below `items.Count` print a product. The remaining indices print blank rows.
            // With 3 products, rows 0 to 2 are filled and rows 3 to 14 are blank. With more than
            // 15 products, only the first 15 appear.
            for (int i = 0; i < 15; i++)
            {
                if (i < items.Count)
                {
                    table.AddCell(new PdfPCell(new Phrase(items[i].Name, fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_LEFT });
                    table.AddCell(new PdfPCell(new Phrase(items[i].UnitName, fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_CENTER });
                    // Doses and totals use three decimals ("0.000"), unlike the two used for
                    // areas, so a value of 1.5 prints as "1.500".
                    table.AddCell(new PdfPCell(new Phrase(items[i].DosePerHectare.ToString("0.000"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    table.AddCell(new PdfPCell(new Phrase(items[i].DosePerTank.ToString("0.000"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    table.AddCell(new PdfPCell(new Phrase(items[i].VolumePrescription.ToString("0.000"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });

                }
                else
                {
                    // The blank cells hold a single space rather than an empty string. They keep
                    // the five-cell row shape so that the grid lines stay drawn.
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_LEFT });
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_CENTER });
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                }

            }
            doc.Add(table);

            // A two-column label/value row for the free-text observation stored under the spray
            // conditions.
            table = new PdfPTable(2);
            table.WidthPercentage = 100;
            table.SetWidths(new float[] { 5, 30 });
            table.SpacingBefore = 10;
            table.AddCell(new PdfPCell(new Phrase("Observação:", fontParTitulo)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(prescription.SprayConditions.Observation, fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            doc.Add(table);

            // Weather conditions fill three rows of five cells each. The third row pairs wind with
            // three empty cells so that the row has all five of its cells.
            table = new PdfPTable(5);
            table.WidthPercentage = 100;
            table.SetWidths(new float[] { 5, 3, 10, 3, 23 });
            table.SpacingBefore = 10;
            table.AddCell(new PdfPCell(new Phrase("Temperatura", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            // The temperature range prints as its start and end rounded to whole numbers and
            // joined by a hyphen, so 18.4 to 27.6 gives "18-28".
            table.AddCell(new PdfPCell(new Phrase(prescription.SprayConditions.RangeTemperature.Start.ToString("0") + "-" + prescription.SprayConditions.RangeTemperature.End.ToString("0"), fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Lavagem do Tanque", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            // Comparing with `== true` prints "Sim" only for true. Any other value prints "Não",
            // including null if the property is a nullable bool.
            table.AddCell(new PdfPCell(new Phrase(prescription.SprayConditions.WashTank == true ? "Sim" : "Não", fontParInfo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(prescription.SprayConditions.WashTankObservation, fontParInfo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Umidade", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            // Humidity uses null-conditional access. A null range makes both ends null, and the
            // string concatenation turns them into empty strings, so the cell shows just "-".
            table.AddCell(new PdfPCell(new Phrase(prescription.SprayConditions.RangeHumidity?.Start.ToString("0") + "-" + prescription.SprayConditions.RangeHumidity?.End.ToString("0"), fontParInfo)) { BorderWidth = 0, BorderWidthBottom = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Chuva", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(prescription.SprayConditions.Rain == true ? "Sim" : "Não", fontParInfo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(prescription.SprayConditions.RainObservation, fontParInfo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Vento", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(prescription.SprayConditions.RangeWind.Start.ToString("0") + "-" + prescription.SprayConditions.RangeWind.End.ToString("0"), fontParInfo)) { BorderWidth = 0, PaddingTop = 5, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase("", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase("", fontParTitulo)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            doc.Add(table);

            // The stub section starts here. A single cell spanning all four columns, with only a
            // top border of width 2, draws a full-width separator line above it.
            table = new PdfPTable(4);
            table.WidthPercentage = 100;
            table.SetWidths(new float[] { 8, 15, 5, 3 });
            table.SpacingBefore = 10;

            table.AddCell(new PdfPCell(new Phrase(" ", fontParInfo)) { BorderWidth = 0, BorderWidthTop = 2, PaddingTop = 4, Colspan = 4, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Canhoto Receita de Aplicações Nro: ", fontParInfoMin)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            // The "0" format prints the number as a whole value with no grouping separators.
            table.AddCell(new PdfPCell(new Phrase(prescription.Number.ToString("0"), fontParInfoMinBold)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Data Realizada: ", fontParInfoMin)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(prescription.DateRealized == null ? null : prescription.DateRealized.Value.ToString("dd/MM/yyyy"), fontParInfoMinBold)) { BorderWidth = 0, PaddingTop = 5, HorizontalAlignment = Element.ALIGN_LEFT });
            doc.Add(table);

            // Repeats the machine, the operators (reusing the string built earlier), the crop and
            // the areas in the smaller 8-point fonts: 8 cells form two rows of four.
            table = new PdfPTable(4);
            table.WidthPercentage = 100;
            table.SetWidths(new float[] { 2, 10, 3, 10 });
            table.SpacingBefore = 5;
            table.AddCell(new PdfPCell(new Phrase("Maquina: ", fontParInfoMin)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(prescription.DeviceName, fontParInfoMinBold)) { BorderWidth = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Aplicador(es): ", fontParInfoMin)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(operators, fontParInfoMinBold)) { BorderWidth = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            // Joins the names of every area with ", ", without the four-area limit applied in the
            // areas table. A null `Areas` list yields an empty string here, but the earlier loops
            // have already enumerated `Areas` by the time this runs.
            string areasPrescription = "";
            if (prescription.Areas != null)
            {
                foreach (PrescriptionArea area in prescription.Areas)
                {
                    areasPrescription += (areasPrescription.Length > 0 ? ", " : "") + area.Name;
                }
            }
            table.AddCell(new PdfPCell(new Phrase("Cultura: ", fontParInfoMin)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase(prescription.CropTypeName, fontParInfoMinBold)) { BorderWidth = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            table.AddCell(new PdfPCell(new Phrase("Area: ", fontParInfoMin)) { BorderWidth = 0, HorizontalAlignment = Element.ALIGN_RIGHT });
            table.AddCell(new PdfPCell(new Phrase(areasPrescription, fontParInfoMinBold)) { BorderWidth = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
            doc.Add(table);

            // The stub product grid adds output quantity, returned quantity and observation
            // columns. Like the first product grid, it is fixed at 15 data rows.
            table = new PdfPTable(6);
            table.WidthPercentage = 100;
            table.SetWidths(new float[] { 10, 2, 4, 3, 4, 8 });
            table.SpacingBefore = 10;

            table.AddCell(new PdfPCell(new Phrase("Produto", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Unidade", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Total Prescrição", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Qtd. Saida", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Qtd. Devolvida", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            table.AddCell(new PdfPCell(new Phrase("Observacao", fontParInfoMin)) { HorizontalAlignment = Element.ALIGN_CENTER });
            for (int i = 0; i < 15; i++)
            {
                if (i < items.Count)
                {

                    table.AddCell(new PdfPCell(new Phrase(items[i].Name, fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_LEFT });
                    table.AddCell(new PdfPCell(new Phrase(items[i].UnitName, fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_CENTER });
                    table.AddCell(new PdfPCell(new Phrase(items[i].VolumePrescription.ToString("0.000"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    // A stored zero prints as an empty cell so the quantity can be written in by
                    // hand. Any other value prints with three decimals. The `?.` means a null
                    // value yields a null string instead of a formatted number.
                    table.AddCell(new PdfPCell(new Phrase(items[i].VolumeOutput == 0 ? "" : items[i].VolumeOutput?.ToString("0.000"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    table.AddCell(new PdfPCell(new Phrase(items[i].VolumeReturn == 0 ? "" : items[i].VolumeReturn?.ToString("0.000"), fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    table.AddCell(new PdfPCell(new Phrase(items[i].Observation, fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_LEFT });

                }
                else
                {
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_LEFT });
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_CENTER });
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_RIGHT });
                    // The sixth blank cell completes the six-column row.
                    table.AddCell(new PdfPCell(new Phrase(" ", fontParInfoMinBold)) { HorizontalAlignment = Element.ALIGN_LEFT });
                }

            }
            doc.Add(table);

            // `CloseStream` must be set to false before `doc.Close()`. With the default of true,
            // closing the document also closes the `MemoryStream`, and the caller would receive a
            // closed stream.
            writer.CloseStream = false;
            // Closing the document writes the remaining content into `ms`. `writer.Close()`
            // follows it.
            doc.Close();
            writer.Close();
            // The stream is rewound because writing leaves the position at the end. Without this,
            // a caller reading from the current position would get no bytes.
            ms.Position = 0;

            return ms;
        }
    }
}
