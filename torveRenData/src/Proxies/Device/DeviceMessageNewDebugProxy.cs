/*
 * Writes debug copies of the newer device message type and reads them back by device. Unlike the
 * per-device upsert debug store, each Insert adds a new document.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Camada de dados da mensagem de dispositivo
    /// </summary>
    public class DeviceMessageNewDebugProxy : MongoBaseNew<DeviceMessageNewDebug>, IDeviceMessageNewDebug
    {
        public void Insert(DeviceMessageNew message)
        {
            // The message is cloned into the debug type and inserted as a new document, so
            // repeated calls pile up entries for one device.
            MongoInsert(message.Clone<DeviceMessageNewDebug>());
        }

        public DeviceMessageNewDebug GetByDeviceIDNew(string deviceId)
        {
            // Gives the first matching document for the device, or null if there is none.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)));
        }

        /// <summary>
        /// Construtor base
        /// </summary>
        public DeviceMessageNewDebugProxy() : base(true, true, true, true, false)
        {
        }
    }
}
