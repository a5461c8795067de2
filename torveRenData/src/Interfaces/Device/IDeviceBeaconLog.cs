/*
 * Declares bulk insertion and per-device retrieval of beacon logs, returning at most fifty entries
 * by default.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceBeaconLog
    {
        void Add(List<DeviceBeaconLog> logs);
        List<DeviceBeaconLog> GetAll(string deviceId, int limit = 50);
    }
}
