/*
 * LocationNew stores one resolved location: coordinates, address parts, road type, road details
 * and a UTC creation time. The road type text and name and a joined address are computed on read
 * and kept out of storage. Empty gives a placeholder instance marked as submitted, and
 * LocationNewRoadInfo carries optional road attributes.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class LocationNew
    {
        /// <summary>
        /// The converter lets Json.NET read and write the ObjectId.
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ID { get; set; }
        [BsonRequired]
        public double Latitude { get; set; }
        [BsonRequired]
        public double Longitude { get; set; }
        [BsonIgnoreIfNull]
        public bool Submitted { get; set; }
        [BsonIgnoreIfNull]
        public bool FromCache { get; set; }

        [BsonIgnoreIfNull]
        public PointData? Point { get; set; }

        [BsonIgnoreIfNull]
        public string? StreetNumber { get; set; }
        [BsonIgnoreIfNull]
        public string? Street { get; set; }
        [BsonRequired]
        public string City { get; set; }
        [BsonIgnoreIfNull]
        public string? State { get; set; }

        /// <summary>
        /// State2 and State3 are stored but are not used by FullAddress.
        /// </summary>
        [BsonIgnoreIfNull]
        public string? State2 { get; set; }

        [BsonIgnoreIfNull]
        public string? State3 { get; set; }

        [BsonRequired]
        public string Country { get; set; }
        [BsonIgnoreIfNull]
        public string? Postcode { get; set; }
        [BsonIgnoreIfNull]
        public EnumRoadType? RoadType { get; set; }

        /// <summary>
        /// Takes the enum member name and removes every "_ROAD" occurrence in it. A null RoadType
        /// gives an empty string.
        /// </summary>
        [BsonIgnore]
        public string RoadTypeString => RoadType?.ToString()?.Replace("_ROAD", "") ??
                                        string.Empty;

        [BsonIgnore]
        public string? RoadTypeName => EnumNames.GetRoadTypeName(RoadType);

        [BsonIgnoreIfNull]
        public LocationNewRoadInfo? RoadInfo { get; set; }


        /// <summary>
        /// Read back from storage with DateTimeKind.Utc.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public string FullAddress
        {
            get
            {
                // Builds the address from the broadest to the narrowest part (State, City, Street,
                // StreetNumber) and skips null or empty ones. State "A", City "B", no Street and
                // StreetNumber "10" give "A, B, 10", and with nothing set the result is an empty
                // string.
                List<string> addressParts = [];
                if (!string.IsNullOrEmpty(State))
                    addressParts.Add(State);
                if (!string.IsNullOrEmpty(City))
                    addressParts.Add(City);
                if (!string.IsNullOrEmpty(Street))
                    addressParts.Add(Street);
                if (!string.IsNullOrEmpty(StreetNumber))
                    addressParts.Add(StreetNumber);

                return addressParts.Count > 0 ? string.Join(", ", addressParts) : string.Empty;
            }
        }

        /// <summary>
        /// Each access returns a new instance with only Submitted set. City and Country stay null
        /// even though they are BsonRequired, and both coordinates are 0.
        /// </summary>
        public static LocationNew Empty
            => new()
            {
                Submitted = true
            };
    }

    public class LocationNewRoadInfo
    {
        public string? DriveOn { get; set; }
        public string? RoadType { get; set; }
        public int? Lanes { get; set; }
        public int? Speed { get; set; }
        public string? Surface { get; set; }
    }
}
