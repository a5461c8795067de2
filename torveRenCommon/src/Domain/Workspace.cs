/*
 * A named workspace linked to a user and an area. AreaName is stored next to AreaId, so it keeps
 * whatever name was copied in and does not follow later changes by itself.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class Workspace
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }
        [BsonRequired]
        public ObjectId AreaId { get; set; }
        [BsonRequired]
        public string AreaName { get; set; }
        [BsonRequired]
        public string Name { get; set; }
    }
}
