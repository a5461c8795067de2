/*
 * Describes one area a device message relates to, with its name, type, optional code, points and
 * entry time; Distance is kept only in memory.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessageArea
{
    [BsonRequired]
    public ObjectId Id { get; set; }

    [BsonIgnoreIfNull]
    public ObjectId? AreaTypeId { get; set; }

    [BsonIgnoreIfNull]
    public string? Code { get; set; }

    [BsonRequired]
    public string Name { get; set; }

    [BsonIgnoreIfNull]
    public AreaInfo? Info { get; set; }

    /// <summary>
    /// Type is stored as its Int32 value, so renumbering EnumAreaType members changes how stored
    /// documents are read.
    /// </summary>
    [BsonRequired]
    [BsonRepresentation(BsonType.Int32)]
    public EnumAreaType Type { get; set; }

    [BsonIgnoreIfNull]
    public string? Description { get; set; }

    [BsonIgnoreIfNull]
    public List<PointData>? Points { get; set; }

    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? TimeIn { get; set; }

    [BsonIgnore]
    public double Distance { get; set; }
    
}
