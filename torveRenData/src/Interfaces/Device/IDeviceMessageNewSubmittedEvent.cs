/*
 * Declares a store of submitted DeviceMessageNew events that takes one or many messages, is
 * counted, is read up to 5000 entries by default and is cleared by id list.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Interface for DeviceMessageNewSubmittedEvent operations
    /// </summary>
    public interface IDeviceMessageNewSubmittedEvent
    {
        /// <summary>
        /// Insert takes DeviceMessageNew while GetAll returns DeviceMessageNewSubmittedEvent, so
        /// the conversion between the two types happens behind this interface.
        /// </summary>
        void Insert(DeviceMessageNew message);
        void Insert(List<DeviceMessageNew> messages);
        void Remove(List<string> itemsId);
        long GetTotal();
        List<DeviceMessageNewSubmittedEvent> GetAll(int limit = 5000);
    }
}
