// ReplaceMergeField, which UserPlatformMembershipService calls on its contract templates and no
// file declared: every MERGEFIELD of that name in the document body (a simple field) becomes a run
// holding the value; a null value leaves empty text.
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace _torveRen.Data.Services.Users;

internal static class MergeFieldExtensions
{
    internal static void ReplaceMergeField(this WordprocessingDocument document, string fieldName, string value)
    {
        var fields = document.MainDocumentPart.Document.Body.Descendants<SimpleField>()
            .Where(x => x.Instruction?.Value?.Split(' ', StringSplitOptions.RemoveEmptyEntries) is ["MERGEFIELD", var name, ..] && name == fieldName)
            .ToList();

        foreach (var field in fields)
        {
            field.Parent.ReplaceChild(new Run(new Text(value ?? string.Empty) { Space = SpaceProcessingModeValues.Preserve }), field);
        }
    }
}
