/*
 * Maps a maintenance plan document to MongoDB. Stored fields carry Bson attributes, while each
 * [BsonIgnore] member is computed or filled at runtime and is not written. The plan is tied to a
 * user through UserId and holds a threshold Value whose unit depends on Type, plus the list of
 * maintenance names it covers.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System.ComponentModel;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

public class MaintenancePlan
{
    [BsonRequired]
    public string Name { get; set; }
    
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    /// <summary>
    /// The stored time is UTC, per the BsonDateTimeOptions above. This converts it through
    /// DateTimeUtil for display only.
    /// </summary>
    [BsonIgnore]
    public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime);

    [BsonId] public ObjectId Id { get; set; }

    [BsonIgnore] public string ID_String => Id.ToString();

    [BsonRequired] public ObjectId UserId { get; set; }

    /// <summary>
    /// Not persisted, so it stays null after a load until the caller assigns it.
    /// </summary>
    [BsonIgnore] public string UserName { get; set; }

    [BsonRequired]
    [BsonRepresentation(BsonType.Int32)]
    public EnumMaintenancePreventiveType Type { get; set; }

    [BsonIgnore] public string TypeName => Utilities.Mapping.GetName(Type);

    /// <summary>
    /// km = meters
    /// date = month
    /// hour = hours
    /// </summary>
    [BsonRequired]
    [Description("km = meters | date = month | hour = hours")]
    public long Value { get; set; }

    [BsonIgnore] public string ValueFormatted => $"{Value}";

    [BsonIgnoreIfNull] public EnumMaintenanceValueType ValueType { get; set; }

    [BsonIgnore]
    public string ValueTypeName => Utilities.Mapping.GetMaintenanceValueTypeName(ValueType);

    [BsonIgnore] public string Unit => Utilities.Mapping.GetMaintenanceTypeUnit(Type);

    [BsonIgnoreIfNull] public bool Recurrence { get; set; }

    [BsonRequired] public List<string> Maintenances { get; set; }

    /// <summary>
    /// string.Join throws ArgumentNullException when Maintenances is null. An empty list gives an
    /// empty string.
    /// </summary>
    [BsonIgnore] public string MaintenanceFormatted => string.Join(", ", Maintenances);

#nullable enable
    [BsonIgnoreIfNull] public string? Model { get; set; }

    [BsonIgnoreIfNull] public string? Brand { get; set; }

    [BsonIgnoreIfNull] public int? YearModel { get; set; }
#nullable disable
}
