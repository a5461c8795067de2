/*
 * Declares a store of reconstruction messages: add one, remove by id or by device id and sequence
 * number, and read up to a caller-given limit that has no default.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Interface for DeviceMessageReconstruction operations
    /// </summary>
    public interface IDeviceMessageReconstruction
    {
        void Add(DeviceMessageReconstruction deviceMessage);
        void Remove(string id);
        List<DeviceMessageReconstruction> GetAll(int limit);
        void RemoveAll(string deviceId, uint sequenceNumber);
    }
}
