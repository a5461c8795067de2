/*
 * Stores DeviceGpsSubmittedLocation records in MongoDB through the MongoBaseNew helpers. Batches
 * are inserted as given and read back by ascending CreationTime with a limit. Records are looked
 * up or deleted by document Id, and the whole collection can be counted.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;



namespace _torveRen.Data.Proxies.Device
{
    /// <summary> Device Gps Submitted Location </summary>
    public class DeviceGpsSubmittedLocationProxy : MongoBaseNew<DeviceGpsSubmittedLocation>
                                                 , IDeviceGpsSubmittedLocation
    {
        public DeviceGpsSubmittedLocationProxy() : base(
                                                        false, // for the moment is set to false because submitted location use default write concern
                                                        false,
                                                        true,
                                                        true,
                                                        false
                                                       )
        { }

        public void Insert(List<DeviceGpsSubmittedLocation> items)
        {
            // Unlike the submitted-event store, no sorting happens here, so items are written in
            // the order the caller supplies.
            MongoInsert(items);
        }

        public void Remove(List<string> itemsId)
        {
            // An empty list skips the delete entirely instead of issuing a filter with an empty id
            // set.
            if (itemsId.Any())
                MongoDelete(mongoFilter.In(x => x.Id, itemsId.Select(ObjectId.Parse)));
        }

        public List<DeviceGpsSubmittedLocation> GetAll(int limit = 1000)
        {
            // Passes the ascending CreationTime sort with a limit of 1000 unless the caller gives
            // one.
            return MongoList(mongoFilter.Empty,
                            mongoSort.Ascending(x => x.CreationTime), 0, limit, false);
        }

        public DeviceGpsSubmittedLocation Get(string locationId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(locationId)));
        }

        public long GetTotal()
        {
            return MongoCount(mongoFilter.Empty);
        }
    }
}
