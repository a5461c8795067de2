/*
 * Manages a user's named products in MongoDB: create one, rename or retype it, fetch one or all of
 * a user's, and delete one or many. Every method takes ids as strings and converts them with
 * ObjectId.Parse, which throws on text that is not a valid ObjectId.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.User
{
    public class UserProductsProxy : MongoBaseNew<UserProducts>, IUserProducts
    {
        public UserProducts Add(string userId, string name, EnumUserProductsType? type = null)
        {
            // The id is generated here rather than by the server, so the returned object already
            // carries the id it was stored under.
            var product = new UserProducts()
            {
                Id = ObjectId.GenerateNewId(),
                UserId = ObjectId.Parse(userId),
                Name = name,
                Type = type
            };

            MongoInsert(product);

            return product;
        }

        public UserProducts Update(string id, string name, EnumUserProductsType? type = null)
        {
            // The read happens before the update, so the returned object holds the previous Name
            // and Type, not the ones just written.
            var product = Get(id);

            MongoUpdate(
                filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                update: mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Name, name),
                    mongoUpdate.Set(x => x.Type, type)
                    )
                );

            return product;
        }

        public UserProducts Get(string id)
        {
            return MongoFirstOrDefault(
                filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(id))
                );
        }

        public List<UserProducts> GetAll(string userId)
        {
            return MongoList(
                filter: mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))
                );
        }

        public void Delete(string id)
        {
            MongoDelete(
                filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(id))
                );
        }

        public void DeleteBulk(List<string> ids)
        {
            // An empty list gives an In filter with no values, which matches and deletes nothing.
            var ids2 = ids.Select(ObjectId.Parse);

            MongoDelete(
                filter: mongoFilter.In(x => x.Id, ids2)
                );
        }
    }
}
