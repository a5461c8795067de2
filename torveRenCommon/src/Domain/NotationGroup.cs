using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

public class NotationGroup
{
    [BsonId] public ObjectId Id { get; set; }

    /// <summary>
    /// User id used as prefix to apply user munipulation and controll
    /// </summary>
    [BsonRequired] public ObjectId UserId { get; set; }

    /// <summary>
    /// Notation Group Name
    /// </summary>
    [BsonRequired]
    public string Name { get; set; }

    /// <summary>
    /// Notations in the group
    /// </summary>
    [BsonIgnoreIfNull]
    public List<NotationData> Notations { get; set; }

    /// <summary>
    /// Taken from the ObjectId timestamp, so it reflects when the id was generated, not a stored
    /// field.
    /// </summary>
    [BsonIgnore]
    public DateTime LocalCreationTime => Id.CreationTime.ToLocal();
}

public class NotationData : Notation
{
    [Description("When Null, means it's indifferent")]
    [BsonIgnoreIfNull]
    public bool? IgnitionOn { get; set; }

    /// <summary>
    /// Null means no timer is set.
    /// </summary>
    [Description("In Seconds")]
    [BsonIgnoreIfNull]
    public int? Timer { get; set; } //In Seconds

    /// <summary>
    /// Any Machine Bus-Manufacturer
    /// </summary>
    [BsonIgnoreIfNull]
    public List<EnumFipeSubType> Machines { get; set; } //Applies to all models from brand

    /// <summary>
    /// GET ONLY.
    /// Empty in case no notation uses any machine-bus-manufacturer
    /// </summary>
    [BsonIgnoreIfNull]
    public List<string> MachinesDescription =>
        Machines?.Select(x => x.GetDescription()).ToList() ??
        new List<string>();


    /// <summary>
    /// A plain bool, so false is always stored.
    /// </summary>
    [Description("When [True] means it's a Work Trigger")]
    [BsonIgnoreIfNull]
    public bool WorkTrigger { get; set; }

    /// <summary>
    /// The geofence the notation applies in; a single one is also kept in GeoFenceId, two or more
    /// only in GeoFenceIds.
    /// </summary>
    [BsonIgnoreIfNull]
    public ObjectId? GeoFenceId { get; set; }

    [BsonIgnoreIfNull]
    public string GeoFenceName { get; set; }

    [BsonIgnoreIfNull]
    public List<ObjectId> GeoFenceIds { get; set; }

}

/// <summary>
/// Base class to expose all props in Notation Create
/// </summary>
/// <seealso cref="NotationData" />
public class Notation
{
    /// <summary>
    /// Range and MaxLength only hold where data annotations are validated; the database itself
    /// accepts any value.
    /// </summary>
    [Range(0, 99999)]
    [BsonRequired]
    public int Code { get; set; }

    [MaxLength(200)]
    [BsonIgnoreIfNull]
    public string Name { get; set; }

    [BsonIgnoreIfNull]
    public DateTime? RegistrationTime { get; set; }

    [BsonIgnore]
    public DateTime? LocalRegistrationTime => RegistrationTime?.ToLocal();
}
