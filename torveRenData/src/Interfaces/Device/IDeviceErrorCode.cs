/*
 * Stores DM1 error codes for a device together with a position id, an optional hourmeter and an
 * occurrence time. They are read back by id, by Interval, by device list, or as the latest match
 * for a device's fmi, spn and source.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceErrorCode
    {
        void Insert(string deviceId, string deviceGpsId, int? hourmeter, DeviceErrorCodeDm1 dm1, DateTime occurrenceTime);
        DeviceErrorCode GetById(string id);
        List<DeviceErrorCode> GetAll(Interval interval);
        List<DeviceErrorCode> GetAll(List<string> devicesId, Interval interval);
        List<DeviceErrorCode> GetAllWithRedStopOn(Interval interval);
        DeviceErrorCode GetLastForCharacteristics(string deviceId, int fmi, int spn, int source);
    }
}
