/*
 * Two flags that say whether odometer and provider are optional in expense filling.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class ExpenseFillingSetting
    {
        [BsonIgnoreIfNull]
        public bool OdometerIsOptional { get; set; }
        [BsonIgnoreIfNull]
        public bool ProviderIsOptional { get; set; }
    }
}
