/*
 * Maps a COMMANDS XML document to objects for XmlSerializer: the root holds repeated COMMAND
 * elements, each read into a CommandData with numeric fields, text fields and a nested PARAMETERS
 * element.
 */
using System;
using System.Xml.Serialization;

namespace _torveRen.Common.Tracking.Command.Protocols.Maxtrack;

[Serializable]
[XmlRoot(ElementName = "COMMANDS", Namespace = null)]
public class CommandWrapperData
{
    /// <summary>
    /// With XmlElement on the array, each COMMAND sits directly under COMMANDS, with no extra
    /// wrapper element.
    /// </summary>
    [XmlElement(ElementName = "COMMAND")]
    public CommandData[] Commands { get; set; }
}


public class CommandData
{
    [XmlElement(ElementName = "PROTOCOL")]
    public int Protocol { get; set; }

    [XmlElement(ElementName = "SERIAL")]
    public int Serial { get; set; }

    [XmlElement(ElementName = "ID_COMMAND")]
    public string CommandId { get; set; }

    [XmlElement(ElementName = "TYPE")]
    public int Type { get; set; }

    [XmlElement(ElementName = "ATTEMPTS")]
    public int Attempts { get; set; }

    /// <summary>
    /// Kept as a string, so the timeout text is not parsed or checked here.
    /// </summary>
    [XmlElement(ElementName = "COMMAND_TIMEOUT")]
    public string CommandTimeout { get; set; }

    [XmlElement(ElementName = "PARAMETERS")]
    public ParameterWrapperData Parameters { get; set; }
}
