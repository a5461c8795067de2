/*
 * Describes one stored flow-log entry for a device: its Imei, flow type, message, the server and
 * device parameter strings, a UTC insertion time and the raw bytes. A hex view of those bytes is
 * computed on read and never stored.
 */
using _torveRen.Common.Enumerator;
using Microsoft.VisualBasic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class BelbeVikFlowLog
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ulong? Imei { get; set; }

    [BsonRequired] public EBcFlowType Type { get; set; }
    
    [BsonRequired] public string Message { get; set; } = null!;
    
    [BsonRequired] public string SvrParams { get; set; } = null!;

    [BsonRequired] public string DeviceParams { get; set; } = null!;
    

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime InsertionDateTime { get; set; }
    
    [BsonRequired] public List<byte> Raw { get; set; } = null!;
    
    /// <summary>
    /// A null Raw gives an empty string. Otherwise bytes {0x0A, 0xFF} become "0A-FF" from
    /// BitConverter and then "0A FF".
    /// </summary>
    [BsonIgnore] public string RawFormatted => BitConverter.ToString(Raw?.ToArray() ?? []).Replace("-", " "); 
}
