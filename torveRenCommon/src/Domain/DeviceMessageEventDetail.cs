/*
 * Describes an event's measured values: the average and maximum, how long it lasted, its type code
 * and the time taken to reach the maximum. Each value is omitted from storage when null.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class DeviceMessageEventDetail
    {
        [BsonIgnoreIfNull]
        public float? AverageValue { get; set; }

        [BsonIgnoreIfNull]
        public float? MaximumValue { get; set; }

        [BsonIgnoreIfNull]
        [Description("Tempo de duração")]
        public TimeSpan? Duration { get; set; }

        [BsonIgnoreIfNull]
        [Description("Tipo do evento")]
        public int? Type { get; set; }

        [BsonIgnoreIfNull]
        [Description("Tempo de duração até o máximo valor")]
        public TimeSpan? TimeToMax { get; set; }
    }
}
