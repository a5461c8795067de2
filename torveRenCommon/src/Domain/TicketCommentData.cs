/*
 * Holds one entry of Ticket.Comments. UserName is BsonIgnore, so it is never stored and must be
 * set after loading, while LocalDateTime converts the stored DateTime.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class TicketCommentData
    {
        public string UserId { get; set; }
        
        [BsonIgnore]
        public string UserName { get; set; }
        
        public bool IsOpenned { get; set; }

        public string Comment { get; set; }

        public DateTime DateTime { get; set; }

        [BsonIgnore]
        public DateTime LocalDateTime => DateTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
}
