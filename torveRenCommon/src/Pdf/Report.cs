/*
 * Builds an A4 PDF history report in memory for one device. The report has three parts: a
 * two-column header with the device name and date range, an image decoded from a base64 PNG data
 * URL and scaled to the body width, and a single-column table with one numbered, borderless block
 * per list item. Items are dynamic. Location and driver are read as Newtonsoft JObjects, and the
 * other fields are read through dynamic member access. The returned stream is left open and
 * rewound for the caller.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf {
	public partial class Report
	{
		public static MemoryStream History(Company company, string title, string deviceName, string startDate, string endDate, string image, List<dynamic> list, bool simplified, bool groupByIgnition)
		{
			var output = new MemoryStream();

			// iTextSharp takes the margins in the order left, right, top, bottom, so the top
			// margin is 75 points and the bottom margin is 20.
			Document document = new Document(PageSize.A4, 30, 30, 75, 20);
			PdfWriter writer = PdfWriter.GetInstance(document, output);
			writer.PageEvent = new Events(company, title, null);

			Font bold = FontFactory.GetFont("HELVETICA", 10, Font.BOLD);
			Font normal = FontFactory.GetFont("HELVETICA", 10, Font.NORMAL);

			document.Open();

			PdfPTable header = new PdfPTable(2)
			{
				TotalWidth = 500f,
				LockedWidth = true,
			};
			// The relative widths 100 and 400 add up to the locked total width of 500.
			float[] columns = new float[2] { 100f, 400f };
			header.SetWidths(columns);
			header.HorizontalAlignment = Element.ALIGN_LEFT;
			header.DefaultCell.Border = 0;
			header.SpacingBefore = 50;
			header.SpacingAfter = 10;

			header.AddCell(new Phrase(Resources.Tracking.Reports.History.ForVehicle, bold));
			header.AddCell(new Phrase(deviceName, normal));

			header.AddCell(new Phrase(Resources.Tracking.Reports.History.BetweenDates, bold));
			var interval = new Phrase(startDate + " ", normal);
			interval.Add(new Phrase(Resources.Tracking.Reports.History.And, bold));
			interval.Add(new Phrase(" " + endDate, normal));
			header.AddCell(interval);

			document.Add(header);

			// Only the PNG data URL prefix is removed before decoding. Any other prefix, or
			// invalid base64, makes FromBase64String throw.
			using (var ms = new MemoryStream(Convert.FromBase64String(image.Replace("data:image/png;base64,", String.Empty))))
			{
				var imagem = Image.GetInstance(ms);
				imagem.Alignment = Element.ALIGN_CENTER;
				imagem.SpacingAfter = 15;

				// The image is scaled to 530 points, the same width as the body table. For
				// example, an image 1060 units wide gives 0.5, which becomes ScalePercent(50).
				float imagePercentage = 530 / imagem.Width;
				imagem.ScalePercent(imagePercentage * 100);

				document.Add(imagem);
			}

			var body = new PdfPTable(1)
			{
				TotalWidth = 530f,
				LockedWidth = true,
				SpacingBefore = 15
			};

			int index = 1;

			foreach (var item in list)
			{
				PdfPTable position = new PdfPTable(1)
				{
					TotalWidth = 500f,
					LockedWidth = true
				};

				columns = new float[1] { 500 };
				position.SetWidths(columns);
				position.HorizontalAlignment = Element.ALIGN_LEFT;
				position.DefaultCell.Border = 0;

				var p = new PdfPCell(new Phrase(index.ToString()+")", bold));
				p.Border = 0;
				position.AddCell(p);
				index++;

				// A missing ignition flag counts as off, so with groupByIgnition set that item
				// also shows its stopped time.
				bool ignition = item.Ignition.Flag?.Value ?? false;
				var vehicle = item.Location as Newtonsoft.Json.Linq.JObject;
				// If there is no location object or no FullAddress, the address falls back to "-".
				var address = vehicle != null && vehicle["FullAddress"] != null ? vehicle["FullAddress"].ToString() : "-";
				var driver = item.Driver as Newtonsoft.Json.Linq.JObject;
				var driverName = driver != null && driver["Name"] != null ? driver["Name"].ToString() : "-";
				// If the position time is missing, the date is shown as "-".
				string dateString = item.LocalPositionDateTime?.Value?.ToString("dd/MM/yyyy HH:mm:ss") ?? "-";

				if (simplified)
				{
					var phrase = new Phrase("Data ", bold);
					phrase.Add(new Phrase(dateString, normal));
					phrase.Add(new Phrase("     Velocidade ", bold));
					phrase.Add(new Phrase($"{item.Telemetry.Speed} Km/h", normal));
					phrase.Add(new Phrase("     Endereço ", bold));
					phrase.Add(new Phrase(address ?? "", normal));

					// The stopped time is appended only when grouping by ignition and the ignition
					// is off.
					if (groupByIgnition && !ignition)
					{
						phrase.Add(new Phrase("     Tempo Parado ", bold));
						phrase.Add(new Phrase($"{item.StoppedTime}", normal));
					}

					var p2 = new PdfPCell(phrase);
					p2.Border = 0;
					position.AddCell(p2);
				}
				else
				{
					var phrase = new Phrase("Veículo ", bold);
					phrase.Add(new Phrase(ignition ? Resources.Tracking.Reports.History.On : Resources.Tracking.Reports.History.Off, normal));
					phrase.Add(new Phrase("     Velocidade ", bold));
					phrase.Add(new Phrase($"{item.Telemetry.Speed} Km/h", normal));

					phrase.Add(new Phrase("     Endereço ", bold));
					phrase.Add(new Phrase($"{address} ({item.Telemetry.Latitude},{item.Telemetry.Longitude})", normal));

					// driverName is "-" when there is no driver, so this label is skipped only
					// when the Name value itself is an empty string.
					if (driverName != "")
					{
						phrase.Add(new Phrase("     Motorista ", bold));
						phrase.Add(new Phrase(driverName, normal));
					}

					phrase.Add(new Phrase("     Data ", bold));
					phrase.Add(new Phrase(dateString, normal));

					phrase.Add(new Phrase("     Odômetro ", bold));
					// The odometer is rounded to two decimals and shows 0 when absent.
					phrase.Add(new Phrase($"{(item.Telemetry?.Odometer?.Value != null ? Math.Round((double)item.Telemetry.Odometer.Value, 2) : 0)}", normal));

					phrase.Add(new Phrase("     Bateria ", bold));

					// The input voltage is rounded to two decimals and left blank when absent.
					string powerVoltage = item.Info?.InputVoltage?.Value != null ? Math.Round((double)item.Info.InputVoltage.Value, 2).ToString() : "";
					powerVoltage ??= "";

					phrase.Add(new Phrase(powerVoltage, normal));

					if (groupByIgnition && !ignition)
					{
						phrase.Add(new Phrase("     Tempo Parado ", bold));
						phrase.Add(new Phrase($"{item.StoppedTime}", normal));
					}

					var p2 = new PdfPCell(phrase);
					p2.Border = 0;
					position.AddCell(p2);
				}

				body.AddCell(position);
			}

			document.Add(body);

			// This keeps the MemoryStream open after the writer closes, because otherwise closing
			// the document would also close the stream being returned.
			writer.CloseStream = false;

			document.Close();
			writer.Close();

			// The stream is rewound so the caller reads the PDF from its first byte.
			output.Position = 0;

			return output;
        }
    }
}
