/*
 * Declares a store of submitted DeviceMessage events. It supports single insert, removal by one or
 * many ids, a count, reads by device or of the first entries up to a limit, and a read that takes
 * an ignoredDevices list with a default limit of 500.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Interface for DeviceMessageSubmittedEvent operations
    /// </summary>
    public interface IDeviceMessageSubmittedEvent
    {
        void Insert(DeviceMessage deviceMessage);
        void Remove(string itemId);
        void Remove(List<string> itemsId);
        long GetTotal();
        List<DeviceMessageSubmittedEvent> GetAll(List<string> ignoredDevices, int limit = 500);
        List<DeviceMessageSubmittedEvent> GetAllByDevice(string deviceId);
        List<DeviceMessageSubmittedEvent> GetAllFirst(int limit);
    }
}
