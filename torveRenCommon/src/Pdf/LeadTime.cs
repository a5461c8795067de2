/*
 * Builds an A4 route report as a PDF in memory with iTextSharp and returns the stream rewound to
 * its start. The static Create method always writes a details table for the route. Depending on
 * the impression type, it then adds a map image followed by a page break, a table with one row per
 * area, or both. A page event object built from the company and the route name is attached to the
 * writer before the document opens. The writer is told not to close the underlying stream, so the
 * caller receives an open MemoryStream.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Maps.GoogleNew;
using _torveRen.Common.Utilities;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public class LeadTime
    {
        /// <summary>
        /// When the map section is printed, image must hold base64 PNG data, with or without the
        /// data-URL prefix; the returned stream belongs to the caller, who must dispose it.
        /// </summary>
        public static MemoryStream Create(Company company, Domain.Device device, Domain.LeadTime leadTime, string image, List<GoogleDirectionsRoutesLeg> legs, EnumLeadTimeImpressionType impressionType, List<string>? observations = null)
        {
            var memoryStream = new MemoryStream();
            // A4 is 595pt wide, so left and right margins of 30pt leave 535pt of usable width; the
            // margins are given in the order left, right, top, bottom.
            var document = new Document(PageSize.A4, 30f, 30f, 75f, 20f);

            var writer = PdfWriter.GetInstance(document, memoryStream);
            // The page event has to be set before document.Open so that it is in place when the
            // first page starts.
            writer.PageEvent = new Events(company, "Rota - " + leadTime.Name, null);

            Font fontTableHead = FontFactory.GetFont("HELVETICA", 14, Font.BOLD);

            Font fontSubTableHead = FontFactory.GetFont("HELVETICA", 12, Font.BOLD);

            Font fondBold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
            Font fondRegular = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

            Font fontTableSubCell = FontFactory.GetFont("HELVETICA", 8, Font.BOLD);
            Font fontSubCell = FontFactory.GetFont("HELVETICA", 7, Font.NORMAL);

            // Open must come after PdfWriter.GetInstance and before any Add call.
            document.Open();

            var tableDetails = new PdfPTable(4)
            {
                TotalWidth = 550f,
                LockedWidth = true
            };
            // The widths are relative, and these sum to 550, so they land unscaled on the locked
            // 550pt width; each row holds two label/value pairs.
            tableDetails.SetWidths([110f, 165f, 110f, 165f]);
            tableDetails.HorizontalAlignment = Element.ALIGN_LEFT;
            tableDetails.SpacingBefore = 5f;
            tableDetails.SpacingAfter = 5f;
            document.Add(new Paragraph(new Phrase("Dados da Rota", fontTableHead)) { Alignment = Element.ALIGN_LEFT });
            tableDetails.AddCell(new PdfPCell(new Phrase(_torveRen.Resources.Tracking.TransitTime.Details.Device + ":", fondBold)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            tableDetails.AddCell(new PdfPCell(new Phrase(device.NameFormatted, fondRegular)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            tableDetails.AddCell(new PdfPCell(new Phrase(_torveRen.Resources.Tracking.TransitTime.Details.EstimatedDistance + ":", fondBold)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            tableDetails.AddCell(new PdfPCell(new Phrase(leadTime.Expected.DistanceFormatted.ToString() + " km", fondRegular)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            tableDetails.AddCell(new PdfPCell(new Phrase(_torveRen.Resources.Tracking.TransitTime.Details.EstimatedDuration + ":", fondBold)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            tableDetails.AddCell(new PdfPCell(new Phrase(leadTime.Expected.DirectionDurationFormatted.ToString(), fondRegular)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            // This blank pair pads the second row, after duration, so that expected departure and
            // arrival share the third row.
            tableDetails.AddCell(new PdfPCell(new Phrase("", fondBold)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            tableDetails.AddCell(new PdfPCell(new Phrase("", fondRegular)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            tableDetails.AddCell(new PdfPCell(new Phrase("Saída esperada:", fondBold)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            // The stored time is converted to the configured time zone and then formatted as
            // day/month/year with a 24-hour clock.
            tableDetails.AddCell(new PdfPCell(new Phrase(DateTimeUtil.ToLocal(leadTime.Expected.Departure, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy HH:mm"), fondRegular)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            tableDetails.AddCell(new PdfPCell(new Phrase("Chegada esperada:", fondBold)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            tableDetails.AddCell(new PdfPCell(new Phrase(DateTimeUtil.ToLocal(leadTime.Expected.Arrival, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy HH:mm"), fondRegular)) { Border = Rectangle.NO_BORDER, PaddingBottom = 5f });
            document.Add(tableDetails);            
            // The map section is printed only when the impression type is COMPLETE or ONLYMAP.
            if (impressionType.BelongTo(new List<Enum>{EnumLeadTimeImpressionType.COMPLETE, EnumLeadTimeImpressionType.ONLYMAP}))
            {
                document.Add(new Paragraph(new Phrase("Melhor Caminho", fontTableHead)) { Alignment = Element.ALIGN_LEFT });

                // Only the data-URL prefix is stripped before decoding; malformed base64 makes
                // Convert.FromBase64String throw a FormatException, which aborts the whole report.
                using (var stream = new MemoryStream(System.Convert.FromBase64String(image.Replace("data:image/png;base64,", string.Empty))))
                {
                    var imagePdf = Image.GetInstance(stream);
                    imagePdf.Alignment = Element.ALIGN_CENTER;
                    imagePdf.SpacingAfter = 15f;
                    // A scale of 530/width times 100 percent gives a display width of 530pt,
                    // whatever the source width, which fits within the 535pt usable width.
                    float newScale = (530 / imagePdf.Width);
                    // Width is a float, so the division is done in floating point; for example, a
                    // 1060px-wide image gives 530/1060 = 0.5, ScalePercent(50) and a display width
                    // of 530pt.
                    imagePdf.ScalePercent(newScale * 100f);
                    document.Add(imagePdf);
                }

                // This page break means the area table, when it is printed, starts on a new page
                // after the map.
                document.NewPage();
            }            
            // The area table is printed only when the impression type is COMPLETE or ONLYROUTE.
            if (impressionType.BelongTo(new List<Enum>{EnumLeadTimeImpressionType.COMPLETE, EnumLeadTimeImpressionType.ONLYROUTE}))
            {
                var tableAreas = new PdfPTable(5)
                {
                    TotalWidth = 550f,
                    LockedWidth = true
                };
                // These relative widths sum to 515 and are scaled up to 550pt; for example, the
                // first column becomes 80/515 × 550 ≈ 85.4pt.
                tableAreas.SetWidths([80f, 90f, 90f, 90f, 165f]);
                tableAreas.HorizontalAlignment = Element.ALIGN_LEFT;
                tableAreas.SpacingBefore = 15f;
                tableAreas.DefaultCell.PaddingBottom = 5f;
                // Header cells drop their left and top borders, and the last column also drops its
                // right border, so the table shows only inner vertical lines and bottom rules.
                tableAreas.AddCell(new PdfPCell(new Phrase("Nome da Área", fontTableSubCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                tableAreas.AddCell(new PdfPCell(new Phrase("Código do Cliente", fontTableSubCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                tableAreas.AddCell(new PdfPCell(new Phrase("Número da Rota", fontTableSubCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                tableAreas.AddCell(new PdfPCell(new Phrase("Observações", fontTableSubCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                tableAreas.AddCell(new PdfPCell(new Phrase("Endereço", fontTableSubCell)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5f, PaddingLeft = 5f, HorizontalAlignment = Element.ALIGN_CENTER });
                var index = 0;
                foreach (var area in leadTime.Areas)
                {
                    // A null field prints " - " so that each row still gets all five cells and the
                    // columns stay aligned; an empty string is printed as it is, not replaced.
                    tableAreas.AddCell(new PdfPCell(new Phrase(area.NameFormatted ?? " - ", fontSubCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                    tableAreas.AddCell(new PdfPCell(new Phrase(area.Code ?? " - ", fontSubCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                    tableAreas.AddCell(new PdfPCell(new Phrase(area.InvoicesFormatted ?? " - ", fontSubCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                    tableAreas.AddCell(new PdfPCell(new Phrase(area.Observation ?? " - ", fontSubCell)) { BorderWidthLeft = 0, BorderWidthTop = 0, HorizontalAlignment = Element.ALIGN_LEFT });
                    tableAreas.AddCell(new PdfPCell(new Phrase(area.Address ?? " - ", fontSubCell)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingRight = 7f, HorizontalAlignment = Element.ALIGN_LEFT });
                    index += 1;
                }
                // When there are no areas, the table is added with only its header row.
                document.Add(tableAreas);                
            }
            // This must be set before document.Close, because closing the document closes the
            // writer and, by default, the output stream too; setting Position on a closed
            // MemoryStream would then throw.
            writer.CloseStream = false;
            document.Close();
            writer.Close();
            // The stream is rewound so the caller reads the PDF from its first byte.
            memoryStream.Position = 0;
            return memoryStream;            
        }
    }
}
