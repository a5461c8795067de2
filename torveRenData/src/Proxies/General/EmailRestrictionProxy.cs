/*
 * Keeps one restriction record per email address, with its type, its notification text and the ids
 * of users linked to that address, through the shared Mongo base class.
 */
using _torveRen.Data.Interfaces.General;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.General
{
    public class EmailRestrictionProxy : MongoBaseNew<EmailRestriction>, IEmailRestriction
    {
        public EmailRestrictionProxy() : base(true, true, true, true, false)
        {
        }

        public void UpdateUser(string email, string userId)
        {
            // AddToSet adds the parsed user id to UsersId only when it is absent, so linking the
            // same user twice keeps a single entry.
            var update = mongoUpdate.AddToSet(x => x.UsersId, ObjectId.Parse(userId));

            MongoUpdate(filter: mongoFilter.Eq(x => x.Email, email), update: update);
        }

        public void Add(string email, EnumEmailRestrictionType type, string notification)
        {
            var update = mongoUpdate.Combine(mongoUpdate.Set(x => x.Email        , email),
                                                             mongoUpdate.Set(x => x.Type         , type),
                                                             mongoUpdate.Set(x => x.Notification , notification));

            // With IsUpsert, a record is created when no document has this email; otherwise its
            // type and notification are overwritten. UsersId is not set, so existing user links
            // survive a repeated Add.
            MongoUpdate(filter: mongoFilter.Eq(x => x.Email, email), 
                                    update: update,
                                    options: new UpdateOptions { IsUpsert = true });
        }

        public bool Any(string email)
        {
            // The address counts as restricted when any document with exactly this email exists.
            return MongoFirstOrDefault(filter: mongoFilter.Eq(x => x.Email, email)) != null;
        }
    }
}
