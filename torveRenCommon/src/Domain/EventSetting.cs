/*
 * Event options, holding only a list of justification texts that is left out when null.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class EventSetting
    {
        [BsonIgnoreIfNull]
        public List<string> Justifications { get; set; }
    }
}
