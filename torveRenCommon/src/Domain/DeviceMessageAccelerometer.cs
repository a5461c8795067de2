using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

/// <summary>
/// One accelerometer sample inside a message, linked by DeviceId and SequenceNumber. Each Axis
/// field holds the magnitude for one direction only.
/// </summary>
public class DeviceMessageAccelerometer
{
    [BsonRequired]
    public ObjectId DeviceId { get; set; }

    [BsonRequired]
    public uint SequenceNumber { get; set; }

    [BsonIgnoreIfNull]
    public double? Latitude { get; set; }

    [BsonIgnoreIfNull]
    public double? Longitude { get; set; }

    [BsonIgnoreIfNull]
    public int? Direction { get; set; }

    [BsonIgnoreIfNull]
    public float? Speed { get; set; }

    [BsonIgnoreIfNull]
    public int? Rpm { get; set; }

    // Movimento axial
    // Aceleração - Magnitude positiva - Valor ERD de aceleração
    [BsonIgnoreIfNull]
    public int? AxisFront { get; set; }

    // Desaceleração - Magnitude negativa - Valor ERD de desaceleração
    [BsonIgnoreIfNull]
    public int? AxisBack { get; set; }

    // Movimento lateral
    // Centrípeta direita - Magnitude positiva - Valor ERD de curva centrípeta à direita
    [BsonIgnoreIfNull]
    public int? AxisRight { get; set; }

    // Centrípeta esquerda - Magnitude negativa - Valor ERD de curva centrípeta à esquerda
    [BsonIgnoreIfNull]
    public int? AxisLeft { get; set; }

    // Força Lateral - Valor absoluto de curva centrípeta (esquerda ou direita) - Valor ERD de curva centrípeta (esquerda ou direita)
    [BsonIgnoreIfNull]
    public int? AxisAbsSide { get; set; }

    // Eixo vertical (Z)
    // Pulo - Magnitude positiva - Valor ERD de pulo
    [BsonIgnoreIfNull]
    public int? AxisUp { get; set; }

    // Depressão - Magnitude negativa - Valor ERD de depressão
    [BsonIgnoreIfNull]
    public int? AxisDown { get; set; }

    /// <summary>
    /// Stored as UTC. A missing value stays null, including in LocalSampleDateTime.
    /// </summary>
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime? SampleDateTime { get; set; }

    /// <summary>
    /// The null-conditional operator keeps a null sample time as null instead of throwing.
    /// </summary>
    [BsonIgnore]
    public DateTime? LocalSampleDateTime { get => SampleDateTime?.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
    
}
