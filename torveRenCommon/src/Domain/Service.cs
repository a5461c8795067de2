/*
 * Records usage counters for one service kind on one date, stored in MongoDB with three totals, a
 * UTC date and a local-date view.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class Service
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public int Type { get; set; }
        [BsonIgnore]
        public string TypeString { 
            get {
                // Maps the stored code to a display label. Any code outside 1 to 5 throws on read,
                // so adding a service code needs a new case here first.
                switch (Type) {
                    case 1: return "Email";
                    case 2: return "Sms";
                    case 4: return "Endereço";
                    case 3: return "Eventos";
                    case 5: return "Posições";
                    default: throw new Exception("EnumServiceType not found: " + Type);
                }
            } 
        }
        [BsonIgnoreIfNull]
        public long Total1 { get; set; }
        [BsonIgnoreIfNull]
        public long Total2 { get; set; }
        [BsonIgnoreIfNull]
        public long Total3 { get; set; }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime Date { get; set; }
        /// <summary>
        /// Computed from the UTC Date on each read and never stored.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDate => Date.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
