/*
 * Declares a store of submitted locations filled by batch insert, counted, read up to 1000 entries
 * by default and cleared by id list.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Interface for DeviceMessageNewSubmittedLocation operations
    /// </summary>
    public interface IDeviceMessageNewSubmittedLocation
    {
        void Insert(List<DeviceMessageNewSubmittedLocation> items);
        void Remove(List<string> itemsId);
        long GetTotal();
        List<DeviceMessageNewSubmittedLocation> GetAll(int limit = 1000);
    }
}
