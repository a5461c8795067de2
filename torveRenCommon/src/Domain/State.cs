/*
 * Holds a state as a MongoDB document with its code, its capital and an embedded list of cities;
 * each city carries an integer code, a population and an optional point.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Domain
{
    public class State
    {
        [BsonId]
        public ObjectId ID { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public string Code { get; set; }

        [BsonRequired]
        public string Capital { get; set; }

        [BsonRequired]
        public List<City> Cities { get; set; }

        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
    }

    public class City
    {
        [BsonRequired]
        public int Code { get; set; }

        [BsonRequired]
        public string Name { get; set; }

        [BsonRequired]
        public string Gentile { get; set; }

        [BsonRequired]
        public int Population { get; set; }

        [BsonIgnoreIfNull]
        public PointData Point { get; set; }

        /// <summary>
        /// County and StateDistrict have no attributes, so the driver writes them even when they
        /// are null, while Point is omitted when null.
        /// </summary>
        public string County { get; set; }

        public string StateDistrict { get; set; }
    }
}
