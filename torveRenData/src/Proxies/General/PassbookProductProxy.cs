/*
 * Keeps per-user passbook products in MongoDB: Add inserts one, Delete removes one by id, and
 * GetAll lists a user's products ordered by name.
 */
using MongoDB.Bson;
using MongoDB.Driver;

using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

using _torveRen.Data.Framework.Context;

using _torveRen.Data.Interfaces.General;

using System.Collections.Generic;

#nullable disable

namespace _torveRen.Data.Proxies.General
{
    public class PassbookProductProxy : MongoBaseNew<PassbookProduct>, IPassbookProduct
    {
        public PassbookProductProxy() : base()
        {
        }

        public PassbookProduct Add(string userId, string name, int endurance)
        {
            // UserId is parsed unconditionally, so a null, empty or malformed id throws here
            // instead of defaulting.
            var passbookProduct = new PassbookProduct
                    {
                        UserId = ObjectId.Parse(userId),
                        Name = name,
                        CreationTime = DateTimeUtil.UtcNow,
                        Endurance = endurance
                    };

            MongoInsert(passbookProduct);
            return passbookProduct;
        }
        public void Delete(string passbookId)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(passbookId)));
        }
        public List<PassbookProduct> GetAll(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                             mongoSort.Ascending(x => x.Name));
        }

        internal void CreateIndexes()
        {
            // The unique compound index makes a second product with the same name for the same
            // user fail on insert once this index exists. GetAll's UserId filter and Name sort
            // follow the same key order.
            MongoIndex(mongoIndexKeys.Ascending(x => x.UserId).Ascending(x => x.Name), new CreateIndexOptions {Unique = true});
        }
    }
}
