/*
 * Tracks each user's SMS balance and count of sent messages in one MongoDB document per user,
 * using read-modify-save on the whole document. Update sets the balance and SumUp adds to it. Both
 * create the document, with zero sent, when the user has none. HasSms and WithDrawSms check the
 * balance before acting on it.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.User
{
    public class UserDetailProxy : MongoBase<UserDetail, MongoPrimary>, IUserDetail
    {
        public UserDetailProxy() : base(true, true, true, false)
        {
        }

        public void Update(string userId, int total)
        {
            var userDetail = Get(userId);

            if (userDetail == null)
            {
                userDetail = new UserDetail
                {
                    ID_User = ObjectId.Parse(userId),
                    NumberSms = total,
                    NumberSmsSent = 0
                };
            }
            else
            {
                userDetail.NumberSms = total;
            }

            MongoSave(userDetail);
        }

        public void SumUp(string userId, int numberSms)
        {
            var userDetail = Get(userId);

            if (userDetail == null)
            {
                userDetail = new UserDetail
                {
                    ID_User = ObjectId.Parse(userId),
                    NumberSms = numberSms,
                    NumberSmsSent = 0
                };
            }
            else
            {
                // Adds to the stored balance, so 10 plus a numberSms of 5 gives 15; a negative
                // numberSms lowers the balance.
                userDetail.NumberSms = userDetail.NumberSms + numberSms;
            }

            MongoSave(userDetail);
        }

        public bool HasSms(string userId)
        {
            var userDetail = Get(userId);

            if (userDetail != null && userDetail.NumberSms > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Returns false without saving when the user has no detail document or the balance is zero
        /// or less. Otherwise numberSms moves from balance to sent: a balance of 5 and sent of 2
        /// become 4 and 3 with the default of 1.
        /// </summary>
        public bool WithDrawSms(string userId, int numberSms = 1)
        {
            var userDetail = Get(userId);

            if (userDetail != null && userDetail.NumberSms > 0)
            {
                userDetail.NumberSms = userDetail.NumberSms - numberSms;

                userDetail.NumberSmsSent = userDetail.NumberSmsSent + numberSms;

                MongoSave(userDetail);

                return true;
            }

            return false;
        }

        public UserDetail Get(string userId)
        {
            var entity = MongoSingle(Query.EQ(PropertyName(x => x.ID_User), ObjectId.Parse(userId)), true);

            return entity;
        }

        internal void CreateIndexes()
        {
        }
    }
}
