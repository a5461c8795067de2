/*
 * Wraps a MongoDB collection of DeviceTripReprocess records with three operations: bulk insert,
 * delete by a set of ids, and a read of every record through an empty filter.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceTripReprocessProxy : MongoBaseNew<DeviceTripReprocess>, IDeviceTripReprocess
    {
        public DeviceTripReprocessProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(List<DeviceTripReprocess> trips)
        {
            MongoInsert(trips);
        }

        /// <summary>
        /// An empty id list builds an $in with no values, which matches and deletes nothing.
        /// </summary>
        public void DeleteAll(List<ObjectId> ids)
        {
            MongoDelete(mongoFilter.In(x => x.Id, ids));
        }

        public List<DeviceTripReprocess> GetAll()
        {
            return MongoList(mongoFilter.Empty);
        }
    }
}
