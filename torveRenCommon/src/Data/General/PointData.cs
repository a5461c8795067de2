/*
 * A latitude/longitude point stored in MongoDB. Id and Distance are BsonIgnore, so they exist only
 * in memory.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Globalization;

namespace _torveRen.Common.Data.General
{
    public class PointData
    {
        [BsonIgnore]
        public string Id { get; set; }
        [BsonIgnore]
        public double Distance { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public override string ToString()
        {
            // Invariant culture keeps "." as the decimal mark, e.g. "-23.5, -46.6". Under pt-BR
            // the decimal commas would clash with the separator.
            return $"{Latitude.ToString(CultureInfo.InvariantCulture)}, {Longitude.ToString(CultureInfo.InvariantCulture)}";
        }
    }
}
