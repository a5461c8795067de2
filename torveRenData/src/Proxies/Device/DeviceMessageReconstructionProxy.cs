/*
 * Stores DeviceMessageReconstruction documents one at a time and reads them back in batches
 * ordered by DeviceId. They are deleted either one by id or all at once for a device and sequence
 * number.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using MongoDB.Bson;
using _torveRen.Common.Utilities;
using System.Collections.Generic;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMessageReconstructionProxy : MongoBaseNew<DeviceMessageReconstruction>, IDeviceMessageReconstruction
    {
        public DeviceMessageReconstructionProxy() : base(false, true, true, true, false)
        {
        }

        public void Add(DeviceMessageReconstruction deviceMessage)
        {
            MongoInsert(deviceMessage);
        }

        public List<DeviceMessageReconstruction> GetAll(int limit)
        {
            // Sorting by DeviceId keeps each device's records together in a batch; no order is set
            // within one device.
            return MongoList(mongoFilter.Empty, mongoSort.Ascending(x => x.DeviceId), 0, limit);
        }

        public void Remove(string id)
        {
            // A malformed id makes ObjectId.Parse throw before anything is deleted.
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public void RemoveAll(string deviceId, uint sequenceNumber)
        {
            // Deletes every reconstruction that shares the device and sequence number, the same
            // pair DeviceMessageProxy.UpdateReconstruction uses to find its message.
            MongoDelete(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoFilter.Eq(x => x.SequenceNumber, sequenceNumber)));
        }
    }
}
