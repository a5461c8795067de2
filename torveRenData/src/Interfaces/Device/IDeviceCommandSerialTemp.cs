/*
 * Data-access contract for temporary serial-command records, added from a DeviceCommandSerial for
 * a device and removed by id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceCommandSerialTemp
    {
        void Add(string deviceId, DeviceCommandSerial deviceCommandSerial);
        void Remove(string commandSerialId);
        List<DeviceCommandSerialTemp> GetAll(int limit);
        DeviceCommandSerialTemp GetFirstTempCommandSerial(string deviceId);
    }
}
