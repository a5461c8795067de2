using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Xml.Linq;

namespace _torveRen.Common.Xml
{
    public static class XmlToDynamic
    {
        /// <summary>
        /// Adds node to parent under node.Name. Parent must be an ExpandoObject or a
        /// List&lt;dynamic&gt;, and any other parent type is silently ignored.
        /// </summary>
        public static void Parse(dynamic parent, XElement node)
        {
            if (node.HasElements)
            {
                // When any child's name repeats, each repeated name becomes a list under that name.
                // For <a x='1'><b/><b/><c/></a>, a holds x, a list b of two and a single c.
                if (node.Elements().GroupBy(e => e.Name.LocalName).Any(g => g.Count() > 1))
                {
                    //list
                    var item = new ExpandoObject();

                    foreach (var attribute in node.Attributes()) AddProperty(item, attribute.Name.ToString(), attribute.Value.Trim());

                    foreach (var group in node.Elements().GroupBy(e => e.Name.LocalName))
                    {
                        if (group.Count() == 1)
                        {
                            Parse(item, group.First());
                            continue;
                        }

                        var list = new List<dynamic>();
                        foreach (var element in group)
                        {
                            Parse(list, element);
                        }

                        // The list is keyed by the children's LocalName, while the other keys use
                        // Name.ToString(), which includes "{namespace}" for namespaced nodes.
                        AddProperty(item, group.Key, list);
                    }
                    AddProperty(parent, node.Name.ToString(), item);
                }
                else
                {
                    var item = new ExpandoObject();

                    foreach (var attribute in node.Attributes()) AddProperty(item, attribute.Name.ToString(), attribute.Value.Trim());

                    //element
                    foreach (var element in node.Elements())
                    {
                        Parse(item, element);
                    }

                    AddProperty(parent, node.Name.ToString(), item);
                }
            }
            else
            {
                // On a leaf, attributes are dropped and only the trimmed text is kept.
                AddProperty(parent, node.Name.ToString(), node.Value.Trim());
            }
        }

        private static void AddProperty(object parent, string name, object value)
        {
            if (parent is List<dynamic>)
            {
                (parent as List<dynamic>).Add(value);
            }
            else if (parent is IDictionary<string, object> dictionary)
            {
                // A repeated key overwrites the earlier value.
                dictionary[name] = value;
            }
        }
    }
}
