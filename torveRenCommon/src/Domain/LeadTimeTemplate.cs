/*
 * LeadTimeTemplate is a user's stored route template with a name, distance, duration, areas and a
 * path. The full route is kept as a compressed byte array and rebuilt on demand through
 * LeadTimeTemplateRoute. DistanceFromDevicePosition is never stored and exists only for in-memory
 * calculations.
 */
using static _torveRen.Common.Maps.GoogleNew;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace _torveRen.Common.Domain
{
    public class LeadTimeTemplate
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public string? Name { get; set; }
        [BsonRequired]
        [Description("In meters")]
        public double Distance { get; set; }

        [BsonRequired]
        [Description("In seconds")]
        public double Duration { get; set; }

        [BsonIgnoreIfNull]
        public List<LeadTimeArea>? Areas { get; set; }

        [BsonIgnoreIfNull]
        public List<GoogleAddressGeometryLocation>? Path { get; set; }


        [BsonIgnore]
        public double DistanceFromDevicePosition { get; set; }

        [BsonIgnoreIfNull]
        public byte[]? Route { get; set; }

        [BsonIgnore]
        public LeadTimeRoute? LeadTimeTemplateRoute
        {
            get
            {
                // Runs on every read: it decompresses Route, decodes the bytes as UTF-8 and
                // deserializes the JSON into a new LeadTimeRoute. Callers that use it repeatedly
                // should keep the result, and edits to the returned object are not written back
                // into Route.
                var decompress = Utils.Decompress(Route);
                return JsonConvert.DeserializeObject<LeadTimeRoute>(Encoding.UTF8.GetString(decompress));
            }
        }
    }
}
