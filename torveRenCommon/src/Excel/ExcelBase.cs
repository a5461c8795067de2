/*
 * Shared helper for report classes that downloads a company logo, flattens it onto white and
 * places it as a worksheet picture.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;
using System.Drawing;
using System.IO;
using System.Net.Http;

namespace _torveRen.Common.Excel
{
    public class ExcelBase
    {
        /// <summary>
        /// Opens a blank first row, shifting existing rows down, so callers run it after writing
        /// content. The download blocks synchronously, and failures propagate.
        /// </summary>
        protected static void InsertLogo(
            Company company,
            ExcelWorksheet sheet
        )
        {
            sheet.InsertRow(1, 1);

            using (HttpClient httpClient = new HttpClient())
            {
                // The image path is built from company.Label.
                var stream = httpClient.GetStreamAsync("https://cdn.labels.example/label/" + company.Label + "/logo-small.png").GetAwaiter().GetResult();
                
                Image image = Image.FromStream(stream);
                // Drawing onto a bitmap cleared to white turns transparent areas white.
                Bitmap imageWithBackGround = new Bitmap(image.Width, image.Height);
                using (Graphics graphics = Graphics.FromImage(imageWithBackGround))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawImage(image, new Rectangle(0, 0, imageWithBackGround.Width, imageWithBackGround.Height));
                }
                using (MemoryStream ms = new MemoryStream(imageWithBackGround.ToArray()))
                {
                    ExcelPicture p = sheet.Drawings.AddPicture(company.Name ?? "", Image.FromStream(ms));
                    // Fixes the picture at 139 by 53 pixels from these anchor offsets.
                    p.From.Column = 8;
                    p.From.Row = 1;
                    p.SetSize(139, 53);
                }
            }
        }
    }
}
