/*
 * Persists push notification history records in MongoDB, one document per call.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;

namespace _torveRen.Data.Proxies.User
{
    public class UserPushNotificationHistoryProxy : MongoBaseNew<UserPushNotificationHistory>, IUserPushNotificationHistory
    {
        public UserPushNotificationHistoryProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Inserts each record as a new document; nothing here checks for an existing one.
        /// </summary>
        public void Add(UserPushNotificationHistory history)
        {
            MongoInsert(history);
        }
    }
}
