/*
 * Declares a debug view for DeviceMessageNew: read by device id and insert of a message.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceMessageNewDebug
    {
        DeviceMessageNewDebug GetByDeviceIDNew(string deviceId);
        void Insert(DeviceMessageNew message);
    }
}
