/*
 * Stores per-user settings for custom fields in MongoDB; each document links a user to a custom
 * field and holds a name plus required and enabled flags. Get finds a record by the pair of
 * CustomFieldId and UserId, and Update uses Get to locate the document it overwrites. Delete
 * instead matches the document's own Id.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Data.General;
using _torveRen.Data.Interfaces.User;
using _torveRen.Common.Utilities;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Conventions;
using _torveRen.Data.Framework.Context;

namespace _torveRen.Data.Proxies.User
{
    public class UserCustomFieldsProxy : MongoBase<UserCustomFields, MongoPrimary>, IUserCustomFields
    {
        public UserCustomFieldsProxy() : base(true, true, true, false)
        {
        }

        public UserCustomFields Add(UserCustomFields userCustomFieldsEntity)
        {
            MongoAdd(userCustomFieldsEntity);

            return userCustomFieldsEntity;
        }

        public UserCustomFields Update(string userCustomFieldId, UserCustomFields userCustomFieldsEntity)
        {
            // The target is found by userCustomFieldId as CustomFieldId together with the incoming
            // entity's UserId. Because of this, the user link of an existing record cannot change
            // through this call. The remaining fields are copied over and the document is saved.
            var entity = Get(userCustomFieldId, userCustomFieldsEntity.UserId.ToString());

            entity.UserId = userCustomFieldsEntity.UserId;
            entity.CustomFieldId = userCustomFieldsEntity.CustomFieldId;
            entity.Name = userCustomFieldsEntity.Name;
            entity.Required = userCustomFieldsEntity.Required;
            entity.Enable = userCustomFieldsEntity.Enable;

            MongoSave(entity);

            return entity;
        }

        public UserCustomFields Get(string userCustomFieldId, string userId)
        {
            var query = Query.And(Query.EQ(PropertyName(x => x.CustomFieldId), ObjectId.Parse(userCustomFieldId)),
                                  Query.EQ(PropertyName(x => x.UserId), ObjectId.Parse(userId)));

            var entity = MongoSingle(query, true);

            return entity;
        }

        public List<UserCustomFields> GetAll(string userId)
        {
            // A null, empty or ObjectId.Empty user id returns an empty list without querying. This
            // also keeps ObjectId.Parse from throwing on an empty string.
            if (string.IsNullOrEmpty(userId) || ObjectId.Empty.ToString() == userId)
                return new List<UserCustomFields>();

            return MongoSelect(x => x.UserId == ObjectId.Parse(userId)).ToList();
        }

        public void Delete(string userCustomFieldId)
        {
            var query = Query.EQ(PropertyName(x => x.Id), ObjectId.Parse(userCustomFieldId));

            MongoDelete(query);
        }
    }
}
