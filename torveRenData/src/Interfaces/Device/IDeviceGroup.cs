/*
 * Declares the contract for device groups: reads by group, user or device, creation and editing,
 * adding and removing devices, and watching the collection through a MongoDB change stream. Every
 * mutating method except the three-argument Update takes updateUserID and updateUserName alongside
 * the change.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    /// <summary>
    /// Interface for DeviceGroup operations
    /// </summary>
    public interface IDeviceGroup
    {
        /// <summary>
        /// Returns a MongoDB change stream cursor over DeviceGroup documents. A null options
        /// argument leaves the driver defaults in place, and the caller owns the returned cursor
        /// and must dispose it.
        /// </summary>
        IAsyncCursor<ChangeStreamDocument<DeviceGroup>> Watch(ChangeStreamOptions options = null);
        DeviceGroup Get(string groupId);
        DeviceGroup GetUserWithRiskManagement(string userId, string userRiskManagementId);
        DeviceGroup GetDeviceGroup(string deviceId);
        List<DeviceGroup> GetAll(string userId);
        List<DeviceGroup> GetAll(List<string> groupsId);
        List<DeviceGroup> GetAll();
        void Delete(string groupId, string updateUserID, string updateUserName);
        void DeleteDevice(string groupId, string deviceId, string updateUserID, string updateUserName);
        bool DoesDeviceBelongToAnyGroup(string userId, string deviceId);
        bool IsGroup(string userId, string name);
        DeviceGroup Add(string userId, string name, string color, List<string> devicesId, string updateUserID, string updateUserName);
        /// <summary>
        /// Unlike the overload below, this one takes no device list and no updating user.
        /// </summary>
        void Update(string groupId, string name, string color);
        void Update(string groupId, string name, string color, List<string> devicesId, string updateUserID, string updateUserName);
        void AddDevice(string groupId, string deviceId, string groupName, string updateUserID, string updateUserName);
        void DeleteFromAnyGroup(string deviceId, string updateUserID, string updateUserName);
        /// <summary>
        /// Same as the overload above but with an extra userId argument.
        /// </summary>
        void DeleteFromAnyGroup(string deviceId, string userId, string updateUserID, string updateUserName);
    }
}
