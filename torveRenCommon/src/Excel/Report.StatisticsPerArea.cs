/*
 * Builds an Excel workbook in memory and returns it as a stream. The single sheet holds a title, a
 * period line, a ten-column header and one row per item in metrics. Each item is read through
 * dynamic binding. Columns are then auto-fitted and the company logo is inserted before the
 * package is saved and copied out.
 */
using System.Drawing;
using _torveRen.Common.Domain;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace _torveRen.Common.Excel;

public partial class Report : ExcelBase
{
  /// <summary>
  /// Each item in metrics must expose the ten members read below, and each of those must have a
  /// Value member; a missing one throws at run time. startDate and endDate are written exactly as
  /// given.
  /// </summary>
  public static MemoryStream StatisticsPerArea(Company company, string title, string startDate, string endDate, List<object> metrics)
  {
		var output = new MemoryStream();
		using (ExcelPackage xlPackage = new ExcelPackage())
		{
			var worksheet = xlPackage.Workbook.Worksheets.Add("Múltiplos");

			worksheet.Cells[1, 1].Value = title;
			// The merge spans columns 1 to 10, the same width as the header row.
			worksheet.Cells[1, 1, 1, 10].Merge = true;
			worksheet.Cells[1, 1, 1, 10].Style.Font.Bold = true;
			worksheet.Cells[1, 1, 1, 10].Style.Font.Size = 16;

			worksheet.Cells[4, 1].Value = "Período";
			worksheet.Cells[4, 1].Style.Font.Bold = true;
			worksheet.Cells[4, 2].Value = startDate;
			worksheet.Cells[4, 3].Value = "até";
			worksheet.Cells[4, 3].Style.Font.Bold = true;
			worksheet.Cells[4, 4].Value = endDate;

			// c moves through the columns left to right, so the header order here must match the
			// order in which each data row writes its values.
			int c = 1;
			worksheet.Cells[6, c].Value = "Área"; c += 1;
			worksheet.Cells[6, c].Value = "Máquina"; c += 1;
			worksheet.Cells[6, c].Value = "Data"; c += 1;
			worksheet.Cells[6, c].Value = "Ligado (h)"; c += 1;
			worksheet.Cells[6, c].Value = "Movendo (h)"; c += 1;
			worksheet.Cells[6, c].Value = "Trabalhando (h) "; c += 1;
			worksheet.Cells[6, c].Value = "Velocidade Média (Km/h)"; c += 1;
			worksheet.Cells[6, c].Value = "RPM médio"; c += 1;
			worksheet.Cells[6, c].Value = "Área total (ha)"; c += 1;
			worksheet.Cells[6, c].Value = "Volume total de aplicação";

			using (ExcelRange rng = worksheet.Cells[6, 1, 6, 10])
			{
				rng.Style.Font.Bold = true;
				rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
				rng.Style.Fill.BackgroundColor.SetColor(Color.Black);
				rng.Style.Font.Color.SetColor(Color.White);
			}

			// Data starts at row 10, leaving rows 7 to 9 blank; with two metrics, rows 10 and 11
			// are filled and i ends at 12.
			int i = 10;
			foreach (dynamic metric in metrics)
			{
				c = 1;
				worksheet.Cells[i, c].Value = metric.AreaName.Value;
				c += 1;
				worksheet.Cells[i, c].Value = metric.DeviceName.Value;
				c += 1;
				worksheet.Cells[i, c].Value = metric.DataFormatted.Value;
				c += 1;
				worksheet.Cells[i, c].Value = metric.IgnitionTimeFormatted.Value;
				worksheet.Cells[i, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
				c += 1;
				worksheet.Cells[i, c].Value = metric.MovingTimeFormatted.Value;
				worksheet.Cells[i, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
				c += 1;
				worksheet.Cells[i, c].Value = metric.WorkingTimeFormatted.Value;
				worksheet.Cells[i, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
				c += 1;
				// Numbers are stored as text from ToString, which follows the current culture, and
				// are right-aligned.
				worksheet.Cells[i, c].Value = metric.AverageSpeed.Value.ToString();
				worksheet.Cells[i, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
				c += 1;
				worksheet.Cells[i, c].Value = metric.AverageRpm.Value.ToString();
				worksheet.Cells[i, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
				c += 1;
				worksheet.Cells[i, c].Value = metric.AreaTotal.Value.ToString();
				worksheet.Cells[i, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
				c += 1;
				worksheet.Cells[i, c].Value = metric.ApplicationTotalVolume.Value.ToString();
				worksheet.Cells[i, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
				i += 1;
			}

			c = 1;
			// Bolds the row just past the last data row; with no metrics, that is row 10.
			using (ExcelRange rng = worksheet.Cells[i, 1, i, 10])
			{
				rng.Style.Font.Bold = true;
			}

			// Auto-fit runs after all values are written because it sizes each column to its
			// current content.
			for (int col = 1; col <= 10; col++)
			{
				worksheet.Column(col).AutoFit();
			}

			InsertLogo(company, worksheet);

      xlPackage.Save();
			// CopyTo reads from the current position, so the stream is rewound first; output is
			// returned positioned at its end.
			xlPackage.Stream.Position = 0;
			xlPackage.Stream.CopyTo(output);
    }
    return output;
	}

}
