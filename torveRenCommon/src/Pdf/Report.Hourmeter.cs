/*
 * Builds an hourmeter report as a landscape A4 PDF in memory with iTextSharp and returns the
 * stream rewound to its start. Hourmeter first writes a borderless two-column block naming the
 * device and the date range, then a seven-column table with a header row and one row per list
 * item, copying each item's string values as given. The page event handler is built from the
 * company and title and attached before the document opens. The last item's row is set in bold.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Resources.Tracking.Reports;
using Reports = _torveRen.Resources.Tracking.Reports;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    public partial class Report
    {
		public static MemoryStream Hourmeter(Company company, string title, string deviceName, string startDate, string endDate, List<DeviceReportHourmeterData> list)
		{
			MemoryStream memoryStream = new MemoryStream();
			// Rotate makes the page landscape; the margins are left 30, right 30, top 75 and
			// bottom 20 points.
			var document = new Document(PageSize.A4.Rotate(), 30, 30, 75, 20);
			var pdfWriter = PdfWriter.GetInstance(document, memoryStream);
			// Assigned before Open so the handler is already attached when the first page starts.
			pdfWriter.PageEvent = new Events(company, title);

			var fontTitle = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
			var font = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);
			var fontBold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);

			document.Open();

			var table = new PdfPTable(2)
			{
				TotalWidth = 500,
				LockedWidth = true
			};

			// These widths add up to 500, the same as the locked TotalWidth, so no scaling occurs.
			var tableWidths = new float[] { 100f, 400f };
			table.SetWidths(tableWidths);
			table.HorizontalAlignment = 0;
			table.DefaultCell.Border = Rectangle.NO_BORDER;
			table.SpacingBefore = 50;
			table.SpacingAfter = 10;

			table.AddCell(new Phrase(Reports.Detailed.ForVehicle, fontTitle));
			table.AddCell(new Phrase(deviceName, font));
			table.AddCell(new Phrase(Reports.Detailed.BetweenDates, fontTitle));

			// The start and end dates use the normal font and the connecting word uses the bold
			// title font, all in one cell.
			Phrase phraseDates = new Phrase(startDate + " ", font);
			phraseDates.Add(new Phrase(Reports.Detailed.And, fontTitle));
			phraseDates.Add(new Phrase(" " + endDate, font));

			table.AddCell(phraseDates);
			document.Add(table);

			// SetWidths treats these as relative widths, and they add up to 770 against a locked
			// total of 765. Each column is therefore scaled by 765/770, so 105 becomes about 104.3
			// points.
			var tableWidthList = new List<float>() { 105f, 105f, 110f, 110f, 120f, 125f, 95f };
			var tableListReport = new PdfPTable(tableWidthList.Count)
			{
				TotalWidth = 765,
				LockedWidth = true
			};

			tableListReport.SetWidths(tableWidthList.ToArray());
			tableListReport.HorizontalAlignment = 0;
			tableListReport.SpacingBefore = 15;
			tableListReport.DefaultCell.PaddingBottom = 5;

			// Header cells drop their left and top borders and keep only the right and bottom
			// lines. Their labels are fixed strings, not resource values.
			tableListReport.AddCell(new PdfPCell(new Phrase("Inicio", fontTitle)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			tableListReport.AddCell(new PdfPCell(new Phrase("Fim", fontTitle)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			tableListReport.AddCell(new PdfPCell(new Phrase("Ignição Ligada", fontTitle)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			tableListReport.AddCell(new PdfPCell(new Phrase("Motor Ligado", fontTitle)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			tableListReport.AddCell(new PdfPCell(new Phrase("Em Movimento", fontTitle)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			tableListReport.AddCell(new PdfPCell(new Phrase("Km Rodado", fontTitle)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			tableListReport.AddCell(new PdfPCell(new Phrase("Velocidade Média", fontTitle)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

			// The count starts at 1 so that it equals list.Count on the final item. With three
			// items, only the third row is bold. An empty list leaves just the header row.
			int count = 1;

			foreach (var item in list)
			{
				var isLast = count == list.Count;

				// Data cells also drop the bottom border, so rows are divided only by the cells'
				// right borders. Time columns are centred and the figures are right-aligned with 7
				// points of padding.
				tableListReport.AddCell(new PdfPCell(new Phrase(item.Start, isLast ? fontBold : font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_CENTER });

				tableListReport.AddCell(new PdfPCell(new Phrase(item.End, isLast ? fontBold : font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_CENTER });

				tableListReport.AddCell(new PdfPCell(new Phrase(item.IgnitionOn, isLast ? fontBold : font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });

				tableListReport.AddCell(new PdfPCell(new Phrase(item.EngineOn, isLast ? fontBold : font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });

				tableListReport.AddCell(new PdfPCell(new Phrase(item.Moving, isLast ? fontBold : font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });

				tableListReport.AddCell(new PdfPCell(new Phrase(item.Distance, isLast ? fontBold : font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });

				tableListReport.AddCell(new PdfPCell(new Phrase(item.AverageSpeed, isLast ? fontBold : font)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_RIGHT });

				count++;
			}
			document.Add(tableListReport);

			// Without this, closing the document would also close memoryStream, and the caller
			// could no longer read it.
			pdfWriter.CloseStream = false;
			document.Close();
			pdfWriter.Close();
			// Rewinds the stream so the caller reads from the first byte. The caller is
			// responsible for disposing it.
			memoryStream.Position = 0;
			return memoryStream;
		}
	}
}
