/*
 * Holds tracer firmware and GSM versions and a timestamp. It also has an optional seed frequency
 * factor that is left out of MongoDB when null.
 */
using System.ComponentModel;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceTracer {
    public string? FirmwareVersion { get; set; }
    public string? GsmVersion { get; set; }
    public DateTime DateTime { get; set; }

    /// <summary>
    ///     Fator de conversão de frequência para sementes
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("Fator de conversão leitura de sementes por frequencia")]
    public double? SeedFreqFactor { get; set; }
}
