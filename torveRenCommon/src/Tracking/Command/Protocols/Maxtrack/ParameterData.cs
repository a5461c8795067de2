/*
 * Maps the XML elements ID and VALUE to a string parameter pair.
 */
using System.Xml.Serialization;

namespace _torveRen.Common.Tracking.Command.Protocols.Maxtrack
{
    public class ParameterData
    {
        [XmlElement("ID")]
        public string Id { get; set; }

        [XmlElement("VALUE")]
        public string Value { get; set; }
    }
}
