/*
 * Wraps one page of alarms: the items plus the Metadata that carries the paging cursor.
 */
using System.Text.Json.Serialization;

namespace _torveRen.Common.Gateway;

public class AlarmResponse
{
    [JsonPropertyName("items")]
    public List<AlarmItem> Items { get; set; }

    [JsonPropertyName("metadata")]
    public Metadata Metadata { get; set; }
}
