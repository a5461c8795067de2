/*
 * Holds one GPS reading as a MongoDB subdocument; the optional readings are left out of the stored
 * document whenever they are null.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessageGps
{
    /// <summary>
    /// Latitude and Longitude are required, so reading a stored document that lacks either element
    /// fails.
    /// </summary>
    [BsonRequired]
    public double Latitude { get; set; }
    [BsonRequired]
    public double Longitude { get; set; }
    [BsonIgnoreIfNull]
    public double? sLatitude { get; set; }
    [BsonIgnoreIfNull]
    public double? sLongitude { get; set; }
    [BsonIgnoreIfNull]
    public double? Altitude { get; set; }
    [BsonIgnoreIfNull]
    public float? Speed { get; set; }
    [BsonIgnoreIfNull]
    public long? Odometer { get; set; }
    [BsonIgnoreIfNull]
    public int? Heading { get; set; }
    [BsonIgnoreIfNull]
    public double? Hdop { get; set; }
    [BsonIgnoreIfNull]
    public bool? IsValid { get; set; }
    [BsonIgnoreIfNull]
    public short? Satellites { get; set; }
}
