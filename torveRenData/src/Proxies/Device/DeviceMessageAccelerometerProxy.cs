/*
 * Stores and removes accelerometer messages sent by devices. Batches are inserted as they arrive,
 * read back in pages ordered by device, and deleted per device and sequence number once they have
 * been handled.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Camada de dados da mensagem de dispositivo
    /// </summary>
    public class DeviceMessageAccelerometerProxy : MongoBaseNew<DeviceMessageAccelerometer>, IDeviceMessageAccelerometer
    {
        /// <summary>
        /// Construtor base
        /// </summary>
        public DeviceMessageAccelerometerProxy() : base(false, true, true, true, false)
        {
        }

        public void Add(List<DeviceMessageAccelerometer> deviceMessage)
        {
            MongoInsert(deviceMessage);
        }

        public List<DeviceMessageAccelerometer> GetAll(int limit)
        {
            // Sorted ascending by DeviceId and capped at limit with no skip, so a caller sees at
            // most limit messages, grouped by device.
            return MongoList(mongoFilter.Empty, mongoSort.Ascending(x => x.DeviceId), 0, limit, false);
        }

        public void RemoveAll(string deviceId, uint sequenceNumber)
        {
            // Removes every message that has both this device and this sequence number.
            // ObjectId.Parse throws on a malformed deviceId before any delete runs.
            MongoDelete(mongoFilter.And(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoFilter.Eq(x => x.SequenceNumber, sequenceNumber)));
        }
    }
}
