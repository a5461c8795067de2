/*
 * Builds two Excel reports in memory with EPPlus: a device listing and a driver journey report.
 * Each method creates a package with one worksheet and writes a bold, merged title. It then adds a
 * header row in white bold text on a black fill, writes one data row per input item, auto-fits the
 * used columns and calls InsertLogo with the company. Finally it saves the package and copies the
 * package stream into a new MemoryStream, which it returns.
 */
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using System.Text.Json.Nodes;

namespace _torveRen.Common.Excel
{
	public partial class Report : ExcelBase
	{
		/// <summary>
		/// Each list element is read by position, so it must expose indexes 0 to 8 in the order of
		/// the header columns. Excel forbids slashes in sheet names, so the sheet keeps the raw
		/// title and only the visible heading swaps hyphens for slashes.
		/// </summary>
		public static MemoryStream Devices(Company company, string title, List<dynamic> list)
		{
			MemoryStream mem = new MemoryStream();

			using (ExcelPackage pck = new ExcelPackage())
			{
				var ws = pck.Workbook.Worksheets.Add(title);

				ws.Cells[1, 1].Value = title.Replace("-", "/");
				ws.Cells[1, 1, 1, 5].Merge = true;
				ws.Cells[1, 1, 1, 5].Style.Font.Bold = true;
				ws.Cells[1, 1, 1, 5].Style.Font.Size = 16;

				// The header sits on row 6, so rows 2 to 5 stay empty above the table.
				ws.Cells[6, 1].Value = "Grupo/Frota";
				ws.Cells[6, 2].Value = "Empresa";
				ws.Cells[6, 3].Value = "Placa";
				ws.Cells[6, 4].Value = "Nome";
				ws.Cells[6, 5].Value = "Tipo";
				ws.Cells[6, 6].Value = "Renavam";
				ws.Cells[6, 7].Value = "N° Série";
				ws.Cells[6, 8].Value = "Componentes";
				ws.Cells[6, 9].Value = "Instalação";

				using (var range = ws.Cells[6, 1, 6, 9])
				{
					range.Style.Font.Bold = true;
					range.Style.Fill.PatternType = ExcelFillStyle.Solid;
					range.Style.Fill.BackgroundColor.SetColor(Color.Black);
					range.Style.Font.Color.SetColor(Color.White);
				}

				// Data starts directly under the header, so the third item lands on row 9.
				int index = 7;
				foreach (dynamic o in list)
				{
					ws.Cells[index, 1].Value = o[0]; //Grupo
					ws.Cells[index, 2].Value = o[1]; //Empresa
					ws.Cells[index, 3].Value = o[2]; //Placa
					ws.Cells[index, 4].Value = o[3]; //Name
					ws.Cells[index, 5].Value = o[4]; //Tipo
					ws.Cells[index, 6].Value = o[5]; //Renavam
					ws.Cells[index, 7].Value = o[6]; //Número
					ws.Cells[index, 8].Value = o[7]; //Componentes
					ws.Cells[index, 9].Value = o[8]; //Instalação
					index++;
				}

				// Auto-fit runs after all values are written so widths reflect the data.
				for (var i = 1; i <= 9; i++) ws.Column(i).AutoFit();

				InsertLogo(company, ws);

				// Save writes the workbook into pck.Stream, which is rewound to the start so
				// CopyTo copies it all before the package is disposed. After the copy, mem's
				// position is at its end, so a caller must reset it before reading.
				pck.Save();

				pck.Stream.Position = 0;
				pck.Stream.CopyTo(mem);
			}

			return mem;
		}

		/// <summary>
		/// The worksheet is named after the driver, and the period dates are written exactly as the
		/// strings passed in.
		/// </summary>
		public static MemoryStream DriverTrip(Company company, Domain.Driver driver, string startDate, string endDate, List<DeviceMetric> list)
		{
			MemoryStream mem = new MemoryStream();

			using (ExcelPackage pck = new ExcelPackage())
			{
				var ws = pck.Workbook.Worksheets.Add(driver.Name);

				ws.Cells[1, 1].Value = "Relatório de Jornada";
				ws.Cells[1, 1, 1, 9].Merge = true;
				ws.Cells[1, 1, 1, 9].Style.Font.Bold = true;
				ws.Cells[1, 1, 1, 9].Style.Font.Size = 16;

				ws.Cells[3, 1].Value = "Motorista";
				ws.Cells[3, 1].Style.Font.Bold = true;
				ws.Cells[3, 2].Value = driver.Name;
				ws.Cells[3, 2, 3, 9].Merge = true;

				ws.Cells[4, 1].Value = "CPF";
				ws.Cells[4, 1].Style.Font.Bold = true;
				ws.Cells[4, 2].Value = driver.Document;
				ws.Cells[4, 2, 4, 9].Merge = true;

				ws.Cells[5, 1].Value = "Período";
				ws.Cells[5, 1].Style.Font.Bold = true;
				ws.Cells[5, 2].Value = startDate;
				ws.Cells[5, 3].Value = "até";
				ws.Cells[5, 3].Style.Font.Bold = true;
				ws.Cells[5, 4].Value = endDate;

				ws.Cells[7, 1].Value = "Hora Início";
				ws.Cells[7, 2].Value = "Hora Termino";
				ws.Cells[7, 3].Value = "Posição Início";
				ws.Cells[7, 4].Value = "Posição Termino";

				using (var range = ws.Cells[7, 1, 7, 4])
				{
					range.Style.Font.Bold = true;
					range.Style.Fill.PatternType = ExcelFillStyle.Solid;
					range.Style.Fill.BackgroundColor.SetColor(Color.Black);
					range.Style.Font.Color.SetColor(Color.White);
				}

				int index = 8;
				foreach (DeviceMetric item in list)
				{
					// Metrics without directions are skipped and index advances only for written
					// rows, so no blank rows appear.
					if (item.Directions.Count > 0)
					{

						DeviceDirection first = item.Directions.First();
						DeviceDirection last = item.Directions.Last();

						// Both times are read through .Value, so every written metric needs them
						// set.
						ws.Cells[index, 1].Value = item.LocalStartTime.Value.ToString("dd/MM/yyyy HH:mm");
						ws.Cells[index, 2].Value = item.LocalEndTime.Value.ToString("dd/MM/yyyy HH:mm");
						// The first and last direction points give the start and end positions as
						// "latitude, longitude".
						ws.Cells[index, 3].Value = $"{first.Point.Latitude}, {first.Point.Longitude}";
						ws.Cells[index, 4].Value = $"{last.Point.Latitude}, {last.Point.Longitude}";

						index++;
					}
				}

				using (var range = ws.Cells[index, 1, index, 4])
				{
					range.Style.Font.Bold = true;
				}

				for (var i = 1; i <= 4; i++) ws.Column(i).AutoFit();

				InsertLogo(company, ws);

				pck.Save();

				pck.Stream.Position = 0;
				pck.Stream.CopyTo(mem);
			}

			return mem;
		}
	}
}
