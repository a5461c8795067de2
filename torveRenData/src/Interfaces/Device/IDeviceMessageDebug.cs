/*
 * Declares a debug view of device messages: read by device id, update from a message, and a parse
 * that turns a message into a DeviceMessageDebug.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceMessageDebug
    {
        DeviceMessageDebug GetByDeviceID(string deviceId);
        DeviceMessageDebug UpdateFile(string deviceId, DeviceMessage deviceMessage);
        DeviceMessageDebug ParseDeviceMessage(DeviceMessage deviceMessage);
    }
}
