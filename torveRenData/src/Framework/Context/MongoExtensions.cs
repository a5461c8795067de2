/*
 * Renders a typed filter definition into the raw BSON query document the server would receive.
 */
using MongoDB.Bson.Serialization;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Framework.Context
{
    public static class MongoExtensions
    {
        public static BsonDocument RenderToBsonDocument<T>(this FilterDefinition<T> filter)
        {
            IBsonSerializerRegistry serializerRegistry = BsonSerializer.SerializerRegistry;
            // The serializer comes from the global registry, so class maps and conventions
            // registered elsewhere shape the rendered field names.
            IBsonSerializer<T> documentSerializer = serializerRegistry.GetSerializer<T>();

            return filter.Render(new RenderArgs<T>(documentSerializer, serializerRegistry));
        }
    }
}
