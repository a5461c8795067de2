// Stand-in for the GemBox.Document package (not served here): the members that Data's
// Services/Users/UserPlatformMembershipService calls to turn a filled .docx into a PDF. Load reads
// the paragraphs' text of the document body; Save writes them, one paragraph each, to an A4 PDF
// with iTextSharp. SetLicense only keeps the key.
using System.IO.Compression;
using System.Xml.Linq;

namespace GemBox.Document;

public static class ComponentInfo
{
    public static string License { get; private set; }

    public static void SetLicense(string serialKey) => License = serialKey;
}

public abstract class LoadOptions { }

public class DocxLoadOptions : LoadOptions { }

public abstract class SaveOptions { }

public class PdfSaveOptions : SaveOptions { }

public class DocumentModel
{
    private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

    private readonly List<string> paragraphs;

    private DocumentModel(List<string> paragraphs) => this.paragraphs = paragraphs;

    public static DocumentModel Load(Stream stream, LoadOptions options)
    {
        using var zip = new ZipArchive(stream, ZipArchiveMode.Read, true);
        using var body = zip.GetEntry("word/document.xml").Open();
        return new DocumentModel(XDocument.Load(body).Descendants(W + "p")
            .Select(p => string.Concat(p.Descendants(W + "t").Select(t => t.Value))).ToList());
    }

    public void Save(Stream stream, SaveOptions options)
    {
        var document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
        var writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
        writer.CloseStream = false;
        document.Open();
        foreach (var paragraph in paragraphs)
            document.Add(new iTextSharp.text.Paragraph(paragraph.Length == 0 ? " " : paragraph));
        document.Close();
    }
}
