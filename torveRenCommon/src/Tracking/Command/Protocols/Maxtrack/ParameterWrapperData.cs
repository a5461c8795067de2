/*
 * Collects repeated PARAMETER elements into an array of ParameterData during XML deserialization.
 */
using System.Xml.Serialization;

namespace _torveRen.Common.Tracking.Command.Protocols.Maxtrack
{
    public class ParameterWrapperData
    {
        [XmlElement("PARAMETER")]
        public ParameterData[] Parameters { get; set; }
    }
}
