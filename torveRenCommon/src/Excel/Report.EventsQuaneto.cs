/*
 * Builds Excel workbooks in memory with EPPlus for three reports: device events, passengers and
 * user activities. Each method lays out the same frame: a merged title in row 1, the date range in
 * row 3 and a black header band in row 5. It then writes one row per list item from row 6, bolds
 * the row after the data, autofits columns, adds the company logo and copies the saved package
 * into a new MemoryStream. The methods share no state, so they can be called in any order.
 */
using _torveRen.Resources.Tracking.Reports;
using _torveRen.Common.Domain;
using System.Drawing;
using _torveRen.Common.Data.Device;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Reports = _torveRen.Resources.Tracking.Reports;

namespace _torveRen.Common.Excel {
	public partial class Report : ExcelBase {

		/// <summary>
		/// Returns a new stream holding the finished workbook, while the package itself is disposed
		/// at the end of the using block.
		/// </summary>
		public static MemoryStream EventsQuaneto(Company company, string title, string startDate, string endDate, List<DeviceEventReport> list) {
			MemoryStream stream = new MemoryStream();

			using (ExcelPackage p = new ExcelPackage()) {
				// The title is also the worksheet name, so it must be a name Excel accepts as a
				// sheet name.
				ExcelWorksheet ws = p.Workbook.Worksheets.Add(title);

				ws.Cells[1, 1].Value = title;
				ws.Cells[1, 1, 1, 8].Merge = true;
				ws.Cells[1, 1, 1, 8].Style.Font.Bold = true;
				ws.Cells[1, 1, 1, 8].Style.Font.Size = 16;

				// The range reads as "between startDate and endDate" across cells A3 to D3, with
				// the date strings written exactly as passed in.
				ws.Cells[3, 1].Value = Reports.Detailed.BetweenDates;
				ws.Cells[3, 1].Style.Font.Bold = true;
				ws.Cells[3, 2].Value = startDate;
				ws.Cells[3, 3].Value = Reports.Detailed.And;
				ws.Cells[3, 3].Style.Font.Bold = true;
				ws.Cells[3, 4].Value = endDate;

				list.FirstOrDefault(x => !string.IsNullOrEmpty(x.TotalTime));

				// The header band spans columns 1 to 13, matching the thirteen header cells
				// written below.
				using (var cells = ws.Cells[5, 1, 5, 13]) {
					cells.Style.Font.Bold = true;
					cells.Style.Fill.PatternType = ExcelFillStyle.Solid;
					cells.Style.Fill.BackgroundColor.SetColor(Color.Black);
					cells.Style.Font.Color.SetColor(Color.White);
				}

				//CABEÇALHO
				ws.Cells[5, 1].Value = "Veículo";
				ws.Cells[5, 2].Value = "Motorista";
				ws.Cells[5, 3].Value = "Grupo de Veículos";
				ws.Cells[5, 4].Value = "Ignição";
				ws.Cells[5, 5].Value = "Origem";
				ws.Cells[5, 6].Value = "Destino";
				ws.Cells[5, 7].Value = "Status Moni.";
				ws.Cells[5, 8].Value = "N° Moni.";
				ws.Cells[5, 9].Value = "Área de Controle";
				ws.Cells[5, 10].Value = "Tipo";
				ws.Cells[5, 11].Value = "Excesso";
				ws.Cells[5, 12].Value = "Tempo Total";
				ws.Cells[5, 13].Value = "Data";

				//INFORMAÇÕES
				int Rowcount = 6;

				// Rows follow list order starting at row 6, so three events fill rows 6 to 8.
				foreach (DeviceEventReport data in list) {
					ws.Cells[Rowcount, 1].Value = data.Device;
					ws.Cells[Rowcount, 2].Value = data.Driver;
					ws.Cells[Rowcount, 3].Value = data.DeviceGroup;
					ws.Cells[Rowcount, 4].Value = data.Ignition;
					ws.Cells[Rowcount, 5].Value = data.Origin;
					ws.Cells[Rowcount, 6].Value = data.Destiny;
					ws.Cells[Rowcount, 7].Value = data.MonitoringStatus;
					ws.Cells[Rowcount, 8].Value = data.MonitoringNumber;
					ws.Cells[Rowcount, 9].Value = data.Area;
					ws.Cells[Rowcount, 10].Value = data.Type;
					// The Excesso column is derived from the same Type value as column 10 rather
					// than from a field of its own.
					ws.Cells[Rowcount, 11].Value = Common.Text.Text.OnlyNumbers(data.Type, "");
					ws.Cells[Rowcount, 12].Value = data.TotalTime;
					ws.Cells[Rowcount, 13].Value = data.DateTime;
					Rowcount++;
				}

				//TOTAIS
				int totalColumns = 13;

				// After the loop Rowcount points one past the last data row, so this bolds an
				// empty row: row 9 for three events, or row 6 for an empty list.
				using (var cells = ws.Cells[Rowcount, 1, Rowcount, totalColumns]) {
					cells.Style.Font.Bold = true;
				}

				// AutoFit runs after all values are written so the widths reflect the data as well
				// as the headers.
				for (int i = 1; i <= totalColumns; i++) {
					ws.Column(i).AutoFit();
				}

				InsertLogo(company, ws);

				// Save writes the package into p.Stream, which is why the copy below must come
				// after it.
				p.Save();

				// Rewinding first makes CopyTo copy the whole package, and CopyTo leaves the
				// returned stream positioned at its end, so callers must rewind it before reading.
				p.Stream.Position = 0L;
				p.Stream.CopyTo(stream);
			}

			return stream;
		}

