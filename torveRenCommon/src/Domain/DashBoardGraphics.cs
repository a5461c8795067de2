/*
 * Position, size, label and visibility of one dashboard element, serialized with Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class DashBoardGraphics
    {
        /// <summary>
        /// The JsonProperty names fix the lower-case JSON keys, so renaming a C# property does not
        /// change the serialized form.
        /// </summary>
        [JsonProperty("elementId")]
        public string ElementId { get; set; }

        [JsonProperty("x")]
        public float X { get; set; }

        [JsonProperty("y")]
        public float Y { get; set; }

        [JsonProperty("h")]
        public float H { get; set; }

        [JsonProperty("w")]
        public float W { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("visible")]
        public bool Visible { get; set; }
    }
}
