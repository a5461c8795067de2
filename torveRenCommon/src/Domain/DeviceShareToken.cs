using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using Newtonsoft.Json;
using System;

namespace _torveRen.Common.Domain;

/// <summary>
/// Token that gives a user access to a shared device until it expires.
/// </summary>
public class DeviceShareToken
{
    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId Id { get; set; }

    /// <summary>
    /// Dispositivo que está compartilhado
    /// </summary>
    [BsonRequired]
    public ObjectId DeviceId { get; set; }

    /// <summary>
    /// Usuário que receberá o token compartilhado
    /// </summary>
    [BsonRequired]
    public ObjectId UserId { get; set; }

    /// <summary>
    /// Usuário que criou o token compartilhado
    /// </summary>
    [BsonRequired]
    public ObjectId CreatorId { get; set; }

    /// <summary>
    /// Expiration Time of token in Utc
    /// </summary>
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime ExpirationTime { get; set; }

    /// <summary>
    /// Not BsonIgnore, so the local expiry is stored as well; it uses the default zone of ToLocal.
    /// </summary>
    public DateTime ExpirationLocalTime { get { return ExpirationTime.ToLocal(); } }

    [BsonIgnore]
    public bool IsExpired { get { return DateTimeUtil.UtcNow > this.ExpirationTime; } }
}
