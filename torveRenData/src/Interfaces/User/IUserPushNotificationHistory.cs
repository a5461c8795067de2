/*
 * Declares a contract that records one push notification history entry.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserPushNotificationHistory
    {
        void Add(UserPushNotificationHistory history);
    }
}
