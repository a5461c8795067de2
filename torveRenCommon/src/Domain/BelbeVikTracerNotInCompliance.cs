/*
 * Records a device payload that failed decoding: Imei, error type and message, UTC insertion time
 * and the raw bytes, with a hex rendering of them computed on read.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class BelbeVikTracerNotInCompliance
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ulong? Imei { get; set; }
    
    [BsonRequired] public EBcDecodeError ErrorType { get; set; }
    
    [BsonRequired] public string ErrorMessage { get; set; } = null!;
    

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime InsertionDateTime { get; set; }
    
    [BsonRequired] public List<byte> Raw { get; set; } = null!;
    
    /// <summary>
    /// Raw must be set before this is read, since ToArray is called on it with no null check.
    /// </summary>
    [BsonIgnore] public string RawFormatted => BitConverter.ToString(Raw.ToArray()).Replace("-", " ");
}