		/// <summary>
		/// Each list item is read by index, and items 0 to 3 fill the vehicle, passenger,
		/// identification and date columns.
		/// </summary>
		public static MemoryStream Passengers(Company company, string title, string startDate, string endDate, List<dynamic> list) {
			MemoryStream stream = new MemoryStream();

			using (ExcelPackage p = new ExcelPackage()) {
				ExcelWorksheet ws = p.Workbook.Worksheets.Add(title);

				ws.Cells[1, 1].Value = title;
				ws.Cells[1, 1, 1, 8].Merge = true;
				ws.Cells[1, 1, 1, 8].Style.Font.Bold = true;
				ws.Cells[1, 1, 1, 8].Style.Font.Size = 16;

				ws.Cells[3, 1].Value = Reports.Detailed.BetweenDates;
				ws.Cells[3, 1].Style.Font.Bold = true;
				ws.Cells[3, 2].Value = startDate;
				ws.Cells[3, 3].Value = Reports.Detailed.And;
				ws.Cells[3, 3].Style.Font.Bold = true;
				ws.Cells[3, 4].Value = endDate;

				using (var cells = ws.Cells[5, 1, 5, 4]) {
					cells.Style.Font.Bold = true;
					cells.Style.Fill.PatternType = ExcelFillStyle.Solid;
					cells.Style.Fill.BackgroundColor.SetColor(Color.Black);
					cells.Style.Font.Color.SetColor(Color.White);
				}

				//CABEÇALHO
				ws.Cells[5, 1].Value = "Veículo";
				ws.Cells[5, 2].Value = "Passageiro";
				ws.Cells[5, 3].Value = "N° Identificação";
				ws.Cells[5, 4].Value = "Data";

				//INFORMAÇÕES
				int Rowcount = 6;

				// With dynamic, a missing index or a non-indexable item fails only at runtime, on
				// the row that hits it.
				foreach (dynamic data in list) {
					ws.Cells[Rowcount, 1].Value = data[0];
					ws.Cells[Rowcount, 2].Value = data[1];
					ws.Cells[Rowcount, 3].Value = data[2];
					ws.Cells[Rowcount, 4].Value = data[3];
					Rowcount++;
				}

				//TOTAIS
				using (var cells = ws.Cells[Rowcount, 1, Rowcount, 9]) {
					cells.Style.Font.Bold = true;
				}

				for (int i = 1; i <= 6; i++) {
					ws.Column(i).AutoFit();
				}

				InsertLogo(company, ws);

				p.Save();

				p.Stream.Position = 0L;
				p.Stream.CopyTo(stream);
			}

			return stream;
		}

		/// <summary>
		/// Only two columns are written: the name from item index 0 and the access count from index
		/// 3.
		/// </summary>
		public static MemoryStream UsersActivities(Company company, string title, string startDate, string endDate, List<dynamic> list) {
			MemoryStream stream = new MemoryStream();

			using (ExcelPackage p = new ExcelPackage()) {
				ExcelWorksheet ws = p.Workbook.Worksheets.Add(title);

				ws.Cells[1, 1].Value = title;
				ws.Cells[1, 1, 1, 8].Merge = true;
				ws.Cells[1, 1, 1, 8].Style.Font.Bold = true;
				ws.Cells[1, 1, 1, 8].Style.Font.Size = 16;

				ws.Cells[3, 1].Value = Reports.Detailed.BetweenDates;
				ws.Cells[3, 1].Style.Font.Bold = true;
				ws.Cells[3, 2].Value = startDate;
				ws.Cells[3, 3].Value = Reports.Detailed.And;
				ws.Cells[3, 3].Style.Font.Bold = true;
				ws.Cells[3, 4].Value = endDate;

				using (var cells = ws.Cells[5, 1, 5, 2]) {
					cells.Style.Font.Bold = true;
					cells.Style.Fill.PatternType = ExcelFillStyle.Solid;
					cells.Style.Fill.BackgroundColor.SetColor(Color.Black);
					cells.Style.Font.Color.SetColor(Color.White);
				}

				//CABEÇALHO
				ws.Cells[5, 1].Value = "Nome";
				ws.Cells[5, 2].Value = "Acessos";

				//INFORMAÇÕES
				int Rowcount = 6;

				foreach (dynamic data in list) {
					ws.Cells[Rowcount, 1].Value = data[0];
					// Indexes 1 and 2 of each item are skipped, so items need at least four
					// elements even though only two are shown.
					ws.Cells[Rowcount, 2].Value = data[3];
					Rowcount++;
				}

				//TOTAIS
				using (var cells = ws.Cells[Rowcount, 1, Rowcount, 2]) {
					cells.Style.Font.Bold = true;
				}

				for (int i = 1; i <= 2; i++) {
					ws.Column(i).AutoFit();
				}

				InsertLogo(company, ws);

				p.Save();

				p.Stream.Position = 0L;
				// Copies the package the same way as the other two methods, so the returned stream
				// again needs rewinding before it is read.
				p.Stream.CopyTo(stream);
			}

			return stream;
		}
	}
}
