/*
 * Holds a fuel consumption and a distance read from a MongoDB result keyed by _id. From those two
 * values it derives a rounded kilometres-per-liter ratio and a display string.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Data.Device
{
    public class AverageKilometersPerLiter
    {
        [BsonElement("_id")]
        public ObjectId Id { get; set; }
        [BsonElement("Consumption")]
        public double Consumption { get; set; }
        [BsonElement("Distance")]
        public double Distance { get; set; }
        public double? KilometersPerLiter
        {
            get
            {
                // Both values must be positive, so a zero or negative value returns null instead
                // of dividing by zero. Example: Distance 250 and Consumption 20 give 12.5.
                if (Consumption > 0 && Distance > 0)
                    return Math.Round(Distance / Consumption, 2);
                return null;
            }
        }
        public string KilometersPerLiterFormatted
        {
            get
            {
                // A null ratio compares false with > 0, so a missing ratio yields an empty string.
                // Otherwise the "F" format uses two decimals in the current culture, e.g. "12.50
                // km/l".
                return KilometersPerLiter > 0 ? $"{KilometersPerLiter.Value:F} km/l": String.Empty;
            }
        }
    }
}
