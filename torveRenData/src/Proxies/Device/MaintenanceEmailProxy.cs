/*
 * Keeps a user's maintenance email addresses, with one document for each user and address pair.
 * Update upserts each given address and never removes addresses that are missing from the list.
 * GetAll returns them in address order, and CreateIndexes adds a unique index on user and address
 * that backs the pairs.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class MaintenanceEmailProxy : MongoBaseNew<MaintenanceEmail>, IMaintenanceEmail
    {
        public MaintenanceEmailProxy() : base(true, true, true, true, false)
        {
        }

        #region Public Methods

        public void Update(string userId, List<string> emails)
        {
            // One upsert for each address; a repeated address in the list matches the same
            // document, so it does not add a second one.
            foreach (var email in emails)
            {
                // Setting the same fields the filter matches means that an inserted document gets
                // UserId and Email.
                MongoUpdate(
                    mongoFilter.And
                    (
                        mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                        mongoFilter.Eq(x => x.Email, email)
                    ),
                    mongoUpdate.Combine
                    (
                        mongoUpdate.Set(x => x.UserId, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.Email, email)
                    ),
                    new UpdateOptions { IsUpsert = true });
            }
        }

        public List<MaintenanceEmail> GetAll(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoSort.Ascending(x => x.Email));
        }

        #endregion

        #region Maintenance

        internal void CreateIndexes()
        {
            MongoIndex(mongoIndexKeys.Ascending(x => x.UserId).Ascending(x => x.Email), new CreateIndexOptions { Unique = true });
        }

        #endregion
    }
}
