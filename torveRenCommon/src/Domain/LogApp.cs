/*
 * Records an app connection's access code, connected serial number and UTC certificate expiration
 * time.
 */
using System.Globalization;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class LogApp {
    public string? AccessCode { get; set; }
    public string? ConnectedSerialNumber { get; set; }

    /// <summary>
    ///     Device certification expiration time
    /// </summary>
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? ExpirationTime { get; set; }

    /// <summary>
    /// Converts the expiry to the South America zone and formats it with the invariant culture.
    /// When ExpirationTime is null the result is " - " instead.
    /// </summary>
    [BsonIgnore]
    public string? LocalExpirationTime => ExpirationTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)
        .ToString(CultureInfo.InvariantCulture) ?? " - ";
}
