/*
 * Carries the GSM identity and cell data of a message and derives a readable provider label from
 * the cell codes.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessageGsm
{
    [BsonIgnoreIfNull]
    public string? Iccid { get; set; }
        
    [BsonIgnoreIfNull]
    public int? CellMcc { get; set; }
    [BsonIgnoreIfNull]
    public int? CellMnc { get; set; }

    /// <summary>
    /// Computed on each read and never stored; when a code is missing or CellInfo.Get returns null
    /// it yields a message instead, e.g. Mcc 1 and Mnc 2 with no match gives Mcc:1 and Mnc:2 not
    /// found.
    /// </summary>
    [BsonIgnoreAttribute]
    public string? CellProviceName 
    {
        get
        {
            if(this.CellMcc == null || this.CellMnc == null) 
                return "Mcc and Mnc not provided.";
            
            var networkData = _torveRen.Common.Network.CellInfo.Get(this.CellMcc, this.CellMnc);
            if(networkData == null) 
                return $"Mcc:{this.CellMcc} and Mnc:{this.CellMnc} not found.";
            
            return networkData.NetworkName + " (" + networkData.Country + ")";
        }
    }
    
    [BsonIgnoreIfNull]
    public int? CellLac { get; set; }
    [BsonIgnoreIfNull]
    public int? CellId { get; set; }
    [BsonIgnoreIfNull]
    public int? Rssi { get; set; }
}
