/*
 * Appends license renewal records to MongoDB and reads back a user's most recent one.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.User
{
    public class UserDeviceLicenseRenewalProxy : MongoBaseNew<UserDeviceLicenseRenewal>, IUserDeviceLicenseRenewal
    {
        public UserDeviceLicenseRenewalProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(UserDeviceLicenseRenewal upm)
        {
            MongoInsert(upm);
        }

        public UserDeviceLicenseRenewal GetByUserId(ObjectId userId)
        {
            // Sorting by WhenUtc in descending order before taking the first match makes this the
            // user's latest renewal. The method takes an ObjectId directly, so no parsing happens
            // here.
            var entity = MongoFirstOrDefault(
                 mongoFilter.Eq(upm => upm.UserId, userId),
                 mongoSort.Descending(upm => upm.WhenUtc),
                 false,
                 true);

            return entity;
        }

    }
}
