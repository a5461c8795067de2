/*
 * Declares a store for DeviceMessageNewNoLicense that repeats a subset of the DeviceMessageNew
 * operations. It covers inserts, location and transmission updates, first, last and latest reads,
 * range and id-bounded reads with params exclude expressions, deletion by message or device, and
 * overwrite.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Interface com todas as operações do Collection DeviceMessageNewNoLicense
    /// </summary>
    public interface IDeviceMessageNewNoLicense
    {
        void Insert(DeviceMessageNewNoLicense message);
        void Insert(List<DeviceMessageNewNoLicense> messages);
        void UpdateLocation(string messageId, LocationNew location);
        /// <summary>
        /// The parameter named telemetry carries a whole DeviceMessageNewNoLicense entity.
        /// </summary>
        void UpdateTransmission(string messageId, DeviceMessageNewNoLicense telemetry);
        DeviceMessageNewNoLicense Get(string messageId);
        DeviceMessageNewNoLicense GetFirst(string deviceId);
        DeviceMessageNewNoLicense GetFirstMachineWorkingEvent(string deviceId);
        /// <summary>
        /// includeTimeEqual defaults to false and doUseTemp to true, the same defaults as
        /// IDeviceMessageNew.GetLast.
        /// </summary>
        DeviceMessageNewNoLicense GetLast(string deviceId, DateTime before, bool includeTimeEqual = false, bool doUseTemp = true);
        DeviceMessageNewNoLicense GetLast(List<string> devicesId, DateTime before);
        List<DeviceMessageNewNoLicense> GetLatest(string deviceId, DateTime before, int count);
        List<DeviceMessageNewNoLicense> GetLastWithCAN(string deviceId, DateTime before);
        List<DeviceMessageNewNoLicense> GetAll(List<string> devicesId, Interval interval, params Expression<Func<DeviceMessageNewNoLicense, object>>[] exclude);
        List<DeviceMessageNewNoLicense> GetAllByInsertionDateTime(List<string> devicesId, Interval interval, params Expression<Func<DeviceMessageNewNoLicense, object>>[] exclude);
        DeviceMessageNewNoLicense GetLastBetween(string startId, string endId);
        /// <summary>
        /// limit defaults to 10000 on both GetBetween overloads.
        /// </summary>
        List<DeviceMessageNewNoLicense> GetBetween(string startId, string endId, int limit = 10000);
        List<DeviceMessageNewNoLicense> GetBetween(string deviceId, string startId, string endId, int limit = 10000);
        void Delete(List<ObjectId> messagesId);
        void DeleteByDevices(List<ObjectId> devicesId);
        /// <summary>
        /// Deletes take ObjectId lists, and this overload also narrows deletion by an Interval.
        /// </summary>
        void DeleteByDevices(List<ObjectId> devicesId, Interval interval);
        void OverwriteAll(List<ObjectId> messagesIdOld, List<DeviceMessageNewNoLicense> newMessages);
    }
}
