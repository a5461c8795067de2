/*
 * Declares the contract for transparent data strings kept per device with a creation time: add
 * one, delete all for a device, and read them in full, by Paging, or by Interval.
 */
namespace _torveRen.Data.Interfaces.Device
{
    using MongoDB.Driver;
    using System;
    using System.Collections.Generic;
    using global::_torveRen.Common.Domain;
    using global::_torveRen.Data.Framework.Criteria;

    public interface IDeviceTransparentData
    {

        void Add(string deviceId, string data, DateTime creationTime);
        void DeleteAll(string deviceId);

        List<DeviceTransparentData> GetAll(string deviceId);
        List<DeviceTransparentData> GetAll(string deviceId, Paging paging);
        List<DeviceTransparentData> GetAllByDate(string deviceId, global::_torveRen.Common.Utilities.Interval interval);
        /// <summary>
        /// GetAllZalrelio takes several devices, a data string and an Interval, and returns plain
        /// strings rather than records.
        /// </summary>
        List<string> GetAllZalrelio(List<string> deviceId, string data, global::_torveRen.Common.Utilities.Interval interval);
    }
}
