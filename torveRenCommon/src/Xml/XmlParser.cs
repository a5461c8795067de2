/*
 * Extension helpers for reading values from LINQ to XML trees, grouped by how they treat absent
 * data. GetElement and GetElementValue throw when the node is missing, and ElementValue returns an
 * empty string. GetString, GetInt, GetDouble, GetFloat and GetDateTime return a default for a
 * missing child but throw when its text cannot be parsed. The Attr readers return a default both
 * for a missing attribute and for text that fails to parse. Overloads on XDocument search all
 * descendants, while those on XElement look only at direct children.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using System.Xml.Schema;
using System.IO;
using System.Linq;

namespace _torveRen.Common.Xml
{
    public static class XmlParser
    {
        public static string GetElementValue(this XElement element, XName name)
        {
            if (element == null) throw new Exception("Element not loaded.");
            element = element.Element(name);
            if (element == null) throw new Exception("Element not found: " + name);
            return element.Value;
        }

        public static string ElementValue(this XElement element, XName name)
        {            
            // Only a missing child is tolerated here. A missing child and an empty child both give
            // an empty string, so the two cases cannot be told apart.
            element = element.Element(name);
            if (element == null) return string.Empty;
            return element.Value;
        }

        public static string GetElementValue(this XDocument document, XName name)
        {
            if (document.Root == null) throw new Exception("Xml not loaded.");

            // Descendants searches the whole tree and takes the first match in document order, so
            // in <a><b>1</b><c><b>2</b></c></a> the name b yields "1".
            var xElement = document.Descendants(name).FirstOrDefault();
            if (xElement == null) throw new Exception("Element not found: " + name);

            return xElement.Value;
        }

        public static XElement GetElement(this XDocument document, XName name)
        {
            if (document.Root == null) throw new Exception("Xml not loaded.");

            XElement xElement = document.Descendants(name).FirstOrDefault();
            if (xElement == null) throw new Exception("Element not found: " + name);
            return xElement;
        }

        /// <summary>
        /// Not an extension method, so it must be called as XmlParser.GetElement(element, name); it
        /// checks direct children only.
        /// </summary>
        public static XElement GetElement(XElement element, XName name)
        {
            if (element == null) throw new Exception("Element not loaded.");
            element = element.Element(name);
            if (element == null) throw new Exception("Element not found: " + name);
            return element;
        }

        public static bool AttrBool(this XElement element, String name)
        {
            XAttribute attr = element.Attribute(name);
            if (attr != null)
            {
                bool value;
                // bool.TryParse ignores case and surrounding white space but accepts only true or
                // false, so "1" or "yes" gives false, the same as a missing attribute.
                if (bool.TryParse(attr.Value, out value)) return value;
            }
            return false;
        }

        public static string AttrString(this XElement element, String name)
        {
            var attr = element.Attribute(name);
            if (attr != null) return attr.Value;
            return string.Empty;
        }

        public static DateTime AttrDateTime(this XElement element, String name)
        {
            XAttribute attr = element.Attribute(name);
            if (attr != null)
            {
                DateTime value;
                // Parsing uses the invariant culture, so the result does not depend on regional
                // settings; a missing or unparseable value gives DateTime.MinValue.
                if (DateTime.TryParse(attr.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                    return value;
            }
            return DateTime.MinValue;
        }

        public static double AttrDouble(this XElement element, String name)
        {
            XAttribute attr = element.Attribute(name);
            if (attr != null)
            {
                double value;
                // NumberStyles.Any with the invariant culture accepts thousands separators, a
                // currency sign, parentheses and exponents, so "1,234.5" gives 1234.5 and "(2)"
                // gives -2; anything else gives 0.
                if (double.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    return value;
            }
            return default(double);
        }

        public static byte AttrByte(this XElement element, String name)
        {
            XAttribute attr = element.Attribute(name);
            if (attr != null)
            {
                byte value;
                // Values outside 0 to 255 fail TryParse, so "300" returns 0 just like a missing
                // attribute.
                if (byte.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    return value;
            }
            return default(byte);
        }

        public static int AttrInt(this XElement element, String name)
        {
            XAttribute attr = element.Attribute(name);
            if (attr != null)
            {
                int value;
                if (int.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value)) return value;
            }
            return default(int);
        }

        public static long AttrLong(this XElement element, String name)
        {
            XAttribute attr = element.Attribute(name);
            if (attr != null)
            {
                long value;
                if (long.TryParse(attr.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                    return value;
            }
            return default(long);
        }

        public static bool HasAttr(this XElement element, String name)
        {
            XAttribute attr = element.Attribute(name);
            if (attr != null) return true;
            return false;
        }

        public static string GetString(this XElement element, XName name)
        {
            if (element == null) throw new Exception("Element not loaded.");
            element = element.Element(name);
            if (element == null) return string.Empty;
            return element.Value;
        }

        public static int GetInt(this XElement element, XName name)
        {
            if (element == null) throw new Exception("Element not loaded.");
            element = element.Element(name);
            if (element == null) return 0;
            // Unlike the Attr readers, text that is present but invalid throws FormatException.
            // int.Parse here uses the current culture, while the double, float and date readers
            // below use the invariant culture.
            return int.Parse(element.Value);
        }
        
        public static double GetDouble(this XElement element, XName name)
        {
            if (element == null) throw new Exception("Element not loaded.");
            element = element.Element(name);
            if (element == null) return 0.0;
            return double.Parse(element.Value, CultureInfo.InvariantCulture);
        }
        
        public static float GetFloat(this XElement element, XName name)
        {
            if (element == null) throw new Exception("Element not loaded.");
            element = element.Element(name);
            if (element == null) return 0f;
            return float.Parse(element.Value, CultureInfo.InvariantCulture);
        }
        
        public static DateTime GetDateTime(this XElement element, XName name)
        {
            if (element == null) throw new Exception("Element not loaded.");
            element = element.Element(name);
            if (element == null) return DateTime.MinValue;
            return DateTime.Parse(element.Value, CultureInfo.InvariantCulture);
        }

        public static bool IsWellFormed(string xmlText)
        {
            bool isWellFormed = true;
            // StringReader is created before the try block, so a null xmlText throws
            // ArgumentNullException to the caller instead of returning false.
            var sr = new StringReader(xmlText);
            var reader = new XmlTextReader(sr);
            try
            {
                // Syntax errors only appear when the reader reaches them, so every node is read to
                // the end. Any exception raised along the way makes the result false.
                while (reader.Read())
                {
                }
            }
            catch
            {
                isWellFormed = false;
            }
            finally
            {
                reader.Close();
            }

            return isWellFormed;
        }

        /// <summary>
        /// Drops the characters XML 1.0 does not allow (control characters, lone surrogates);
        /// null stays null.
        /// </summary>
        public static string SanitizeString(string value)
        {
            if (value == null)
                return null;

            var result = new System.Text.StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                if (XmlConvert.IsXmlChar(value[i]))
                    result.Append(value[i]);
                else if (i + 1 < value.Length && XmlConvert.IsXmlSurrogatePair(value[i + 1], value[i]))
                    result.Append(value[i]).Append(value[++i]);
            }

            return result.ToString();
        }
    }
}
