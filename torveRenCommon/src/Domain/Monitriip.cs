using MongoDB.Bson;
using System.ComponentModel;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

/// <summary>
/// The Type summary links each event and position kind to the order of the message, GPS and
/// received times, so Type has to agree with those timestamps.
/// </summary>
public class Monitriip
{
    [BsonId] public ObjectId Id { get; set; }

    /// <summary>
    /// Event 1 => MessageDateTime &gt; GpsDateTime
    /// Event 2 => MessageDateTime &lt; GpsDateTime
    /// Position 1 => GpsDateTime &lt;= ReceivedDateTime
    /// Position 2 => GpsDateTime &gt; ReceivedDateTime
    /// Other Position
    /// </summary>
    [BsonRequired] public EnumMonitriipType Type { get; set; }

    /// <summary>
    /// Gps Equipment ID
    /// </summary>
    [BsonRequired] public ObjectId DeviceId { get; set; }

    /// <summary>
    /// User ID
    /// </summary>
    [BsonRequired] public ObjectId UserId { get; set; }

    /// <summary>
    /// [Secondary] Gps Equipment Plate
    /// </summary>
    [BsonRequired] public string Plate { get; set; }

    [BsonRequired]
    [BsonDefaultValue(0)]
    public double Latitude { get; set; }

    [BsonRequired]
    [BsonDefaultValue(0)]
    public double Longitude { get; set; }

    [BsonRequired]
    [BsonDefaultValue(2d)]
    public double Hdop { get; set; }

    [BsonRequired] public string Imei { get; set; }

    /// <summary>
    ///     Send message to another system
    /// </summary>
    [BsonRequired] public bool Sent { get; set; }

    /// <summary>
    /// [UTC] GPS Time
    /// </summary>
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime EventTime { get; set; }

    [BsonIgnore]
    public DateTime LocalEventTime => DateTimeUtil.ToLocal(EventTime);

    #region Extension Data

    /// <summary>
    /// [UTC] Database Message Received Time
    /// </summary>
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    /// <summary>
    /// ObjectId and enums are value types, so ignore-if-null never omits them. Unset values are
    /// written as an empty id or zero.
    /// </summary>
    [BsonIgnoreIfNull] public ObjectId DriverId { get; set; }

    [BsonIgnoreIfNull] public EnumMonitriipEventType EventType { get; set; }
    /// <summary>
    /// The double is initialised from default(int), which is simply 0.0.
    /// </summary>
    [BsonIgnoreIfNull] public double Speed { get; set; } = default(int);
    [BsonIgnoreIfNull] public int TravelledDistance { get; set; } = default(int);

    [BsonIgnoreIfNull] public EnumMonitriipEngineSituation EngineSituation { get; set; }

    [BsonIgnoreIfNull] public EnumMonitriipDoorSituation DoorSituation { get; set; }
    [BsonIgnoreIfNull] public EnumMonitriipStopReasonCode StopReasonCode { get; set; }

    #endregion

    #region Line

    [BsonIgnoreIfNull] public ObjectId LineId { get; set; }
    #endregion
}

/// <summary>
/// Linha
/// </summary>
public class MonitriipLine
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ObjectId DeviceId { get; set; }

    [BsonIgnore] public string DeviceName { get; set; }

    [BsonRequired] public ObjectId UserId { get; set; }

    /// <summary>
    /// Only meant for regular trips. Being an int, it is still written as 0 for charter lines.
    /// </summary>
    [Description("Utilizar somente para viagem regular")]
    [BsonIgnoreIfNull]
    public int Identification { get; set; }

    /// <summary>
    /// Número da linha de referência
    /// </summary>
    [BsonRequired] public string Code { get; set; }

    /// <summary>
    /// Name da linha de referência
    /// </summary>
    [BsonRequired] public string Name { get; set; }

    [BsonRequired]
    [BsonRepresentation(BsonType.Int32)]
    public EnumMonitriipTripType Type { get; set; }

    /// <summary>
    /// Throws for any type other than CHARTER or REGULAR, so reading this on a record with an
    /// unexpected stored value fails.
    /// </summary>
    [BsonIgnore]
    public string TypeName => Type switch
    {
        EnumMonitriipTripType.CHARTERED => "Fretado",
        EnumMonitriipTripType.REGULAR => "Regular",
        _ => throw new Exception($"{nameof(EnumMonitriipTripType)} '{Type}' not foud")
    };

    /// <summary>
    /// Sentido de identificação de trajeto: Volta ou Ida
    /// </summary>
    [BsonRequired]
    [BsonRepresentation(BsonType.Int32)]
    public EnumMonitriipCodeLineSense Direction { get; set; }

    /// <summary>
    /// Only ROUND_TRIP and GOING have labels; any other value throws when the name is read.
    /// </summary>
    [BsonIgnore]
    public string DirectionName => Direction switch
    {
        EnumMonitriipCodeLineSense.COME_BACK => "Volta",
        EnumMonitriipCodeLineSense.GOING => "Ida",
        _ => throw new Exception($"{nameof(EnumMonitriipCodeLineSense)} '{Direction}' not foud")
    };


    /// <summary>
    /// Data e hora de inicio de identificação do trajeto
    /// </summary>
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime DateTime { get; set; }

    [BsonIgnore]
    public DateTime LocalDateTime => DateTimeUtil.ToLocal(DateTime);
}

/// <summary>
/// Monitriip Stop
/// </summary>
public class MonitriipStop
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ObjectId DeviceId { get; set; }

    [BsonRequired] public ObjectId UserId { get; set; }

    [BsonRequired] [BsonRepresentation(BsonType.Int32)] public EnumMonitriipStopReasonCode Type { get; set; }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime DateTime { get; set; }
}
