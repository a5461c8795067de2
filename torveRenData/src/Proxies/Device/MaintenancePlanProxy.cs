/*
 * Stores maintenance plans. Add inserts the item as given, Update overwrites every listed field of
 * the plan whose Id matches item.Id, and Get returns the first plan with an id or null. GetAll
 * filters by the owning user, and CreateIndexes adds an index on UserId then CreationTime for that
 * lookup.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class MaintenancePlanProxy : MongoBaseNew<MaintenancePlan>, IMaintenancePlan
    {
        public MaintenancePlanProxy() : base(true, true, true, true, false)
        {
        }

        #region Public Methods

        public void Add(MaintenancePlan item)
        {
            MongoInsert(item);
        }

        public void Update(MaintenancePlan item)
        {
            // The match uses item.Id as is, so an item whose Id matches no stored plan changes
            // nothing.
            MongoUpdate(mongoFilter.Eq(x => x.Id, item.Id),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UserId, item.UserId),
                    mongoUpdate.Set(x => x.Name, item.Name),
                    mongoUpdate.Set(x => x.Type, item.Type),
                    mongoUpdate.Set(x => x.Value, item.Value),
                    mongoUpdate.Set(x => x.ValueType, item.ValueType),
                    mongoUpdate.Set(x => x.Recurrence, item.Recurrence),
                    mongoUpdate.Set(x => x.Maintenances, item.Maintenances),
                    mongoUpdate.Set(x => x.CreationTime, item.CreationTime),
                    mongoUpdate.Set(x => x.Model, item.Model),
                    mongoUpdate.Set(x => x.Brand, item.Brand),
                    mongoUpdate.Set(x => x.YearModel, item.YearModel)
                )
            );
        }

        public void Delete(string id)
        {
            // ObjectId.Parse throws FormatException on a malformed id.
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public MaintenancePlan Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<MaintenancePlan> GetAll(string userId)
        {
            // No sort is passed, so the order of plans is left to the driver and server.
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }
        #endregion


        #region Maintenance

        internal void CreateIndexes()
        {
            MongoIndex(mongoIndexKeys.Ascending(x => x.UserId).Ascending(x => x.CreationTime));
        }

        #endregion
    }
}
