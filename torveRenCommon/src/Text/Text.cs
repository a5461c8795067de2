using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace _torveRen.Common.Text;

/// <summary>
/// Text clean-up and formatting helpers for documents, plates, names and searches.
/// </summary>
public static class Text
{
    private static readonly string[][] accentGroups =
    [
        ["a", "aáàâãä"], ["e", "eéèêë"], ["i", "iíìîï"], ["o", "oóòôõö"], ["u", "uúùûü"], ["c", "cç"], ["n", "nñ"],
    ];

    /// <summary>
    /// Keeps the ASCII letters and digits, and the characters of allowed; null stays null.
    /// </summary>
    public static string OnlyNumbersAnLetters(this string value, string allowed = "")
    {
        if (value == null)
            return null;

        return new string(value.Where(c => (c < 128 && char.IsLetterOrDigit(c)) || (allowed ?? "").Contains(c)).ToArray());
    }

    /// <summary>
    /// Keeps the digits, and the characters of allowed; null stays null.
    /// </summary>
    public static string OnlyNumbers(this string value, string allowed = "")
    {
        if (value == null)
            return null;

        return new string(value.Where(c => char.IsAsciiDigit(c) || (allowed ?? "").Contains(c)).ToArray());
    }

    /// <summary>
    /// Each word with its first letter upper case and the rest lower case (pt-BR), e.g. "março"
    /// gives "Março" and "LOGUS 1.8" gives "Logus 1.8"; null and empty stay as they are.
    /// </summary>
    public static string Captalize(this string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;

        return CultureInfo.GetCultureInfo("pt-BR").TextInfo.ToTitleCase(value.ToLower());
    }

    /// <summary>
    /// Trims a name read from a map provider and folds its runs of white space into one space.
    /// </summary>
    public static string CleanupMapNames(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return value;

        return Regex.Replace(value.Trim(), @"\s+", " ");
    }

    /// <summary>
    /// Turns a search text into a pattern that matches it with or without accents, e.g. "joao"
    /// matches "João". With escape the text's own regex characters are taken literally.
    /// </summary>
    public static string MapCharsForRegex(string value, bool escape = true)
    {
        if (string.IsNullOrEmpty(value))
            return value;

        var text = escape ? Regex.Escape(value) : value;
        var result = new StringBuilder();
        foreach (var c in text)
        {
            var group = accentGroups.FirstOrDefault(g => g[1].Contains(char.ToLowerInvariant(c)));
            result.Append(group == null ? c.ToString() : "[" + group[1] + group[1].ToUpperInvariant() + "]");
        }
        return result.ToString();
    }

    /// <summary>
    /// A tag (slug) of a name: lower case, no accents, runs of other characters as one "-".
    /// </summary>
    public static string GetTag(this string value)
    {
        var decomposed = (value ?? string.Empty).Normalize(NormalizationForm.FormD);
        var plain = new string(decomposed.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
        return Regex.Replace(plain.ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
    }

    /// <summary>
    /// Masks a CPF (11 digits) as 000.000.000-00 and a CNPJ (14 digits) as 00.000.000/0000-00;
    /// any other value is returned as given.
    /// </summary>
    public static string FormatDocument(string document)
    {
        var digits = OnlyNumbers(document);
        return digits?.Length switch
        {
            11 => Regex.Replace(digits, @"(\d{3})(\d{3})(\d{3})(\d{2})", "$1.$2.$3-$4"),
            14 => Regex.Replace(digits, @"(\d{2})(\d{3})(\d{3})(\d{4})(\d{2})", "$1.$2.$3/$4-$5"),
            _ => document,
        };
    }

    /// <summary>
    /// A size in bytes in the largest unit that keeps it at 1 or more, e.g. 1536 gives "1.5 KB".
    /// </summary>
    public static string FormatBytes(long bytes)
    {
        string[] units = ["B", "KB", "MB", "GB", "TB"];
        double size = bytes;
        var unit = 0;
        while (size >= 1024 && unit < units.Length - 1)
        {
            size /= 1024;
            unit++;
        }
        return size.ToString("0.##", CultureInfo.InvariantCulture) + " " + units[unit];
    }

    /// <summary>
    /// The text of an HTML fragment: tags removed and entities decoded.
    /// </summary>
    public static string Strip(string html)
    {
        if (string.IsNullOrEmpty(html))
            return html;

        return System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", string.Empty));
    }

    /// <summary>
    /// The e-mail addresses in a text such as a mail header ("Ana &lt;ana@x.com&gt;, b@y.com"), in
    /// order; none for null.
    /// </summary>
    public static IEnumerable<string> OnlyEmails(this string value)
    {
        return Regex.Matches(value ?? string.Empty, @"[\w.+-]+@[\w-]+(\.[\w-]+)+").Select(m => m.Value);
    }
}
