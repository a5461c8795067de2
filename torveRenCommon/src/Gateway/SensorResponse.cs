/*
 * Shapes the JSON of sensor readings: a page of SensorItem records plus Metadata, whose Pagination
 * holds the cursor. The alarm page shares the same Metadata type.
 */
using System.Text.Json.Serialization;

namespace _torveRen.Common.Gateway;

public class SensorItem
{
    [JsonPropertyName("sensorId")]
    public string? SensorId { get; set; }

    [JsonPropertyName("assetId")]
    public string? AssetId { get; set; }

    [JsonPropertyName("unitId")]
    public string? UnitId { get; set; }

    /// <summary>
    /// Typed dynamic, which System.Text.Json treats as object, so the value arrives as a
    /// JsonElement whatever its JSON type.
    /// </summary>
    [JsonPropertyName("sensorValue")]
    public dynamic? SensorValue { get; set; }

    [JsonPropertyName("registeredOn")]
    public DateTime RegisteredOn { get; set; }

    [JsonPropertyName("createdOn")]
    public DateTime CreatedOn { get; set; }
}


public class SensorResponse
{
    [JsonPropertyName("metadata")]
    public Metadata Metadata { get; set; }

    [JsonPropertyName("items")]
    public List<SensorItem> Items { get; set; }
}

public class Metadata
{
    [JsonPropertyName("pagination")]
    public Pagination Pagination { get; set; }
}

public class Pagination
{
    /// <summary>
    /// Nullable, so a reply without a cursor deserializes to null.
    /// </summary>
    [JsonPropertyName("nextCursor")]
    public string? NextCursor { get; set; }
}
