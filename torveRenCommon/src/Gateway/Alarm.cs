/*
 * Describes one alarm record as read from JSON with System.Text.Json: the asset, alarm type and
 * text, the triggering event, an optional position, two timestamps and a free-form data bag.
 * EventInfo and Position are nested objects of each alarm.
 */
using System.Text.Json.Serialization;

namespace _torveRen.Common.Gateway
{
    public class AlarmItem
    {
        [JsonPropertyName("assetId")]
        public string AssetId { get; set; }

        [JsonPropertyName("alarmType")]
        public string AlarmType { get; set; }

        [JsonPropertyName("event")]
        public EventInfo Event { get; set; }

        /// <summary>
        /// Nullable, so an alarm sent without a position keeps null here instead of an empty
        /// Position.
        /// </summary>
        [JsonPropertyName("position")]
        public Position? Position { get; set; }

        [JsonPropertyName("createdOn")]
        public DateTime CreatedOn { get; set; }

        [JsonPropertyName("registeredOn")]
        public DateTime RegisteredOn { get; set; }

        [JsonPropertyName("alarmText")]
        public string AlarmText { get; set; }

        /// <summary>
        /// System.Text.Json turns values typed as object into JsonElement, so readers must check
        /// each value's kind before converting it.
        /// </summary>
        [JsonPropertyName("data")]
        public Dictionary<string, object> Data { get; set; }
    }
}

namespace _torveRen.Common.Gateway
{
    using System.Text.Json.Serialization;

    public class EventInfo
    {
        [JsonPropertyName("eventId")]
        public string EventId { get; set; }
    }
}

namespace _torveRen.Common.Gateway
{
    public class Position
    {
        [JsonPropertyName("latitude")]
        public double Latitude { get; set; }

        [JsonPropertyName("longitude")]
        public double Longitude { get; set; }

        [JsonPropertyName("validity")]
        public bool Validity { get; set; }
    }
}
