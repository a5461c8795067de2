/*
 * Stores culture documents, each with a name and a list of hybrids, through the shared Mongo base
 * class. Each method turns its arguments into a driver filter or update and calls the matching
 * base helper.
 */
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;

namespace _torveRen.Data.Proxies.General
{
    public class CulturesProxy : MongoBaseNew<Cultures>, ICultures
    {
        public CulturesProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(Cultures culture)
        {
            MongoInsert(culture);
        }

        public void Update(Cultures culture)
        {
            // UserId is not among the assignments, so the stored owner stays as it was and GetAll
            // keeps listing the culture under the same user.
            UpdateDefinition<Cultures> update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.Id              , culture.Id              ), 
                mongoUpdate.Set(x => x.Name            , culture.Name            ),
                mongoUpdate.Set(x => x.Hybrids         , culture.Hybrids         ) );

            MongoUpdate(filter: mongoFilter.Eq(x => x.Id, culture.Id), update: update);
        }

        public void Delete(string id)
        {
            if (id != null)
                MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<Cultures> GetAll(string userId)
        {
            // Filters on the parsed UserId, so a culture is listed only for the user it was stored
            // with.
            return MongoList(filter: mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }

        public Cultures Get(string id)
        {
            return MongoFirstOrDefault(filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

    }
}
