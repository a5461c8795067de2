/*
 * Stores convoy type records per user in MongoDB through the MongoBaseNew helpers, with lookups by
 * id, by user, and by user plus type. Ids arrive as strings and are parsed with ObjectId.Parse,
 * which throws on a malformed value.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Convoy;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.Convoy
{
    public class ConvoyTypesProxy : MongoBaseNew<ConvoyTypes>, IConvoyTypes
    {
        public ConvoyTypesProxy() : base(true) { }

        public void InsertMany(List<ConvoyTypes> types)
        {
            this.MongoInsert(types);
        }
        public void Insert(ConvoyTypes type)
        {
            this.MongoInsert(type);
        }
        public void Remove(string typeId)
        {
            this.MongoDelete(this.mongoFilter.Eq(x => x.Id, MongoDB.Bson.ObjectId.Parse(typeId)));
        }
        public ConvoyTypes Get(string id)
        {
            return this.MongoFirstOrDefault(this.mongoFilter.Eq(x => x.Id, MongoDB.Bson.ObjectId.Parse(id)));
        }
        public List<ConvoyTypes> GetAll(string userId)
        {
            return this.MongoList(this.mongoFilter.Eq(x => x.UserId, userId));
        }
        public List<ConvoyTypes> GetAllByType(string userId, EnumConvoyTypes type)
        {
            // Both UserId and the type field must match.
            return this.MongoList(this.mongoFilter.And(this.mongoFilter.Eq(x => x.UserId, userId),
                                                       this.mongoFilter.Eq(x => x.type, type)));
        }
        public void Update(ConvoyTypes type)
        {
            // Only UserId, Name and UpdateUserName are written, matched by Id. The stored type
            // value is left as it was.
            this.MongoUpdate(this.mongoFilter.Eq(x => x.Id, type.Id),
                             this.mongoUpdate.Combine(
                                    this.mongoUpdate.Set(x => x.UserId, type.UserId),
                                    this.mongoUpdate.Set(x => x.Name, type.Name),
                                    this.mongoUpdate.Set(x => x.UpdateUserName, type.UpdateUserName)
                             )
                );
        }
    }
}
