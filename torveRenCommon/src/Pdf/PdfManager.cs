/*
 * Reads a PDF stream two ways: it extracts the text of every page with PdfPig, and it checks the
 * rotation of the first page with iTextSharp. Each method first copies the whole stream into a
 * byte array.
 */
using iTextSharp.text.pdf;
using _torveRen.Common.Utilities;
using System.IO;
using System.Text;

namespace _torveRen.Common.Pdf
{
    public static class PdfManager
    {
        public static string Read(Stream stream)
        {
            StringBuilder oStringBuilder = new StringBuilder();
            var reader = UglyToad.PdfPig.PdfDocument.Open(_torveRen.Common.Utilities.Convert.ToArray(stream));

            foreach (var page in reader.GetPages())
            {
                string currentText = page.Text;
                currentText = Encoding.UTF8.GetString(Encoding.Convert(Encoding.Default, Encoding.UTF8, Encoding.Default.GetBytes(currentText)));
                oStringBuilder.Append(currentText);
            }

            reader.Dispose();

            return oStringBuilder.ToString();
        }

        public static bool IsPortrat(Stream stream)
        {
            var reader = new PdfReader(_torveRen.Common.Utilities.Convert.ToArray(stream));
            // iTextSharp numbers pages from 1. Only a rotation of 0 counts as portrait, so a page
            // with landscape dimensions and no rotation still returns true.
            var rotation = reader.GetPageRotation(1);
            if (rotation == 0)
                return true;

            return false;
        }

    }
}
