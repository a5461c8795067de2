/*
 * Declares per-device storage of CAN diagnostics: insert, read, update and delete, each keyed by
 * device id.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceCanDiagnostics
    {
        void Insert(DeviceCanDiagnostics diagnostics);
        void Delete(string deviceId);
        DeviceCanDiagnostics Get(string deviceId);
        void UpdateDeviceCanDiagnostics(string deviceId, DeviceCanDiagnostics diagnostics);
    }
}
