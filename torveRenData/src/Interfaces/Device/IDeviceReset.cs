/*
 * Declares the contract to add a device reset over an Interval, remove one by device and a single
 * date, and list all resets.
 */
namespace _torveRen.Data.Interfaces.Device
{
    using System;
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Common.Utilities;

    public interface IDeviceReset
    {

        void Add(string deviceId, Interval interval);
        void Remove(string deviceId, DateTime date);
        List<DeviceReset> GetAll();

    }

}
