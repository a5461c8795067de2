/*
 * Builds a one-sheet Excel workbook of fleet rows and returns it as a MemoryStream. The sheet
 * holds a title and the current time, a black header row, then one text row per list entry. The
 * temperature flag adds two header columns and changes which row elements are written.
 */
using System.Drawing;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Dynamic;

namespace _torveRen.Common.Excel;

public partial class Report : ExcelBase
{

    public static MemoryStream ExportDevicesLive(Company company, string title, List<dynamic> list, bool isIncludeTemp = false)
    {
        var report = new MemoryStream();
        using (var excelPackage = new ExcelPackage())
        {
            var ws = excelPackage.Workbook.Worksheets.Add("Frota");
            ws.Cells[1, 1].Value = title;
            ws.Cells[1, 1, 1, 2].Merge = true;
            ws.Cells[1, 1, 1, 2].Style.Font.Bold = true;
            ws.Cells[1, 1, 1, 2].Style.Font.Size = 16;
            //dt
            ws.Cells[3, 1].Value = "Data";
            ws.Cells[3, 1].Style.Font.Bold = true;
            ws.Cells[3, 2].Value = DateTimeUtil.Now.ToString("dd/MM/yyyy HH:mm");
            //header
            int c = 1;
            ws.Cells[5, c].Value = "Grupo";
            c++;
            ws.Cells[5, c].Value = "Veículo";
            c++;
            ws.Cells[5, c].Value = "Condutor";
            c++;
            ws.Cells[5, c].Value = "Odômetro";
            c++;
            if (isIncludeTemp)
            {
                ws.Cells[5, c].Value = "Temperatura 1";
                c++;
                ws.Cells[5, c].Value = "Temperatura 2";
                c++;
            }
            ws.Cells[5, c].Value = "Endereço";
            c++;
            ws.Cells[5, c].Value = "Área de Controle";
            c++;
            ws.Cells[5, c].Value = "Data";
            using (var header = ws.Cells[5, 1, 5, c])
            {
                header.Style.Font.Bold = true;
                header.Style.Fill.PatternType = ExcelFillStyle.Solid;
                header.Style.Fill.BackgroundColor.SetColor(Color.Black);
                header.Style.Font.Color.SetColor(Color.White);
            }
            // Data rows start at row 6, directly below the header in row 5.
            int l = 6;
            foreach (var row in list)
            {
                if (isIncludeTemp)
                {
                    // Interpolation stores each value as text and turns a null element into an
                    // empty string.
                    ws.Cells[l, 1].Value = $"{row[0]}";
                    ws.Cells[l, 2].Value = $"{row[1]}";
                    ws.Cells[l, 3].Value = $"{row[2]}";
                    ws.Cells[l, 4].Value = $"{row[3]}";
                    ws.Cells[l, 5].Value = $"{row[4]}";
                    ws.Cells[l, 6].Value = $"{row[5]}";
                    ws.Cells[l, 7].Value = $"{row[6]}";
                    ws.Cells[l, 8].Value = $"{row[7]}";
                    ws.Cells[l, 9].Value = $"{row[8]}";
                }
                else
                {
                    ws.Cells[l, 1].Value = $"{row[0]}";
                    ws.Cells[l, 2].Value = $"{row[1]}";
                    ws.Cells[l, 3].Value = $"{row[2]}";
                    ws.Cells[l, 4].Value = $"{row[3]}";
                    ws.Cells[l, 5].Value = $"{row[6]}";
                    ws.Cells[l, 6].Value = $"{row[7]}";
                    ws.Cells[l, 7].Value = $"{row[8]}";
                }
                l++;           
            }
            // Only the c header columns are auto-fitted.
            for (int i = 1; i <= c; i++)
            {
                ws.Column(i).AutoFit();
            }
            InsertLogo(company, ws);
            excelPackage.Save();
            // The package stream is rewound so CopyTo reads from its start. Without this, CopyTo
            // would begin at the stream's end and copy nothing.
            excelPackage.Stream.Position = 0;
            excelPackage.Stream.CopyTo(report);
        }
        return report;
    }

}
