using _torveRen.Common.Domain;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;

namespace _torveRen.Common.Pdf
{
    /// <summary>
    /// The page event every PDF report sets on its writer before opening the document: the company
    /// name and the report title in the top margin of each page, and the page number (with the
    /// document number and revision when given) in the bottom margin. A custom base font, when
    /// given, is used for both; otherwise Helvetica.
    /// </summary>
    public class Events : PdfPageEventHelper
    {
        private readonly Company company;
        private readonly string title;
        private readonly string docNumber;
        private readonly EventsRevision revision;
        private readonly BaseFont baseFont;

        public Events(Company company, string title = null, BaseFont baseFont = null)
            : this(company, title, null, null, baseFont)
        {
        }

        public Events(Company company, string title, string docNumber, EventsRevision revision, BaseFont baseFont)
        {
            this.company = company;
            this.title = title;
            this.docNumber = docNumber;
            this.revision = revision;
            this.baseFont = baseFont;
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            var bold = baseFont != null ? new Font(baseFont, 11, Font.BOLD) : FontFactory.GetFont(FontFactory.HELVETICA, 11, Font.BOLD);
            var small = baseFont != null ? new Font(baseFont, 8, Font.NORMAL) : FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.NORMAL);
            var page = document.PageSize;
            var content = writer.DirectContent;
            var top = page.Height - 25;

            ColumnText.ShowTextAligned(content, Element.ALIGN_LEFT, new Phrase(company?.Name ?? string.Empty, bold), document.LeftMargin, top, 0);
            ColumnText.ShowTextAligned(content, Element.ALIGN_LEFT, new Phrase(title ?? string.Empty, bold), document.LeftMargin, top - 16, 0);
            if (!string.IsNullOrEmpty(docNumber) || revision != null)
            {
                var reference = string.IsNullOrEmpty(docNumber) ? string.Empty : $"Nº {docNumber}";
                if (revision != null)
                    reference += $"  Revisão {revision.Number} - {revision.Date:dd/MM/yyyy}";
                ColumnText.ShowTextAligned(content, Element.ALIGN_RIGHT, new Phrase(reference.Trim(), small), page.Width - document.RightMargin, top, 0);
            }

            content.SetLineWidth(0.5f);
            content.MoveTo(document.LeftMargin, top - 22);
            content.LineTo(page.Width - document.RightMargin, top - 22);
            content.Stroke();

            ColumnText.ShowTextAligned(content, Element.ALIGN_RIGHT, new Phrase($"Página {writer.PageNumber}", small), page.Width - document.RightMargin, 8, 0);
        }
    }

    /// <summary>
    /// The revision of a controlled document (contract, letter) shown in its page header.
    /// </summary>
    public class EventsRevision
    {
        public string Number { get; set; }
        public DateTime Date { get; set; }
    }
}
