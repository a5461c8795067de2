/*
 * Stores an RFID reader's frequency, firmware, firmware date and serial number, each left out of
 * MongoDB when null.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class RFID {
    [BsonIgnoreIfNull]
    public string? Frequency { get; set; }

    [BsonIgnoreIfNull]
    public string? Firmware { get; set; }

    [BsonIgnoreIfNull]
    public DateTime? FirmwareDateTime { get; set; }

    [BsonIgnoreIfNull]
    public string? SerialNumber { get; set; }
}
