/*
 * Stores device firmware update records in MongoDB, updates their status and timing, and finds a
 * device's newest one.
 */
using System.Linq;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceFirmwareUpdateProxy : MongoBaseNew<DeviceFirmwareUpdate>, IDeviceFirmwareUpdate
    {
        public DeviceFirmwareUpdateProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(DeviceFirmwareUpdate fu) => MongoInsert(fu);

        /// <summary>
        /// Writes only Status, StartUpdateUtc and FinishUpdateUtc to the record matching fu.Id; its
        /// other stored fields stay unchanged.
        /// </summary>
        public void UpdateStatus(DeviceFirmwareUpdate fu)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, fu.Id),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.Status, fu.Status),
                    mongoUpdate.Set(x => x.StartUpdateUtc, fu.StartUpdateUtc),
                    mongoUpdate.Set(x => x.FinishUpdateUtc, fu.FinishUpdateUtc))
            );
        }

        /// <summary>
        /// Descending Id order with limit 1 yields the newest record, as ObjectIds start with their
        /// creation time; null if the device has none.
        /// </summary>
        public DeviceFirmwareUpdate GetLast(ObjectId deviceId)
            => MongoList(
                    mongoFilter.Eq(x => x.DeviceId, deviceId),
                    mongoSort.Descending(x => x.Id),
                    limit: 1
                ).FirstOrDefault();
    }
}
