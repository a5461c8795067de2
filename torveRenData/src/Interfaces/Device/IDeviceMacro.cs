/*
 * Declares access to device macro records over time: the nearest record before or after a moment,
 * lists over an Interval for one device or many (optionally narrowed by a group name), an overview
 * form, batch insert and deletion.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceMacro
    {
        DeviceMacro GetPrior(string deviceId, DateTime before);
        DeviceMacro GetNext(string deviceId, DateTime after);
        DeviceMacro Get(string id);
        void Update(DeviceMacro item);
        List<DeviceMacro> GetAll(string deviceId, Interval interval);
        List<DeviceMacro> GetAll(List<string> deviceList, Interval interval);
        List<DeviceMacro> GetAll(List<string> deviceList, Interval interval, string groupName);
        /// <summary>
        /// GetAllIn has the same parameter shapes as the GetAll overloads above, so the two
        /// families differ only by name at the call site.
        /// </summary>
        List<DeviceMacro> GetAllIn(string deviceId, Interval interval);
        List<DeviceMacro> GetAllIn(List<string> deviceIdList, Interval interval);
        List<DeviceMacroItems> GetAllOverview(List<string> devicesId, Interval interval);
        void Insert(List<DeviceMacro> macros);
        void Delete(string deviceId, DateTime interval);
    }
}
