/*
 * Describes a device license: the requester, request, activation and expiration times, and its
 * type. Several members are computed and never stored: local times, an expired flag, days
 * remaining and a type name.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain;

public class DeviceLicense {
    [BsonIgnoreIfNull]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId RequesterId { get; set; }

    [BsonIgnoreIfNull]
    public DateTime? RequestDateTime { get; set; }

    [BsonIgnoreIfNull]
    public DateTime? ActivationDateTime { get; set; }

    [BsonIgnoreIfNull]
    public DateTime? ExpirationDateTime { get; set; }

    [BsonIgnoreIfNull]
    public EnumLicenseType LicenseType { get; set; }

    /// <summary>
    /// BsonIgnore keeps this out of the stored document, so it only holds a value when set in
    /// memory.
    /// </summary>
    [BsonIgnore] public string? RequesterName { get; set; }
    [BsonIgnore] public DateTime? LocalRequestDateTime => RequestDateTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    [BsonIgnore]
    public DateTime? LocalActivationDateTime =>
    ActivationDateTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    [BsonIgnore]
    public DateTime? LocalExpirationDateTime =>
    ExpirationDateTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

    /// <summary>
    /// This is the inverse of the IsActive extension applied to this license.
    /// </summary>
    [BsonIgnore]
    public bool ExpiredLicense => !this.IsActive();

    /// <summary>
    /// Counts whole days from today's date to the expiration date, clamped at 0. For example, an
    /// expiry on the 20th read on the 15th gives 5, a past expiry gives 0, and no expiry gives
    /// null.
    /// </summary>
    [BsonIgnore]
    public long? DaysRemaining => ExpirationDateTime == null
    ? null
    : Math.Max((long)(ExpirationDateTime.Value.Date - DateTimeUtil.Now.Date).TotalDays, 0);

    [BsonIgnore] public string? LicenseTypeName => LicenseType.GetName();
}
