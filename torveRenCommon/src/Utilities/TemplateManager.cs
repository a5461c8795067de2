/*
 * Reads resources embedded in the assembly that contains this code. The manifest name is built
 * from a namespace prefix, the enum member's name used as a folder, the file name, and an
 * extension chosen by IdentifyExtension. Text and byte readers share the same naming scheme. Both
 * return an empty result when no resource matches, instead of throwing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace _torveRen.Common.Utilities;

/// <summary>
/// This class manages the reading of the embedded templates
/// </summary>
public static class TemplateManager
{
    /// <summary>
    /// Member names go verbatim into the resource name, so Html and html, or Text and Txt, point to
    /// different folders even where they share an extension.
    /// </summary>
    public enum EnumAssemblyFileType : byte
    {
        Html,
        Xml,
        Json,
        Docx,
        Pdf,
        Text,
        Txt,
        Embedded,
        Template,
        SystemBill,
        EmailTemplate,
        html,
        txt,
        dll,
    }

    /// <summary>
    /// This function reads the embedded file based on the received parameters
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="assemblyFileType"></param>
    /// <param name="projectPath"></param>
    /// <param name="encoding"></param>
    /// <returns></returns>
    public static string GetEmbeddedFile(string fileName, EnumAssemblyFileType assemblyFileType = EnumAssemblyFileType.Text, string projectPath = "_torveRen.Common.Templates", Encoding encoding = null)
    {
        // GetExecutingAssembly resolves to this library, so templates must be embedded here rather
        // than in the calling project.
        Assembly assembly = Assembly.GetExecutingAssembly();
        string result = string.Empty;

        string extension = IdentifyExtension(assemblyFileType);

        // For example, "Welcome" with EmailTemplate and the default prefix yields
        // "_torveRen.Common.Templates.EmailTemplate.Welcome.htm".
        string url = projectPath + "." + Enum.GetName(typeof(EnumAssemblyFileType), assemblyFileType) + "." + fileName + "." + extension;

        Stream stream = assembly.GetManifestResourceStream(url);

        if (stream != null)
        {
            // Without an encoding, StreamReader detects a byte-order mark and otherwise reads
            // UTF-8. Disposing the reader also closes the resource stream.
            using (StreamReader reader = 
                   encoding is null ? new StreamReader(stream) : new StreamReader(stream, encoding))
            {
                result = reader.ReadToEnd();
            }
        }
        return result;
    }

    /// <summary>
    /// This function gets the chosen file as a Byte Array
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="assemblyFileType"></param>
    /// <param name="projectPath"></param>
    /// <returns></returns>
    public static byte[] GetByteArrayFromEmbeddedFile(string fileName, EnumAssemblyFileType assemblyFileType, string projectPath = "_torveRen.Common.Templates")
    {
        var assembly = Assembly.GetExecutingAssembly();

        var extension = IdentifyExtension(assemblyFileType);
        var url = projectPath + "." + Enum.GetName(typeof(EnumAssemblyFileType), assemblyFileType) + "." + fileName + "." + extension;

        // As in GetEmbeddedFile, a missing resource gives an empty result instead of throwing.
        using var stream = assembly.GetManifestResourceStream(url);
        if (stream == null)
            return Array.Empty<byte>();

        // The buffer is sized to the whole resource length and filled in one Read.
        var response = new byte[stream.Length];
        stream.Read(response, 0, response.Length);

        return response;
    }

    /// <summary>
    /// Maps each type to its file extension. Several types share "htm" or "txt". An undefined value
    /// gives an empty extension, leaving the name ending in a dot.
    /// </summary>
    private static string IdentifyExtension(EnumAssemblyFileType assemblyFileType)
    {
        string result;
        switch (assemblyFileType)
        {
            case EnumAssemblyFileType.Xml:
                result = "xml";
                break;
            case EnumAssemblyFileType.Html:
            case EnumAssemblyFileType.Embedded:
            case EnumAssemblyFileType.Template:
            case EnumAssemblyFileType.SystemBill:
            case EnumAssemblyFileType.EmailTemplate:
                result = "htm";
                break;
            case EnumAssemblyFileType.Text:
            case EnumAssemblyFileType.Txt:
            case EnumAssemblyFileType.txt:
                result = "txt";
                break;
            case EnumAssemblyFileType.html:
                result = "html";
                break;
            case EnumAssemblyFileType.dll:
                result = "dll";
                break;
            case EnumAssemblyFileType.Json:
                result = "json";
                break;
            case EnumAssemblyFileType.Docx:
                result = "docx";
                break;
            case EnumAssemblyFileType.Pdf:
                result = "pdf";
                break;
            default:
                result = string.Empty;
                break;
        }

        return result;
    }
}
