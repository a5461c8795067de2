/*
 * Justifies a visit with macros and an observation, rendering the macros as one line.
 */
using _torveRen.Common.Data.General;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceMessageMetricVisitJustification
{
    [BsonIgnoreIfNull]
    public HashSet<KeyValueData<int, string>>? Macros { get; set; }
    [BsonIgnore]
    public string MacrosFormatted 
    {
        get 
        {
            if(this.Macros == null || this.Macros.Count == 0) return string.Empty;
            // Joins in HashSet order, which is unspecified: {1, A} and {2, B} give 1: A | 2: B or
            // the reverse.
            return String.Join(" | ", this.Macros.Select(x => $"{x.Key}: {x.Value}"));
        }
    }
    [BsonIgnoreIfNull]
    public string? Observation { get; set; }
}
