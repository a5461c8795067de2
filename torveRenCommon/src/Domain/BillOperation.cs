/*
 * Records a named, coded bill operation at a UTC time, with that time converted to the South
 * America zone for display.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class BillOperation
    {
        public string Code { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Read back from MongoDB with UTC kind.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalDateTime
        {
            get
            {
                return this.DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }
    }
}
