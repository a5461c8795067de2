/*
 * Declares a batch add, a bounded read and a removal of accelerometer samples matched by device id
 * and sequence number.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceMessageAccelerometer
    {
        void Add(List<DeviceMessageAccelerometer> deviceMessage);
        List<DeviceMessageAccelerometer> GetAll(int limit);
        void RemoveAll(string deviceId, uint sequenceNumber);
    }
}
