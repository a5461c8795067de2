/*
 * Stores and reads revenue types in MongoDB through MongoBaseNew, either by id or as a per-user
 * list sorted by Name.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.Device;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    public class RevenueTypeProxy : MongoBaseNew<RevenueType>, IRevenueType
    {
        public RevenueTypeProxy() : base(true, true, true, true, false)
        {
        }

        public RevenueType Add(RevenueType revenueType)
        {
            MongoInsert(revenueType);
            
            return revenueType;
        }

        /// <summary>
        /// Only Name and UnitOfMeasurement are written. The caller's object is returned with Id set
        /// from id and is not reread from the store, so its other fields may differ from what is
        /// stored.
        /// </summary>
        public RevenueType Update(string id, RevenueType revenueType)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Name, revenueType.Name),
                    mongoUpdate.Set(x => x.UnitOfMeasurement, revenueType.UnitOfMeasurement)
                    )
                );

            revenueType.Id = ObjectId.Parse(id);

            return revenueType;
        }

        public void Delete(string id)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public RevenueType Get(string id)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public List<RevenueType> GetAll(string userId)
        {
            // Sorting by Name is done in memory after the user's types are loaded.
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))).OrderBy(x => x.Name).ToList();
        }
    }
}
