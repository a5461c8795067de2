/*
 * Normalizes text by removing everything except ASCII letters and digits, and formats telephone
 * numbers.
 */
using System.Text.RegularExpressions;

namespace _torveRen.Common.Utilities;

public class Standardize
{
    public static string ToTelephone(string telephone)
    {
        telephone = Regex.Replace(telephone.Trim(), @"[^0-9a-zA-Z]+", "");
        // Throws when letters remain or nothing is left. Ten digits format as (00) 0000-0000.
        var telephoneInt = long.Parse(telephone);
        return telephone.Length == 10 ? telephoneInt.ToString(@"(00) 0000-0000") : telephoneInt.ToString(@"(00) 0000-00000");
    }

    public static string ToSimpleRegex(string element)
    {
        element = Regex.Replace(element.Trim(), @"[^0-9a-zA-Z]+", "");
        return element;
    }
}
