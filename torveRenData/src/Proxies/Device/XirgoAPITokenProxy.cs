/*
 * Keeps a token in one MongoDB collection that is read and written without an id filter.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.Device
{
    public class XirgoAPITokenProxy : MongoBaseNew<XirgoAPIToken>, IXirgoAPIToken
    {
        public void Update(string token)
        {
            // The empty filter with IsUpsert set writes the token onto existing records, or
            // creates a record when the collection is empty.
            this.MongoUpdate(this.mongoFilter.Empty, this.mongoUpdate.Set(x => x.Token, token), new UpdateOptions { IsUpsert = true });
        }

        public void Remove(string id)
        {
            this.MongoDelete(this.mongoFilter.Eq(x => x.ID, ObjectId.Parse(id)));
        }

        public List<XirgoAPIToken> GetAll(int limit)
        {
            // Results are sorted by ID ascending and capped by limit.
            return this.MongoList(this.mongoFilter.Empty, this.mongoSort.Ascending(x => x.ID), 0, limit, false);
        }
        
        public XirgoAPIToken Get()
        {
            return this.MongoFirstOrDefault(this.mongoFilter.Empty);
        }
    }
}
