using _torveRen.Common.Network;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// A position projected to its connection state and cell, read from an aggregation.
/// </summary>
[BsonIgnoreExtraElements]
public class DeviceGpsOnline
{
    public bool Valid { get; set; }
    public int? CellMcc { get; set; }
    public int? CellMnc { get; set; }

    [BsonIgnore]
    public string CellProviceName
    {
        get
        {
            if (CellMcc == null || CellMnc == null)
                return "Mcc and Mnc not provided.";

            var data = CellInfo.Get(CellMcc, CellMnc);
            return data == null ? $"Mcc:{CellMcc} and Mnc:{CellMnc} not found." : $"{data.NetworkName} ({data.Country})";
        }
    }
}
