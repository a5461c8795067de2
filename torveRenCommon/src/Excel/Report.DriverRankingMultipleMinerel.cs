/*
 * Builds a driver ranking Excel workbook in memory, with one landscape sheet holding a title band,
 * a header showing the driver count and period, a summary strip of totals and averages over data,
 * and a table with one row per driver. Cells are placed through a row and column cursor that moves
 * forward as each block is written, and merged white-filled blocks act as spacers between
 * sections. Each driver row pairs the current entry with the first entry in oldData that has the
 * same DriverId, which supplies the accumulated grade. The package is saved and its bytes are
 * copied into a new MemoryStream that is returned to the caller.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Data;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Excel
{
	public partial class Report : ExcelBase
	{
		/// <summary>
		/// title must not be null, because ToUpper is called on it directly; data and oldData may
		/// be null and then count as empty, while startDate and endDate are written as given.
		/// </summary>
		public static MemoryStream DriverRankingMultipleMinerel(Company company, string title, List<DriverRankData> data, List<DriverRankData> oldData, string startDate, string endDate)
		{
			// Created outside the using block so the copied bytes outlive the package, which is
			// disposed before the return.
			MemoryStream memory = new MemoryStream();

			using (ExcelPackage excel = new ExcelPackage())
			{
				var plan = excel.Workbook.Worksheets.Add("Motoristas");
				plan.PrinterSettings.Orientation = eOrientation.Landscape;

				// Only the first seven columns get explicit widths; columns 8 through 14 keep the
				// default width.
				plan.Column(1).Width = 7;
				plan.Column(2).Width = 6;
				plan.Column(3).Width = 9;
				plan.Column(4).Width = 9;
				plan.Column(5).Width = 6;
				plan.Column(6).Width = 12;
				plan.Column(7).Width = 12;

				int row = 1;
				// row and col are the write cursors; column 7 is where the header boxes start, to
				// the right of the merged block in columns 1 to 6 of rows 3 and 4.
				int col = 7;

				var currentDate = DateTimeUtil.Now;

				int fontSizeTitle = 10;
				int fontSize = 9;
				// With subColWidth at 1, the span col to col + subColWidth + 1 covers three
				// columns and col to col + subColWidth covers two.
				int subColWidth = 1;
				// 14 equals the width of the driver table below (4 + 2 + 2 + 2 + 2 + 2), so the
				// title, spacers and footer line up with it.
				int lastCol = 14;

				InsertLogo(company, plan);

				//Titulo
				plan.Cells[row, 1].Value = title.ToUpper();
				plan.Cells[row, 1, 1, lastCol].Merge = true;
				plan.Cells[row, 1, 1, lastCol].Style.Font.Bold = true;
				plan.Cells[row, 1, 1, lastCol].Style.Font.Size = fontSizeTitle;
				plan.Cells[row, 1, 1, lastCol].Style.Font.VerticalAlign = ExcelVerticalAlignmentFont.Baseline;
				plan.Cells[row, 1, 1, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, 1, 1, lastCol].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
				plan.Cells[row, 1, 1, lastCol].Style.Fill.BackgroundColor.SetColor(Color.Black);
				plan.Cells[row, 1, 1, lastCol].Style.Font.Color.SetColor(Color.White);
				plan.Cells[row, 1, 1, lastCol].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

				//1
				plan.Cells[row + 1, 1, row + 1, lastCol].Merge = true;
				plan.Cells[row + 1, 1, row + 1, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row + 1, 1, row + 1, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);

				// Rows 3 and 4, columns 1 to 6, become white merged blocks to the left of the
				// MOTORISTAS and PERÍODO boxes.
				plan.Cells[row + 2, 1, row + 2, 6].Merge = true;
				plan.Cells[row + 2, 1, row + 2, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row + 2, 1, row + 2, 6].Style.Fill.BackgroundColor.SetColor(Color.White);

				plan.Cells[row + 3, 1, row + 3, 6].Merge = true;
				plan.Cells[row + 3, 1, row + 3, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row + 3, 1, row + 3, 6].Style.Fill.BackgroundColor.SetColor(Color.White);

				// row is now 3: headings go on row 3 and their values on row 4.
				row += 2;
				//2
				plan.Cells[row, col].Value = "MOTORISTAS";
				plan.Cells[row, col].Style.Font.Bold = true;
				plan.Cells[row, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, col].Style.Fill.BackgroundColor.SetColor(Color.Black);
				plan.Cells[row, col].Style.Font.Color.SetColor(Color.White);
				plan.Cells[row, col, row, col].Merge = true;

				// Driver count is the number of entries in data, or 0 when data is null.
				plan.Cells[row + 1, col].Value = data?.Count ?? 0;
				plan.Cells[row + 1, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row + 1, col].Style.Font.Color.SetColor(Color.Black);
				plan.Cells[row + 1, col, row + 1, col].Merge = true;

				col++;

				plan.Cells[row, col].Value = "PERÍODO";
				plan.Cells[row, col].Style.Font.Bold = true;
				plan.Cells[row, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, col].Style.Fill.BackgroundColor.SetColor(Color.Black);
				plan.Cells[row, col].Style.Font.Color.SetColor(Color.White);
				// PERÍODO spans columns 8 to 10, and the rest of the row, columns 11 to 14, is
				// filled white.
				plan.Cells[row, col, row, col + subColWidth + 1].Merge = true;

				plan.Cells[row, col + subColWidth + 2, row, lastCol].Merge = true;
				plan.Cells[row, col + subColWidth + 2, row, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, col + subColWidth + 2, row, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);

				// The dates are joined as text, so the cell shows whatever format the caller
				// passed in.
				plan.Cells[row + 1, col].Value = startDate + " à " + endDate;
				plan.Cells[row + 1, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row + 1, col].Style.Font.Color.SetColor(Color.Black);
				plan.Cells[row + 1, col, row + 1, col + subColWidth + 1].Merge = true;
				plan.Cells[row + 1, col, row + 1, col + subColWidth + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;

				plan.Cells[row + 1, col + subColWidth + 2, row + 1, lastCol].Merge = true;
				plan.Cells[row + 1, col + subColWidth + 2, row + 1, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row + 1, col + subColWidth + 2, row + 1, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);

				// With row at 3, this merges rows 5 to 7 across all 14 columns into one white
				// spacer.
				plan.Cells[row + 2, 1, row + 4, lastCol].Merge = true;
				plan.Cells[row + 2, 1, row + 4, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row + 2, 1, row + 4, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);

				col = 1;
				// row becomes 8, the summary heading row, and the summary values go on row 9.
				row += 5;

				plan.Cells[row, col].Value = "DISTÂNCIA TOTAL";
				plan.Cells[row, col].Style.Font.Bold = true;
				plan.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, col].Style.Fill.BackgroundColor.SetColor(Color.Black);
				plan.Cells[row, col].Style.Font.Color.SetColor(Color.White);
				plan.Cells[row, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row, col, row, col + subColWidth + 1].Merge = true;

				// Total distance is the sum over all entries, rounded to two places; null data
				// gives 0.
				plan.Cells[row + 1, col].Value = Math.Round(data != null ? data.Sum(x => x.Distance) : 0, 2);
				plan.Cells[row + 1, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row + 1, col].Style.Font.Color.SetColor(Color.Black);
				plan.Cells[row + 1, col, row + 1, col + subColWidth + 1].Merge = true;

				// col moves from 1 to 4, just past the three-column DISTÂNCIA TOTAL block.
				col += subColWidth + 2;

				plan.Cells[row, col].Value = "QTDE DE INFRAÇÕES";
				plan.Cells[row, col].Style.Font.Bold = true;
				plan.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, col].Style.Fill.BackgroundColor.SetColor(Color.Black);
				plan.Cells[row, col].Style.Font.Color.SetColor(Color.White);
				plan.Cells[row, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row, col, row, col + subColWidth + 1].Merge = true;

				plan.Cells[row + 1, col].Value = data != null ? data.Sum(x => x.TotalInfractionsSingleAcelerometer) : 0;
				plan.Cells[row + 1, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row + 1, col].Style.Font.Color.SetColor(Color.Black);
				plan.Cells[row + 1, col, row + 1, col + subColWidth + 1].Merge = true;

				col += subColWidth + 2;

				plan.Cells[row, col].Value = "MÉDIA DE INFRAÇÕES / 100 Km";
				plan.Cells[row, col].Style.Font.Bold = true;
				plan.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, col].Style.Fill.BackgroundColor.SetColor(Color.Black);
				plan.Cells[row, col].Style.Font.Color.SetColor(Color.White);
				plan.Cells[row, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row, col, row, col + subColWidth + 1].Merge = true;

				// The value is the mean of the per-entry infraction counts, not of
				// TotalInfractionsBy100Km; for example, counts 4 and 7 give 5.5, and null or empty
				// data gives 0 so that Average never runs on an empty sequence.
				plan.Cells[row + 1, col].Value = Math.Round(data != null && data.Count > 0 ? data.Average(x => x.TotalInfractionsSingleAcelerometer) : 0, 2);
				plan.Cells[row + 1, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row + 1, col].Style.Font.Color.SetColor(Color.Black);
				plan.Cells[row + 1, col, row + 1, col + subColWidth + 1].Merge = true;

				col += subColWidth + 2;

				plan.Cells[row, col].Value = "MÉDIA GERAL";
				plan.Cells[row, col].Style.Font.Bold = true;
				plan.Cells[row, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, col].Style.Fill.BackgroundColor.SetColor(Color.Black);
				plan.Cells[row, col].Style.Font.Color.SetColor(Color.White);
				// MÉDIA GERAL spans only columns 10 and 11, so the last block fits in columns 12
				// to 14.
				plan.Cells[row, col, row, col + subColWidth].Merge = true;

				// Entries without a RankingScore are left out of both the sum and the count:
				// scores 8, none and 6 give 7. When no entry has a score the cell shows 0, not the
				// 10 used for the accumulated average.
				plan.Cells[row + 1, col].Value = Math.Round(data != null && data.Any(x => x.RankingScore != null) ? data.Where(x => x.RankingScore != null).Average(x => x.RankingScore.Score) : 0, 2);
				plan.Cells[row + 1, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row + 1, col].Style.Font.Color.SetColor(Color.Black);
				plan.Cells[row + 1, col, row + 1, col + subColWidth].Merge = true;

				col += subColWidth + 1;

				plan.Cells[row, col].Value = "MÉDIA ACUMULADA DO ANO";
				plan.Cells[row, col].Style.Font.Bold = true;
				plan.Cells[row, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, col].Style.Fill.BackgroundColor.SetColor(Color.Black);
				plan.Cells[row, col].Style.Font.Color.SetColor(Color.White);
				plan.Cells[row, col, row, col + subColWidth + 1].Merge = true;

				// The year's accumulated average falls back to 10 when no earlier entry has a
				// score, including null or empty data, matching the per-driver fallback below.
				plan.Cells[row + 1, col].Value = oldData != null && oldData.Any(x => x.RankingScore != null)
					? Math.Round(oldData?.Where(x => x.RankingScore != null).Average(x => x.RankingScore.Score) ?? 0, 2)
					: 10;
				plan.Cells[row + 1, col].Style.Font.Size = fontSizeTitle;
				plan.Cells[row + 1, col].Style.Font.Color.SetColor(Color.Black);
				plan.Cells[row + 1, col, row + 1, col + subColWidth + 1].Merge = true;

				// col ends at 15 here and is reset before it is used again.
				col += subColWidth + 2;

				row += 2;

				// With row at 10, rows 10 and 11 become a full-width white spacer.
				plan.Cells[row, 1, row + 1, lastCol].Merge = true;
				plan.Cells[row, 1, row + 1, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, 1, row + 1, lastCol].Style.Fill.BackgroundColor.SetColor(Color.White);

				row += 2;

				col = 1;
				// Row 12 holds the table headings; the merged widths 4, 2, 2, 2, 2 and 2 add up to
				// lastCol.
				plan.Cells[row, col].Value = "MOTORISTA";
				plan.Cells[row, col, row, col + 3].Merge = true;

				col += 4;
				plan.Cells[row, col].Value = "DISTÂNCIA";
				plan.Cells[row, col, row, col + 1].Merge = true;

				col += 2;
				plan.Cells[row, col].Value = "QTDE DE INFRAÇÃO";
				plan.Cells[row, col, row, col + 1].Merge = true;

				col += 2;
				plan.Cells[row, col].Value = "INFRAÇÕES / 100 Km";
				plan.Cells[row, col, row, col + 1].Merge = true;

				col += 2;
				plan.Cells[row, col].Value = "NOTA ACUMULADA";
				plan.Cells[row, col, row, col + 1].Merge = true;

				col += 2;
				plan.Cells[row, col].Value = "NOTA DO PERÍODO";
				plan.Cells[row, col, row, col + 1].Merge = true;

				// The styled range runs from column 1 to the current col, 13, which is the
				// starting column of the last heading.
				using (var range = plan.Cells[row, 1, row, col])
				{
					range.Style.Font.Bold = true;
					range.Style.Font.Size = fontSize;
					range.Style.Fill.PatternType = ExcelFillStyle.Solid;
					range.Style.Fill.BackgroundColor.SetColor(Color.Black);
					range.Style.Font.Color.SetColor(Color.White);
				}

				col = 1;
				row++;
				// Driver rows start at row 13 in the order of data; null data writes no rows.
				foreach (var driverRanking in data ?? new List<DriverRankData>())
				{
					// Only the first oldData entry with the same DriverId is used, and later
					// duplicates are ignored; no match gives null.
					var oldDataVeihcle = oldData?.FirstOrDefault(x => x.DriverId == driverRanking.DriverId);

					col = 1;
					plan.Cells[row, col].Value = driverRanking.DriverName;
					plan.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
					plan.Cells[row, col].Style.Font.Size = fontSize;
					plan.Cells[row, col, row, col + 3].Merge = true;

					col += 4;
					plan.Cells[row, col].Value = driverRanking.Distance;
					plan.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
					plan.Cells[row, col].Style.Font.Size = fontSize;
					plan.Cells[row, col, row, col + 1].Merge = true;

					col += 2;
					plan.Cells[row, col].Value = driverRanking.TotalInfractionsSingleAcelerometer;
					plan.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
					plan.Cells[row, col].Style.Font.Size = fontSize;
					plan.Cells[row, col, row, col + 1].Merge = true;

					col += 2;
					plan.Cells[row, col].Value = driverRanking.TotalInfractionsBy100Km;
					plan.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
					plan.Cells[row, col].Style.Font.Size = fontSize;
					plan.Cells[row, col, row, col + 1].Merge = true;

					col += 2;
					// Shows 10 when there is no matching earlier entry or it has no score.
					plan.Cells[row, col].Value = oldDataVeihcle?.RankingScore?.Score ?? 10;
					plan.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
					plan.Cells[row, col].Style.Font.Size = fontSize;
					plan.Cells[row, col, row, col + 1].Merge = true;

					col += 2;
					// A driver without a RankingScore gets an empty cell here.
					plan.Cells[row, col].Value = driverRanking.RankingScore?.Score;
					plan.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
					plan.Cells[row, col].Style.Font.Size = fontSize;
					plan.Cells[row, col, row, col + 1].Merge = true;

					row++;
				}

				col = 1;

				// The black footer bar goes on the row after the last driver, which is row 13 when
				// there are no drivers.
				plan.Cells[row, 1, row, lastCol].Merge = true;
				plan.Cells[row, 1, row, lastCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
				plan.Cells[row, 1, row, lastCol].Style.Fill.BackgroundColor.SetColor(Color.Black);

				// Save writes the package into excel.Stream, which is rewound before the copy so
				// that every byte is copied, not just those after the current position.
				excel.Save();
				excel.Stream.Position = 0;
				excel.Stream.CopyTo(memory);
			}

			// CopyTo leaves the returned stream positioned at its end, so a caller has to seek
			// back to 0 before reading it.
			return memory;
		}
	}
}
