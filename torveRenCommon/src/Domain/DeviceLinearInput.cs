/*
 * Holds a device's numeric readings as stored in MongoDB, such as speed, odometer, hourmeter, RPM,
 * battery levels and several temperature fields. Nullable fields are left out of the stored
 * document while null, so a missing reading stays distinct from zero.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceLinearInput
{
    [BsonIgnoreIfNull]
    public int? Speed { get; set; }

    [BsonIgnoreIfNull]
    public double? SpeedTachograph { get; set; }

    [BsonIgnoreIfNull]
    public double? Odometer { get; set; }

    [BsonIgnoreIfNull]
    public long? Hourmeter { get; set; }

    [BsonIgnoreIfNull]
    public int? Rpm { get; set; }

    [BsonIgnoreIfNull]
    public int? MainBattery { get; set; }

    [BsonIgnoreIfNull]
    public int? BackBattery { get; set; }

    /// <summary>
    /// Temperature1 to Temperature4 are doubles, Temp1 to Temp6 are ints and Temperature is a long.
    /// Each group is a separate stored field, with no conversion between them here.
    /// </summary>
    [BsonIgnoreIfNull]
    public double? Temperature1 { get; set; }

    [BsonIgnoreIfNull]
    public double? Temperature2 { get; set; }

    [BsonIgnoreIfNull]
    public double? Temperature3 { get; set; }

    [BsonIgnoreIfNull]
    public double? Temperature4 { get; set; }

    /// <summary>
    /// DoHaveTemperature, Temperature1Status, Temperature2Status and ChargingBattery are not
    /// nullable, so they are always written, as false or 0 when never set.
    /// </summary>
    [BsonIgnoreIfNull]
    public bool DoHaveTemperature { get; set; }

    [BsonIgnoreIfNull]
    public int Temperature1Status { get; set; }

    [BsonIgnoreIfNull]
    public int Temperature2Status { get; set; }

    [BsonIgnoreIfNull]
    public int? Temp1 { get; set; }

    [BsonIgnoreIfNull]
    public int? Temp2 { get; set; }

    [BsonIgnoreIfNull]
    public int? Temp3 { get; set; }

    [BsonIgnoreIfNull]
    public int? Temp4 { get; set; }

    [BsonIgnoreIfNull]
    public int? Temp5 { get; set; }

    [BsonIgnoreIfNull]
    public int? Temp6 { get; set; }

    [BsonIgnoreIfNull]
    public int? Counter { get; set; }

    [BsonIgnoreIfNull]
    public int? GPSSpeed { get; set; }

    [BsonIgnoreIfNull]
    public int? OdometerAcc { get; set; }

    [BsonIgnoreIfNull]
    public int? SpeedRatioOd { get; set; }

    [BsonIgnoreIfNull]
    public bool ChargingBattery { get; set; }

    [BsonIgnoreIfNull]
    public double? PowerSupply { get; set; }

    [BsonIgnoreIfNull]
    public long? Temperature { get; set; }

}
