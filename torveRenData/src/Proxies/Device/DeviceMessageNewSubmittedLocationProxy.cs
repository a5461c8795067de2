/*
 * Stores DeviceMessageNewSubmittedLocation documents as they are given, reads them in batches
 * ordered by CreationTime, counts them and deletes them by id.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using MongoDB.Driver;
using _torveRen.Common.Utilities;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMessageNewSubmittedLocationProxy : MongoBaseNew<DeviceMessageNewSubmittedLocation>, IDeviceMessageNewSubmittedLocation
    {
        public DeviceMessageNewSubmittedLocationProxy() : base(false, true, true, true, false)
        {
        }

        public void Insert(List<DeviceMessageNewSubmittedLocation> items)
        {
            MongoInsert(items);
        }

        public void Remove(List<string> itemsId)
        {
            // Every id is parsed to an ObjectId first, so a single malformed string throws and
            // nothing is deleted by this call.
            MongoDelete(mongoFilter.In(x => x.Id, itemsId.Select(MongoDB.Bson.ObjectId.Parse)));
        }

        public List<DeviceMessageNewSubmittedLocation> GetAll(int limit = 1000)
        {
            // Earliest CreationTime first, from offset 0, with at most limit documents; limit
            // defaults to 1000.
            return MongoList(mongoFilter.Empty, mongoSort.Ascending(x => x.CreationTime), 0, limit);
        }

        public long GetTotal()
        {
            return MongoCount(mongoFilter.Empty);
        }
    }
}
