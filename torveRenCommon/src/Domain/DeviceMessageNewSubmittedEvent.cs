/*
 * Declares a MongoDB-mapped subclass of DeviceMessageNew that adds no members and ignores unknown
 * stored fields.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    [BsonIgnoreExtraElements]
    public sealed class DeviceMessageNewSubmittedEvent : DeviceMessageNew
    {
        public DeviceMessageNewSubmittedEvent()
        { }
    }
}
