/*
 * A named fleet policy owned by a user that keeps every version of its settings in a list and
 * exposes the newest one by creation time.
 */
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain;
public class FleetPolicy
{
    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId Id { get; set; }

    [BsonRequired]
    public ObjectId UserId { get; set; }

    [BsonRequired]
    public string Name { get; set; }

    [BsonIgnoreIfNull]
    public bool Deleted { get; set; }

    [BsonRequired]
    public List<FleetPolicySettings> Settings { get; set; }

    [BsonIgnore]
    public FleetPolicySettings CurrentSetting
    {
        // Sorts Settings by CreationTime and returns the last entry. A null list gives a new
        // setting with an empty GroupsId, but an empty list makes Last throw.
        get => Settings?.OrderBy(x => x.CreationTime).Last() ?? new() { GroupsId = new List<string>() };
    }

    [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    [BsonIgnore]
    public string LocalCreationTime
    {
        // When CreationTime is unset (DateTime.MinValue), shows today's date from DateTimeUtil.Now
        // instead of a converted stored time.
        get => CreationTime == DateTime.MinValue ? DateTimeUtil.Now.ToShortDateString() : DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToShortDateString();
    }
}
