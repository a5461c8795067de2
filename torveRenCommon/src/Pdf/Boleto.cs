/*
 * Wraps one image in an A4 PDF, centred and scaled to 440 points wide, and returns the rewound
 * MemoryStream, left open for the caller.
 */
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace _torveRen.Common.Pdf
{
    public class Boleto
    {
        public static Stream Create(Stream image)
        {
            var memoryStream = new MemoryStream();
            var document = new iTextSharp.text.Document(PageSize.A4);
            var writer = PdfWriter.GetInstance(document, memoryStream);
            
            document.Open();
            
            // Rewinding first means the image is read from its start even if the stream was just
            // written.
            image.Position = 0;
            var img = iTextSharp.text.Image.GetInstance(image);
            img.Alignment = Element.ALIGN_CENTER;
            // For example, an image 880 units wide gives a scale of 0.5, or 50 percent.
            var scale = 440 / img.Width;
            img.ScalePercent(scale * 100);
            document.Add(img);

            writer.CloseStream = false;
            document.Close();
            writer.Close();

            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
