/*
 * Declares a store of submitted locations that is filled in batches, counted, read up to 1000
 * entries by default and cleared by id list.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceGpsSubmittedLocation
    {
        void Insert(List<DeviceGpsSubmittedLocation> items);
        void Remove(List<string> itemsId);
        long GetTotal();
        List<DeviceGpsSubmittedLocation> GetAll(int limit = 1000);
    }
}
