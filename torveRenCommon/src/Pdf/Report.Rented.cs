/*
 * Builds an A4 PDF report of one car-sharing rental in memory and returns it as a readable stream.
 * A borderless four-column table holds the start and end times. Then one paragraph per field pairs
 * a bold label with a normal-weight value, covering driver, vehicle, route, distance and
 * observation. The Events handler is set on the writer before the document opens. The stream is
 * left open and rewound so the caller can read the finished PDF.
 */
using System.IO;

using iTextSharp.text;
using iTextSharp.text.pdf;

using _torveRen.Common.Domain;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
        public static MemoryStream Rented(Company company, string title, Carsharing carsharing, Domain.Driver driver, Domain.Device device)
        {
            // constructors
            var stream = new MemoryStream();
            // Margins are left, right, top and bottom in points: 30, 30, 75 and 20.
            var document = new Document(PageSize.A4, 30, 30, 75, 20);
            var writer = PdfWriter.GetInstance(document, stream);
            
            //custom write events
            writer.PageEvent = new Events(company, title, null);

            // fonts
            var fb = FontFactory.GetFont(FontFactory.HELVETICA, 10, Font.BOLD);
            var fr = FontFactory.GetFont(FontFactory.HELVETICA, 10, Font.NORMAL);

            // open document
            document.Open();

            var tableInfo = new PdfPTable(4) {TotalWidth = 500f, LockedWidth = true};

            // These widths are relative, but 35+215+27+223 sums to exactly the 500-point
            // TotalWidth, so each column gets its listed width in points.
            var table_info_widths = new float[] {35f, 215f, 27f, 223f};
            tableInfo.SetWidths(table_info_widths);
            tableInfo.HorizontalAlignment = 0; //align the table to left
            tableInfo.DefaultCell.Border = Rectangle.NO_BORDER;
            tableInfo.SpacingBefore = 50f;
            tableInfo.SpacingAfter = 30f;

            tableInfo.AddCell(new Phrase("Início: ", fb));
            tableInfo.AddCell(new Phrase(carsharing.LocalStartTime.ToString(), fr));
            tableInfo.AddCell(new Phrase("Fim: ", fb));
            tableInfo.AddCell(new Phrase(carsharing.LocalEndTime.ToString(), fr));

            document.Add(tableInfo);

            var driverPhrase = new Phrase("Motorista: ", fb);
            driverPhrase.Add(new Phrase(driver.Name, fr));
            document.Add(new Paragraph(driverPhrase));

            var namePhrase = new Phrase("Nome: ", fb);
            namePhrase.Add(new Phrase(device.Name, fr));
            document.Add(new Paragraph(namePhrase));

            var platePhrase = new Phrase("Placa: ", fb);
            platePhrase.Add(new Phrase(device.Plate, fr));
            document.Add(new Paragraph(platePhrase));

            var modelPhrase = new Phrase("Modelo: ", fb);
            modelPhrase.Add(new Phrase(device.Model, fr));
            document.Add(new Paragraph(modelPhrase));

            var originPhrase = new Phrase("Origem: ", fb);
            originPhrase.Add(new Phrase(carsharing.Origin, fr));
            document.Add(new Paragraph(originPhrase));

            var destinationPhrase = new Phrase("Destino: ", fb);
            destinationPhrase.Add(new Phrase(carsharing.Destination, fr));
            document.Add(new Paragraph(destinationPhrase));

            var kmPhrase = new Phrase("KM percorrido: ", fb);
            // Distance is nullable, so a missing value prints "-" instead of an empty cell.
            kmPhrase.Add(new Phrase(carsharing.Distance?.ToString() ?? "-", fr));
            document.Add(new Paragraph(kmPhrase) {SpacingAfter = 15});

            // A paragraph holding a single space adds a blank line before the observation.
            document.Add(new Paragraph(new Phrase(" ", fb)));

            var observationPhrase = new Phrase("Observação: ", fb);
            observationPhrase.Add(new Phrase(carsharing.Observation, fr));
            document.Add(new Paragraph(observationPhrase));

            // This keeps the MemoryStream open when the document closes; otherwise the returned
            // stream would be closed and unreadable.
            writer.CloseStream = false;

            // close document

            document.Close();
            writer.Close();

            // The stream is rewound to byte 0 so readers see the whole PDF.
            stream.Position = 0;
            return stream;
        }
    }
}
