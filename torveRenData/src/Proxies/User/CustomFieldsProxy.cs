/*
 * Reads custom field definitions from MongoDB through MongoBase, either one by id or all of them
 * unfiltered.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.User
{
    public class CustomFieldsProxy : MongoBase<CustomFields, MongoPrimary>, ICustomFields
    {
        public CustomFieldsProxy() : base(true, true, true, false)
        {
        }

        public CustomFields Get(string customFieldId)
        {
            // ObjectId.Parse throws on a null or malformed id, so callers must pass a valid one.
            return MongoSingle(Query.EQ(PropertyName<CustomFields>(x => x.Id), ObjectId.Parse(customFieldId)));
        }

        public List<CustomFields> GetAll()
        {
            return MongoSelect().ToList();
        }
    }
}
