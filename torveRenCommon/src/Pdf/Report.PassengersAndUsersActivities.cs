/*
 * Renders two landscape A4 PDF reports into memory: a per-vehicle passenger listing and a per-user
 * access count. Each method follows the same sequence: it creates a document bound to a fresh
 * MemoryStream and attaches an Events page handler built from the company and title. It then opens
 * the document, adds a two-column period header and a data table filled from the rows in list, and
 * closes everything while leaving the stream open and rewound for the caller.
 */
using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
	public partial class Report
	{
		/// <summary>
		/// Each row in list is indexed as item[0] to item[3] through dynamic binding, so a short or
		/// non-indexable row fails only at run time when it is reached. An empty list yields a
		/// table holding just its header row.
		/// </summary>
		public static MemoryStream Passengers(Company company, string title, string startDate, string endDate, List<dynamic> list)
		{
			MemoryStream stream = new MemoryStream();

			// Margins are left 30, right 30, top 75 and bottom 20 points; the rotated A4 page is
			// 842 points wide, leaving 782 points, so the fixed 765-point table fits.
			Document doc = new Document(PageSize.A4.Rotate(), 30f, 30f, 75, 20);

			PdfWriter writer = PdfWriter.GetInstance(doc, stream);
			// The handler must be attached before doc.Open so it receives events for the first
			// page too.
			writer.PageEvent = new Events(company, title);

			Font fonteTitulo = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
			Font fonteCorpo = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

			doc.Open();

			#region TOP
			PdfPTable tbHeader = new PdfPTable(2);
			tbHeader.TotalWidth = 500;
			tbHeader.LockedWidth = true;

			// These widths add up to the locked 500-point total, so they act as absolute sizes:
			// 100 points for the label and 400 for the period.
			float[] largura = new float[] { 100f, 400f };
			tbHeader.SetWidths(largura);
			tbHeader.HorizontalAlignment = Element.ALIGN_LEFT;
			tbHeader.DefaultCell.Border = 0;
			tbHeader.SpacingBefore = 50f;
			tbHeader.SpacingAfter = 10f;

			tbHeader.AddCell(new Phrase(Resources.Tracking.Reports.Detailed.BetweenDates, fonteTitulo));
			// Builds "startDate And endDate" with only the connector word in bold; the spaces sit
			// inside the date phrases.
			Phrase piece = new Phrase(startDate + " ", fonteCorpo);
			piece.Add(new Phrase(Resources.Tracking.Reports.Detailed.And, fonteTitulo));
			piece.Add(new Phrase(" " + endDate, fonteCorpo));
			Phrase periodo = piece;
			tbHeader.AddCell(periodo);

			doc.Add(tbHeader);
			#endregion

			#region TABLE
			PdfPTable table = new PdfPTable(4);
			table.TotalWidth = 765;
			table.LockedWidth = true;
			// Widths are relative and are scaled to 765 points. For example, 250/700 × 765 ≈ 273
			// points for the first column.
			table.SetWidths(new float[] { 250f, 200f, 150f, 100f });
			table.HorizontalAlignment = Element.ALIGN_LEFT;
			table.SpacingBefore = 15;
			table.DefaultCell.PaddingBottom = 5;

			// Header cells drop the left and top borders, and the last cell also drops its right
			// border. This leaves a rule under the headings and vertical lines between columns.
			table.AddCell(new PdfPCell(new Phrase("Veículo", fonteTitulo)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			table.AddCell(new PdfPCell(new Phrase("Passageiro", fonteTitulo)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			table.AddCell(new PdfPCell(new Phrase("N° Identificação", fonteTitulo)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			table.AddCell(new PdfPCell(new Phrase("Data", fonteTitulo)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

			foreach (var item in list)
			{
				// Body cells also drop the bottom border, so rows are separated only by the column
				// dividers.
				table.AddCell(new PdfPCell(new Phrase(item[0], fonteCorpo)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
				table.AddCell(new PdfPCell(new Phrase(item[1], fonteCorpo)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
				table.AddCell(new PdfPCell(new Phrase(item[2], fonteCorpo)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
				table.AddCell(new PdfPCell(new Phrase(item[3], fonteCorpo)) { BorderWidthLeft = 0, BorderWidthRight = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 7, HorizontalAlignment = Element.ALIGN_CENTER });
			}

			doc.Add(table);
			#endregion

			// This must be set before doc.Close, because closing the document closes the writer,
			// which would otherwise also close the MemoryStream returned below.
			writer.CloseStream = false;
			doc.Close();
			writer.Close();

			// Rewinds the stream so the caller reads the PDF from its first byte; the caller owns
			// and disposes the stream.
			stream.Position = 0;

			return stream;
		}

		public static MemoryStream UsersActivities(Company company, string title, string startDate, string endDate, List<dynamic> list)
		{
			MemoryStream stream = new MemoryStream();

			Document doc = new Document(PageSize.A4.Rotate(), 30f, 30f, 75, 20);

			PdfWriter writer = PdfWriter.GetInstance(doc, stream);
			writer.PageEvent = new Events(company, title);

			Font fonteTitulo = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
			Font fonteCorpo = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

			doc.Open();

			#region TOP
			PdfPTable tbHeader = new PdfPTable(2);
			tbHeader.TotalWidth = 500;
			tbHeader.LockedWidth = true;

			float[] largura = new float[] { 100f, 400f };
			tbHeader.SetWidths(largura);
			tbHeader.HorizontalAlignment = Element.ALIGN_LEFT;
			tbHeader.DefaultCell.Border = 0;
			tbHeader.SpacingBefore = 50f;
			tbHeader.SpacingAfter = 10f;

			tbHeader.AddCell(new Phrase(Resources.Tracking.Reports.Detailed.BetweenDates, fonteTitulo));
			Phrase piece = new Phrase(startDate + " ", fonteCorpo);
			piece.Add(new Phrase(Resources.Tracking.Reports.Detailed.And, fonteTitulo));
			piece.Add(new Phrase(" " + endDate, fonteCorpo));
			Phrase periodo = piece;
			tbHeader.AddCell(periodo);

			doc.Add(tbHeader);
			#endregion

			#region TABLE
			PdfPTable table = new PdfPTable(2);
			table.TotalWidth = 765;
			table.LockedWidth = true;
			// The ratio 350:100 scaled to 765 points gives columns of 595 and 170 points.
			table.SetWidths(new float[] { 350f, 100f });
			table.HorizontalAlignment = Element.ALIGN_LEFT;
			table.SpacingBefore = 15;
			table.DefaultCell.PaddingBottom = 5;

			table.AddCell(new PdfPCell(new Phrase("Nome", fonteTitulo)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });
			table.AddCell(new PdfPCell(new Phrase("Acessos", fonteTitulo)) { BorderWidthLeft = 0, BorderWidthTop = 0, PaddingBottom = 5, PaddingLeft = 5, HorizontalAlignment = Element.ALIGN_CENTER });

			foreach (var item in list)
			{
				table.AddCell(new PdfPCell(new Phrase(item[0], fonteCorpo)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, HorizontalAlignment = Element.ALIGN_LEFT });
				// The count column reads item[3], so rows must still carry four entries even
				// though item[1] and item[2] are ignored here.
				table.AddCell(new PdfPCell(new Phrase(item[3], fonteCorpo)) { BorderWidthLeft = 0, BorderWidthTop = 0, BorderWidthBottom = 0, PaddingRight = 5, HorizontalAlignment = Element.ALIGN_LEFT });
			}

			doc.Add(table);
			#endregion

			writer.CloseStream = false;
			doc.Close();
			writer.Close();

			stream.Position = 0;

			return stream;
		}
	}
}
